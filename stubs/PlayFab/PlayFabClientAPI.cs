// Stand-in for the PlayFab client SDK (PlayFab, PlayFab.ClientModels): there is no PlayFab server here.
// LoginWithCustomID logs in locally: the PlayFab id is a stable hash of the custom id, and the account is
// new the first time an id logs in within this process. ValidateGooglePlayPurchase is always refused.
// Answers come on the next frame, as the SDK's web requests do.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId { get; set; }
    }

    public enum PlayFabErrorCode { Unknown, Success, InvalidParams, AccountNotFound, InvalidTitleId, InvalidReceipt, NotLoggedIn }

    public class PlayFabError
    {
        public int HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;
    }

    public static class PlayFabClientAPI
    {
        static readonly HashSet<string> _accounts = new HashSet<string>();
        static string _loggedInId;

        static PlayFabClientAPI() { Player.ResetHooks.Add(() => _loggedInId = null); }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback,
            Action<PlayFabError> errorCallback)
        {
            string titleId = string.IsNullOrEmpty(request.TitleId) ? PlayFabSettings.TitleId : request.TitleId;
            PlayFabError error = null;
            if (string.IsNullOrEmpty(titleId))
                error = Error(400, "BadRequest", PlayFabErrorCode.InvalidTitleId, "Must have PlayFabSettings.TitleId set to call this method");
            else if (string.IsNullOrEmpty(request.CustomId))
                error = Error(400, "BadRequest", PlayFabErrorCode.InvalidParams, "Invalid input parameters: CustomId is required");
            else if (!_accounts.Contains(titleId + "/" + request.CustomId) && request.CreateAccount != true)
                error = Error(400, "BadRequest", PlayFabErrorCode.AccountNotFound, "User not found");
            if (error != null)
            {
                Player.NextFrame(() => { if (errorCallback != null) errorCallback(error); });
                return;
            }

            bool created = _accounts.Add(titleId + "/" + request.CustomId);
            var result = new LoginResult
            {
                PlayFabId = IdFor(titleId, request.CustomId),
                NewlyCreated = created
            };
            Player.NextFrame(() =>
            {
                _loggedInId = result.PlayFabId;
                if (resultCallback != null) resultCallback(result);
            });
        }

        /// <summary>No store server can vouch for a receipt here, so every validation is refused.</summary>
        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback,
            Action<PlayFabError> errorCallback)
        {
            PlayFabError error = _loggedInId == null
                ? Error(401, "Unauthorized", PlayFabErrorCode.NotLoggedIn, "Must be logged in to call this method")
                : Error(400, "BadRequest", PlayFabErrorCode.InvalidReceipt, "Receipt is invalid: it could not be validated with the store");
            Player.NextFrame(() => { if (errorCallback != null) errorCallback(error); });
        }

        /// <summary>A 16-digit upper-case hex id, the same for the same title and custom id in every run.</summary>
        static string IdFor(string titleId, string customId)
        {
            byte[] hash;
            using (var sha = SHA1.Create()) hash = sha.ComputeHash(Encoding.UTF8.GetBytes(titleId + "/" + customId));
            var sb = new StringBuilder();
            for (int i = 0; i < 8; i++) sb.Append(hash[i].ToString("X2"));
            return sb.ToString();
        }

        static PlayFabError Error(int code, string status, PlayFabErrorCode error, string message)
        {
            return new PlayFabError { HttpCode = code, HttpStatus = status, Error = error, ErrorMessage = message };
        }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest
    {
        public string TitleId;
        public bool? CreateAccount;
        public string CustomId;
    }

    public class LoginResult
    {
        public string PlayFabId;
        public bool NewlyCreated;
    }

    public class ValidateGooglePlayPurchaseRequest
    {
        public string ReceiptJson;
        public string Signature;
    }

    public class ValidateGooglePlayPurchaseResult { }
}
