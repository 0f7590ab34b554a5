using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Looks up one Everyplay video with a query on the videos API and loads its thumbnail.
/// LoadComplete is raised when the lookup has ended, also when nothing was found: the fields are
/// then null.
/// </summary>
public class EveryplayVideoFetcher : MonoBehaviour
{
    private const string VideosUrl = "https://api.everyplay.com/videos";

    public event Action<EveryplayVideoFetcher> LoadComplete;

    public Texture Texture { get; private set; }
    public string VideoId { get; private set; }
    public string Topic { get; private set; }
    public string Username { get; private set; }
    public string UserId { get; private set; }

    /// <summary>
    /// The filter is a whole query part, e.g. filter={"metadata.missionId":5}.
    /// </summary>
    public void FetchVideoWithQuery(string filter, int limit, int offset, string sort)
    {
        FetchVideoWithFullQuery(filter + "&limit=" + limit + "&offset=" + offset + "&sort=" + sort);
    }

    /// <summary>
    /// The query is "name=value" parts joined by "&amp;", not URL-encoded; the parts are handed to
    /// the request as its parameters.
    /// </summary>
    public void FetchVideoWithFullQuery(string query)
    {
        Texture = null;
        VideoId = null;
        Topic = null;
        Username = null;
        UserId = null;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        foreach (string part in query.Split('&'))
        {
            int separator = part.IndexOf('=');
            if (separator > 0)
            {
                parameters[part.Substring(0, separator)] = part.Substring(separator + 1);
            }
        }
        Everyplay.MakeRequest("get", VideosUrl, parameters, RequestReady, RequestFailed);
    }

    /// <summary>
    /// Plays the video found, if any.
    /// </summary>
    public void PlayVideo()
    {
        if (VideoId != null)
        {
            Everyplay.PlayVideoWithURL(VideosUrl + "/" + VideoId);
        }
    }

    /// <summary>
    /// The answer is a list of videos in the order asked for; the first one is taken.
    /// </summary>
    private void RequestReady(string response)
    {
        // The answer can arrive after this object was destroyed.
        if (this == null)
        {
            return;
        }
        JSONNode videos = JSON.Parse(response);
        JSONNode video = videos == null ? null : videos[0];
        if (video == null)
        {
            OnLoadComplete();
            return;
        }
        VideoId = video["id"];
        Topic = video["title"];
        JSONNode user = video["user"];
        if (user != null)
        {
            Username = user["username"];
            UserId = user["id"];
        }
        Everyplay.LoadThumbnailFromUrl(video["thumbnail_url"], ThumbnailReady, ThumbnailFailed);
    }

    private void RequestFailed(string error)
    {
        if (this == null)
        {
            return;
        }
        Debug.Log("Everyplay video query failed: " + error);
        OnLoadComplete();
    }

    private void ThumbnailReady(Texture2D texture)
    {
        if (this == null)
        {
            return;
        }
        Texture = texture;
        OnLoadComplete();
    }

    private void ThumbnailFailed(string error)
    {
        if (this == null)
        {
            return;
        }
        Debug.Log("Everyplay thumbnail failed: " + error);
        OnLoadComplete();
    }

    private void OnLoadComplete()
    {
        if (LoadComplete != null)
        {
            LoadComplete(this);
        }
    }
}
