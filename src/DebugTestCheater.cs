/*
 * Provides a debug panel for choosing every seat's two hole cards and the five board cards before
 * a hand. randomGenerate deals from a fresh standard deck, and cardList keeps the undealt cards,
 * so clicking a card swaps it with the next card still in cardList instead of copying it. open
 * shows the panel and remembers a listener; Start or Skip hides it and sends the callback. After
 * that, getCards returns either the chosen layout or the result of GamePlay.CreateCoordinateCards.
 */
using UnityEngine;
using System.Collections.Generic;
using TexasHoldEmPoker;

public class DebugTestCheater : MonoBehaviour {
	public DebugPlayer playerPrototype;
	public GameObject[] playerObjs;
	public tk2dUIItem[] boardCardItems;
	public PokerCard[] boardCards;
	public tk2dUIItem btnRandom;
	public tk2dUIItem btnStart;
	public tk2dUIItem btnSkip;
		
	bool isInit = false;
	bool usingCustomCards = false;
	
	DebugPlayer[] debugPlayers;
	List<Card> cardList;
	Card[] boardCardDatas;
	
	GameObject listener;
	string callback;
	

	// Use this for initialization
	void init () {
		// Runs once, on the first open. Seat 0 uses playerPrototype itself, and each further slot
		// in playerObjs gets a clone parented under it, so debugPlayers has one entry per slot.
		if (isInit) {
			return;
		}
		isInit = true;
		
		debugPlayers = new DebugPlayer[playerObjs.Length];
		debugPlayers[0] = playerPrototype;
		for (int i = 1; i < debugPlayers.Length; i++) {
			GameObject playerObj = Instantiate(playerPrototype.gameObject) as GameObject;
			playerObj.transform.parent = playerObjs[i].transform;
			playerObj.transform.localPosition = Vector3.zero;
			playerObj.transform.localScale = Vector3.one;
			debugPlayers[i] = playerObj.GetComponent<DebugPlayer>();
		}
		for (int i = 0; i < debugPlayers.Length; i++) {
			debugPlayers[i].item01.OnClickUIItem += onPlayerCardClicked;
			debugPlayers[i].item02.OnClickUIItem += onPlayerCardClicked;
		}
		
		for (int i = 0; i < boardCardItems.Length; i++) {
			boardCardItems[i].OnClickUIItem += onBoardCardClicked;
		}
		
		btnRandom.OnClickUIItem += onButtonClicked;
		btnStart.OnClickUIItem += onButtonClicked;
		btnSkip.OnClickUIItem += onButtonClicked;
		
		randomGenerate();
	}
	
	//////////////////////////////
	//Random generate
	//////////////////////////////
	void randomGenerate() {
		cardList = new List<Card>(Core.CreateStandardCards(0));
		
		// Each draw removes the card from cardList, so afterwards cardList holds exactly the cards
		// not shown on the panel.
		for (int i = 0; i < debugPlayers.Length; i++) {
			int k = Random.Range(0, cardList.Count);
			debugPlayers[i].cardData01 = cardList[k];
			cardList.RemoveAt(k);
			debugPlayers[i].card01.setCard(debugPlayers[i].cardData01);
			
			k = Random.Range(0, cardList.Count);
			debugPlayers[i].cardData02 = cardList[k];
			cardList.RemoveAt(k);
			debugPlayers[i].card02.setCard(debugPlayers[i].cardData02);
		}
		
		// There are five board cards, so boardCards needs at least five entries.
		boardCardDatas = new Card[5];
		for (int i = 0; i < boardCardDatas.Length; i++) {
			int k = Random.Range(0, cardList.Count);
			boardCardDatas[i] = cardList[k];
			cardList.RemoveAt(k);
			boardCards[i].setCard(boardCardDatas[i]);
		}
	}
	
	//////////////////////////////
	//Open debug
	//////////////////////////////
	public void open(GameObject listener, string callback) {
		init();
		
		this.listener = listener;
		this.callback = callback;
		
		gameObject.SetActive(true);
	}
	
	void onButtonClicked(tk2dUIItem item) {
		if (item == btnRandom) {
			randomGenerate();
		}
		else if (item == btnStart || item == btnSkip) {
			// Start selects the custom layout for getCards and Skip selects the game's own deal;
			// both close the panel and notify the listener set in open.
			usingCustomCards = (item == btnStart);
			gameObject.SetActive(false);
			listener.SendMessage(callback);
		}
	}
	
	void onPlayerCardClicked(tk2dUIItem item) {
		for (int i = 0; i < debugPlayers.Length; i++) {
			if (item == debugPlayers[i].item01) {
				int index = findNextCard(debugPlayers[i].cardData01.flower, debugPlayers[i].cardData01.number);
				
				// The cards are swapped rather than copied, so the old card goes back into
				// cardList and the panel never shows a card that is also undealt.
				Card cache = debugPlayers[i].cardData01;
				debugPlayers[i].cardData01 = cardList[index];
				cardList[index] = cache;
				
				debugPlayers[i].card01.setCard(debugPlayers[i].cardData01);
			}
			else if (item == debugPlayers[i].item02) {
				int index = findNextCard(debugPlayers[i].cardData02.flower, debugPlayers[i].cardData02.number);
				
				Card cache = debugPlayers[i].cardData02;
				debugPlayers[i].cardData02 = cardList[index];
				cardList[index] = cache;
				
				debugPlayers[i].card02.setCard(debugPlayers[i].cardData02);
			}
		}
	}
	
	void onBoardCardClicked(tk2dUIItem item) {
		for (int i = 0; i < boardCardItems.Length; i++) {
			if (item == boardCardItems[i]) {
				int index = findNextCard(boardCardDatas[i].flower, boardCardDatas[i].number);
				
				Card cache = boardCardDatas[i];
				boardCardDatas[i] = cardList[index];
				cardList[index] = cache;
				
				boardCards[i].setCard(boardCardDatas[i]);
				break;
			}
		}
	}
	
	int findNextCard(int flower, int number) {
		// Steps flower through 0 to 3 and then moves to the next number, wrapping 12 back to 0;
		// flower 3, number 5 becomes flower 0, number 6. It recurses until that card is found in
		// cardList, so a click skips cards already on the panel.
		flower ++;
		if (flower > 3) {
			flower = 0;
			number ++;
			
			if (number > 12) {
				number = 0;
			}
		}
		
		for (int i = 0; i < cardList.Count; i++) {
			if (cardList[i].flower == flower && cardList[i].number == number) {
				return i;
			}
		}
		
		return findNextCard(flower, number);
	}
	
	//////////////////////////////
	//Public funcs
	//////////////////////////////
	public Card[] getCards(Core core, ComputerPlayer[] computers) {
		if (usingCustomCards) {
			List<Card> cardHit = new List<Card>();
			List<Card> cardRemain = new List<Card>();
			
			//The first 2 cards
			for (int i = 0; i < debugPlayers.Length; i++) {
				//[0] is hole cards
				if (i < computers.Length + 1) {
					// Seat i above 0 belongs to computers[i - 1]. Only seat 0 and seats with an
					// active computer put their cards at the front.
					if (i == 0 || computers[i - 1].gameObject.activeSelf) {
						cardHit.Add(debugPlayers[i].cardData01);
						cardHit.Add(debugPlayers[i].cardData02);
					}
					else {
						cardRemain.Add(debugPlayers[i].cardData01);
						cardRemain.Add(debugPlayers[i].cardData02);
					}
				}
				else {
					cardRemain.Add(debugPlayers[i].cardData01);
					cardRemain.Add(debugPlayers[i].cardData02);
				}
			}
			
			//The left 5 board cards
			for (int i = 0; i < boardCardDatas.Length; i++) {
				cardHit.Add(boardCardDatas[i]);
			}
			
			//Left cards
			cardHit.AddRange(cardList);
			// The returned order is the hole cards of seats in play, the five board cards, the
			// undealt cards, and then the cards of unused seats.
			cardHit.AddRange(cardRemain);
			return cardHit.ToArray();
		}
		
		return GamePlay.CreateCoordinateCards(core);
	}
}
