/*
 * Describes a replay-video query and turns it into a URL query string, and also holds the data of
 * one fetched video. Callers fill a ReplayVideoRequest, often through RequestWithAction, then call
 * QueryString. QueryString pulls in FilterString, RangeString and SortString and joins their
 * pieces with '&'. FilterString builds a JSON-like object from the mission, content type,
 * since-date and raw filter fields, reading the game's clock for relative dates. Nothing is
 * cached, so each call reflects the current field values.
 */
using System;
using UnityEngine;
using System.Text;
using System.ArrayExtensions;

/// <summary>
/// Plain holder for one fetched video; PromotionItem fills it when its fetch completes.
/// </summary>
public class ReplayVideo {
	public string videoURL;
	public string title;
	public string userName;
	public string userId;
	public string videoId;
	public Texture thumbImage;
}

/// <summary>
/// With default values this asks for the newest ten normal-content videos, sorted by creation time
/// descending, with no mission filter.
/// </summary>
public class ReplayVideoRequest
{
	/// <summary>
	/// Negative values leave the mission out of the filter; zero or above adds it.
	/// </summary>
	public int missionId = -1;
	public SortElement sortElement = SortElement.CreatedAt;
	public RangeElement rangeElement;
	public int limit = 10;
	public SpecialContentType specialContentType = SpecialContentType.Normal;
	public SinceDateType sinceDateType;
	/// <summary>
	/// Read by SortString for any element other than None, CreatedAt, Views or Likes.
	/// </summary>
	public string customSortElement;
	/// <summary>
	/// Only read when sinceDateType is Custom; only its year, month and day are written.
	/// </summary>
	public DateTime customSinceDate;
	public bool sortAscending;
	/// <summary>
	/// Added to the query only when greater than zero.
	/// </summary>
	public int offset;
	/// <summary>
	/// Raw text inserted as is inside the filter braces after the built entries, so it should use
	/// the same quoted key/value style.
	/// </summary>
	public string filters;
	
	/// <summary>
	/// Returns 'field:direction'; for example, Likes with sortAscending false gives
	/// 'likes_count:desc'. None returns null, so QueryString leaves the sort parameter out.
	/// </summary>
	public string SortString(){
		if(sortElement == SortElement.None){
			return null;
		}
		StringBuilder sortBuilder = new StringBuilder();
		if(sortElement == SortElement.CreatedAt){
			sortBuilder.Append("created_at");
		}
		else if(sortElement == SortElement.Views){
			sortBuilder.Append("views" );
		}
		else if(sortElement == SortElement.Likes){
			sortBuilder.Append("likes_count" );
		}
		else if(customSortElement != null){
			sortBuilder.Append(customSortElement);
		}
		sortBuilder.Append(":");
		if(sortAscending){
			sortBuilder.Append("asc");
		}
		else{
			sortBuilder.Append("desc");
		}
		return sortBuilder.ToString();
	}
	
	/// <summary>
	/// None gives null, which QueryString skips.
	/// </summary>
	public string RangeString(){
		if(rangeElement == RangeElement.Day){
			return "range=day";
		} else if(rangeElement == RangeElement.Week){
			return "range=week";
		}
		return null;
	}

    /// <summary>
    /// Creates a request with default values and lets the caller set its fields in one expression.
    /// </summary>
    public static ReplayVideoRequest RequestWithAction(Action<ReplayVideoRequest> action)
    {
        ReplayVideoRequest item = new ReplayVideoRequest();
        action(item);
        return item;
    }
	
	/// <summary>
	/// Adds entries in a fixed order (mission, content type, since date, raw filters), with 'first'
	/// placing commas only between entries, and wraps them as filter={...}. With missionId 5 and
	/// the default Normal type the result is
	/// filter={"metadata.missionId":"5","contentType":"normal"}.
	/// </summary>
	public string FilterString(){
		StringBuilder filterStrBuilder = new StringBuilder();
		bool first = true;
		if(missionId >= 0){
			filterStrBuilder.Append("\"metadata.missionId\":\"");
			filterStrBuilder.Append(missionId);
			filterStrBuilder.Append("\"");
			first = false;
		}
		
		if(specialContentType != SpecialContentType.None){
			filterStrBuilder.Append(first ? string.Empty : ",");
			filterStrBuilder.Append("\"contentType\":");
			if(specialContentType == SpecialContentType.Normal){
				filterStrBuilder.Append("\"normal\"");
			} else if(specialContentType == SpecialContentType.DeveloperWeekly){
				filterStrBuilder.Append("\"developerWeekly\"");
			} else if(specialContentType == SpecialContentType.BestReplays){
				filterStrBuilder.Append("\"bestReplays\"");
			} else {
				filterStrBuilder.Append("\"other\"");
			}
			first = false;
		}
		
		if(sinceDateType != SinceDateType.None){
			filterStrBuilder.Append(first ? string.Empty : ",");
			// Uses the game's server or device time when its time manager is available, otherwise
			// the local date; both start at midnight.
			DateTime today = (SingletonBase<GameManager>.Instance.TimeManagerAvailable()) ? SingletonBase<GameManager>.Instance.GetServerOrDeviceTime().Date : DateTime.Today;
			DateTime sinceDate = DateTime.MinValue;
			if(sinceDateType == SinceDateType.Day){
				sinceDate = today.AddDays(-1);
			} else if(sinceDateType == SinceDateType.Week){
				sinceDate = today.AddDays(-7);
			} else if(sinceDateType == SinceDateType.Month){
				sinceDate = today.AddDays(-30);
			} else {
				sinceDate = customSinceDate;
			}
			// Written as a 'greater than' bound at midnight UTC, with month and day appended as
			// plain integers.
			filterStrBuilder.Append("\"created_at\":{\"gt\":\"");
			filterStrBuilder.Append(sinceDate.Year);
			filterStrBuilder.Append("-");
			filterStrBuilder.Append(sinceDate.Month);
			filterStrBuilder.Append("-");
			filterStrBuilder.Append(sinceDate.Day);
			filterStrBuilder.Append("T00:00:00.000Z\"}");
			first = false;
		}

		if(filters != null){
			filterStrBuilder.Append(first ? string.Empty : ",");
			filterStrBuilder.Append(filters);
			first = false;
		}
		
		// No entry was added, so no filter parameter is produced at all.
		if(filterStrBuilder.Length == 0){
			return null;
		}
		
		StringBuilder filterBuilder = new StringBuilder();
		filterBuilder.Append("filter={");
		filterBuilder.Append(filterStrBuilder.ToString());
		filterBuilder.Append("}");
		
		return filterBuilder.ToString();
	}
	
	/// <summary>
	/// With default values the result is
	/// filter={"contentType":"normal"}&amp;limit=10&amp;sort=created_at:desc.
	/// </summary>
	public string QueryString(){
		StringBuilder queryBuilder = new StringBuilder();
		bool first = true;
		string filterStr = FilterString();
		if(filterStr != null){
			queryBuilder.Append(filterStr);
			first = false;
		}
		queryBuilder.Append(first ? string.Empty : "&");
		queryBuilder.Append("limit=");
		queryBuilder.Append(limit);
		// limit is always written, so every later part gets a leading '&'.
		first = false;
		string rangeStr = RangeString();
		if(rangeStr != null){
			queryBuilder.Append(first ? string.Empty : "&");
			queryBuilder.Append(rangeStr);
		}
		if(offset > 0){
			queryBuilder.Append(first ? string.Empty : "&");
			queryBuilder.Append("offset=");
			queryBuilder.Append(offset);
		}
		string sortStr = SortString();
		if(sortStr != null){
			queryBuilder.Append(first ? string.Empty : "&");
			queryBuilder.Append("sort=");
			queryBuilder.Append(sortStr);
		}

		return queryBuilder.ToString();
	}

        public enum SortElement
        {
            None,
            CreatedAt,
            Views,
            Likes,
            Custom
        }


        public enum RangeElement
        {
            None,
            Day,
            Week
        }

        public enum SpecialContentType
        {
            None,
            Normal,
            BestReplays,
            DeveloperWeekly,
            Other
        }

        /// <summary>
        /// Day, Week and Month count back 1, 7 and 30 days from today; Custom uses customSinceDate.
        /// </summary>
        public enum SinceDateType
        {
            None,
            Day,
            Week,
            Month,
            Custom
        }
}
