/*
 * Sets a 60 fps target and, on request, samples the frame rate in a coroutine. Each sample is the
 * frames counted over at least measureInterval of real time. Sampling stops after testTime of
 * scaled game time, and only one test may run at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QualitySettingsManager : MonoBehaviour
{
	public float measureInterval;
	public float testTime = 60.0f;
	public int fpsThreshold = 60;
	public int thresholdDelta = 5;
	private bool _testIsRunning;

	void Awake()
	{
		Application.targetFrameRate = 60;
		if (measureInterval <= 0) {
			measureInterval = 0.5f;
		}
	}

	void Start()
	{
	}

	public void RunFrameRateTest()
	{
		if (!_testIsRunning) {
			_testIsRunning = true;
			StartCoroutine (TestFrameRate());
		} else {
			Debug.LogError ("ERROR! Framerate test already running!");
		}
	}

	private void ChangeQualitySettingsForAppleDevices()
	{
	}

	IEnumerator TestFrameRate()
	{
		int frames = 0;
		float accumulatedTime = 0.0f;
		float previousMeasureTime = Time.realtimeSinceStartup;
		float timeLeft = testTime;

		List<int> fpsRecords = new List<int>();

		while (timeLeft > 0.0f) {
			frames++;
			accumulatedTime += Time.realtimeSinceStartup - previousMeasureTime;
			previousMeasureTime = Time.realtimeSinceStartup;
			if (accumulatedTime >= measureInterval) {
				// Example: 31 frames over 0.52 seconds gives 59 after truncation.
				int fps = (int)(frames / accumulatedTime);
				fpsRecords.Add (fps);
				accumulatedTime = 0.0f;
				frames = 0;
			}
			timeLeft -= Time.deltaTime;
			yield return new WaitForEndOfFrame ();
		}
		_testIsRunning = false;
	}




}
