/// <summary>
/// Seats around the table. SOUTH is the local player; the values index the seat arrays (bubbles,
/// timers, trick cards). NONE means no seat.
/// </summary>
public enum HandCardPosition
{
    SOUTH,
    WEST,
    NORTH,
    EAST,
    NONE
}
