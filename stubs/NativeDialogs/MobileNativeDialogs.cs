// Stand-in for the mobile native dialogs plugin (MobileNativeDialog, MobileNativeRateUs,
// MNDialogResult): a shown dialog prints its title and message; its answer comes from the host
// through MobileNativeDialog.Answer and completes the dialog on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum MNDialogResult { YES, NO, RATED, REMIND, DECLINED }

public class MobileNativeDialog
{
    public event Action<MNDialogResult> OnComplete;

    static readonly List<MobileNativeDialog> open = new();
    static readonly Queue<MNDialogResult> kept = new();
    bool done;

    protected MobileNativeDialog() { }

    /// <summary>Constructing it shows it.</summary>
    public MobileNativeDialog(string title, string message) => Show("Dialog", title, message);

    /// <summary>
    /// The user's answer (the host's `answer` command): completes the oldest open dialog of either
    /// kind on a later frame, or is kept (in order) for the next dialogs shown. A rate-us window
    /// takes YES as RATED and NO as DECLINED.
    /// </summary>
    public static void Answer(MNDialogResult result)
    {
        if (open.Count == 0) { kept.Enqueue(result); return; }
        var dialog = open[0];
        open.RemoveAt(0);
        dialog.CompleteLater(result);
    }

    protected void Show(string kind, string title, string message)
    {
        Console.WriteLine(kind + ": " + title + "\n" + message);
        if (kept.Count > 0) CompleteLater(kept.Dequeue());
        else open.Add(this);
    }

    protected virtual MNDialogResult Map(MNDialogResult result) => result;

    void CompleteLater(MNDialogResult result) => Engine.Post(() =>
    {
        if (done) return;
        done = true;
        OnComplete?.Invoke(Map(result));
    });
}

public class MobileNativeRateUs : MobileNativeDialog
{
    readonly string title, message;

    /// <summary>Shown by Start().</summary>
    public MobileNativeRateUs(string title, string message) { this.title = title; this.message = message; }

    public void SetAppleId(string appleId) { }
    public void SetAndroidAppUrl(string url) { }
    public void Start() => Show("Rate us", title, message);

    protected override MNDialogResult Map(MNDialogResult result) =>
        result == MNDialogResult.YES ? MNDialogResult.RATED : result == MNDialogResult.NO ? MNDialogResult.DECLINED : result;
}
