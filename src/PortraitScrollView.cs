/*
 * Lists the selectable cars as scroll-view cards and reports the chosen one to GameManager as
 * activeCharacter. CreateList filters and orders the cars. ObjectAtIndex builds and caches one
 * card per index, and updates cached cards whose car has since been opened. ItemSelected writes
 * the name, or a localized locked label, into characterName, and Refresh returns to the first slot
 * and clears the locked flag on cached cards that are now open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Serializer;
using System;

public partial class PortraitScrollView : ScrollViewBehavior, ScrollViewBehavior.Listener
{

    bool _unlockedItemSelected = true;
	const bool HIDE_ACHIEVEMENT_CARS = false;
	public bool UnlockedItemSelected {
		get { return _unlockedItemSelected; }
		private set { _unlockedItemSelected = value; }
	}
	public GameObject scrollViewItemPrefab;
	public GameObject highlightImageObj;
	private List<CarBehavior> _cars = new List<CarBehavior>();
	private Dictionary<int, GameObject> _itemCache = new Dictionary<int, GameObject>();
	/// <summary>
	/// ObjectAtIndex passes whether this equals 1 when it builds each card.
	/// </summary>
	public int playerIndex = 1;
	public Text characterName;
	
	public override void CreateList()
    {
        GameManager gman = SingletonBase<GameManager>.Instance;

        // Cars with unlock type Unknown are left out of the list.
        foreach (CarBehavior c in StaticDataObjects.Cars)
        {
            if (c.unlockedBy == CarUnlockType.Unknown)
            {
                continue;
            }

            _cars.Add(c);
        }
        // Open cars come first, then cars are grouped by theme in enum order, then by id; an open
        // car of theme 3 precedes a locked car of theme 0.
        _cars.Sort((x, y) =>
        {
            bool xIsOpen = gman.PlayerData.openCarIds.Contains(x.id);
            bool yIsOpen = gman.PlayerData.openCarIds.Contains(y.id);
            if (xIsOpen && !yIsOpen)
            {
                return -1;
            }
            if (!xIsOpen && yIsOpen)
            {
                return 1;
            }
            int xTheme = (int)x.theme;
            int yTheme = (int)y.theme;
            if (xTheme != yTheme)
            {
                return xTheme - yTheme;
            }
            return x.id.CompareTo(y.id);
        });
		itemCount = _cars.Count;
		listener = this;

		CurrentItem = 0;
    }
	
	public override GameObject ObjectAtIndex(int index, bool loadIfNotInCache)
	{	
		GameObject go;
		try
		{
			go = _itemCache[index];
			CarSelectionScrollViewItem item = go.GetComponent<CarSelectionScrollViewItem>();
			// A cached card made while its car was locked gets its info button hidden and its
			// image tinted back to white once the car appears in openCarIds; Refresh is what
			// clears isLocked itself.
			if (item.isLocked && SingletonBase<GameManager>.Instance.PlayerData.openCarIds.Contains(item.objectId))
			{
				item.infobuttonObj.SetActive(false);
				
				item.imageObj.GetComponent<Image>().color = Color.white;
			}
			

		}
		catch (KeyNotFoundException)
		{
			go = null;
		}
		// Only a missing key reaches here with go null; the new card is then cached under its
		// index.
		if (go == null && loadIfNotInCache)
		{
			go = CreateCarScrollViewItem(playerIndex == 1, _cars[index]);
			_itemCache[index] = go;
		}
		return go;
	}

	public override void ObjectHidden(GameObject item)
	{
	}

	private GameObject CreateScrollViewItem(string name, Sprite[] sprites, bool hasButton, int objectId, bool isBlue)
	{
		GameObject item = GameObject.Instantiate(scrollViewItemPrefab);
		CarSelectionScrollViewItem carItem = item.GetComponent<CarSelectionScrollViewItem>();
		// The card gets its multi-sprite option only with more than one sprite, and counts as
		// locked when its id is not open; id 0 never counts as locked.
		carItem.CreateScrollViewItem(name, 
		                       sprites, 
		                       hasButton, 
		                       sprites.Length > 1, 
		                       objectId != 0 && !SingletonBase<GameManager>.Instance.PlayerData.openCarIds.Contains(objectId),
		                       Utils.ItemType.Car,
			                   isBlue
		                       );
		carItem.objectId = objectId;
		// The card's own name object is hidden; the name is shown through characterName on
		// selection instead.
		carItem.nameObj.SetActive(false);
		
		return item;
	}


	/// <summary>
	/// activeCharacter is set even for a locked car; only the label changes to the localized locked
	/// text.
	/// </summary>
	public void ItemSelected(GameObject item, ScrollViewBehavior sender)
	{
		CarSelectionScrollViewItem carItem = item.GetComponent<CarSelectionScrollViewItem>();
		characterName.text = carItem.name;
		//set locked text
		if (carItem.isLocked)
		{
			
			characterName.text = SingletonBase<LocalizationManager>.Instance.GetString("locked");
		}

		SingletonBase<GameManager>.Instance.activeCharacter = carItem.objectId;
	}
	
	void OnEnable()
    {
    }
	
	public override void ScrollUpdate()
	{
		base.ScrollUpdate();
	}

	/// <summary>
	/// Highlight, UnHighlight and ResetAnimation act on highlightImageObj only when it is assigned;
	/// ResetAnimation fires the Animator trigger named Reset.
	/// </summary>
	void Highlight()
	{
		if (highlightImageObj != null)
			highlightImageObj.SetActive(true);
	}

	void ResetAnimation()
    {
		if (highlightImageObj != null) {
			highlightImageObj.GetComponent<Animator> ().SetTrigger ("Reset");
		}
    }
	
	void UnHighlight()
	{
		if (highlightImageObj != null)
			highlightImageObj.SetActive(false);
	}

	/// <summary>
	/// Returns to slot 0, then unlocks cached cards whose car is now open and sets their name text
	/// from the card's name.
	/// </summary>
	public void Refresh(){
		base.Refresh();

		//put the initial slot to zero
		CurrentItem = 0;

		foreach (GameObject car in _itemCache.Values) {
			if(car.GetComponent<CarSelectionScrollViewItem>().isLocked == true && SingletonBase<GameManager>.Instance.PlayerData.openCarIds.Contains (car.GetComponent<CarSelectionScrollViewItem>().objectId))
			{
				car.GetComponent<CarSelectionScrollViewItem>().isLocked = false;
				car.GetComponent<CarSelectionScrollViewItem>().nameObj.GetComponent<Text>().text = car.GetComponent<CarSelectionScrollViewItem>().name;
			}
		}
	}
}
