using System.Collections;
using UnityEngine;

namespace Assets.Scripts.GamePlay.Managers
{
	/// <summary>
	/// Rewarded videos through AdColony, on the global object.
	/// </summary>
	public class UnityAdColonyManager : MonoBehaviour
	{
		public string appId = "app-baloot";
		public string rewardedZoneId = "rewarded-video";

		/// <summary>
		/// Holds the one pending wait, so a new request can cancel the earlier one.
		/// </summary>
		IEnumerator showAdEnum;

		void Awake()
		{
			AdColony.Configure("1.0", appId, rewardedZoneId);
		}

		public delegate void SuccessCallback(bool success);

		/// <summary>
		/// Shows a rewarded video once one is ready; the callback hears whether it was watched to the
		/// end. A request replaced by a newer one before its video starts never calls back.
		/// </summary>
		public void ShowRewardedAd(SuccessCallback successCallback)
		{
			Debug.Log("AdColony video ready " + AdColony.IsV4VCAvailable(rewardedZoneId));

			if (showAdEnum != null)
			{
				StopCoroutine(showAdEnum);
			}

			StartCoroutine(showAdEnum = ShowRewardedAdWhenReady(successCallback));
		}

		IEnumerator ShowRewardedAdWhenReady(SuccessCallback successCallback)
		{
			// Polls once per frame until a video is ready, with no timeout.
			while (!AdColony.IsV4VCAvailable(rewardedZoneId))
			{
				yield return null;
			}

			AdColony.OnV4VCResult = (bool success) => {
				if (successCallback != null)
				{
					successCallback(success);
				}
			};
			if (!AdColony.ShowV4VC(false, rewardedZoneId) && successCallback != null)
			{
				successCallback(false);
			}
			showAdEnum = null;
		}
	}
}
