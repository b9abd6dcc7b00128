using UnityEngine;

/// <summary>
/// Takes every tap and drag of the shell's screens and popups. Only the two entry points the
/// GameManager calls each frame are here so far; the input handling itself is written under its
/// own issue.
/// </summary>
public class TouchManager : MonoBehaviour {

	public void TouchDetection(){
	}

	public void PopUpDetection(){
	}
}
