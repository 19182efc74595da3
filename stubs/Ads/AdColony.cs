// Stand-in for the AdColony SDK (rewarded video ads): a zone named in Configure is always ready,
// and a shown video always finishes, on a later frame, with its reward granted. What is asked is
// printed.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AdColony
{
    static readonly HashSet<string> zones = new HashSet<string>();

    /// <summary>Called with the outcome of each rewarded video (true: watched to the end).</summary>
    public static Action<bool> OnV4VCResult;

    public static void Configure(string appVersion, string appId, params string[] zoneIds)
    {
        Console.WriteLine("AdColony: configure " + appId + " " + appVersion + " zones " + string.Join(", ", zoneIds));
        zones.UnionWith(zoneIds);
    }

    /// <summary>Whether a rewarded video can be shown in the zone: always, once the zone is configured.</summary>
    public static bool IsV4VCAvailable(string zoneId) => zones.Contains(zoneId);

    /// <summary>Shows a rewarded video; OnV4VCResult(true) on a later frame. False when the zone is not configured.</summary>
    public static bool ShowV4VC(bool popup, string zoneId)
    {
        if (!IsV4VCAvailable(zoneId))
        {
            Console.WriteLine("AdColony: no video for zone " + zoneId);
            return false;
        }
        Console.WriteLine("AdColony: show rewarded video in zone " + zoneId);
        var result = OnV4VCResult;
        Engine.Post(() =>
        {
            Console.WriteLine("AdColony: rewarded video finished");
            result?.Invoke(true);
        });
        return true;
    }
}
