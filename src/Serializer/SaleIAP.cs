/*
 * Saved state for a sale offer: where it pops up, on which day, whether it was bought and how
 * often it was shown. The constructor picks the position and the day at random, while debug builds
 * fix position 0 and today's day. GetSaleIapPopupGameObj fills a given Popup with the offer text
 * and the chest sprite.
 */
using System;
using UnityEngine;

namespace Serializer
{
	[Serializable()]
	public class SaleIAP
	{	
		/*
		 * 0: Left in Title
		 * 1: Right in Title
		 * 2: Shown on click for Upgrades
		 */
		public int popUpPosition;
		/*
		 * 6: Tuesdays (Title)
		 * 7: Wednesdays (Upgrades)
		 * 1: Thursdays (Lost coins screen)
		 */
		public int dayOfTheWeek;
		public bool bought;
		public int timesShown;

		public SaleIAP ()
		{
			// Unity's integer Random.Range excludes the maximum, so this gives 0 or 1 and the next
			// call gives 0, 1 or 2.
			popUpPosition = UnityEngine.Random.Range (0, 2);
			int rand = UnityEngine.Random.Range (0, 3);
			if (rand == 0) {
				dayOfTheWeek = 6;
			} else if (rand == 1) {
				dayOfTheWeek = 7;
			} else {
				dayOfTheWeek = 1;
			}
			if (Debug.isDebugBuild) {
				popUpPosition = 0;
				// DayOfWeek counts Sunday as 0, so the stored value is one higher than the enum
				// value.
				dayOfTheWeek = (int)System.DateTime.Now.DayOfWeek + 1;
			}

			bought = false;
			timesShown = 0;
		}

		public bool CanBeShownAtPosition (int pos)
		{
			return false;
		}

		public Popup GetSaleIapPopupGameObj (Popup popup)
		{
			Popup.BtnDelegate cancelDelegate = new Popup.BtnDelegate (() => {
				popup.Hide ();
			});

			Popup.BtnDelegate okDelegate = new Popup.BtnDelegate (() => {
			});
			
			Sprite chest = AssetManager.Instance.GetSprite ("sale_iap_chest");

			string price = string.Empty;
			Debug.Log ("saleiap price " + price);
			popup.Init (LocalizationManager.Instance.GetString ("only_today"), string.Empty, "-50%", price, string.Empty, chest, new Vector2 (), cancelDelegate, okDelegate);
			
			return popup;
		}
	}
}
