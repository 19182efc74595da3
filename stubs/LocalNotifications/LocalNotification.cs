// Stand-in for a local notifications plugin (the device's notification scheduler): it prints what
// is scheduled and when, keeps one notification per id (a new one replaces it) and cancels by id.
// Nothing is shown: there is no device screen.
using System;
using System.Collections.Generic;

public static class LocalNotification
{
    static readonly Dictionary<int, string> scheduled = new Dictionary<int, string>();

    /// <summary>Schedules a notification for the given time, replacing any with the same id.</summary>
    public static void Schedule(int id, DateTime fireDate, string title, string message)
    {
        var local = fireDate.Kind == DateTimeKind.Utc ? fireDate.ToLocalTime() : fireDate;
        var wait = local - DateTime.Now;
        scheduled[id] = title;
        Console.WriteLine("Notification " + id + " scheduled for " + local.ToString("yyyy-MM-dd HH:mm:ss")
            + (wait > TimeSpan.Zero ? " (in " + wait.ToString(wait.Days > 0 ? @"d\.hh\:mm\:ss" : @"hh\:mm\:ss") + ")" : " (due now)")
            + ": " + title + ": " + message);
    }

    public static void Cancel(int id)
    {
        if (scheduled.Remove(id, out var title))
            Console.WriteLine("Notification " + id + " cancelled: " + title);
    }
}
