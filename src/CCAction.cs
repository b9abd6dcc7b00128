using UnityEngine;

/// <summary>
/// Base of all actions. An action made with a target keeps it; otherwise it acts on the object it
/// is started with (the runner's object, or the object of the sequence holding it).
/// </summary>
public class CCAction
{
	public GameObject target;
	public int tag;
	public bool ignoreTimeScale;

	protected bool m_bBoundTarget;

	public CCAction()
	{
	}

	protected CCAction(GameObject target)
	{
		this.target = target;
		m_bBoundTarget = !ReferenceEquals(target, null);
	}

	public virtual void startWithTarget(GameObject pTarget)
	{
		if (!m_bBoundTarget)
		{
			target = pTarget;
		}
	}

	public virtual void stop()
	{
	}

	public virtual void step(float dt)
	{
	}

	public virtual bool isDone()
	{
		return true;
	}

	/// <summary>
	/// time is the progress from 0 to 1 (eases may pass values a little outside).
	/// </summary>
	public virtual void update(float time)
	{
	}
}

/// <summary>
/// An action with a length in seconds.
/// </summary>
public class CCFiniteTimeAction : CCAction
{
	protected float m_fDuration;

	public CCFiniteTimeAction()
	{
	}

	protected CCFiniteTimeAction(GameObject target)
		: base(target)
	{
	}

	public float getDuration()
	{
		return m_fDuration;
	}
}

/// <summary>
/// Runs over its duration: each step adds the frame time and calls update with the progress. The
/// finishing step passes exactly 1; a duration of 0 finishes at the first step.
/// </summary>
public class CCActionInterval : CCFiniteTimeAction
{
	protected float m_elapsed;

	public CCActionInterval()
	{
	}

	protected CCActionInterval(GameObject target, float duration)
		: base(target)
	{
		initWithDuration(duration);
	}

	public void initWithDuration(float duration)
	{
		m_fDuration = duration;
		m_elapsed = 0;
	}

	public override void startWithTarget(GameObject pTarget)
	{
		base.startWithTarget(pTarget);
		m_elapsed = 0;
	}

	public override void step(float dt)
	{
		m_elapsed += dt;
		update(m_fDuration <= 0 ? 1 : Mathf.Clamp01(m_elapsed / m_fDuration));
	}

	public override bool isDone()
	{
		return m_elapsed >= m_fDuration;
	}

	// Position and rotation read and written in a coordinate space: Local (the parent's space),
	// World, or Transform (the object's own axes, from where it stood when the action started).
	protected Vector3 m_originPosition;
	protected Quaternion m_originRotation;

	protected Vector3 getPosition(CCCoordinate coord)
	{
		m_originPosition = target.transform.position;
		m_originRotation = target.transform.rotation;
		return coord == CCCoordinate.Local ? target.transform.localPosition : coord == CCCoordinate.World ? m_originPosition : Vector3.zero;
	}

	protected void setPosition(CCCoordinate coord, Vector3 position)
	{
		if (coord == CCCoordinate.Local)
			target.transform.localPosition = position;
		else if (coord == CCCoordinate.World)
			target.transform.position = position;
		else
			target.transform.position = m_originPosition + m_originRotation * position;
	}

	protected Vector3 getRotation(CCCoordinate coord)
	{
		m_originRotation = target.transform.rotation;
		return coord == CCCoordinate.Local ? target.transform.localEulerAngles : coord == CCCoordinate.World ? target.transform.eulerAngles : Vector3.zero;
	}

	protected void setRotation(CCCoordinate coord, Vector3 angles)
	{
		if (coord == CCCoordinate.Local)
			target.transform.localEulerAngles = angles;
		else if (coord == CCCoordinate.World)
			target.transform.eulerAngles = angles;
		else
			target.transform.rotation = m_originRotation * Quaternion.Euler(angles);
	}
}

/// <summary>
/// Done in its first step.
/// </summary>
public class CCActionInstant : CCFiniteTimeAction
{
	protected bool m_bDone;

	protected CCActionInstant(GameObject target)
		: base(target)
	{
	}

	public override void startWithTarget(GameObject pTarget)
	{
		base.startWithTarget(pTarget);
		m_bDone = false;
	}

	public override void step(float dt)
	{
		update(1);
		m_bDone = true;
	}

	public override bool isDone()
	{
		return m_bDone;
	}
}
