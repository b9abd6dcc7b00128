/*
 * Drives the on-table view of one computer poker player and passes betting decisions to a
 * PlayerAI. It places a CPU head profile where a placeholder stood and shows money and chip
 * amounts. Entering, leaving, fading and bet-bubble animations run through CocosAction sequences,
 * some ending in SendMessage callbacks. It also turns the whole object each frame to face a
 * camera.
 */
using System.Collections.Generic;
using UnityEngine;
using TexasHoldEmPoker;

public class ComputerPlayer : MonoBehaviour, TexasHoldEmPoker.Player.IBehaviour
{
	/// <summary>
	/// When set, LateUpdate copies this camera's forward direction so the player always faces it.
	/// </summary>
	public Camera faceCamera;
	public GameObject headPositionObj;
	public GameObject nameTextObj;
	public GameObject moneyTextObj;
	public GameObject betActionObj;
	public GameObject betActionTextObj;
	public ChipAnimation chipAnimation;
	public GameObject smallBlindsIconObj;
	public GameObject bigBlindsIconObj;
	public GameObject dealerIconObj;
	public GameObject resultObj;
	public GameObject outMarkObj;
	public GameObject cardSetTextObj;
	public GameObject cardSetTextBGObj;
	public PokerCard[] handCards;
	public GameObject[] handBGCardObjs;
	public PokerCard[] resultCards;
	public GameObject[] resultBGCardObjs;
	public GameObject[] resultCardObjs;
	public ParticleSystem winEffectParticle;
	public GameObject waitingObj;
	public GameObject waitingTextObj;
	public TexasHoldEmPoker.Player targetPlayer;
	[HideInInspector]
	public int playCountExit = 0; // 0 : 결과 전 나감 ; 1 : 결과 후 다른 사람 경기중 나감. ; 2 : 결과 후 본인이 나감.
	[HideInInspector]
	public bool isJoinGame = false;
	
	/// <summary>
	/// Index 0 of each array is read as the current alpha for fades, so each array needs at least
	/// one sprite.
	/// </summary>
	tk2dBaseSprite[] allSprites;
	tk2dBaseSprite[] betActionSprites;
	PlayerAI computerAI;
	CPUProfile headProfile;
	Transform headParentTransform;
	Vector3 headOriginPosition;
	Vector3 headOriginAngles;
	int headLayer;
	int headSortingLayer;
	/// <summary>
	/// World position recorded in Awake. Entering and leaving movements are measured from it.
	/// </summary>
	Vector3 computerOrigin;
	
	void Awake()
	{
		computerOrigin = transform.position;
		betActionObj.SetActive(false);
		resultObj.SetActive(false);
		winEffectParticle.gameObject.SetActive(false);
		allSprites = GetComponentsInChildren<tk2dBaseSprite>(true);
		betActionSprites = betActionObj.GetComponentsInChildren<tk2dBaseSprite>(true);
		
		computerAI = new PlayerAI();
		
		// Random.Range with floats gives a personality anywhere from 0.1 to 0.8.
		computerAI.personality = Random.Range(0.1f, 0.8f);
		computerAI.profit = 0.9f;
		computerAI.callAddition = 1.0f;
		computerAI.betRateTofold = 0.8f;
		computerAI.isCheater = true;
		computerAI.budgetRate = 0.05f;
		computerAI.winBoundary = 0.5f;
		computerAI.loseBoundary = 0.2f;
		computerAI.uncertainty = 0.3f;
	}
	
	public void randomAIMode()
	{
		// Integer Random.Range excludes the upper bound, so 70 of the 100 results from 0 to 99
		// turn cheating on.
		computerAI.isCheater = (Random.Range(0, 100) < 70);
	}
	
	/// <summary>
	/// Saves the placeholder's parent, local pose, layer and sorting order, then destroys it.
	/// Later, Unity's == null is true for the destroyed object, so repeat calls return early and
	/// keep the saved values.
	/// </summary>
	void initHeadInfo()
	{
		if (headPositionObj == null)
		{
			return;
		}
		
		headParentTransform = headPositionObj.transform.parent;
		headOriginPosition = headPositionObj.transform.localPosition;
		headOriginAngles = headPositionObj.transform.localEulerAngles;
		headLayer = headPositionObj.layer;
		headSortingLayer = headPositionObj.renderer.sortingOrder;
		DestroyImmediate(headPositionObj);
	}
	
	public void setProfile(CPUProfile profile)
	{
		initHeadInfo();
		if (headProfile != null)
		{
			// Any earlier profile is destroyed before the new one takes its slot.
			headProfile.Destroy();
		}
		headProfile = profile;
		profile.profile.SetActive(true);
		profile.profile.transform.parent = headParentTransform;
		profile.profile.transform.localPosition = headOriginPosition;
		profile.profile.transform.localEulerAngles = headOriginAngles;
		profile.profile.transform.localScale = new Vector3(25.0f, 25.0f, 25.0f);
		GUtil.SetLayer(profile.profile, headLayer, true);
		GameSystem.SetText(nameTextObj, profile.name);
		matchSortingLayer(profile.profile, headSortingLayer);
	}
	
	/// <summary>
	/// Shifts the profile's sprite and text sorting orders so the lowest sits at the given value
	/// while the gaps between them stay the same.
	/// </summary>
	void matchSortingLayer(GameObject obj, int sorting)
	{
		List<Renderer> spriteRenderers = new List<Renderer>();
		spriteRenderers.AddRange(obj.GetComponentsInChildren<SpriteRenderer>(true));
		// A bubble sort, ascending by sortingOrder.
		for (int i = 0; i < spriteRenderers.Count - 1; ++i)
		{
			for (int j = 0; j < spriteRenderers.Count - 1; ++j)
			{
				if (spriteRenderers[j].sortingOrder > spriteRenderers[j + 1].sortingOrder)
				{
					Renderer tempRenderer = spriteRenderers[j];
					spriteRenderers[j] = spriteRenderers[j + 1];
					spriteRenderers[j + 1] = tempRenderer;
				}
			}
		}
		
		TextMesh[] textMeshs = obj.GetComponentsInChildren<TextMesh>(true);
		for (int i = 0; i < textMeshs.Length; ++i)
		{
			// Each text mesh is placed one above the highest sprite and then joins the list.
			// Example: sprites at 3, 5 and 7 give a text mesh 8.
			textMeshs[i].renderer.sortingOrder = spriteRenderers[spriteRenderers.Count - 1].sortingOrder + 1;
			spriteRenderers.Add(textMeshs[i].renderer);
		}
		
		int startSorting = spriteRenderers[0].sortingOrder;
		for (int i = 0; i < spriteRenderers.Count; ++i)
		{
			// The example continues with sorting 10. Orders 3, 5, 7 and 8 become 10, 12, 14 and
			// 15.
			spriteRenderers[i].sortingOrder = sorting + spriteRenderers[i].sortingOrder - startSorting;
		}
		
	}
	
	public void retire(float duration)
	{
		const float MOVE_OFFSET = 100.0f;
		Vector3 CENTER_POS = new Vector3(0.0f, MOVE_OFFSET, 55.0f);
		// This is the direction away from a fixed centre point. With origin (0,100,155) it is
		// (0,0,100), so the player fades out while moving 100 units along +z.
		Vector3 dest_pos = computerOrigin - CENTER_POS;
		CocosAction.RunAction(gameObject, CCSequence.Create(CCSpawn.Create(GameSystem.TweenSprite(duration, gameObject, getHeadAlpha(), 0.0f),
		                                                                   CCEaseIn.Create(CCMoveBy.Create(gameObject, duration, dest_pos.normalized * MOVE_OFFSET, CCCoordinate.World), 5.0f)),
		                                                    CCCallFunc.Create(gameObject, "onRetireEnd", null)));
	}
	
	/// <summary>
	/// Run by name through CCCallFunc at the end of the retire sequence.
	/// </summary>
	void onRetireEnd()
	{
		gameObject.SetActive(false);
		isJoinGame = false;
	}
	
	public void joinForWaiting(float duration)
	{
		const float MOVE_OFFSET = 100.0f;
		Vector3 CENTER_POS = new Vector3(0.0f, MOVE_OFFSET, 55.0f);
		Vector3 dest_pos = computerOrigin - CENTER_POS;
		gameObject.SetActive(true);
		GameSystem.SetObjAlpha(gameObject, 0.0f);
		// Starts 100 units out along the same outward direction that retire uses, then eases back
		// to computerOrigin while fading to half alpha.
		transform.position = computerOrigin + dest_pos.normalized * MOVE_OFFSET;
		CocosAction.RunAction(gameObject, CCSequence.Create(CCSpawn.Create(GameSystem.TweenSprite(duration, gameObject, 0.0f, 0.5f),
		                                                                   CCEaseOut.Create(CCMoveTo.Create(gameObject, duration, computerOrigin, CCCoordinate.World), 5.0f)),
		                                                    CCCallFunc.Create(gameObject, "onJoinEnd", null)));
	}
	
	void onJoinEnd()
	{
		GameSystem.SetObjAlpha(waitingObj, 1.0f);
		// The waiting marker shows only while the player is in the waiting state.
		waitingObj.SetActive(targetPlayer.state == TexasHoldEmPoker.Player.STATE_WATING);
	}
	
	public void fadeIn(TexasHoldEmPoker.Player player, float duration)
	{
		GameSystem.SetObjAlpha(gameObject, 0.0f);
		GameSystem.SetObjAlpha(chipAnimation.gameObject, 0.0f);
		// A folded player fades up to half alpha, matching the dimming that updateBetAction
		// applies on a fold.
		float alpha = ( player.getLastDecision() == TexasHoldEmPoker.Player.DecisionType.Fold ? 0.5f : 1.0f);
		CocosAction.RunAction(gameObject, CCSpawn.Create(
			GameSystem.TweenSprite(duration, gameObject, 0.0f, alpha),
            GameSystem.TweenSprite(duration, chipAnimation.gameObject, 0.0f, 1.0f)
        ));
	}
	
	void LateUpdate()
    {
		if (faceCamera != null)
		{
			transform.forward = faceCamera.transform.forward;
		}
    }
	
	public void updateInfo(TexasHoldEmPoker.Player player, long moneyValue = -1, long chipValue = -1)
	{
		// A value of -1 means use the player's own amount. Any other value overrides it.
		GameSystem.SetMoneyText(moneyTextObj, (moneyValue == -1 ? player.gameMoney : moneyValue));
		chipAnimation.updateChip(chipValue == -1 ? player.roundBet : chipValue);
	}
	
	public bool tweenInfo(TexasHoldEmPoker.Player player, float duration, Vector3 worldDest)
	{
		return tweenInfo(player, duration, new Vector3[] {worldDest});
	}
	
	public bool tweenInfo(TexasHoldEmPoker.Player player, float duration, Vector3[] worldDests)
	{
		CocosAction.RunAction(gameObject, GameSystem.TweenMoneyText(duration, moneyTextObj, 
                                                                    GameSystem.GetMoneyText(moneyTextObj),
                                                                    player.gameMoney));
        // The previous bet is read back from the chip text on screen, not from the player data.
        long playerOldBet = GameSystem.GetMoneyText(chipAnimation.chipTextObj);
        chipAnimation.tweenChip(duration, playerOldBet, player.roundBet, worldDests);
        // Returns true when the displayed bet differs from the player's round bet, meaning chips
        // moved.
        return playerOldBet != player.roundBet;
	}
	
	public void updateBetAction(TexasHoldEmPoker.Player player, bool immediate = false)
	{
		if (immediate)
		{
			// Immediate mode has no animation. None and Fold both hide the bubble.
			if (player.getLastDecision() == TexasHoldEmPoker.Player.DecisionType.None)
			{
				betActionObj.SetActive(false);
				return;
			}
			
			if (player.getLastDecision() == TexasHoldEmPoker.Player.DecisionType.Fold)
			{
				betActionObj.SetActive(false);
				return;
			}
			
			GameSystem.SetText(betActionTextObj, GameSystem.GetDecisionName(player.getLastDecision()));
			betActionObj.SetActive(true);
			betActionObj.transform.localScale = Vector3.one;
		}
		else 
		{
			if (player.getLastDecision() == TexasHoldEmPoker.Player.DecisionType.None)
			{
				closeBetDialogue();
				return;
			}
			
			GameSystem.SetText(betActionTextObj, GameSystem.GetDecisionName(player.getLastDecision()));
			
			CCActionInterval tween = getOpenActionInterval();
			
			// A fold pops the bubble, dims the head to half alpha, hides both back cards and then
			// closes the bubble.
			if (player.getLastDecision() == TexasHoldEmPoker.Player.DecisionType.Fold)
			{
				tween = CCSequence.Create(tween, 
                                          GameSystem.TweenSprite(0.4f, gameObject, 
				    													getHeadAlpha(), 0.5f),
                                          CCSetActive.Create(handBGCardObjs[0], false),
                                          CCSetActive.Create(handBGCardObjs[1], false),
                                          CCCallFunc.Create(new CCCallFunc.CallbackWithoutParam(closeBetDialogue)));
			}
				
			CocosAction.RunAction(betActionObj, tween);
		}
	}
	
	/// <summary>
	/// Reads the first sprite's alpha as the head's current alpha, which serves as the start point
	/// for fades.
	/// </summary>
	public float getHeadAlpha()
	{
		return allSprites[0].color.a;
	}
	
	public float getDialogueAlpha()
	{
		return betActionSprites[0].color.a;
	}
	
	public void resetSprites()
	{
		for (int i = 0; i < handCards.Length; ++i)
		{
			handCards[i].gameObject.SetActive(false);
			handBGCardObjs[i].SetActive(false);
		}
		
		resultObj.SetActive(false);
		smallBlindsIconObj.SetActive(false);
		bigBlindsIconObj.SetActive(false);
		dealerIconObj.SetActive(false);
		outMarkObj.SetActive(false);
		// Fades the head back to full alpha from wherever it is now.
		CocosAction.RunAction(gameObject, GameSystem.TweenSprite(0.4f, gameObject, getHeadAlpha(), 1.0f));
	}
	
	public void openBetDialogue(string text)
	{
		GameSystem.SetText(betActionTextObj, text);
		CocosAction.RunAction(betActionObj, getOpenActionInterval());
	}
	
	/// <summary>
	/// Both branches play the sound when the interval is built, not when it runs. The hidden branch
	/// also activates the bubble and sets its scale to zero at that point.
	/// </summary>
	CCActionInterval getOpenActionInterval()
	{
		// If the bubble is already shown, it pops to 1.3 scale and bounces back to 1. If it is
		// hidden, it grows from zero with a back-out ease.
		if (betActionObj.activeSelf)
		{
			GAudio.playSFX("THPSounds/card1", 0.1f);
			return CCSequence.Create(CCScaleTo.Create(betActionObj, 0.1f, new Vector3(1.3f, 1.3f, 1.0f)),
				                     CCEaseBounceOut.Create(CCScaleTo.Create(betActionObj, 0.2f, Vector3.one)));
		}
		else 
		{
			GAudio.playSFX("THPSounds/card1", 0.1f);
			betActionObj.SetActive(true);
			betActionObj.transform.localScale = Vector3.zero;
			return CCEaseBackOut.Create(CCScaleTo.Create(betActionObj, 0.3f, Vector3.one));
		}
	}

	public void closeBetDialogue()
	{
		// Does nothing when the bubble is already hidden. Otherwise it shrinks the bubble to zero
		// and then deactivates it.
		if (betActionObj.activeSelf)
		{
			GAudio.playSFX("THPSounds/card1", 0.1f);
			CocosAction.RunAction(betActionObj, CCSequence.Create(CCEaseBackIn.Create(CCScaleTo.Create(betActionObj, 0.3f, Vector3.zero)),
				                                                  CCSetActive.Create(betActionObj, false)));
		}
	}
	
	public void gameOut()
	{
		// Resets the chip display to 0 and hides its text along with the player.
		gameObject.SetActive(false);
		chipAnimation.updateChip(0);
		chipAnimation.chipTextObj.SetActive(false);
	}
	
	#region IBehaviour implementation
	public TexasHoldEmPoker.Player.Decision MakeDecision(TexasHoldEmPoker.Player.DecisionType[] possibleDecisions, TexasHoldEmPoker.Core core, TexasHoldEmPoker.Player player)
	{
		// Betting decisions are passed entirely to the PlayerAI set up in Awake.
		return computerAI.MakeDecision(possibleDecisions, core, player);
	}
	#endregion
	
	void OnDrawGizmos()
	{
		// Outside play mode, this keeps the object turned toward faceCamera in the Scene view.
		if (Application.isPlaying == false)
    	{
			LateUpdate();
    	}
	}
}
