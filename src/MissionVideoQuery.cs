/*
 * Requests mission replay videos from the EveryplayVideoFetcher on the same object and enables the
 * listed components once a load completes. The mission overload picks a sort order, partly at
 * random. The id overload builds the filter text and passes it with 20, 0 and the sort order to
 * the fetcher.
 */
using System.Text;
using UnityEngine;

public class MissionVideoQuery : MonoBehaviour {
	public MonoBehaviour[] componentsToActivate;
    public AnimationCurve viralityRatio;       // beginning of new mission->end of mission
    EveryplayVideoFetcher _fetcher;
	void Start () {
	}

    void OnEnable() {
		if(_fetcher == null) {
			_fetcher = GetComponent<EveryplayVideoFetcher>();	
		}
        _fetcher.LoadComplete += LoadComplete;
    }

    void OnDisable() {
        if(_fetcher != null) _fetcher.LoadComplete -= LoadComplete;
    }

    public void GetVideoForMission(Serializer.Mission mission) {
		if(mission == null) return;

		// Ids of 20000 and above get a sort order chosen at random, weighted by the curve at the
		// elapsed fraction of the day; every other mission sorts newest first.
		bool recent = mission.id >= 20000;
		bool likes;
		if(recent) {
            var now = GameManager.Instance.GetServerOrDeviceTime();
            var midnight = now.Date.AddDays(1);
            var timeLeft = midnight - now;
            // Example: at 18:00, 21600 seconds remain, so timePercentage is 0.25 and the curve is
            // read at 0.75.
            System.Int64 secondsLeft = timeLeft.Ticks / System.TimeSpan.TicksPerSecond;
            const long TotalSeconds = 24*60*60; // 1 day
            float timePercentage = (float) secondsLeft / TotalSeconds;
            float recentRatio = viralityRatio.Evaluate(1 - timePercentage);
            // With probability recentRatio the order is not newest first; a second draw against
            // the same ratio then picks views, and otherwise likes.
            if(Random.Range(0f, 1f) < recentRatio) {
                recent = false;
                if(Random.Range(0f, 1f) < recentRatio) {
                   likes = false;
                } else {
                    likes = true;
                }
            } else {
                recent = true;
                likes = false;
            }
		} else {
			recent = true;
			likes = false;
        }
		GetVideoForMission(mission.id, mission.gameMode == Utils.GameMode.Koth, recent: recent, likes: likes);
    }

    public void GetVideoForMission(int missionId, bool kothMission, bool recent = true, bool likes = false, int requireCompleted = 0) {
        // Only values below -1 are replaced: King of the Hill missions then require completed
        // videos, and other missions require none.
        if(requireCompleted < -1) {
            requireCompleted = kothMission ? 1 : 0;
        }
        

        StringBuilder sb = new StringBuilder();
        sb.Append("filter={");

        sb.Append("\"metadata.missionId\":");
        sb.Append(missionId);

        // Example: id 5 with requireCompleted 1 gives
        // filter={"metadata.missionId":5,"metadata.missionCompleted":"true"}.
        if(requireCompleted == 1) {
            sb.Append(",");
            sb.Append("\"metadata.missionCompleted\":\"true\"");   
        } else if(requireCompleted == -1) {
            sb.Append(",");
            sb.Append("\"metadata.missionCompleted\":\"false\"");   
        }
        
        sb.Append("}");

        string filter = sb.ToString();
        

        // recent takes priority over likes; with neither set, the sort is by views.
        string type;
        if(recent) {
            type = "created_at:desc";
        } else if(likes) {
            type = "likes_count:desc";
        } else {
            type = "views:desc";
        }
        _fetcher.FetchVideoWithQuery(filter, 20, 0, type);
    }

    void LoadComplete(EveryplayVideoFetcher fetcher) {
        if(componentsToActivate != null) foreach(MonoBehaviour monoBehav in componentsToActivate) monoBehav.enabled = true;
    }

}
