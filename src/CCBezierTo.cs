/*
 * Moves an object along a cubic Bezier curve to absolute points, built on the relative movement of
 * CCBezierBy. The absolute control and end points are kept separately. When the action starts,
 * they are rewritten as offsets from the start position into the base class config, so the
 * inherited relative motion lands on the absolute end point. Overloads without a target pass null
 * and take the real target at start.
 */
using UnityEngine;

public class CCBezierTo: CCBezierBy
{
    /// <summary>
    /// Holds the absolute points as given. m_sConfig, from the base class, gets the relative
    /// version in startWithTarget.
    /// </summary>
    protected ccBezierConfig m_sToConfig;

    protected CCBezierTo(GameObject target, float duration, ccBezierConfig config, CCCoordinate coord)
        : base(target, duration, config, coord)
    {
        m_Coord = coord;
        m_sToConfig = config;
    }

    public static CCBezierTo Create(float duration, Vector3 end, Vector3 control_1, Vector3 control_2, CCCoordinate coord = CCCoordinate.Local)
    {
        // Target is null here. CocosAction.RunAction later supplies the real target through
        // startWithTarget.
        return CCBezierTo.Create(null, duration, end, control_1, control_2, coord);
    }

    public static CCBezierTo Create(float duration, ccBezierConfig config, CCCoordinate coord = CCCoordinate.Local)
    {
        return CCBezierTo.Create(null, duration, config, coord);
    }

    public static CCBezierTo Create(GameObject target, float duration, Vector3 end, Vector3 control_1, Vector3 control_2, CCCoordinate coord = CCCoordinate.Local)
    {
        ccBezierConfig sConfig;
        sConfig.endPoint = end;
        sConfig.controlPoint_1 = control_1;
        sConfig.controlPoint_2 = control_2;
        return new CCBezierTo(target, duration, sConfig, coord);
    }

    public static CCBezierTo Create(GameObject target, float duration, ccBezierConfig config, CCCoordinate coord = CCCoordinate.Local)
    {
        return new CCBezierTo(target, duration, config, coord);
    }

    public override void startWithTarget(GameObject pTarget)
    {
        base.startWithTarget(pTarget);

        // Example: with start (5,0,0) and end point (15,0,5), the stored relative end point
        // becomes (10,0,5).
        m_sConfig.controlPoint_1 = m_sToConfig.controlPoint_1 - m_startPosition;
        m_sConfig.controlPoint_2 = m_sToConfig.controlPoint_2 - m_startPosition;
        m_sConfig.endPoint = m_sToConfig.endPoint - m_startPosition;
    }
}
