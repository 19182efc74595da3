using System.Collections.Generic;

/// <summary>
/// Orders cards. Built with instance() or instance(trump) it sorts a hand for display: suits in
/// enum order, the strongest card of a suit first. Built with instance(trump, asked) it ranks the
/// cards of a trick: Compare(a, b) > 0 when a takes the trick over b.
/// </summary>
public class CardComparator : IComparer<CardModel>
{
    private CardColor trumpColor;
    private CardColor askedColor;
    private bool trick;

    private CardComparator(CardColor trumpColor, CardColor askedColor, bool trick)
    {
        this.trumpColor = trumpColor;
        this.askedColor = askedColor;
        this.trick = trick;
    }

    public static CardComparator instance()
    {
        return new CardComparator(CardColor.NONE, CardColor.NONE, false);
    }

    public static CardComparator instance(CardColor trumpColor)
    {
        return new CardComparator(trumpColor, CardColor.NONE, false);
    }

    public static CardComparator instance(CardColor trumpColor, CardColor askedColor)
    {
        return new CardComparator(trumpColor, askedColor, true);
    }

    /// <summary>
    /// A missing card (null) loses to any card. In a trick a trump beats any other card, then a
    /// card of the asked colour beats the rest; two cards that can win neither (other suits)
    /// compare equal.
    /// </summary>
    public int Compare(CardModel a, CardModel b)
    {
        if (a == null || b == null)
            return (a == null ? 0 : 1) - (b == null ? 0 : 1);
        if (!trick)
        {
            if (a.color != b.color)
                return a.color - b.color;
            return b.compareTo(a, trumpColor);
        }
        return TrickRank(a) - TrickRank(b);
    }

    /// <summary>
    /// 0 for a card that cannot win the trick, else 1 plus its strength (trumps above the rest).
    /// </summary>
    private int TrickRank(CardModel card)
    {
        if (card.color != trumpColor && card.color != askedColor)
            return 0;
        return 1 + card.getStrength(trumpColor);
    }
}
