/*
 * Sample MonoBehaviour with logging callbacks and a tween receiver method for the action system.
 */
using UnityEngine;

public class CocosActionExampleScript : MonoBehaviour {

    public GameObject actionTarget1;
    public GameObject actionTarget2;

	void Start () {
	}
	
    private void callback1(string message)
    {
        Debug.Log(message);
        ccBezierConfig sConfig;
        sConfig.endPoint = new Vector3(15.0f, 0.0f, 5.0f);
        sConfig.controlPoint_1 = new Vector3(8.0f, 10.0f, 0.0f);
        sConfig.controlPoint_2 = new Vector3(12.0f, 10.0f, 0.0f);
    }

    private void callback2(string message)
    {
        Debug.Log(message);
    }

    /// <summary>
    /// Matches the SendMessage route of CCActionTween with no parameter, which sends a single
    /// float.
    /// </summary>
    public void updateTweenAction(float value)
    {
        Debug.Log("updateTweenAction value = " + value);
    }
}
