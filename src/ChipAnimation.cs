using UnityEngine;

/// <summary>
/// A chip pile with its amount label. updateChip shows an amount (an empty pile shows neither
/// chips nor label); tweenChip counts from one amount to another and, when the amount goes down,
/// sends a chip from the pile to each given world point (a pot, the winners).
/// </summary>
public class ChipAnimation : MonoBehaviour
{
	public GameObject chipTextObj;
	// The pile's chip sprite; copies of it fly.
	public GameObject chipObj;

	public void updateChip(long value)
	{
		GameSystem.SetMoneyText(chipTextObj, value, false);
		chipTextObj.SetActive(value > 0);
		chipObj.SetActive(value > 0);
	}

	public Vector3 getWorldOrigin()
	{
		return transform.position;
	}

	public void tweenChip(float duration, long from, long to)
	{
		tweenChip(duration, from, to, new Vector3[0]);
	}

	public void tweenChip(float duration, long from, long to, Vector3 worldDest)
	{
		tweenChip(duration, from, to, new Vector3[] {worldDest});
	}

	public void tweenChip(float duration, long from, long to, Vector3[] worldDests)
	{
		// A new count replaces one still running, so the label ends on the latest amount.
		CocosAction.StopAllActions(gameObject);
		CocosAction.RunAction(gameObject, CCActionTween.Create(duration, new CCActionTween.TweenLongWithoutParam(updateChip), from, to, false));
		if (to >= from)
		{
			return;
		}
		for (int i = 0; i < worldDests.Length; ++i)
		{
			GameObject chip = (GameObject)Instantiate(chipObj);
			chip.transform.parent = chipObj.transform.parent;
			chip.transform.position = getWorldOrigin();
			chip.SetActive(true);
			CocosAction.RunAction(chip, CCSequence.Create(CCEaseOut.Create(CCMoveTo.Create(chip, duration, worldDests[i], CCCoordinate.World), 2.0f),
			                                              CCCallFunc.Create(new CCCallFunc.CallbackWithParam(destroyChip), chip)));
		}
	}

	void destroyChip(object chip)
	{
		Destroy((GameObject)chip);
	}
}
