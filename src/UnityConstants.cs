using System;
using System.Globalization;
using ArabicSupport;
using JsonOrg;

/// <summary>
/// Conversions used when sending data over the network or showing it.
/// </summary>
public static class UnityConstants
{
    /// <summary>
    /// Comma separated numbers, for example "3,-1,12".
    /// </summary>
    public static string ConvertIntArrayToString(int[] a)
    {
        return string.Join(",", Array.ConvertAll(a, i => i.ToString(CultureInfo.InvariantCulture)));
    }

    /// <summary>
    /// Inverse of ConvertIntArrayToString; an empty string gives an empty array.
    /// </summary>
    public static int[] ConvertStringToIntArray(string s)
    {
        if (string.IsNullOrEmpty(s))
            return new int[0];
        return Array.ConvertAll(s.Split(','), t => int.Parse(t, CultureInfo.InvariantCulture));
    }

    public static JsonArray ConvertStringArrayToJsonArray(string[] a)
    {
        JsonArray array = new JsonArray();
        foreach (string s in a)
        {
            array.Put(s);
        }
        return array;
    }

    /// <summary>
    /// Keys: "id", "type" (number), "relatedUser", "time" (round-trip date text) and "data" (the
    /// data object as JSON text). A missing key gives null (data) or the default.
    /// </summary>
    public static JsonObject ConvertNGuiNotificationToJsonObject(NGuiNotification n)
    {
        JsonObject json = new JsonObject().Put("type", (int)n.type).Put("time", n.time.ToString("o", CultureInfo.InvariantCulture));
        if (n.id != null)
            json.Put("id", n.id);
        if (n.relatedUser != null)
            json.Put("relatedUser", n.relatedUser);
        if (n.data != null)
            json.Put("data", n.data.ToString());
        return json;
    }

    public static NGuiNotification ConvertJsonObjectToNGuiNotification(JsonObject json)
    {
        DateTime time = json.Has("time") ? DateTime.Parse(json.GetString("time"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) : DateTime.Now;
        return new NGuiNotification(json.Has("id") ? json.GetString("id") : null,
                                    (NGuiNotification.NotiType)json.GetInt("type"),
                                    json.Has("relatedUser") ? json.GetString("relatedUser") : null,
                                    time,
                                    json.Has("data") ? new JsonObject(json.GetString("data")) : null);
    }

    /// <summary>
    /// Shapes a formatted localized text for an NGUI label, line by line.
    /// </summary>
    public static string ConvertToNGUIArabicText(string s)
    {
        if (s == null)
            return null;
        return string.Join("\n", Array.ConvertAll(s.Split('\n'), ArabicFixer.Fix));
    }
}
