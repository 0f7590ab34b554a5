/*
 * Defines three byte-backed enumerations that tag value types, return kinds and object-record
 * states.
 */
namespace Utils.Binary
{
	using System;

	internal enum TypeTag : byte
	{
		PrimitiveType, 
		String, 
		ObjectType, 
		RuntimeType, 
		GenericType, 
		ArrayOfObject, 
		ArrayOfString, 
		ArrayOfPrimitiveType
	}

	internal enum ReturnTypeTag : byte
	{
		/// <summary>
		/// Each value is a single distinct bit: 2, 8, 16, 32.
		/// </summary>
		Null = 2, 
		PrimitiveType = 8, 
		ObjectType = 16, 
		Exception = 32
	}

	internal enum ObjectRecordStatus : byte
	{
		Unregistered, 
		ReferenceUnsolved, 
		ReferenceSolvingDelayed, 
		ReferenceSolved
	}
}
