/*
 * Holds two UI items, two PokerCard views and their hidden Card data for debugging a player's
 * hand.
 */
using UnityEngine;
using TexasHoldEmPoker;

public class DebugPlayer : MonoBehaviour {

	public tk2dUIItem item01;
	public tk2dUIItem item02;
    public PokerCard card01;
    public PokerCard card02;
    
    [HideInInspector]
    public Card cardData01;
    [HideInInspector]
    public Card cardData02;
}
