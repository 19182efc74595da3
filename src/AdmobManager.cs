using System;
using System.Collections;
using UnityEngine;
using GoogleMobileAds.Api;

namespace Assets.Scripts.GamePlay.Managers
{
	/// <summary>
	/// Interstitial ads through AdMob, on the global object. One ad is kept loaded; a closed one is
	/// replaced by a new load.
	/// </summary>
	public class AdmobManager : MonoBehaviour
	{
		public string interstitialAdUnitId = "interstitial";

		InterstitialAd interstitial;

		/// <summary>
		/// Holds the one pending wait, so a new request can cancel the earlier one.
		/// </summary>
		IEnumerator showAdEnum;

		void Awake()
		{
			interstitial = new InterstitialAd(interstitialAdUnitId);
			interstitial.OnAdClosed += OnAdClosed;
			interstitial.LoadAd();
		}

		void OnAdClosed(object sender, EventArgs args)
		{
			interstitial.LoadAd();
		}

		public void ShowAd()
		{
			Debug.Log("Admob ad ready " + interstitial.IsLoaded());

			// A new request replaces any waiting one.
			if (showAdEnum != null)
			{
				StopCoroutine(showAdEnum);
			}

			StartCoroutine(showAdEnum = ShowAdWhenReady());
		}

		IEnumerator ShowAdWhenReady()
		{
			// Polls once per frame until an ad is loaded, with no timeout.
			while (!interstitial.IsLoaded())
			{
				yield return null;
			}

			interstitial.Show();
			showAdEnum = null;
		}
	}
}
