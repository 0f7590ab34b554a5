using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records each match with Everyplay while the player has replays switched on, and tags the
/// recording with what happened in it so that videos can be searched by mission.
/// </summary>
public class EveryplayManager
{
    /// <summary>
    /// Counts kept for the recording in progress; the match objects add to them.
    /// </summary>
    public class Metadata
    {
        public int wheelsLost;
        public int minesExploded;
        public int asteroidsFallen;
        public bool cowMeteors;
    }

    private const string EnabledKey = "EveryplayEnabled";

    public Metadata metadata = new Metadata();

    /// <summary>
    /// The replays setting: 1 is on, -1 off, and a missing value (0) counts as off.
    /// </summary>
    public bool IsEnabled
    {
        get { return PlayerPrefs.GetInt(EnabledKey) == 1; }
        set { PlayerPrefs.SetInt(EnabledKey, value ? 1 : -1); }
    }

    /// <summary>
    /// True once a recording has been finished, so there is a video to play.
    /// </summary>
    public bool GotVideo { get; private set; }

    /// <summary>
    /// A recording spans the whole match: the call made at each new round is ignored while one is
    /// running.
    /// </summary>
    public void StartRecording()
    {
        if (!IsEnabled || !Everyplay.IsRecordingSupported() || Everyplay.IsRecording())
        {
            return;
        }
        metadata = new Metadata();
        Everyplay.StartRecording();
    }

    public void PauseRecording(bool pause)
    {
        if (!Everyplay.IsRecording())
        {
            return;
        }
        if (pause)
        {
            Everyplay.PauseRecording();
        }
        else
        {
            Everyplay.ResumeRecording();
        }
    }

    public void StopRecording()
    {
        if (!Everyplay.IsRecording())
        {
            return;
        }
        Everyplay.SetMetadata(MetadataForVideo());
        Everyplay.StopRecording();
        GotVideo = true;
    }

    /// <summary>
    /// The match may still be recording when its replay is asked for, so that recording is
    /// finished first.
    /// </summary>
    public void PlayLastRecording()
    {
        StopRecording();
        if (GotVideo)
        {
            Everyplay.PlayLastRecording();
        }
    }

    /// <summary>
    /// The video searches filter on metadata.missionId and metadata.missionCompleted.
    /// </summary>
    private Dictionary<string, object> MetadataForVideo()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["wheelsLost"] = metadata.wheelsLost;
        data["minesExploded"] = metadata.minesExploded;
        data["asteroidsFallen"] = metadata.asteroidsFallen;
        data["cowMeteors"] = metadata.cowMeteors;
        Serializer.Mission mission = GameManager.Instance.currentMission;
        if (mission != null && mission.active)
        {
            data["missionId"] = mission.id;
            data["missionCompleted"] = mission.completed ? "true" : "false";
        }
        return data;
    }
}
