// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api; AdMob interstitial ads): a loaded
// interstitial is ready at once, and a shown one is closed by the viewer on a later frame. What is
// asked is printed.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public sealed class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        /// <summary>Raised on a later frame after Show, when the ad has been watched and closed.</summary>
        public event EventHandler<EventArgs> OnAdClosed;

        /// <summary>Loads an ad; it is ready at once.</summary>
        public void LoadAd()
        {
            Console.WriteLine("AdMob: load interstitial " + adUnitId);
            loaded = true;
        }

        public bool IsLoaded() => loaded;

        /// <summary>Shows the loaded ad (one show per load); nothing when none is loaded.</summary>
        public void Show()
        {
            if (!loaded)
            {
                Console.WriteLine("AdMob: no interstitial loaded for " + adUnitId);
                return;
            }
            loaded = false;
            Console.WriteLine("AdMob: show interstitial " + adUnitId);
            Engine.Post(() =>
            {
                Console.WriteLine("AdMob: interstitial closed");
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
