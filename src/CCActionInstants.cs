using UnityEngine;

/// <summary>
/// Calls a delegate, or sends a message (which may reach a private method) to an object.
/// </summary>
public class CCCallFunc : CCActionInstant
{
	public delegate void CallbackWithoutParam();
	public delegate void CallbackWithParam(object parameter);

	protected CallbackWithoutParam m_callbackWithoutParam;
	protected CallbackWithParam m_callbackWithParam;
	protected string m_selector;
	protected object m_parameter;

	protected CCCallFunc(GameObject target)
		: base(target)
	{
	}

	public static CCCallFunc Create(CallbackWithoutParam callback)
	{
		CCCallFunc ret = new CCCallFunc(null);
		ret.m_callbackWithoutParam = callback;
		return ret;
	}

	public static CCCallFunc Create(CallbackWithParam callback, object parameter)
	{
		CCCallFunc ret = new CCCallFunc(null);
		ret.m_callbackWithParam = callback;
		ret.m_parameter = parameter;
		return ret;
	}

	public static CCCallFunc Create(GameObject target, string selector)
	{
		return Create(target, selector, null);
	}

	/// <summary>
	/// The parameter goes to the method as it is: an object[] arrives as one array.
	/// </summary>
	public static CCCallFunc Create(GameObject target, string selector, object parameter)
	{
		CCCallFunc ret = new CCCallFunc(target);
		ret.m_selector = selector;
		ret.m_parameter = parameter;
		return ret;
	}

	public override void update(float time)
	{
		if (m_callbackWithoutParam != null)
		{
			m_callbackWithoutParam();
		}
		else if (m_callbackWithParam != null)
		{
			m_callbackWithParam(m_parameter);
		}
		else if (m_selector != null && target != null)
		{
			target.SendMessage(m_selector, m_parameter);
		}
	}
}

/// <summary>
/// Activates or deactivates an object.
/// </summary>
public class CCSetActive : CCActionInstant
{
	protected bool m_bActive;

	protected CCSetActive(GameObject target, bool active)
		: base(target)
	{
		m_bActive = active;
	}

	public static CCSetActive Create(GameObject target, bool active)
	{
		return new CCSetActive(target, active);
	}

	public override void update(float time)
	{
		if (target != null)
		{
			target.SetActive(m_bActive);
		}
	}
}
