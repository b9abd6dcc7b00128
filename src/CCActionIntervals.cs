/*
 * Sequence and spawn run child actions one after another or together over their own progress, and
 * the move, scale, rotate and Bezier actions write a transform from that progress. Each container
 * passes its own target to every child when it starts that child, and stops each child once that
 * child finishes, so a finished child is not updated again. Progress comes from the base step,
 * possibly reshaped by an ease, so it may fall below 0 or rise above 1. The move and rotate
 * actions use the base getPosition or getRotation at start and its setPosition or setRotation on
 * every update.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs its actions one after another. Each starts when the one before it ends, so it takes its
/// start values then; actions skipped over by a long frame still run in order.
/// </summary>
public class CCSequence : CCActionInterval
{
	protected CCFiniteTimeAction[] m_pActions;
	// The first action not finished yet, and whether it has been started.
	protected int m_nCurrent;
	protected bool m_bCurrentStarted;

	protected CCSequence(CCFiniteTimeAction[] actions)
	{
		m_pActions = actions;
		// The length is the sum of the child lengths, for example 1 + 2 = 3 seconds.
		float duration = 0;
		foreach (CCFiniteTimeAction action in actions)
		{
			duration += action.getDuration();
		}
		initWithDuration(duration);
	}

	public static CCSequence Create(params CCFiniteTimeAction[] actions)
	{
		return new CCSequence(actions);
	}

	public override void startWithTarget(GameObject pTarget)
	{
		base.startWithTarget(pTarget);
		m_nCurrent = 0;
		m_bCurrentStarted = false;
	}

	public override void stop()
	{
		if (m_bCurrentStarted)
		{
			m_pActions[m_nCurrent].stop();
			m_bCurrentStarted = false;
		}
	}

	public override void update(float time)
	{
		// Progress is turned into seconds from the sequence's start, and start is rebuilt as the
		// total length of the children already finished.
		float now = time * m_fDuration;
		float start = 0;
		for (int i = 0; i < m_nCurrent; ++ i)
		{
			start += m_pActions[i].getDuration();
		}
		while (m_nCurrent < m_pActions.Length)
		{
			CCFiniteTimeAction action = m_pActions[m_nCurrent];
			float duration = action.getDuration();
			// Only holds when the previous child ended exactly at now, or when an ease passes a
			// negative progress; then the first child is not started until progress reaches 0.
			if (now < start && time < 1)
			{
				return;
			}
			if (!m_bCurrentStarted)
			{
				action.startWithTarget(target);
				m_bCurrentStarted = true;
			}
			// Any progress of 1 or more finishes every remaining child in this call, so none is
			// left unstarted at the end.
			bool finished = now >= start + duration || time >= 1;
			action.update(finished || duration <= 0 ? 1 : Mathf.Clamp01((now - start) / duration));
			if (!finished)
			{
				return;
			}
			// The loop goes on to the next child in the same call. For example, with children of 1
			// and 2 seconds and progress 0.5, now is 1.5: the first gets 1 and stops, and the
			// second starts and gets (1.5 - 1) / 2 = 0.25.
			action.stop();
			++ m_nCurrent;
			m_bCurrentStarted = false;
			start += duration;
		}
	}
}

/// <summary>
/// Runs its actions together; the spawn lasts as long as the longest.
/// </summary>
public class CCSpawn : CCActionInterval
{
	protected CCFiniteTimeAction[] m_pActions;
	/// <summary>
	/// Marks children already given 1 and stopped, so later updates and stop skip them.
	/// </summary>
	protected bool[] m_bFinished;

	protected CCSpawn(CCFiniteTimeAction[] actions)
	{
		m_pActions = actions;
		m_bFinished = new bool[actions.Length];
		float duration = 0;
		foreach (CCFiniteTimeAction action in actions)
		{
			// The spawn lasts as long as its longest child; shorter ones finish early.
			duration = Mathf.Max(duration, action.getDuration());
		}
		initWithDuration(duration);
	}

	public static CCSpawn Create(params CCFiniteTimeAction[] actions)
	{
		return new CCSpawn(actions);
	}

	public override void startWithTarget(GameObject pTarget)
	{
		base.startWithTarget(pTarget);
		for (int i = 0; i < m_pActions.Length; ++ i)
		{
			m_bFinished[i] = false;
			m_pActions[i].startWithTarget(target);
		}
	}

	public override void stop()
	{
		for (int i = 0; i < m_pActions.Length; ++ i)
		{
			if (!m_bFinished[i])
			{
				m_pActions[i].stop();
			}
		}
	}

	public override void update(float time)
	{
		float now = time * m_fDuration;
		for (int i = 0; i < m_pActions.Length; ++ i)
		{
			if (m_bFinished[i])
			{
				continue;
			}
			float duration = m_pActions[i].getDuration();
			bool finished = now >= duration || time >= 1;
			// Each child's progress is the seconds so far over its own length. With children of 1
			// and 4 seconds and progress 0.5, now is 2: the first finishes and the second gets
			// 0.5. A negative progress reaches the children as 0.
			m_pActions[i].update(finished || duration <= 0 ? 1 : Mathf.Max(0, now / duration));
			if (finished)
			{
				m_bFinished[i] = true;
				m_pActions[i].stop();
			}
		}
	}
}

/// <summary>
/// Scales to a local scale.
/// </summary>
public class CCScaleTo : CCActionInterval
{
	protected Vector3 m_startScale;
	protected Vector3 m_endScale;

	protected CCScaleTo(GameObject target, float duration, Vector3 scale)
		: base(target, duration)
	{
		m_endScale = scale;
	}

	public static CCScaleTo Create(float duration, Vector3 scale)
	{
		return new CCScaleTo(null, duration, scale);
	}

	public static CCScaleTo Create(GameObject target, float duration, Vector3 scale)
	{
		return new CCScaleTo(target, duration, scale);
	}

	public override void startWithTarget(GameObject pTarget)
	{
		base.startWithTarget(pTarget);
		// The start scale is read when the action starts, not when it is made, so the same action
		// scales from wherever it is at that point.
		m_startScale = target.transform.localScale;
	}

	public override void update(float time)
	{
		if (target != null)
		{
			// LerpUnclamped lets an eased progress above 1 or below 0 push the scale past either
			// end.
			target.transform.localScale = Vector3.LerpUnclamped(m_startScale, m_endScale, time);
		}
	}
}

/// <summary>
/// Moves by an offset in the given coordinate space.
/// </summary>
public class CCMoveBy : CCActionInterval
{
	protected CCCoordinate m_Coord;
	protected Vector3 m_startPosition;
	protected Vector3 m_delta;

	protected CCMoveBy(GameObject target, float duration, Vector3 delta, CCCoordinate coord)
		: base(target, duration)
	{
		m_delta = delta;
		m_Coord = coord;
	}

	public static CCMoveBy Create(GameObject target, float duration, Vector3 delta, CCCoordinate coord)
	{
		return new CCMoveBy(target, duration, delta, coord);
	}

	public override void startWithTarget(GameObject pTarget)
	{
		base.startWithTarget(pTarget);
		// In Transform space this is zero, and setPosition adds the offset along the axes the
		// object had at start; an object turned 90 degrees about y moving by (0, 0, 2) goes 2
		// units along world x.
		m_startPosition = getPosition(m_Coord);
	}

	public override void update(float time)
	{
		if (target != null)
		{
			setPosition(m_Coord, m_startPosition + m_delta * time);
		}
	}
}

/// <summary>
/// Moves to a position in the given coordinate space: a move by the distance found at the start.
/// </summary>
public class CCMoveTo : CCMoveBy
{
	protected Vector3 m_endPosition;

	protected CCMoveTo(GameObject target, float duration, Vector3 position, CCCoordinate coord)
		: base(target, duration, Vector3.zero, coord)
	{
		m_endPosition = position;
	}

	public new static CCMoveTo Create(GameObject target, float duration, Vector3 position, CCCoordinate coord)
	{
		return new CCMoveTo(target, duration, position, coord);
	}

	public override void startWithTarget(GameObject pTarget)
	{
		base.startWithTarget(pTarget);
		// In Transform space the start is zero, so the end position is read as an offset along the
		// object's own axes at start.
		m_delta = m_endPosition - m_startPosition;
	}
}

/// <summary>
/// Turns by Euler angles in the given coordinate space; whole turns are kept (360 spins once).
/// </summary>
public class CCRotateBy : CCActionInterval
{
	protected CCCoordinate m_Coord;
	protected Vector3 m_startAngles;
	protected Vector3 m_delta;

	protected CCRotateBy(GameObject target, float duration, Vector3 delta, CCCoordinate coord)
		: base(target, duration)
	{
		m_delta = delta;
		m_Coord = coord;
	}

	public static CCRotateBy Create(GameObject target, float duration, Vector3 delta, CCCoordinate coord)
	{
		return new CCRotateBy(target, duration, delta, coord);
	}

	public override void startWithTarget(GameObject pTarget)
	{
		base.startWithTarget(pTarget);
		m_startAngles = getRotation(m_Coord);
	}

	public override void update(float time)
	{
		if (target != null)
		{
			// Angles are added as plain numbers before they become a rotation, which is why a
			// delta of 360 gives one full turn.
			setRotation(m_Coord, m_startAngles + m_delta * time);
		}
	}
}

/// <summary>
/// Turns to Euler angles in the given coordinate space, each axis the short way round.
/// </summary>
public class CCRotateTo : CCRotateBy
{
	protected Vector3 m_endAngles;

	protected CCRotateTo(GameObject target, float duration, Vector3 angles, CCCoordinate coord)
		: base(target, duration, Vector3.zero, coord)
	{
		m_endAngles = angles;
	}

	public new static CCRotateTo Create(GameObject target, float duration, Vector3 angles, CCCoordinate coord)
	{
		return new CCRotateTo(target, duration, angles, coord);
	}

	public override void startWithTarget(GameObject pTarget)
	{
		base.startWithTarget(pTarget);
		// DeltaAngle gives the signed difference between -180 and 180; from 350 to 10 degrees the
		// turn is +20, not -340.
		m_delta = new Vector3(Mathf.DeltaAngle(m_startAngles.x, m_endAngles.x), Mathf.DeltaAngle(m_startAngles.y, m_endAngles.y), Mathf.DeltaAngle(m_startAngles.z, m_endAngles.z));
	}
}

/// <summary>
/// Cubic Bezier move whose points are offsets from the start position, in m_Coord space.
/// </summary>
public class CCBezierBy : CCActionInterval
{
	protected CCCoordinate m_Coord;
	protected ccBezierConfig m_sConfig;
	protected Vector3 m_startPosition;

	protected CCBezierBy(GameObject target, float duration, ccBezierConfig config, CCCoordinate coord)
		: base(target, duration)
	{
		m_sConfig = config;
		m_Coord = coord;
	}

	public override void startWithTarget(GameObject pTarget)
	{
		base.startWithTarget(pTarget);
		m_startPosition = getPosition(m_Coord);
	}

	public override void update(float time)
	{
		if (target != null)
		{
			float u = 1 - time;
			// A cubic Bezier whose first point is the start itself (offset zero), so at progress 1
			// the offset is exactly endPoint.
			Vector3 offset = m_sConfig.controlPoint_1 * (3 * u * u * time) + m_sConfig.controlPoint_2 * (3 * u * time * time) + m_sConfig.endPoint * (time * time * time);
			setPosition(m_Coord, m_startPosition + offset);
		}
	}
}
