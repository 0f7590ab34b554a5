using UnityEngine;
using System;
using System.Collections.Generic;
using Utils;

namespace Utils
{
	public class PromotionManager  
    {
        private PromotionItem nextItem = null;

        public void Initialize()
        {
            PreloadItems();
        }

        public void PreloadItems()
        {
            foreach (PromotionItem pItem in PromotionData.PromotionItems)
            {
                pItem.Preload();
            }
        }

        public void DismissPromotionItem()
        {
            BobbleheadController bobble = UnityEngine.Object.FindObjectOfType<BobbleheadController>();
            bobble.Hide();
        }

        public bool IsNextPromotionItemAvailable()
        {
            return nextItem != null;
        }

        public void ConsumeNextPromotionItem()
        {
            nextItem = null;
        }

        public void SetupNextPromotionItem()
        {
            // An earlier pick that was never shown must not outlive the conditions it was made under.
            nextItem = null;
            int currentIndex = SingletonBase<GameManager>.Instance.PlayerData.seenPromotionItemsCount;

            int totalPriorityPoints = 0;

            PromotionItem immediateShowItem = null;
            List<PromotionItem> candidateItems = new List<PromotionItem>();

            foreach (PromotionItem item in PromotionData.PromotionItems)
            {
                //First check if item has already been shown the maximum number of times allowed
                PromotionSeenData seenPromotionData = null;
                if (SingletonBase<GameManager>.Instance.PlayerData.seenPromotionItems.ContainsKey(item.id))
                {
                    seenPromotionData = SingletonBase<GameManager>.Instance.PlayerData.seenPromotionItems[item.id];
                }

                //Set default times item has been seen
                int timesItemBeenSeen = 0;

                //Set a default value for last index item was seen
                int itemLastSeenIndex = -1;

                //Default last time item has been seen
                DateTime itemLastSeenTime = DateTime.Parse("2016-05-05");

                //If seen data is available, change default values (overriding them)
                if (seenPromotionData != null)
                {
                    timesItemBeenSeen = seenPromotionData.times;
                    itemLastSeenIndex = seenPromotionData.lastIndex;//set last index
                    itemLastSeenTime = seenPromotionData.lastDateTime;//set last date time
                }

                if (item.maxViewCount > 0 && timesItemBeenSeen >= item.maxViewCount)
                {
                    //Item has been seen too many times, skip it
                    continue;
                }


				//Check index of seen promotion items, if user just started the game
				if (currentIndex < item.minIndex) {
					//User has not seen enough games for this promotion item, skip it
					continue;
				}
				//Check how many promotions have been shown since this item
				int itemIndexDistance = currentIndex - itemLastSeenIndex - 1;
				if (itemLastSeenIndex >=0 && itemIndexDistance < item.minShowDelay) {
					continue;
				}

				//Calculate time delta
				int secondsSinceLastSeen = (int)(SingletonBase<GameManager>.Instance.GetServerOrDeviceTime() - itemLastSeenTime).TotalSeconds;

				//Check time delta
				if (secondsSinceLastSeen < item.minTimeBetweenShows) {
					//Time from last seen is not enough
					continue;
				}

                if (item.video != null)
                {
                    if (item.loadedVideo == null)
                    {
                        continue;
                    }
                }
                //Item can show
                if (item.canShow != null && !item.canShow())
                {
                    continue;
                }
				//Item can show
				if (item.priority >= 10000) {
					immediateShowItem = item;
					break;
				} else {
					candidateItems.Add (item);
					//Accumulate priority points for next phase
					totalPriorityPoints += item.priority;
				}
			}

			if (immediateShowItem != null) {
				nextItem = immediateShowItem;
				return;
			}

            int randomPoints = UnityEngine.Random.Range(1, totalPriorityPoints + 1);
            int accumulatedPriority = 0;
            for (int i = 0; i < candidateItems.Count; i++)
            {
                PromotionItem candidate = candidateItems[i];

                accumulatedPriority += candidate.priority;
                if (randomPoints <= accumulatedPriority)
                {
                    nextItem = candidate;
                    break;
                }
            }
        }

        public PromotionItem GetNextPromotionItem()
        {
			ShowItem ();
            return nextItem;
        }

		private void ShowItem()
		{
			PromotionSeenData seenData = null;
			if (SingletonBase<GameManager>.Instance.PlayerData.seenPromotionItems.ContainsKey (nextItem.id)) {
				seenData = SingletonBase<GameManager>.Instance.PlayerData.seenPromotionItems [nextItem.id];
			}

			if (seenData == null) {
				seenData = new PromotionSeenData ();
				SingletonBase<GameManager>.Instance.PlayerData.seenPromotionItems.Add (nextItem.id, seenData);
			}

			seenData.lastDateTime = SingletonBase<GameManager>.Instance.GetServerOrDeviceTime();
            seenData.lastIndex = SingletonBase<GameManager>.Instance.PlayerData.seenPromotionItemsCount++;
			seenData.times++;

			SingletonBase<GameManager>.Instance.SaveGame ();
		}
	}
}
