/*
 * Feeds the ring of mission-pool cards. CreateList copies the game's pools into a fixed display
 * order, and ObjectAtIndex builds and caches a MissionPoolItem card per index. ItemSelected moves
 * the highlight, updates the menu title and sets CurrentPool. RefreshButtons then shows either the
 * play button or the unlock button with its price, on the MissionPoolMenu found in the scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Serializer;

public class MissionPoolRingView : RingViewBehavior, RingViewBehavior.Listener
{
	/// <summary>
	/// When set, RefreshButtons treats every pool as open; CreateList forces it off outside debug
	/// builds.
	/// </summary>
	bool ALL_POOLS_OPEN;
	public GameObject scrollViewItemPrefab;
	private Dictionary<int, GameObject> _itemCache = new Dictionary<int, GameObject>();
	private GameObject _currentObject;
	public MissionPool CurrentPool {get; private set;}
	private List<MissionPool> _pools = new List<MissionPool>();
	private MissionPoolMenu _poolMenu;

	public override void CreateList()
	{
		_pools.AddRange(SingletonBase<GameManager>.Instance.MissionPools);
		// Pools are ordered by their position in this list, and visibleItemCount equals itemCount,
		// so every pool has a place on the ring.
		_pools.Sort(new PredefinedSorter(new List<MissionPoolType>{ MissionPoolType.Classic, MissionPoolType.Dinosaurs, MissionPoolType.Aliens, MissionPoolType.Halloween, MissionPoolType.Christmas, MissionPoolType.Motordrome }));
		itemCount = _pools.Count;
		visibleItemCount = itemCount;
		listener = this;
		if (!Debug.isDebugBuild) ALL_POOLS_OPEN = false;

		// Found once here; ItemSelected and RefreshButtons rely on a MissionPoolMenu existing in
		// the scene.
		_poolMenu = FindObjectOfType<MissionPoolMenu>();
	}

	class PredefinedSorter : IComparer<MissionPool>
	{
		IList<MissionPoolType> orderList;
		
		public PredefinedSorter(IList<MissionPoolType> otherList)
		{
			orderList = otherList;
		}
		/// <summary>
		/// Types missing from orderList get index -1 and sort before all listed ones. Classic (0)
		/// against Aliens (2) gives -2, so Classic comes first.
		/// </summary>
		public int Compare(MissionPool a, MissionPool b)
		{
			// turn the predefined index of categories into comparison number
			return orderList.IndexOf(a.id) - orderList.IndexOf(b.id);
		}
	}


	/// <summary>
	/// A missing key is caught and treated like an uncached slot; cards are created only when
	/// loadIfNotInCache is set, then kept for later calls.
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
			_itemCache[index] = go;
		}
		return go;
	}
	
	public override void ObjectHidden(GameObject item)
	{	
	}
		
	private GameObject CreateMissionItem(int index)
	{
		MissionPool pool = _pools[index];
		GameObject item;
		// A pool can name its own prefab under Resources; otherwise the shared prefab is used.
		if (pool.scrollViewItemPrefabName != null)
		{
			item = (GameObject)GameObject.Instantiate(Resources.Load(pool.scrollViewItemPrefabName));
		}
		else
		{
			item = GameObject.Instantiate(scrollViewItemPrefab);
		}
		MissionPoolItem mpi = item.GetComponent<MissionPoolItem>();
		mpi.id = index;
		mpi.pool = pool;
		if (mpi.nameText != null)
		{
			mpi.nameText.text = SingletonBase<LocalizationManager>.Instance.GetString(pool.nameKey);
		}
		return item;
	}
	
	public void ItemSelected(GameObject item, RingViewBehavior sender)
	{
		// Reselecting the same card does nothing, so the title and buttons are refreshed only on a
		// change.
		if (item == _currentObject)
			return;
		
		if (_currentObject != null)
		{
			_currentObject.GetComponent<MissionPoolItem>().highlight(false);
		}
		
		MissionPoolItem poolItem = item.GetComponent<MissionPoolItem>();
		poolItem.highlight(true);
		
		_currentObject = item;
		CurrentPool = poolItem.pool;

		_poolMenu.titleText.text = SingletonBase<LocalizationManager>.Instance.GetString(CurrentPool.nameKey);

		RefreshButtons(CurrentPool);
	}

	public void RefreshButtons(MissionPool pool)
	{
		if (pool.lockOpened  || ALL_POOLS_OPEN)
		{
			_poolMenu.playButton.gameObject.SetActive(true);
			_poolMenu.playButton.interactable = true;
			_poolMenu.lockedInfo.SetActive(false);
			_poolMenu.unlockButton.gameObject.SetActive(false);
		}
		else
		{
			_poolMenu.unlockButton.gameObject.SetActive(true);
			_poolMenu.unlockButtonPriceLabel.text = pool.unlockPrice.ToString();
			// lockedInfo stays hidden in both branches.
			_poolMenu.lockedInfo.SetActive(false);
			_poolMenu.playButton.gameObject.SetActive(false);
			_poolMenu.playButton.interactable = false;
		}
	}

	public override void AfterStart()
	{
		// _previousItem is reset to -1, an index no card has, before the first pool is selected.
		_previousItem = -1;
		CurrentItem = 0;
	}
}
