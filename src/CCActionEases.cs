using UnityEngine;

/// <summary>
/// Runs an inner action over the same duration with its progress reshaped by a curve that goes
/// from 0 to 1 (back and bounce curves pass a little outside on the way).
/// </summary>
public class CCActionEase : CCActionInterval
{
	protected CCActionInterval m_pInner;

	protected CCActionEase(CCActionInterval action)
	{
		m_pInner = action;
		initWithDuration(action.getDuration());
	}

	public override void startWithTarget(GameObject pTarget)
	{
		base.startWithTarget(pTarget);
		m_pInner.startWithTarget(target);
	}

	public override void stop()
	{
		m_pInner.stop();
	}

	public override void update(float time)
	{
		m_pInner.update(ease(time));
	}

	protected virtual float ease(float time)
	{
		return time;
	}
}

public class CCEaseIn : CCActionEase
{
	protected float m_fRate;

	protected CCEaseIn(CCActionInterval action, float rate)
		: base(action)
	{
		m_fRate = rate;
	}

	public static CCEaseIn Create(CCActionInterval action, float rate)
	{
		return new CCEaseIn(action, rate);
	}

	protected override float ease(float time)
	{
		return Mathf.Pow(time, m_fRate);
	}
}

public class CCEaseOut : CCActionEase
{
	protected float m_fRate;

	protected CCEaseOut(CCActionInterval action, float rate)
		: base(action)
	{
		m_fRate = rate;
	}

	public static CCEaseOut Create(CCActionInterval action, float rate)
	{
		return new CCEaseOut(action, rate);
	}

	protected override float ease(float time)
	{
		return Mathf.Pow(time, 1 / m_fRate);
	}
}

/// <summary>
/// Pulls back below 0 before going to 1.
/// </summary>
public class CCEaseBackIn : CCActionEase
{
	protected CCEaseBackIn(CCActionInterval action)
		: base(action)
	{
	}

	public static CCEaseBackIn Create(CCActionInterval action)
	{
		return new CCEaseBackIn(action);
	}

	protected override float ease(float time)
	{
		const float overshoot = 1.70158f;
		return time * time * ((overshoot + 1) * time - overshoot);
	}
}

/// <summary>
/// Goes past 1 and settles back on it.
/// </summary>
public class CCEaseBackOut : CCActionEase
{
	protected CCEaseBackOut(CCActionInterval action)
		: base(action)
	{
	}

	public static CCEaseBackOut Create(CCActionInterval action)
	{
		return new CCEaseBackOut(action);
	}

	protected override float ease(float time)
	{
		const float overshoot = 1.70158f;
		time = time - 1;
		return time * time * ((overshoot + 1) * time + overshoot) + 1;
	}
}

/// <summary>
/// Reaches 1 and bounces on it three times, each lower.
/// </summary>
public class CCEaseBounceOut : CCActionEase
{
	protected CCEaseBounceOut(CCActionInterval action)
		: base(action)
	{
	}

	public static CCEaseBounceOut Create(CCActionInterval action)
	{
		return new CCEaseBounceOut(action);
	}

	protected override float ease(float time)
	{
		if (time < 1 / 2.75f)
		{
			return 7.5625f * time * time;
		}
		else if (time < 2 / 2.75f)
		{
			time -= 1.5f / 2.75f;
			return 7.5625f * time * time + 0.75f;
		}
		else if (time < 2.5f / 2.75f)
		{
			time -= 2.25f / 2.75f;
			return 7.5625f * time * time + 0.9375f;
		}
		time -= 2.625f / 2.75f;
		return 7.5625f * time * time + 0.984375f;
	}
}
