using UnityEngine;
using System.Collections.Generic;

public static class AndroidYearClass
{
	private enum AndroidYearClassType
	{
		CLASS_UNKNOWN = -1,
		CLASS_2008 = 2008,
		CLASS_2009 = 2009,
		CLASS_2010 = 2010,
		CLASS_2011 = 2011,
		CLASS_2012 = 2012,
		CLASS_2013 = 2013,
		CLASS_2014 = 2014,
		CLASS_2015 = 2015,
		CLASS_2016 = 2016
	}

	public static int GetAndroidYearClass ()
	{
		#if UNITY_ANDROID

		return CategorizeByYear();

		#else
		return -1;
		#endif
	}
	#if UNITY_ANDROID
	private static int CategorizeByYear ()
	{
		List<AndroidYearClassType> yearClasses = new List<AndroidYearClassType> ();

		AndroidYearClassType numCoresClass = GetNumCoresYear ();
		AndroidYearClassType clockSpeedClass = GetClockSpeedYear ();
		AndroidYearClassType ramClass = GetRamYear ();

		if (numCoresClass != AndroidYearClassType.CLASS_UNKNOWN) {
			yearClasses.Add (numCoresClass);
		}

		if (clockSpeedClass != AndroidYearClassType.CLASS_UNKNOWN) {
			yearClasses.Add (clockSpeedClass);
		}

		if (ramClass != AndroidYearClassType.CLASS_UNKNOWN) {
			yearClasses.Add (ramClass);
		}

		for (int i = 0; i < yearClasses.Count; i++) {
			Debug.Log ("android component year: " + yearClasses [i]);
		}

		if (yearClasses.Count == 0) {
			return -1;
		}
		
		yearClasses.Sort ();

		if (yearClasses.Count == 2) {
			return (int)yearClasses [0] + ((int)yearClasses [1] - (int)yearClasses [0]) / 2;
		} else {
			return (int)yearClasses [yearClasses.Count / 2];
		}
	}

	private static AndroidYearClassType GetNumCoresYear ()
	{
		var numCores = SystemInfo.processorCount;

		Debug.Log ("cores count: " + numCores);

		if (numCores < 1) {
			return AndroidYearClassType.CLASS_UNKNOWN;
		} else if (numCores == 1) {
			return AndroidYearClassType.CLASS_2008;
		} else if (numCores <= 3) {
			return AndroidYearClassType.CLASS_2011;
		} else {
			return AndroidYearClassType.CLASS_2012;
		}
	}
	private static AndroidYearClassType GetClockSpeedYear ()
	{
		var clockSpeed = (int)SystemInfo.processorFrequency;

		Debug.Log ("clock speed: " + clockSpeed);
      
		if (clockSpeed <= 0) {
			return AndroidYearClassType.CLASS_UNKNOWN;
		} else if (clockSpeed <= 528) {
			return AndroidYearClassType.CLASS_2008;
		} else if (clockSpeed <= 620) {
			return AndroidYearClassType.CLASS_2009;
		} else if (clockSpeed <= 1020) {
			return AndroidYearClassType.CLASS_2010;
		} else if (clockSpeed <= 1220) {
			return AndroidYearClassType.CLASS_2011;
		} else if (clockSpeed <= 1520) {
			return AndroidYearClassType.CLASS_2012;
		} else if (clockSpeed <= 2020) {
			return AndroidYearClassType.CLASS_2013;
		} else {
			return AndroidYearClassType.CLASS_2014;
		}
	}

	private static AndroidYearClassType GetRamYear ()
	{
		var ram = SystemInfo.systemMemorySize;

		Debug.Log ("ram amount: " + ram);

		if (ram <= 0) {
			return AndroidYearClassType.CLASS_UNKNOWN;
		} else if (ram <= 192) {
			return AndroidYearClassType.CLASS_2008;
		} else if (ram <= 290) {
			return AndroidYearClassType.CLASS_2009;
		} else if (ram <= 512) {
			return AndroidYearClassType.CLASS_2010;
		} else if (ram <= 1024) {
			return AndroidYearClassType.CLASS_2011;
		} else if (ram <= 1536) {
			return AndroidYearClassType.CLASS_2012;
		} else if (ram <= 2048) {
			return AndroidYearClassType.CLASS_2013;
		} else {
			return AndroidYearClassType.CLASS_2014;
		}
	}
	#endif
}
