/*
 * Component whose Reload method loads the currently loaded scene again through
 * Application.LoadLevel.
 */
using UnityEngine;

[AddComponentMenu("2D Toolkit/Demo/tk2dDemoReloadController")]
public class tk2dDemoReloadController: MonoBehaviour 
{
	void Reload() 
	{
		Application.LoadLevel(Application.loadedLevel);
	}
}
