// Stand-in for the Everyplay Unity SDK (the static Everyplay class): nothing is captured or shown, and there is
// no network. It keeps the recording state; each finished recording becomes a video of a local table (with the
// metadata set for it), kept in Everyplay.json in the save folder so that the next start finds it, which the
// REST calls (MakeRequest) answer from. Every call made to it is recorded in Everyplay.RecordedCalls for tests
// and written to the log; the videos are in Everyplay.RecordedVideos.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class Everyplay
{
    public delegate void UploadDidCompleteDelegate(int videoId);
    public delegate void RequestReadyDelegate(string response);
    public delegate void RequestFailedDelegate(string error);
    public delegate void ThumbnailLoadReadyDelegate(Texture2D texture);
    public delegate void ThumbnailLoadFailedDelegate(string error);

    /// <summary>Raised when a shared video has been uploaded; nothing is shared here.</summary>
    public static event UploadDidCompleteDelegate UploadDidComplete;

    /// <summary>One call made to the SDK: the method name and its arguments.</summary>
    public class RecordedCall
    {
        public string Method { get; private set; }
        public object[] Arguments { get; private set; }
        internal RecordedCall(string method, object[] arguments) { Method = method; Arguments = arguments; }
        public override string ToString()
        {
            return Method + "(" + string.Join(", ", Arguments.Select(a => a == null ? "null" : a is string ? a.ToString() : JsonConvert.SerializeObject(a))) + ")";
        }
    }

    const string ApiHost = "https://api.everyplay.com";
    const string FileName = "Everyplay.json";
    static readonly List<RecordedCall> _calls = new List<RecordedCall>();
    static readonly Dictionary<string, object> _metadata = new Dictionary<string, object>();
    static List<JObject> _videos;
    static bool _recording, _paused;
    static float _recordStart, _pausedAt, _pausedTotal;

    static Everyplay() { Player.ResetHooks.Add(Clear); }

    static void Clear()
    {
        _calls.Clear(); _metadata.Clear();
        _videos = null;
        _recording = _paused = false;
    }

    /// <summary>The calls made so far (the stand-in's record for tests; cleared by Player.Reset()).</summary>
    public static IList<RecordedCall> RecordedCalls { get { return _calls.AsReadOnly(); } }

    /// <summary>The finished recordings, oldest first, as the REST calls answer them (the stand-in's local video table).</summary>
    public static IList<JObject> RecordedVideos { get { return Videos.AsReadOnly(); } }

    /// <summary>The table's file in the save folder (which a test may change between starts).</summary>
    static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

    /// <summary>The table, read from the save folder when first needed after a start.</summary>
    static List<JObject> Videos
    {
        get
        {
            if (_videos != null) return _videos;
            _videos = File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<List<JObject>>(File.ReadAllText(FilePath), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None })
                : new List<JObject>();
            return _videos;
        }
    }

    static void Record(string method, params object[] args)
    {
        var call = new RecordedCall(method, args);
        _calls.Add(call);
        Player.LogCall("Everyplay", call.ToString());
    }

    // ---- Recording ----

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
        int id = Videos.Count + 1;
        object title;
        _metadata.TryGetValue("title", out title);
        Videos.Add(new JObject
        {
            { "id", id },
            { "title", title == null ? "" : Convert.ToString(title, CultureInfo.InvariantCulture) },
            { "url", "https://everyplay.com/videos/" + id },
            { "thumbnail_url", ApiHost + "/videos/" + id + "/thumbnail" },
            { "created_at", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture) },
            { "length", Math.Round(Time.unscaledTime - _recordStart - _pausedTotal, 2) },
            { "views", 0 },
            { "likes_count", 0 },
            { "user", new JObject { { "id", 1 }, { "username", "player" } } },
            { "metadata", JObject.FromObject(_metadata) }
        });
        _metadata.Clear();
        File.WriteAllText(FilePath, JsonConvert.SerializeObject(Videos, Formatting.Indented));
    }

    /// <summary>Metadata goes to the recording being made, or when none is, to the next one; it ends with that recording.</summary>
    public static void SetMetadata(Dictionary<string, object> dict)
    {
        Record("SetMetadata", dict);
        if (dict != null) foreach (KeyValuePair<string, object> kv in dict) _metadata[kv.Key] = kv.Value;
    }

    // ---- Thumbnails ----

    /// <summary>Gives a blank texture for a local video's thumbnail address; any other address fails.</summary>
    public static void LoadThumbnailFromUrl(string url, ThumbnailLoadReadyDelegate successCallback, ThumbnailLoadFailedDelegate failedCallback)
    {
        Record("LoadThumbnailFromUrl", url);
        bool known = Videos.Any(v => (string)v["thumbnail_url"] == url);
        Player.NextFrame(() =>
        {
            if (known) { if (successCallback != null) successCallback(new Texture2D(160, 90) { name = url }); }
            else if (failedCallback != null) failedCallback("Not found: " + url);
        });
    }

    // ---- Views ----

    /// <summary>Plays the last recording (nothing is shown).</summary>
    public static void PlayLastRecording() { Record("PlayLastRecording"); }

    public static void PlayVideoWithURL(string url) { Record("PlayVideoWithURL", url); }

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
            JObject video = Videos.FirstOrDefault(v => (int)v["id"] == id);
            if (video == null) throw new Exception("Not found: " + url);
            return video.ToString(Formatting.None);
        }
        if (parts[parts.Length - 1] != "videos") throw new Exception("Not found: " + url);

        IEnumerable<JObject> videos = Videos;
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
