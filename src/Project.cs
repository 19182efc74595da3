using System;
using System.Collections.Generic;

/// <summary>
/// A declared project. It keeps the very list it is given, because CardHand fills that list after
/// building the project.
/// </summary>
public class Project : IComparable<Project>
{
    public ProjectType type;
    public List<CardModel> projectCards;

    public Project(ProjectType type, List<CardModel> projectCards)
    {
        this.type = type;
        this.projectCards = projectCards;
    }

    /// <summary>
    /// Ascending: positive when this project is the higher one. The type decides first, then the
    /// highest card in sequence order (for example a Sira up to the king beats one up to the ten).
    /// Equal projects give 0, and GameNetworkController.ComparePlayerProjects then keeps the
    /// player who comes first after the dealer.
    /// </summary>
    public int CompareTo(Project other)
    {
        if (type != other.type)
            return type - other.type;
        return GetTopValue() - other.GetTopValue();
    }

    private int GetTopValue()
    {
        int top = -1;
        foreach (CardModel card in projectCards)
        {
            top = Math.Max(top, ProjectCardComparator.GetProjectValue(card.value));
        }
        return top;
    }

    /// <summary>
    /// Card points of the project: Sira 20, Fifty 50, Hundred 100, Fourhundred 400.
    /// </summary>
    public int GetScore()
    {
        switch (type)
        {
            case ProjectType.Sira:
                return 20;
            case ProjectType.Fifty:
                return 50;
            case ProjectType.Hundred:
                return 100;
            default:
                return 400;
        }
    }

    /// <summary>
    /// Arabic name, not yet shaped (the round result screen passes it to ArabicFixer.Fix).
    /// </summary>
    public override string ToString()
    {
        switch (type)
        {
            case ProjectType.Sira:
                return "سرا";
            case ProjectType.Fifty:
                return "خمسين";
            case ProjectType.Hundred:
                return "مية";
            default:
                return "أربعمية";
        }
    }
}
