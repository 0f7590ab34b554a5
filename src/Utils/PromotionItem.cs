/*
 * Describes one promotion: its texts, buttons, display rules and an optional replay video query.
 * Preload starts an asynchronous fetch through a temporary GameObject that carries a video fetcher
 * component. When the fetch completes, VideoLoadComplete copies the result into loadedVideo and
 * destroys that object. PromotionSeenData is a serializable record holding a count, an index and a
 * timestamp.
 */
using UnityEngine;
using System;



namespace Utils
{
    public class PromotionItem
    {
        public int id;
        public int minShowDelay = 2;
        public int priority = 100;
        public string[] textKeys;
        public string[] promotionItemDescriptionReplaceStrings;
        public float textTime;
        public ReplayVideoRequest video;
        public ReplayVideo loadedVideo;
        private GameObject _queryObject;
        public Func<bool> canShow;
        public Action onShow;
        public int maxViewCount;
        public int minIndex;
        public float minTimeBetweenShows;
        public string btn1TextKey;
        public string btn2TextKey;
        public Action<IMenuScreen> btn1Delegate;
        public Action<IMenuScreen> btn2Delegate;
        public bool dismissable;

        /// <summary>
        /// Creates an item with default values and lets the caller configure it in one expression.
        /// </summary>
        public static PromotionItem ItemWithAction(Action<PromotionItem> action)
        {
            PromotionItem item = new PromotionItem();
            action(item);
            return item;
        }

        /// <summary>
        /// Does nothing without a video query. Otherwise it clears the previous result and tears
        /// down any earlier query object first, so only one fetch for this item is live and an old
        /// callback cannot overwrite the new result.
        /// </summary>
        public void Preload()
        {
            if (video != null)
            {
                loadedVideo = null;
                DestroyQueryObject();
                _queryObject = null;
                _queryObject = new GameObject("VideoQuery");
                EveryplayVideoFetcher everyplayVideoFetcher = _queryObject.AddComponent<EveryplayVideoFetcher>();
                everyplayVideoFetcher.LoadComplete += VideoLoadComplete;
                everyplayVideoFetcher.FetchVideoWithFullQuery(video.QueryString());
            }
        }

        /// <summary>
        /// A result missing either the texture or the video id is ignored: loadedVideo stays null
        /// and the query object stays until the next Preload.
        /// </summary>
        private void VideoLoadComplete(EveryplayVideoFetcher fetcher)
        {
            if (fetcher.Texture == null || fetcher.VideoId == null)
            {
                return;
            }
            loadedVideo = new ReplayVideo();
            loadedVideo.thumbImage = fetcher.Texture;
            loadedVideo.title = fetcher.Topic;
            loadedVideo.userName = fetcher.Username;
            loadedVideo.userId = fetcher.UserId;
            loadedVideo.videoId = fetcher.VideoId;
            // The URL is built from a fixed videos endpoint plus the video id.
            loadedVideo.videoURL = "https://api.everyplay.com/videos/" + loadedVideo.videoId;
            DestroyQueryObject();
        }

        private void DestroyQueryObject()
        {
            if (_queryObject != null)
            {
                // The handler is removed before Destroy, which takes effect only at the end of the
                // frame, so no later completion reaches this item.
                _queryObject.GetComponent<EveryplayVideoFetcher>().LoadComplete -= VideoLoadComplete;
                UnityEngine.Object.Destroy(_queryObject);
                _queryObject = null;
            }
        }

        public void OnShow()
        {
            if (onShow != null)
            {
                onShow();
            }
        }
    }

    [Serializable]
    public class PromotionSeenData
    {
        public int times;
        public int lastIndex;
        public DateTime lastDateTime;
    }
}
