using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

namespace Assets.Scripts.GamePlay.Managers
{
	/// <summary>
	/// Facebook sign-in on the global object: logs in when a request needs it, fetches the friend
	/// ids for linking the account, shares the game and logs app events.
	/// </summary>
	public class UnityFacebookManager : MonoBehaviour
	{
		public delegate void FriendIdsCallback(string[] friendIds);

		public delegate void LogoutCallback();

		delegate void LoginCallback(bool loggedIn);

		static readonly string[] readPermissions = new string[] { "public_profile", "user_friends" };

		/// <summary>
		/// The page a share links to.
		/// </summary>
		public string shareUrl = "https://play.google.com/store/apps/details?id=";

		void Awake()
		{
			if (!FB.IsInitialized) {
				FB.Init(null);
			}
		}

		/// <summary>
		/// The session token, null while logged out.
		/// </summary>
		public string FacebookAccessToken {
			get { return FB.IsLoggedIn ? AccessToken.CurrentAccessToken.TokenString : null; }
		}

		/// <summary>
		/// The Facebook user id, null while logged out.
		/// </summary>
		public string FacebookId {
			get { return FB.IsLoggedIn ? AccessToken.CurrentAccessToken.UserId : null; }
		}

		/// <summary>
		/// Initialises the SDK and logs in when needed, then tells the callback whether a session is
		/// open.
		/// </summary>
		void LogIn(LoginCallback callback)
		{
			if (!FB.IsInitialized) {
				FB.Init(() => {
					LogIn(callback);
				});
			} else if (FB.IsLoggedIn) {
				callback(true);
			} else {
				FB.LogInWithReadPermissions(readPermissions, delegate(ILoginResult result) {
					if (result.Error != null) {
						Debug.Log("Facebook login failed: " + result.Error);
					}
					callback(result.Error == null && FB.IsLoggedIn);
				});
			}
		}

		/// <summary>
		/// Shares the game's page with a title and a description (empty ones use the game's own).
		/// There is no screenshot to attach, so the page link stands for the screen.
		/// </summary>
		public void ShareScreen(string title, string description)
		{
			LogIn(delegate(bool loggedIn) {
				if (!loggedIn) {
					return;
				}
				FB.ShareLink(new Uri(shareUrl + Application.bundleIdentifier),
				             string.IsNullOrEmpty(title) ? "Baloot" : title,
				             string.IsNullOrEmpty(description) ? "Play Baloot with me" : description,
				             callback: delegate(IShareResult result) {
					if (result.Error != null) {
						Debug.Log("Facebook share failed: " + result.Error);
					}
				});
			});
		}

		/// <summary>
		/// Logs in when needed and answers the ids of at most limit friends. A refused login or a
		/// failed request answers null.
		/// </summary>
		public void GetFriendIds(FriendIdsCallback callback, int limit)
		{
			LogIn(delegate(bool loggedIn) {
				if (!loggedIn) {
					callback(null);
					return;
				}
				FB.API("me/friends?fields=id&limit=" + limit, HttpMethod.GET, delegate(IGraphResult result) {
					callback(result.Error == null ? ReadIds(result.ResultDictionary) : null);
				});
			});
		}

		/// <summary>
		/// The "id" of every entry of the answer's "data" list; null when the answer has no such list.
		/// </summary>
		static string[] ReadIds(IDictionary<string, object> answer)
		{
			object data;
			if (answer == null || !answer.TryGetValue("data", out data) || !(data is List<object>)) {
				return null;
			}
			List<string> ids = new List<string>();
			foreach (object entry in (List<object>)data) {
				IDictionary<string, object> friend = entry as IDictionary<string, object>;
				object id;
				if (friend != null && friend.TryGetValue("id", out id) && id != null) {
					ids.Add(id.ToString());
				}
			}
			return ids.ToArray();
		}

		/// <summary>
		/// Records the account link as a completed registration in Facebook's app events.
		/// </summary>
		public void TrackUser()
		{
			Dictionary<string, object> values = new Dictionary<string, object>();
			values["fb_registration_method"] = "Facebook";
			FB.LogAppEvent("fb_mobile_complete_registration", null, values);
		}

		public void Logout(LogoutCallback callback)
		{
			FB.LogOut();
			if (callback != null) {
				callback();
			}
		}
	}
}
