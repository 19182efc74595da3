/// <summary>
/// The eight ranks of the 32-card deck. JACK, QUEEN and KING are consecutive, which the four of a
/// kind loop in CardHand relies on. Trick strength and points do not follow this order; see
/// CardModel.
/// </summary>
public enum CardValue
{
    SEVEN,
    EIGHT,
    NINE,
    TEN,
    JACK,
    QUEEN,
    KING,
    ACE
}
