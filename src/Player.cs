/// <summary>
/// One of the four players. Made by GameModel; the controller gives it its Photon id (above 0 for
/// a person, 0 or below for a bot). Compared by reference, so the id may change while the player
/// is a dictionary key.
/// </summary>
public class Player
{
    public int ID;
    public readonly CardHand hand;
    public bool HasEkka;

    private readonly GameModel model;
    private bool isTaker;

    public Player(GameModel model)
    {
        this.model = model;
        hand = new CardHand(model);
    }

    /// <summary>
    /// Set on the player who took the contract this round (on the partner after Ashkel). There is
    /// one taker at a time: a Sun over a taken card takes the contract over.
    /// </summary>
    public bool IsTaker
    {
        get { return isTaker; }
        set
        {
            if (value)
            {
                foreach (Player p in model.players)
                    p.isTaker = false;
            }
            isTaker = value;
        }
    }

    public CardHand Hand
    {
        get { return hand; }
    }
}
