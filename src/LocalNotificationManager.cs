using System;
using UnityEngine;

namespace Assets.Scripts.GamePlay.Managers
{
	/// <summary>
	/// Reminders scheduled on the device, on the global object: one for the next daily bonus and one
	/// per booster pack for its expiry. A new reminder of either kind replaces the earlier one.
	/// </summary>
	public class LocalNotificationManager : MonoBehaviour
	{
		const int DailyBonusId = 1;

		/// <summary>
		/// A pack's reminder id is this plus the pack id.
		/// </summary>
		const int PackIdBase = 100;

		/// <summary>
		/// A daily bonus can be claimed again this long after a claim.
		/// </summary>
		static readonly TimeSpan DailyBonusInterval = TimeSpan.FromHours(24);

		/// <summary>
		/// Called after a claim: reminds the player when the next bonus is due.
		/// </summary>
		public void RegisterDailyBonus()
		{
			LocalNotification.Schedule(DailyBonusId, DateTime.Now + DailyBonusInterval,
			                           "Daily bonus", "Your daily bonus is ready, come and claim it!");
		}

		/// <summary>
		/// Reminds the player when the pack runs out, replacing an earlier reminder for that pack. A
		/// date already past schedules nothing.
		/// </summary>
		public void RegisterPack(int packId, DateTime expiry)
		{
			LocalNotification.Cancel(PackIdBase + packId);
			DateTime now = expiry.Kind == DateTimeKind.Utc ? DateTime.UtcNow : DateTime.Now;
			if (expiry > now) {
				LocalNotification.Schedule(PackIdBase + packId, expiry,
				                           "Pack expired", "Your pack has run out, visit the store to renew it.");
			}
		}
	}
}
