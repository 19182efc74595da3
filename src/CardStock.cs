using UnityEngine;

/// <summary>
/// The stock a deck's cards are drawn from in the scene; the deck passes it to every CardDef it
/// makes. No member is read yet.
/// </summary>
public class CardStock : MonoBehaviour {
}
