/// <summary>
/// A menu screen as the MenuHandler and promotion buttons drive it; MenuScreenBase implements it.
/// </summary>
public interface IMenuScreen
{
	void WillEnterMenu();
	void Show();
	void DidEnterMenu();
	void Hide();
	void DidExitMenu();
	void TransitionToNextScreen(Utils.Menus toMenu);
	void TransitionToPreviousScreen();
}
