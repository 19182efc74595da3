// Stand-in for the Facebook SDK for Unity (Facebook.Unity; the sign-in service): it logs in as the
// profile named by the environment variable GAME_FACEBOOK ("id" or "id:friendId,friendId") and
// refuses every login while that is unset. Answers come on a later frame; what is asked is printed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public enum HttpMethod { GET }

    /// <summary>The session of the logged-in profile.</summary>
    public sealed class AccessToken
    {
        /// <summary>Null while logged out.</summary>
        public static AccessToken CurrentAccessToken { get; private set; }

        /// <summary>Stable for a profile ("fb-token-" + id), so two devices of one profile hold the same token.</summary>
        public string TokenString { get; }
        public string UserId { get; }
        internal IReadOnlyList<string> FriendIds { get; }

        AccessToken(string userId, IReadOnlyList<string> friendIds)
        {
            UserId = userId;
            TokenString = "fb-token-" + userId;
            FriendIds = friendIds;
        }

        /// <summary>The profile GAME_FACEBOOK names, or null when it is unset or blank.</summary>
        internal static AccessToken FromEnvironment()
        {
            var profile = Environment.GetEnvironmentVariable("GAME_FACEBOOK");
            if (string.IsNullOrWhiteSpace(profile)) return null;
            var parts = profile.Split(':', 2);
            var id = parts[0].Trim();
            if (id.Length == 0) return null;
            var friends = parts.Length > 1
                ? parts[1].Split(',').Select(f => f.Trim()).Where(f => f.Length > 0).ToList()
                : new List<string>();
            return new AccessToken(id, friends);
        }

        internal static void Set(AccessToken token) { CurrentAccessToken = token; }
    }

    public interface IResult
    {
        /// <summary>Null on success.</summary>
        string Error { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
        /// <summary>The parsed answer: "data" is a list of objects, each a dictionary with an "id".</summary>
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface IShareResult : IResult { }

    class Result : ILoginResult, IGraphResult, IShareResult
    {
        public string Error { get; set; }
        public AccessToken AccessToken { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        /// <summary>The SDK is ready on a later frame; then the callback runs.</summary>
        public static void Init(Action onInitComplete)
        {
            Console.WriteLine("Facebook: init");
            Engine.Post(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        /// <summary>Logs in as the GAME_FACEBOOK profile; refused (an Error) when it is unset or the SDK is not initialised.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Console.WriteLine("Facebook: log in asking for " + string.Join(", ", permissions ?? Enumerable.Empty<string>()));
            Engine.Post(() =>
            {
                var result = new Result();
                var token = IsInitialized ? AccessToken.FromEnvironment() : null;
                if (!IsInitialized)
                    result.Error = "The SDK is not initialised";
                else if (token == null)
                    result.Error = "Login refused";
                else
                {
                    AccessToken.Set(token);
                    result.AccessToken = token;
                }
                Console.WriteLine(result.Error == null ? "Facebook: logged in as " + token.UserId : "Facebook: " + result.Error);
                callback?.Invoke(result);
            });
        }

        public static void LogOut()
        {
            Console.WriteLine("Facebook: log out");
            AccessToken.Set(null);
        }

        /// <summary>
        /// A Graph request. Only "me/friends" (with an optional "limit" parameter) is answered:
        /// {"data": [{"id": friendId}, ...]} from the profile's friends. Anything else, or no login,
        /// answers an Error.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Console.WriteLine("Facebook: " + method + " " + query);
            var token = AccessToken.CurrentAccessToken;
            Engine.Post(() =>
            {
                var result = new Result();
                var q = (query ?? "").TrimStart('/').Split('?', 2);
                if (token == null || token != AccessToken.CurrentAccessToken)
                    result.Error = "Not logged in";
                else if (method != HttpMethod.GET || q[0] != "me/friends")
                    result.Error = "Unsupported request " + query;
                else
                {
                    int limit = int.MaxValue;
                    if (q.Length > 1)
                        foreach (var pair in q[1].Split('&'))
                        {
                            var kv = pair.Split('=', 2);
                            if (kv[0] == "limit" && kv.Length > 1 && int.TryParse(kv[1], out var n) && n >= 0) limit = n;
                        }
                    var data = token.FriendIds.Take(limit)
                        .Select(id => (object)new Dictionary<string, object> { ["id"] = id }).ToList();
                    result.ResultDictionary = new Dictionary<string, object> { ["data"] = data };
                }
                if (result.Error != null) Console.WriteLine("Facebook: " + result.Error);
                callback?.Invoke(result);
            });
        }

        /// <summary>Posts a link with a title and description to the logged-in profile's feed; an Error when logged out.</summary>
        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, FacebookDelegate<IShareResult> callback)
        {
            var result = new Result();
            if (!IsLoggedIn)
                result.Error = "Not logged in";
            Console.WriteLine(result.Error == null
                ? "Facebook: " + AccessToken.CurrentAccessToken.UserId + " shares " + contentURL + " \"" + contentTitle + "\" \"" + contentDescription + "\""
                : "Facebook: share refused: " + result.Error);
            Engine.Post(() => callback?.Invoke(result));
        }

        /// <summary>An app event for Facebook's analytics; printed.</summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            var values = parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
            Console.WriteLine("Facebook: app event " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : "") + " {" + values + "}");
        }
    }
}
