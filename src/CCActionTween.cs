/*
 * Builds an interval action that interpolates a number from a start value to an end value over its
 * duration. Each frame the number is sent either by SendMessage to a GameObject or to one of four
 * callback delegates. Each factory sets up one output route and chooses double or integer mode.
 * startWithTarget caches the span and an integer counter. update turns progress into a value, and
 * notify sends that value to whichever route is set.
 */
using UnityEngine;

public class CCActionTween : CCActionInterval 
{

	public delegate void TweenDoubleWithoutParam(double value);
	/// <summary>
	/// Each factory sets at most one of these four events. notify checks them in declaration order
	/// and calls the first one that is not null.
	/// </summary>
	protected event TweenDoubleWithoutParam m_tweenDoubleWithoutParam;

	public delegate void TweenDoubleWithParam(double value, object parameter);
	protected event TweenDoubleWithParam m_tweenDoubleWithParam;

	public delegate void TweenLongWithoutParam(long value);
	protected event TweenLongWithoutParam m_tweenLongWithoutParam;

	public delegate void TweenLongWithParam(long value, object parameter);
	protected event TweenLongWithParam m_tweenLongWithParam;

	/// <summary>
	/// When m_tweenTarget is not null, notify sends to it and ignores all four events.
	/// m_tweenUpdate is the method name passed to SendMessage.
	/// </summary>
	protected GameObject m_tweenTarget;
	protected string m_tweenUpdate;
	protected object m_parameter;
	protected double m_dFrom;
	protected double m_dTo;
	protected bool m_bInteger;
	/// <summary>
	/// Read only when m_bInteger is set. It makes update report every whole number passed since the
	/// last frame, not just the current one.
	/// </summary>
	protected bool m_bEveryNumber;
	
	/// <summary>
	/// m_dDelta is m_dTo minus m_dFrom. m_longValueStamp is the next integer still to report in
	/// every-number mode, and it moves toward m_dTo.
	/// </summary>
	protected double m_dDelta;
    protected long m_longValueStamp;


	/// <summary>
	/// Long endpoints from the integer factories arrive here widened to double.
	/// </summary>
	protected CCActionTween(float duration, double from, double to, bool isInteger)
    {
        initWithDuration(duration);
		m_tweenDoubleWithoutParam = null;
		m_tweenDoubleWithParam = null;
		m_tweenLongWithoutParam = null;
		m_tweenLongWithParam = null;
		m_tweenTarget = null;
		m_tweenUpdate = null;
		m_parameter = null;
		m_dFrom = from;
		m_dTo = to;
		m_bInteger = isInteger;
    }

	public static CCActionTween Create(float duration, GameObject target, string update,double from, double to)
	{
		CCActionTween pTween = new CCActionTween(duration, from, to, false);
		pTween.m_tweenTarget = target;
		pTween.m_tweenUpdate = update;
		pTween.m_parameter = null;
		return pTween;
	}

	/// <summary>
	/// Integer overloads pass isInteger true, so update truncates each value to a long before
	/// reporting it.
	/// </summary>
	public static CCActionTween Create(float duration, GameObject target, string update, long from, long to, bool callEveryNumber)
	{
		CCActionTween pTween = new CCActionTween(duration, from, to, true);
		pTween.m_tweenTarget = target;
		pTween.m_tweenUpdate = update;
		pTween.m_parameter = null;
		pTween.m_bEveryNumber = callEveryNumber;
		return pTween;
	}

	public static CCActionTween Create(float duration, GameObject target, string update,object parameter, double from, double to)
	{
		CCActionTween pTween = new CCActionTween(duration, from, to, false);
		pTween.m_tweenTarget = target;
		pTween.m_tweenUpdate = update;
		pTween.m_parameter = parameter;
		return pTween;
	}
	
	public static CCActionTween Create(float duration, GameObject target, string update, object parameter, long from, long to, bool callEveryNumber)
	{
		CCActionTween pTween = new CCActionTween(duration, from, to, true);
		pTween.m_tweenTarget = target;
		pTween.m_tweenUpdate = update;
		pTween.m_parameter = parameter;
		pTween.m_bEveryNumber = callEveryNumber;
		return pTween;
	}

	public static CCActionTween Create(float duration, TweenDoubleWithoutParam tweenUpdate,double from, double to)
	{
		CCActionTween pTween = new CCActionTween(duration, from, to, false);
		pTween.m_tweenDoubleWithoutParam = tweenUpdate;
		return pTween;
	}
	
	public static CCActionTween Create(float duration, TweenLongWithoutParam tweenUpdate,long from, long to, bool callEveryNumber = false)
	{
		CCActionTween pTween = new CCActionTween(duration, from, to, true);
		pTween.m_tweenLongWithoutParam = tweenUpdate;
		pTween.m_bEveryNumber = callEveryNumber;
		return pTween;
	}

	public static CCActionTween Create(float duration, TweenDoubleWithParam tweenUpdate,object parameter, double from, double to)
	{
		CCActionTween pTween = new CCActionTween(duration, from, to, false);
		pTween.m_tweenDoubleWithParam = tweenUpdate;
		pTween.m_parameter = parameter;
		return pTween;
	}
	
	public static CCActionTween Create(float duration, TweenLongWithParam tweenUpdate,object parameter, long from, long to, bool callEveryNumber = false)
	{
		CCActionTween pTween = new CCActionTween(duration, from, to, true);
		pTween.m_tweenLongWithParam = tweenUpdate;
		pTween.m_parameter = parameter;
		pTween.m_bEveryNumber = callEveryNumber;
		return pTween;
	}

    public override void startWithTarget(GameObject pTarget)
    {
        base.startWithTarget(pTarget);
        // These are set at start rather than at construction, so starting the action again resets
        // the counter to the start value.
        m_dDelta = m_dTo - m_dFrom;
        m_longValueStamp = (long)m_dFrom;
    }

    public override void update(float time)
    {
        // time is progress from 0 to 1: 0 gives m_dFrom and 1 gives m_dTo. Example: from 0 to 100 at
        // time 0.25 gives 100 - 100*0.75 = 25.
        double value = m_dTo - m_dDelta * (1 - time);
		
		if (m_bInteger)
		{
			// The cast truncates toward zero: 25.9 becomes 25 and -3.9 becomes -3.
			long longValue = (long)value;
			
			if(m_dFrom <= m_dTo)
			{
				if (m_bEveryNumber)
				{
					// Reports each integer from the stamp up to the current value. If a frame
					// jumps from 10 to 13, notify gets 10, 11, 12 and 13. The stamp then ends at
					// 14, so no number is reported twice across frames.
					while(m_longValueStamp <= longValue)
					{
						notify(m_longValueStamp);
						++ m_longValueStamp;
					}
				}
				else
				{
					notify(longValue);
				}
			}
			else
			{
				if (m_bEveryNumber)
				{
					// This mirrors the ascending case for a falling range. From 10 to 0, a first
					// frame at value 8 reports 10, 9 and 8 and leaves the stamp at 7.
					while(m_longValueStamp >= longValue)
					{
						notify(m_longValueStamp);
						
						-- m_longValueStamp;
					}
				}
				else
				{
					notify(longValue);
				}
			}
		}
		else 
		{
			notify(value);
		}
    }
	
	private void notify(double value)
	{
		if (m_tweenTarget != null)
		{
			if (m_parameter == null)
			{
				// The value is narrowed to float. DontRequireReceiver means no error is raised
				// when no component has a method by that name.
				m_tweenTarget.SendMessage(m_tweenUpdate, (float)value, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				// With a parameter, the receiver gets one object[] argument holding the double
				// value and the parameter.
				m_tweenTarget.SendMessage(m_tweenUpdate, new object[] {value, m_parameter}, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			if (m_tweenDoubleWithoutParam != null)
			{
				m_tweenDoubleWithoutParam(value);
			}
			else
			if (m_tweenDoubleWithParam != null)
			{
				m_tweenDoubleWithParam(value, m_parameter);
			}
			else
			if (m_tweenLongWithoutParam != null)
			{
				// Long callbacks get the value truncated, which in integer mode is already whole.
				m_tweenLongWithoutParam((long)value);
			}
			else
			if (m_tweenLongWithParam != null)
			{
				m_tweenLongWithParam((long)value, m_parameter);
			}
		}
	}
}
