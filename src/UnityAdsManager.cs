/*
 * Wraps Unity Ads, initializing with the Android game id on Awake and showing either a plain or a
 * rewarded ad once it is ready. Both kinds share one coroutine field, so a new request stops a
 * pending one and only the latest is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsManager : MonoBehaviour {

    public string iosGameId;
    public string androidGameId;

    /// <summary>
    /// The coroutine still waiting for an ad; null when none is pending.
    /// </summary>
    IEnumerator showAdEnum;

    private void Awake()
    {
        
        Advertisement.Initialize(androidGameId, false);
    }

    public void ShowAd()
    {
        Debug.Log("Ad ready " + Advertisement.IsReady());

        if (showAdEnum != null)
        {
            StopCoroutine(showAdEnum);
        }

        StartCoroutine(showAdEnum = ShowAdWhenReady());
    }

    IEnumerator ShowAdWhenReady()
    {
        while (!Advertisement.IsReady())
        {
            // Checks readiness again on the next frame.
            yield return null;
        }

        Advertisement.Show();
        showAdEnum = null;
    }

    public delegate void SuccessCallback(bool success);

    public void ShowRewardedAd(SuccessCallback successCallback)
    {
        Debug.Log("Ad ready " + Advertisement.IsReady());

        if (showAdEnum != null)
        {
            StopCoroutine(showAdEnum);
        }

        StartCoroutine(showAdEnum = ShowRewardedAdWhenReady(successCallback));
    }

    IEnumerator ShowRewardedAdWhenReady(SuccessCallback successCallback)
    {
        while (!Advertisement.IsReady("rewardedVideo"))
        {
            yield return null;
        }

        var options = new ShowOptions
        {
            resultCallback = result =>
            {
                if (successCallback != null)
                {
                    // Reports true only when the ad played to the end.
                    successCallback(result == ShowResult.Finished);
                }
            }
        };

        Advertisement.Show("rewardedVideo", options);
        // Cleared so a later request does not stop a coroutine that has already finished.
        showAdEnum = null;
    }
}
