using System;
using UnityEngine;

namespace Assets.Scripts.GamePlay.Managers
{
	/// <summary>
	/// The platform's social leaderboard, on the global object: the player's elo is reported to it
	/// and its own screen can be opened. The local user is signed in first when needed.
	/// </summary>
	public class LeaderboardsManager : MonoBehaviour
	{
		public string eloLeaderboardId = "elo";

		/// <summary>
		/// Runs the action once the local user is signed in; a refused sign-in drops it.
		/// </summary>
		void WhenAuthenticated(Action action)
		{
			if (Social.localUser.authenticated) {
				action();
				return;
			}
			Social.localUser.Authenticate((bool success) => {
				if (success) {
					action();
				} else {
					Debug.Log("Leaderboard sign-in failed");
				}
			});
		}

		public void SubmitElo(int elo)
		{
			WhenAuthenticated(() => {
				Social.ReportScore(elo, eloLeaderboardId, (bool success) => {
					Debug.Log("Elo " + elo + (success ? " submitted" : " not submitted"));
				});
			});
		}

		public void ShowLeaderboards()
		{
			WhenAuthenticated(() => {
				Social.ShowLeaderboardUI();
			});
		}
	}
}
