using System.Collections;
using UnityEngine;

public static class CoroutineUtils
{
	/// <summary>
	/// Waits on real time, so the wait also ends while the game is paused (timeScale 0).
	/// </summary>
	public static IEnumerator WaitForUnscaledSeconds(float seconds)
	{
		float end = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < end)
		{
			yield return null;
		}
	}
}
