/// <summary>
/// One card: its suit, its rank and the visual definition it was dealt with. Each card exists
/// once, so cards are compared by reference.
/// </summary>
public class CardModel
{
    /// <summary>
    /// Strength within a suit, weakest first: Sun and non-trump A 10 K Q J 9 8 7, trump
    /// J 9 A 10 K Q 8 7. Indexed by CardValue.
    /// </summary>
    private static readonly int[] plainOrder = { 0, 1, 2, 6, 3, 4, 5, 7 };
    private static readonly int[] trumpOrder = { 0, 1, 6, 4, 7, 2, 3, 5 };
    private static readonly int[] plainPoints = { 0, 0, 0, 10, 2, 3, 4, 11 };
    private static readonly int[] trumpPoints = { 0, 0, 14, 10, 20, 3, 4, 11 };

    public readonly CardColor color;
    public readonly CardValue value;
    public readonly CardDef def;

    public CardModel(CardColor color, CardValue value, CardDef def)
    {
        this.color = color;
        this.value = value;
        this.def = def;
    }

    public CardColor Color
    {
        get { return color; }
    }

    public CardValue Value
    {
        get { return value; }
    }

    public CardDef Def
    {
        get { return def; }
    }

    /// <summary>
    /// Strength of the card over all suits: any trump ranks above any other card; cards of two
    /// different non-trump suits are ranked by their place within their own suit.
    /// </summary>
    internal int getStrength(CardColor trumpColor)
    {
        if (color == trumpColor)
            return 8 + trumpOrder[(int)value];
        return plainOrder[(int)value];
    }

    /// <summary>
    /// Positive when this card beats the given card with this trump, negative when it is weaker,
    /// 0 for the same rank in two non-trump suits. Which suit was led is not looked at here; the
    /// trick ranking is CardComparator.instance(trump, asked).
    /// </summary>
    public int compareTo(CardModel card, CardColor trumpColor)
    {
        return getStrength(trumpColor) - card.getStrength(trumpColor);
    }

    /// <summary>
    /// Card points: trump J 20, 9 14, A 11, 10 10, K 4, Q 3, 8 and 7 nothing; other suits and Sun
    /// A 11, 10 10, K 4, Q 3, J 2, 9 8 7 nothing.
    /// </summary>
    public int getPoints(CardColor trumpColor)
    {
        if (color == trumpColor)
            return trumpPoints[(int)value];
        return plainPoints[(int)value];
    }

    public override string ToString()
    {
        return "[" + value + " " + color + "]";
    }
}
