/*
 * An interval action whose update does nothing, so running it only uses up its duration.
 */
using UnityEngine;

public class CCDelayTime : CCActionInterval
{
    public CCDelayTime()
    {
    }

    public static CCDelayTime Create(float duration)
    {
        CCDelayTime ret = new CCDelayTime();
        ret.initWithDuration(duration);
        return ret;
    }

    public override void update(float time)
    {
    }
}
