using System.Collections.Generic;


/// <summary>
/// Plain ordered pile with no model attached.
/// </summary>
public class CardStack : CardSet
{

    public CardStack() : base()
    {
    }
    /// <summary>
    /// Appends the specified cards to the stack, preserving order.
    /// </summary>
    /// <param name="cards"></param>
    public virtual void addAll(IList<CardModel> cards)
    {
        this.cards.AddRange(cards);
    }
}
