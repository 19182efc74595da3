/// <summary>
/// One of the four players. Made by GameModel; the controller gives it its Photon id (above 0 for
/// a person, 0 or below for a bot). Compared by reference, so the id may change while the player
/// is a dictionary key.
/// </summary>
public class Player
{
    public int ID;
    public readonly CardHand hand;

    /// <summary>
    /// Set on the player who took the contract this round (on the partner after Ashkel).
    /// </summary>
    public bool IsTaker;
    public bool HasEkka;

    public Player(GameModel model)
    {
        hand = new CardHand(model);
    }

    public CardHand Hand
    {
        get { return hand; }
    }
}
