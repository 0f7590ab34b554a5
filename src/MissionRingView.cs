/*
 * Shows the missions of GameManager's current pool as cards on a ring, and keeps the play button
 * and the selected mission in step with the ring. CreateMissionList rebuilds the card prefab, item
 * count and ring spacing only when the current pool has changed, destroying old cards; OnEnable
 * runs it and then positions the ring. ObjectAtIndex creates cards on demand and, on every call,
 * rebinds each one to the normal or hardcore version of its mission, so flipping
 * hardcoreMissionsOn changes what cached cards show. After a completed mission,
 * SetPositionToLatestMission lands on that card and then moves on to the next one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Advertisements;

public class MissionRingView : RingViewBehavior, RingViewBehavior.Listener
{
	const bool SHOW_COMING_SOON_CARD = false;
	/// <summary>
	/// Static, so it is shared by every instance; when set, no card is locked. CreateMissionList
	/// clears it outside debug builds.
	/// </summary>
	public static bool ALL_MISSIONS_OPEN = false;
	public GameObject scrollViewItemPrefab;
	public GameObject comingSoonItemPrefab;
	private Dictionary<int, GameObject> _itemCache = new Dictionary<int, GameObject>();
	public Button playMissionButton;
	private Serializer.MissionPool _pool;
	private GameObject _currentObject;
	/// <summary>
	/// Chooses which version of each mission ObjectAtIndex binds; it is reset on a pool change and
	/// set when returning from a completed hardcore mission.
	/// </summary>
	public bool hardcoreMissionsOn;
	public CoinUpdater keyUpdater;

	public void OnEnable()
	{
		CreateMissionList();
		AfterStart();
	}

	void CreateMissionList()
	{
		// With the same pool as before, the existing cards and geometry are kept.
		if (SingletonBase<GameManager>.Instance.CurrentMissionPool == _pool)
		{
			return;
		}
		hardcoreMissionsOn = false;
		_pool = SingletonBase<GameManager>.Instance.CurrentMissionPool;
		// The card prefab is loaded by path from Resources, built from the pool's cardName.
		scrollViewItemPrefab = (GameObject)Resources.Load("Menus/Card" + _pool.cardName);
		itemCount = _pool.missions.Count;
		visibleItemCount = itemCount;
		_itemCache.Clear();
		// Old cards are destroyed and the cache cleared, so ObjectAtIndex builds every card again
		// from the new prefab.
		for(int i = transform.childCount - 1; i >= 0; i--)
		{
			Destroy(transform.GetChild(i).gameObject);
		}
		if (!Debug.isDebugBuild) ALL_MISSIONS_OPEN = false;
		// Ring spacing is the chord for one step of a full turn. With 12 missions and ringWidth
		// 1000: sin(30°) * 500 = 250 between items, a 175 spring, a scroll range of 175 to 2925,
		// and items visible within 1500.
		_distanceBetweenItems = Mathf.Sin(Mathf.PI * 2.0f / (visibleItemCount)) * (ringWidth / 2.0f);
		_springLength = _distanceBetweenItems * 0.7f;
		_fullScrollingLength = (itemCount - 1) * _distanceBetweenItems;
		_scrollMinPosition = _springLength;
		_scrollMaxPosition = _fullScrollingLength + _springLength;
		_distanceItemVisible = (visibleItemCount / 2f) * _distanceBetweenItems;
	}

	public override void AfterStart()
	{
		SetPositionToLatestMission();
	}

	public override void CreateList()
	{
		CreateMissionList();
		listener = this;
	}

	/// <summary>
	/// A newly needed card falls back to a coming-soon card when CreateMissionItem returns null.
	/// </summary>
	public override GameObject ObjectAtIndex(int index, bool loadIfNotInCache)
	{
		GameObject go;
		try
		{
			go = _itemCache[index];
		}
		catch (KeyNotFoundException)
		{
			go = null;
		}
		if (go == null && loadIfNotInCache)
		{
			go = CreateMissionItem(index);
			if (go == null)
			{
				go = CreateComingSoonCard();
			}
			_itemCache[index] = go;
		}
		// we've cached the item, but we need to update it's mission
		if (go != null && hardcoreMissionsOn)
		{
			MissionItem mItem = go.GetComponent<MissionItem>();
			mItem.mission = _pool.missions[index].hardcoreVersion;
			mItem.locked = index >= _pool.hardcoreMissionsUnlocked && !ALL_MISSIONS_OPEN;
            
            // turn on HC card and gift
			if (mItem.normalCardBase != null && mItem.hcCardBase != null){
				mItem.normalCardBase.SetActive(false);
				mItem.hcCardBase.SetActive(true);
            }
            if (mItem.hcGiftBaseSprite != null && mItem.giftBase != null)
            {
                mItem.giftBase.GetComponent<Image>().sprite = mItem.hcGiftBaseSprite;
            }
            if (mItem.hcKeyBaseSprite != null && mItem.keyBase != null)
            {
                mItem.keyBase.GetComponent<Image>().sprite = mItem.hcKeyBaseSprite;
            }
			mItem.ResetCardInfo();
		}
		else if (go != null && !hardcoreMissionsOn)
		{
			MissionItem mItem = go.GetComponent<MissionItem>();
			mItem.mission = _pool.missions[index];
			// With missionsUnlocked 3, indices 0 to 2 are playable and 3 onward are locked.
			mItem.locked = index >= _pool.missionsUnlocked && !ALL_MISSIONS_OPEN;
			
			// turn on normal card and gift
			if (mItem.normalCardBase != null && mItem.hcCardBase != null){
				mItem.normalCardBase.SetActive(true);
				mItem.hcCardBase.SetActive(false);
			}
            if (mItem.normalGiftBaseSprite != null && mItem.giftBase != null)
            {
                mItem.giftBase.GetComponent<Image>().sprite = mItem.normalGiftBaseSprite;
            }
            if (mItem.normalKeyBaseSprite != null && mItem.keyBase != null)
            {
                mItem.keyBase.GetComponent<Image>().sprite = mItem.normalKeyBaseSprite;
            }
			mItem.ResetCardInfo();
		}
		return go;
	}
	
	public override void ObjectHidden(GameObject item)
	{
	}
	
	/// <summary>
	/// The coming-soon card has no mission and is static content, so ItemSelected leaves the play
	/// button disabled for it.
	/// </summary>
	private GameObject CreateComingSoonCard()
	{
		GameObject item = GameObject.Instantiate(comingSoonItemPrefab);
		MissionItem missionItem = item.GetComponent<MissionItem>();
		missionItem.mission = null;
		missionItem.ResetCardInfo();
		missionItem.staticContent = true;
		missionItem.playMissionButton = playMissionButton;

		return item;
	}
	
	private GameObject CreateMissionItem(int index)
	{
		// Returns null for an index past the last mission.
		if (_pool.missions.Count <= index)
		{
			return null;
		}
		GameObject item = GameObject.Instantiate(scrollViewItemPrefab);
		MissionItem missionItem = item.GetComponent<MissionItem>();
		missionItem.id = index;
		missionItem.mission = _pool.missions[index];
		missionItem.locked = index >= _pool.missionsUnlocked && !ALL_MISSIONS_OPEN;
		missionItem.ResetCardInfo();
		missionItem.playMissionButton = playMissionButton;

		return item;
	}
	
	public void ItemSelected(GameObject item, RingViewBehavior sender)
	{
		if (item == _currentObject)
			return;
		
		if (_currentObject != null)
		{
			_currentObject.GetComponent<MissionItem>().Highlight(false);
		}
		
		MissionItem missionItem = item.GetComponent<MissionItem>();
		missionItem.Highlight(true);
		// The selection also becomes the game's current mission, even for a locked card; only the
		// play button state guards locked or empty cards.
		SingletonBase<GameManager>.Instance.currentMission = missionItem.mission;
		
		_currentObject = item;
		
		if (missionItem.mission != null && !missionItem.locked)
		{
			playMissionButton.interactable = true;
		} else {
			playMissionButton.interactable = false;
		}
	}
	
	private void SetPositionToLatestMission()
	{
		GameManager gman = SingletonBase<GameManager>.Instance;
		// Applies only when returning from a completed mission of this pool.
		if (gman.currentMission != null && gman.currentMission.poolId == _pool.id && gman.currentMission.completed)
		{
			// count ends at the card index of the mission, whether it matched the normal id or its
			// hardcore version; a hardcore match also switches the ring to hardcore cards.
			int count = 0;
			foreach (Serializer.Mission mission in _pool.missions)
			{
				if  (mission.id == gman.currentMission.id)
				{
					break;
				}
				else if (mission.hardcoreVersion != null && mission.hardcoreVersion.id == gman.currentMission.id)
				{
					hardcoreMissionsOn = true;
					break;
				}
				count++;
			}
			_previousItem = -1;
			CurrentItem = count;

			float waitTime = 1.5f;

			// A first completion plays the key animation from this card's key position, and
			// doubles the wait before moving on from 1.5 s to 3 s.
			if (gman.currentMission.firstCompletion) {
				GameObject item = ObjectAtIndex(count,true);

				MissionItem mi  = item.GetComponent<MissionItem>();
				
				keyUpdater.runGetAnimation(mi.key.GetComponent<RectTransform>().position);
				waitTime = 3f;
			}

			// The next card wraps to 0 after the last mission.
			int nextCount = count + 1;
			if(nextCount >= _pool.missions.Count)
				nextCount = 0;

			GoToItemAfterTime(nextCount, 0.4f, waitTime);
		}
		else
		{
			// Otherwise selects the last unlocked mission, such as index 4 when 5 are unlocked, or
			// the first card when the unlocked count exceeds the number of missions.
			int curr = _pool.missionsUnlocked - 1;
			if (_pool.missionsUnlocked > _pool.missions.Count)
			{
				curr = 0;
			}
			_previousItem = -1;
			CurrentItem = curr;
		}
	}

	/// <summary>
	/// Destroys and uncaches all cards so they are rebuilt with fresh lock state, then selects the
	/// card two before the unlocked count: with 5 unlocked, index 3.
	/// </summary>
	public void RefreshCards() {
		foreach (Transform child in transform) {
			Destroy (child.gameObject);
		}
		_itemCache.Clear ();
        _previousItem = -1;
        CurrentItem = _pool.missionsUnlocked - 2;
	}

    public void RefreshCardsWithoutMovingToBeginning()
    {
        // Clearing _currentObject means the early return in ItemSelected no longer matches the
        // current card, so reassigning the same index can rerun the selection before the play
        // button state is set below.
        _previousItem = -1;
        _currentObject = null;
        CurrentItem = CurrentItem;

        MissionItem missionItem = _currentObject.GetComponent<MissionItem>();
        if (missionItem.mission != null && !missionItem.locked)
        {
            playMissionButton.interactable = true;
        }
        else
        {
            playMissionButton.interactable = false;
        }
    }

	/// <summary>
	/// Scrolls to the last unlocked mission, index missionsUnlocked - 1.
	/// </summary>
	public void MoveToLastOpenMission() {
		GoToItem (_pool.missionsUnlocked - 1, 1f);
	}
}
