using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the root Canvas of the Menu scene. It opens the screens of GameManager.initialMenuOrder,
/// moves to the next screen and back through a stack, closes popups and screens on the back key,
/// and shows popups over the screens, one at a time unless asked to stack them.
/// </summary>
public class MenuHandler : MonoBehaviour
{
	[Serializable]
	public class MenuScreenEntry
	{
		public Utils.Menus menu;
		public GameObject screen;
	}

	/// <summary>
	/// The popup object is a template kept inactive; each GetPopup hands out a copy of it.
	/// </summary>
	[Serializable]
	public class PopupEntry
	{
		public Utils.Popups popup;
		public Popup popupObject;
	}

	public List<MenuScreenEntry> screens = new List<MenuScreenEntry>();
	public List<PopupEntry> popups = new List<PopupEntry>();
	public int popupSortingOrder = 10;

	private List<Utils.Menus> _stack = new List<Utils.Menus>();

	private bool _inTransition;
	private IMenuScreen _fromScreen;
	private bool _toFinished;
	private bool _fromFinished;

	private List<PopupBase> _shownPopups = new List<PopupBase>();
	private List<Popup> _waitingPopups = new List<Popup>();
	private HashSet<PopupBase> _popupCopies = new HashSet<PopupBase>();

	private void OnEnable()
	{
		InputManager.KeyDown += OnKeyDown;
	}

	private void OnDisable()
	{
		InputManager.KeyDown -= OnKeyDown;
	}

	/// <summary>
	/// Only the last screen of the order is shown; the others wait beneath it for "back". The
	/// order is then put back to the main menu, so a later return to the menus starts there.
	/// </summary>
	private void Start()
	{
		GameManager gman = SingletonBase<GameManager>.Instance;
		foreach (Utils.Menus menu in gman.initialMenuOrder)
		{
			if (GetScreenObject(menu) == null)
			{
				Debug.LogError("MenuHandler: no screen for " + menu);
				continue;
			}
			_stack.Add(menu);
		}
		gman.initialMenuOrder = new List<Utils.Menus> { Utils.Menus.Main };

		if (_stack.Count == 0)
			_stack.Add(Utils.Menus.Main);
		Open(null, _stack[_stack.Count - 1]);
	}

	/// <summary>
	/// A screen already on the stack is gone back to, dropping the screens above it.
	/// </summary>
	public void TransitionToNextScreen(Utils.Menus toMenu)
	{
		if (_inTransition || _stack.Count == 0 || _stack[_stack.Count - 1] == toMenu)
			return;
		if (GetScreenObject(toMenu) == null)
		{
			Debug.LogError("MenuHandler: no screen for " + toMenu);
			return;
		}

		Utils.Menus fromMenu = _stack[_stack.Count - 1];
		int index = _stack.IndexOf(toMenu);
		if (index >= 0)
			_stack.RemoveRange(index + 1, _stack.Count - index - 1);
		else
			_stack.Add(toMenu);
		Open(fromMenu, toMenu);
	}

	public void TransitionToPreviousScreen()
	{
		if (_inTransition || _stack.Count < 2)
			return;

		Utils.Menus fromMenu = _stack[_stack.Count - 1];
		_stack.RemoveAt(_stack.Count - 1);
		Open(fromMenu, _stack[_stack.Count - 1]);
	}

	/// <summary>
	/// The incoming screen is activated before WillEnterMenu, because screens look up their
	/// children there; its Show animation ends in InTransitionFinished, which calls
	/// ToTransitionFinished. The outgoing screen's Hide animation ends in OutTransitionFinished.
	/// </summary>
	private void Open(Utils.Menus? fromMenu, Utils.Menus toMenu)
	{
		_inTransition = true;
		_toFinished = false;
		_fromScreen = fromMenu == null ? null : GetScreen(fromMenu.Value);
		_fromFinished = _fromScreen == null;
		if (_fromScreen != null)
			_fromScreen.Hide();

		GameObject toObject = GetScreenObject(toMenu);
		toObject.SetActive(true);
		IMenuScreen toScreen = toObject.GetComponent<IMenuScreen>();
		toScreen.WillEnterMenu();
		toScreen.Show();
	}

	public void ToTransitionFinished()
	{
		_toFinished = true;
		EndTransitionIfDone();
	}

	public void FromTransitionFinished()
	{
		if (_fromFinished)
			return;
		_fromFinished = true;
		_fromScreen.DidExitMenu();
		_fromScreen = null;
		EndTransitionIfDone();
	}

	private void EndTransitionIfDone()
	{
		if (_toFinished && _fromFinished)
			_inTransition = false;
	}

	public Popup GetPopup(Utils.Popups popup)
	{
		foreach (PopupEntry entry in popups)
		{
			if (entry.popup == popup)
			{
				Popup copy = Instantiate(entry.popupObject);
				copy.transform.SetParent(entry.popupObject.transform.parent, false);
				_popupCopies.Add(copy);
				return copy;
			}
		}
		Debug.LogError("MenuHandler: no popup for " + popup);
		return null;
	}

	/// <summary>
	/// While another popup is showing, the popup waits for it to close, unless overOtherPopup puts
	/// it on top at once.
	/// </summary>
	public void ShowPopup(Popup popup, bool overOtherPopup)
	{
		if (_shownPopups.Count > 0 && !overOtherPopup)
		{
			_waitingPopups.Add(popup);
			return;
		}
		Display(popup);
	}

	private void Display(Popup popup)
	{
		popup.SetSortingOrder(popupSortingOrder + _shownPopups.Count);
		_shownPopups.Add(popup);
		popup.gameObject.SetActive(true);
	}

	public void PopupDismissed(PopupBase popup)
	{
		_shownPopups.Remove(popup);
		if (_popupCopies.Remove(popup))
			Destroy(popup.gameObject);

		// Nothing new is shown while the menu scene is being torn down.
		if (_shownPopups.Count == 0 && _waitingPopups.Count > 0 && isActiveAndEnabled)
		{
			Popup next = _waitingPopups[0];
			_waitingPopups.RemoveAt(0);
			Display(next);
		}
	}

	/// <summary>
	/// The back key closes the top popup first; otherwise the screen handles it, so a screen can
	/// close its own panels before going back.
	/// </summary>
	private void OnKeyDown(InputManager.Keys key)
	{
		if (key != InputManager.Keys.AndroidBackButton)
			return;

		if (_shownPopups.Count > 0)
		{
			_shownPopups[_shownPopups.Count - 1].Hide();
			return;
		}
		if (_inTransition || _stack.Count == 0)
			return;

		GetScreenObject(_stack[_stack.Count - 1]).SendMessage("OnAppleTVBackButtonClick");
	}

	private GameObject GetScreenObject(Utils.Menus menu)
	{
		foreach (MenuScreenEntry entry in screens)
		{
			if (entry.menu == menu)
				return entry.screen;
		}
		return null;
	}

	private IMenuScreen GetScreen(Utils.Menus menu)
	{
		return GetScreenObject(menu).GetComponent<IMenuScreen>();
	}
}
