/// <summary>
/// The four suits, in the deck's order, and NONE for "no trump" (Sun) and for a pass in the
/// second bidding round (sent as the byte 4).
/// </summary>
public enum CardColor
{
    HEART,
    SPADE,
    DIAMOND,
    CLUB,
    NONE
}
