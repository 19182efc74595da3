using System.Collections.Generic;

/// <summary>
/// Puts cards into project order: suits together, each suit ascending by sequence value, so that
/// a run of one suit lies in adjacent places.
/// </summary>
public class ProjectCardComparator : IComparer<CardModel>
{
    public static ProjectCardComparator instance()
    {
        return new ProjectCardComparator();
    }

    /// <summary>
    /// Place in a sequence: 7, 8, 9, 10, J, Q, K, A give 0 to 7.
    /// </summary>
    public static int GetProjectValue(CardValue value)
    {
        return (int)value;
    }

    public int Compare(CardModel a, CardModel b)
    {
        if (a.color != b.color)
            return a.color - b.color;
        return GetProjectValue(a.value) - GetProjectValue(b.value);
    }
}
