/*
 * Compares objects by identity only and hashes with RuntimeHelpers.GetHashCode, so overridden
 * Equals and GetHashCode are ignored; null hashes to 0.
 */
using System.Collections.Generic;

namespace System
{
    public class ReferenceEqualityComparer : EqualityComparer<object>
    {
        public override bool Equals(object x, object y)
        {
            return ReferenceEquals(x, y);
        }
        public override int GetHashCode(object obj)
        {
            if (obj == null) return 0;
            return Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
        }
    }
}
