using System.Collections;
using System.Globalization;
using UnityEngine;
using DecisionType = TexasHoldEmPoker.Player.DecisionType;

/// <summary>
/// The table's shared settings (language, animation speed) and its helpers for texts, money
/// labels and fades. Texts come from Resources Data/GameText: key, then language (EN_US, ZH_TW).
/// A money label holds its amount: GetMoneyText reads back exactly what SetMoneyText wrote.
/// </summary>
public class GameSystem
{
	private const string TEXT_PATH = "Data/GameText";

	private static GameSystem system;

	public string language = "EN_US";
	// A duration multiplier: 2.0 slow, 1.0 normal, 0.3 fast.
	public float gameSpeed = 1.0f;

	private Hashtable texts;

	public static GameSystem Sys()
	{
		if (system == null)
		{
			system = new GameSystem();
			TextAsset data = (TextAsset)Resources.Load(TEXT_PATH);
			system.texts = (Hashtable)JSON.JsonDecode(data.text);
		}
		return system;
	}

	/// <summary>
	/// The text of the key in the current language; an unknown key gives the key itself.
	/// </summary>
	public static string GetText(string key)
	{
		Hashtable item = (Hashtable)Sys().texts[key];
		if (item != null && item[Sys().language] != null)
		{
			return (string)item[Sys().language];
		}
		return key;
	}

	public static void SetText(GameObject obj, string text)
	{
		obj.GetComponent<TextMesh>().text = text;
	}

	/// <summary>
	/// Whole amount with thousands separators, e.g. 1234567 gives "1,234,567".
	/// </summary>
	public static string GetMoneyTextFormat(long money)
	{
		return money.ToString("#,0", CultureInfo.InvariantCulture);
	}

	public static void SetMoneyText(GameObject obj, long money, bool withSign = false)
	{
		SetText(obj, (withSign && money > 0 ? "+" : string.Empty) + GetMoneyTextFormat(money));
	}

	public static long GetMoneyText(GameObject obj)
	{
		return long.Parse(obj.GetComponent<TextMesh>().text, NumberStyles.AllowThousands | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
	}

	public static void SetCardSetText(GameObject obj, int type)
	{
		// type is one of Card.SET_HIGH .. Card.SET_ROYAL_STRAIGHT_FLUSH.
		SetText(obj, GetText("TEXT_CARD_SET_" + type));
	}

	public static string GetDecisionName(DecisionType decision)
	{
		return GetText("TEXT_DECISION_" + decision.ToString().ToUpperInvariant());
	}

	/// <summary>
	/// Sprites are the 2D Toolkit sprites and sprite renderers of the object and all its children,
	/// inactive ones included; texts are their text meshes.
	/// </summary>
	public static void SetSpriteAlpha(GameObject obj, float alpha)
	{
		foreach (tk2dBaseSprite sprite in obj.GetComponentsInChildren<tk2dBaseSprite>(true))
		{
			Color color = sprite.color;
			color.a = alpha;
			sprite.color = color;
		}
		foreach (SpriteRenderer sprite in obj.GetComponentsInChildren<SpriteRenderer>(true))
		{
			Color color = sprite.color;
			color.a = alpha;
			sprite.color = color;
		}
	}

	public static void SetTextAlpha(GameObject obj, float alpha)
	{
		foreach (TextMesh text in obj.GetComponentsInChildren<TextMesh>(true))
		{
			Color color = text.color;
			color.a = alpha;
			text.color = color;
		}
	}

	public static void SetObjAlpha(GameObject obj, float alpha)
	{
		SetSpriteAlpha(obj, alpha);
		SetTextAlpha(obj, alpha);
	}

	public static CCFiniteTimeAction TweenMoneyText(float duration, GameObject obj, long from, long to)
	{
		return CCActionTween.Create(duration, new CCActionTween.TweenLongWithoutParam(delegate(long money) { SetMoneyText(obj, money); }), from, to, false);
	}

	/// <summary>
	/// Fades the whole object, sprites and texts: a seat faded out and back in shows its name and
	/// money again.
	/// </summary>
	public static CCFiniteTimeAction TweenSprite(float duration, GameObject obj, float from, float to)
	{
		return CCActionTween.Create(duration, new CCActionTween.TweenDoubleWithoutParam(delegate(double alpha) { SetObjAlpha(obj, (float)alpha); }), from, to);
	}

	public static CCFiniteTimeAction TweenTextAlpha(float duration, GameObject obj, float from, float to)
	{
		return CCActionTween.Create(duration, new CCActionTween.TweenDoubleWithoutParam(delegate(double alpha) { SetTextAlpha(obj, (float)alpha); }), from, to);
	}
}
