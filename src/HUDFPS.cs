using UnityEngine;

#pragma warning disable 618

public class HUDFPS : MonoBehaviour
{
	public bool		useTimeScale	= true;
	public float	updateInterval	= 0.5f;
	public Color	color			= Color.white;

	public TextMesh	textDisplay		= null;

	float	accum	= 0; // FPS accumulated over the interval
	int		frames	= 0; // Frames drawn over the interval
	float	timeleft; // Left time for current interval
	float	timeStamp;
	string	fpsStr;

	// Use this for initialization
	void Start()
	{
		timeleft	= updateInterval;
		timeStamp	= Time.realtimeSinceStartup;
	}

	// Update is called once per frame
	void Update()
	{
		float dt;
		float ts;

		// Dt

		if( useTimeScale ) {
			dt = Time.deltaTime;

			// TimeScale

			ts = Time.timeScale;
		}
		else {
			// Wall-clock time between Updates, unaffected by timeScale.
			dt			= Time.realtimeSinceStartup - timeStamp;
			timeStamp	= Time.realtimeSinceStartup;

			ts			= 1.0f;
		}

		// Interval ended - update GUI text and start new interval

		timeleft -= dt;
		// Averages per-frame rates, not frames over time: frames of 0.01 s and 0.03 s give (100 +
		// 33.3) / 2 = 66.7. Multiplying by timeScale undoes the scaling in deltaTime.
		accum	 += ts / dt;
		++frames;

		if( timeleft <= 0.0 )
		{
			// display two fractional digits (f2 format)

			float fps	= accum / frames;

			string str	= string.Format( "{0:F2} FPS", fps );

			if( textDisplay != null ) {
				textDisplay.color = color;
				textDisplay.text = str;
			}

			fpsStr = str;

			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}

	void OnGUI()
	{
		if( textDisplay == null ) {
			GUI.color = color;
			GUI.Label( new Rect( 0, 0, 100, 50), fpsStr);
		}
	}

}
