// Stand-in for the Unity engine's services (UnityEngine.Social, UnityEngine.Analytics,
// UnityEngine.Advertisements): plain stand-ins that print what they are asked; an ad is always
// ready and finishes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            /// <summary>Succeeds; the callback runs on a later frame.</summary>
            public void Authenticate(Action<bool> callback)
            {
                Console.WriteLine("Social: authenticate");
                Engine.Post(() => { authenticated = true; if (callback != null) callback(true); });
            }
        }

        public static ILocalUser localUser { get; } = new LocalUser();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Console.WriteLine("Social: report score " + score + " to " + board);
            if (callback != null) callback(true);
        }

        public static void ShowLeaderboardUI() { Console.WriteLine("Social: show leaderboard"); }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var values = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            Console.WriteLine("Analytics: " + customEventName + " {" + values + "}");
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Advertisements
{
    /// <summary>
    /// Unity Ads also has Failed and Skipped results; here every shown ad ends Finished.
    /// </summary>
    public enum ShowResult { Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>
        /// testMode is ignored and only the game id is printed, whereas Unity Ads initializes its
        /// service for that game.
        /// </summary>
        public static void Initialize(string gameId, bool testMode) { Console.WriteLine("Advertisement: initialize " + gameId); }
        public static bool IsReady() => true;
        public static bool IsReady(string placementId) => true;
        public static void Show() { Show(null, null); }

        /// <summary>Prints the ad; the callback gets Finished on a later frame.</summary>
        public static void Show(string placementId, ShowOptions options)
        {
            Console.WriteLine("Advertisement: show " + (placementId ?? "video"));
            if (options != null && options.resultCallback != null)
                Engine.Post(() => options.resultCallback(ShowResult.Finished));
        }
    }
}
