/*
 * Shows the device's current day of the month on this Text at start, for example "07".
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DateLabel : MonoBehaviour
{
	void Start ()
	{
		Text text = GetComponent<Text> ();
		text.text = DateTime.Now.ToString ("dd");
	}
}
