using UnityEngine;
using TexasHoldEmPoker;

/// <summary>
/// A face-up card on the table. Its sprite is named after the card as the engine names it
/// (Card.debugInfo, e.g. "Spade-A", "Heart-10"); the face-down back is a separate object.
/// </summary>
public class PokerCard : MonoBehaviour
{
	public void setCard(Card card)
	{
		// Looked up on each call: cards are set while still inactive, before any Awake.
		GetComponent<tk2dSprite>().SetSprite(card.debugInfo);
	}
}
