using UnityEngine;

/// <summary>
/// The back button: a tap goes back to the scene the game came from.
/// </summary>
public class backToMenu : MonoBehaviour {

	public void OnTouchExit() {
		DalsadexUtils.backScene();
	}

	public void OnMouseDown() {
		DalsadexUtils.backScene();
	}
}
