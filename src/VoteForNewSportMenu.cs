/*
 * Each button sends a "Voted" analytics event naming one of two sports. Both add the same
 * seen-guide key, then return to the main menu.
 */
using System.Collections.Generic;

public class VoteForNewSportMenu : MenuScreenBase {
	public void OnClickOption1() {
		var eventName = "Voted";
		var keyAndValues = new Dictionary<string, string>();
		keyAndValues.Add("New Sport 1", "Boxing");
		AnalyticsController.Event(eventName,null,keyAndValues);
		_gman.PlayerData.seenGuideItems.Add("BoxingBasketballVote");
		MenuHandlerScript.TransitionToNextScreen(Utils.Menus.Main);
	}

	public void OnClickOption2() {
		var eventName = "Voted";
		var keyAndValues = new Dictionary<string, string>();
		keyAndValues.Add("New Sport 1", "Basketball");
		AnalyticsController.Event(eventName,null,keyAndValues);
		_gman.PlayerData.seenGuideItems.Add("BoxingBasketballVote");
		MenuHandlerScript.TransitionToNextScreen(Utils.Menus.Main);
	}
}
