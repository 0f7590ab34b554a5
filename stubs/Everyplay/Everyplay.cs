// Stand-in for the Everyplay Unity SDK (the static Everyplay class): nothing is captured or shown, and there is
// no network. It keeps the recording state and raises the SDK's events; each finished recording becomes a video
// of a local table (with the metadata set for it), which the REST calls (MakeRequest) answer from. Every call
// made to it is recorded in Everyplay.RecordedCalls for tests; the videos are in Everyplay.RecordedVideos.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class Everyplay
{
    public delegate void WasClosedDelegate();
    public delegate void ReadyForRecordingDelegate(bool enabled);
    public delegate void RecordingStartedDelegate();
    public delegate void RecordingStoppedDelegate();
    public delegate void ThumbnailReadyAtTextureIdDelegate(int textureId, bool portrait);
    public delegate void ThumbnailTextureReadyDelegate(Texture2D texture, bool portrait);
    public delegate void UploadDidStartDelegate(int videoId);
    public delegate void UploadDidProgressDelegate(int videoId, float progress);
    public delegate void UploadDidCompleteDelegate(int videoId);
    public delegate void RequestReadyDelegate(string response);
    public delegate void RequestFailedDelegate(string error);
    public delegate void ThumbnailLoadReadyDelegate(Texture2D texture);
    public delegate void ThumbnailLoadFailedDelegate(string error);

    /// <summary>Raised when the Everyplay view (player or sharing) closes.</summary>
    public static event WasClosedDelegate WasClosed;
    /// <summary>Raised with true on the first frame after the SDK is first used: recording is available.</summary>
    public static event ReadyForRecordingDelegate ReadyForRecording;
    public static event RecordingStartedDelegate RecordingStarted;
    public static event RecordingStoppedDelegate RecordingStopped;
    public static event ThumbnailReadyAtTextureIdDelegate ThumbnailReadyAtTextureId;
    public static event ThumbnailTextureReadyDelegate ThumbnailTextureReady;
    public static event UploadDidStartDelegate UploadDidStart;
    public static event UploadDidProgressDelegate UploadDidProgress;
    public static event UploadDidCompleteDelegate UploadDidComplete;

    /// <summary>One call made to the SDK: the method name and its arguments.</summary>
    public class RecordedCall
    {
        public string Method { get; private set; }
        public object[] Arguments { get; private set; }
        internal RecordedCall(string method, object[] arguments) { Method = method; Arguments = arguments; }
        public override string ToString() { return Method + "(" + string.Join(", ", Arguments.Select(a => a == null ? "null" : a.ToString())) + ")"; }
    }

    /// <summary>A finished recording: its id, length in seconds, metadata, and whether it was shared (uploaded).</summary>
    public class LocalVideo
    {
        public int Id { get; internal set; }
        public float Length { get; internal set; }
        public DateTime CreatedAt { get; internal set; }
        public Dictionary<string, object> Metadata { get; internal set; }
        public bool Uploaded { get; internal set; }
        public string Url { get { return "https://everyplay.com/videos/" + Id; } }
        public string ThumbnailUrl { get { return "https://api.everyplay.com/videos/" + Id + "/thumbnail"; } }
    }

    const string ApiHost = "https://api.everyplay.com";
    static readonly List<RecordedCall> _calls = new List<RecordedCall>();
    static readonly List<LocalVideo> _videos = new List<LocalVideo>();
    static readonly Dictionary<string, object> _metadata = new Dictionary<string, object>();
    static bool _recording, _paused;
    static float _recordStart, _pausedAt, _pausedTotal;
    static LocalVideo _last;
    static int _thumbnailTextureId;
    static Texture2D _thumbnailTexture;

    static Everyplay()
    {
        Player.ResetHooks.Add(Clear);
        Player.NextFrame(() => { if (ReadyForRecording != null) ReadyForRecording(true); });
    }

    static void Clear()
    {
        _calls.Clear(); _videos.Clear(); _metadata.Clear();
        _recording = _paused = false;
        _last = null;
        _thumbnailTextureId = 0;
        _thumbnailTexture = null;
    }

    /// <summary>The calls made so far (the stand-in's record for tests; cleared by Player.Reset()).</summary>
    public static IList<RecordedCall> RecordedCalls { get { return _calls.AsReadOnly(); } }

    /// <summary>The finished recordings, oldest first (the stand-in's local video table).</summary>
    public static IList<LocalVideo> RecordedVideos { get { return _videos.AsReadOnly(); } }

    static void Record(string method, params object[] args) { _calls.Add(new RecordedCall(method, args)); }

    // ---- Recording ----

    public static bool IsSupported() { return true; }
    public static bool IsRecordingSupported() { return true; }
    public static bool IsRecording() { return _recording; }
    public static bool IsPaused() { return _recording && _paused; }

    public static void StartRecording()
    {
        Record("StartRecording");
        if (_recording) return;
        _recording = true;
        _paused = false;
        _recordStart = Time.unscaledTime;
        _pausedTotal = 0f;
        if (RecordingStarted != null) RecordingStarted();
    }

    public static void PauseRecording()
    {
        Record("PauseRecording");
        if (!_recording || _paused) return;
        _paused = true;
        _pausedAt = Time.unscaledTime;
    }

    public static void ResumeRecording()
    {
        Record("ResumeRecording");
        if (!_recording || !_paused) return;
        _paused = false;
        _pausedTotal += Time.unscaledTime - _pausedAt;
    }

    public static void StopRecording()
    {
        Record("StopRecording");
        if (!_recording) return;
        if (_paused) _pausedTotal += Time.unscaledTime - _pausedAt;
        _recording = _paused = false;
        _last = new LocalVideo
        {
            Id = _videos.Count + 1,
            Length = Time.unscaledTime - _recordStart - _pausedTotal,
            CreatedAt = DateTime.UtcNow,
            Metadata = new Dictionary<string, object>(_metadata)
        };
        _videos.Add(_last);
        if (RecordingStopped != null) RecordingStopped();
    }

    /// <summary>
    /// Metadata goes to the recording being made; when none is being made, to the last finished one and to the
    /// next one (values are kept until overwritten).
    /// </summary>
    public static void SetMetadata(string key, object value)
    {
        Record("SetMetadata", key, value);
        PutMetadata(key, value);
    }

    public static void SetMetadata(Dictionary<string, object> dict)
    {
        Record("SetMetadata", dict);
        if (dict != null) foreach (KeyValuePair<string, object> kv in dict) PutMetadata(kv.Key, kv.Value);
    }

    static void PutMetadata(string key, object value)
    {
        if (key == null) return;
        _metadata[key] = value;
        if (!_recording && _last != null) _last.Metadata[key] = value;
    }

    // ---- Thumbnails ----

    public static void SetThumbnailTargetTextureId(int textureId) { Record("SetThumbnailTargetTextureId", textureId); _thumbnailTextureId = textureId; }

    public static void SetThumbnailTargetTexture(Texture2D texture) { Record("SetThumbnailTargetTexture", texture); _thumbnailTexture = texture; }

    /// <summary>While recording, fills the thumbnail targets (blank) and raises their events on the next frame.</summary>
    public static void TakeThumbnail()
    {
        Record("TakeThumbnail");
        if (!_recording) return;
        int id = _thumbnailTextureId;
        Texture2D texture = _thumbnailTexture;
        Player.NextFrame(() =>
        {
            if (id != 0 && ThumbnailReadyAtTextureId != null) ThumbnailReadyAtTextureId(id, false);
            if (texture != null && ThumbnailTextureReady != null) ThumbnailTextureReady(texture, false);
        });
    }

    /// <summary>Gives a blank texture for a local video's thumbnail address; any other address fails.</summary>
    public static void LoadThumbnailFromUrl(string url, ThumbnailLoadReadyDelegate successCallback, ThumbnailLoadFailedDelegate failedCallback)
    {
        Record("LoadThumbnailFromUrl", url);
        bool known = _videos.Any(v => v.ThumbnailUrl == url);
        Player.NextFrame(() =>
        {
            if (known) { if (successCallback != null) successCallback(new Texture2D(160, 90) { name = url }); }
            else if (failedCallback != null) failedCallback("Not found: " + url);
        });
    }

    // ---- Views ----

    /// <summary>Plays the last recording (nothing is shown); the view closes on the next frame.</summary>
    public static void PlayLastRecording()
    {
        Record("PlayLastRecording");
        if (_last != null) CloseLater();
    }

    /// <summary>Shares the last recording: it is uploaded, with the upload events on the next frame, then the view closes.</summary>
    public static void ShowSharingModal()
    {
        Record("ShowSharingModal");
        LocalVideo video = _last;
        if (video == null) return;
        Player.NextFrame(() =>
        {
            if (!video.Uploaded)
            {
                if (UploadDidStart != null) UploadDidStart(video.Id);
                if (UploadDidProgress != null) UploadDidProgress(video.Id, 1f);
                video.Uploaded = true;
                if (UploadDidComplete != null) UploadDidComplete(video.Id);
            }
            if (WasClosed != null) WasClosed();
        });
    }

    public static void PlayVideoWithURL(string url)
    {
        Record("PlayVideoWithURL", url);
        CloseLater();
    }

    public static void PlayVideoWithDictionary(Dictionary<string, object> dict)
    {
        Record("PlayVideoWithDictionary", dict);
        CloseLater();
    }

    static void CloseLater() { Player.NextFrame(() => { if (WasClosed != null) WasClosed(); }); }

    // ---- REST API ----

    /// <summary>
    /// Answers GET requests for ".../videos" (a JSON list; query or data parameters filter (a JSON object whose
    /// keys are video fields or "metadata.key"), order or sort ("field:asc|desc"), limit and offset) and for
    /// ".../videos/{id}" (one video) from the local table, on the next frame. Anything else fails.
    /// </summary>
    public static void MakeRequest(string method, string url, Dictionary<string, object> data, RequestReadyDelegate readyDelegate, RequestFailedDelegate failedDelegate)
    {
        Record("MakeRequest", method, url, data);
        string response = null, error = null;
        try { response = Answer(method, url, data); }
        catch (Exception e) { error = e.Message; }
        Player.NextFrame(() =>
        {
            if (response != null) { if (readyDelegate != null) readyDelegate(response); }
            else if (failedDelegate != null) failedDelegate(error);
        });
    }

    static string Answer(string method, string url, Dictionary<string, object> data)
    {
        if (!string.Equals(method, "get", StringComparison.OrdinalIgnoreCase)) throw new Exception("Method not allowed: " + method);
        string path = url ?? "";
        if (path.StartsWith(ApiHost, StringComparison.OrdinalIgnoreCase)) path = path.Substring(ApiHost.Length);
        var args = new Dictionary<string, string>();
        int q = path.IndexOf('?');
        if (q >= 0)
        {
            foreach (string pair in path.Substring(q + 1).Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string key = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
                args[key] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            path = path.Substring(0, q);
        }
        if (data != null) foreach (KeyValuePair<string, object> kv in data) args[kv.Key] = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);

        string[] parts = path.Trim('/').Split('/');
        int id;
        if (parts.Length >= 2 && parts[parts.Length - 2] == "videos" && int.TryParse(parts[parts.Length - 1], out id))
        {
            LocalVideo video = _videos.FirstOrDefault(v => v.Id == id);
            if (video == null) throw new Exception("Not found: " + url);
            return ToJson(video).ToString(Formatting.None);
        }
        if (parts[parts.Length - 1] != "videos") throw new Exception("Not found: " + url);

        IEnumerable<JObject> videos = _videos.Select(ToJson).ToList();
        string text;
        if (args.TryGetValue("filter", out text) && text.Length > 0)
        {
            JObject filter = JObject.Parse(text);
            videos = videos.Where(v => filter.Properties().All(p => Matches(v, p.Name, p.Value))).ToList();
        }
        if (args.TryGetValue("order", out text) || args.TryGetValue("sort", out text))
        {
            string[] order = text.Split(':');
            string field = order[0];
            bool desc = order.Length > 1 && order[1] == "desc";
            // Ties (e.g. two videos made in the same second) go by id in the same direction.
            videos = desc
                ? videos.OrderByDescending(v => SortKey(v, field)).ThenByDescending(v => (int)v["id"]).ToList()
                : videos.OrderBy(v => SortKey(v, field)).ThenBy(v => (int)v["id"]).ToList();
        }
        int offset = 0, limit = int.MaxValue;
        if (args.TryGetValue("offset", out text)) int.TryParse(text, out offset);
        if (args.TryGetValue("limit", out text) && !int.TryParse(text, out limit)) limit = int.MaxValue;
        return new JArray(videos.Skip(Math.Max(0, offset)).Take(Math.Max(0, limit))).ToString(Formatting.None);
    }

    static JObject ToJson(LocalVideo v)
    {
        object title;
        v.Metadata.TryGetValue("title", out title);
        return new JObject
        {
            { "id", v.Id },
            { "title", title == null ? "" : Convert.ToString(title, CultureInfo.InvariantCulture) },
            { "url", v.Url },
            { "thumbnail_url", v.ThumbnailUrl },
            { "created_at", v.CreatedAt.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture) },
            { "length", Math.Round(v.Length, 2) },
            { "views", 0 },
            { "likes_count", 0 },
            { "user", new JObject { { "id", 1 }, { "username", "player" } } },
            { "metadata", JObject.FromObject(v.Metadata) }
        };
    }

    /// <summary>A key "a.b" names a nested field; values match when their JSON texts (strings unquoted) are equal.</summary>
    static bool Matches(JObject video, string key, JToken wanted)
    {
        JToken found = video;
        foreach (string part in key.Split('.'))
        {
            var obj = found as JObject;
            if (obj == null || !obj.TryGetValue(part, out found)) return false;
        }
        return Text(found) == Text(wanted);
    }

    static string Text(JToken t) { return t.Type == JTokenType.String ? (string)t : t.ToString(Formatting.None); }

    static IComparable SortKey(JObject video, string field)
    {
        JToken value;
        if (!video.TryGetValue(field, out value)) return 0.0;
        if (value.Type == JTokenType.Integer || value.Type == JTokenType.Float) return (double)value;
        return Text(value);
    }
}
