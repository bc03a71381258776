/*
 * Shows and hides the scene info panel. Awake finds the cloned panel and the "SceneText" object by
 * name, and it looks them up again if the panel is missing. A click or touch exit turns the panel
 * and all its children on. SetShowState is static and shared, so other code can call it, and it
 * does nothing while the panel can't be found.
 */
using UnityEngine;

public class AboutSceneInfo : MonoBehaviour {
	
	void Start () {
	
	}
	
	static GameObject sceneText = null;

	static GameObject complexTextObject = null;
	
	static void FindTextObjects () {
		// Unity names the instance created in DalsadexManager.Start "InfoAboutScene(Clone)".
		complexTextObject = DalsadexUtils.GO ("InfoAboutScene(Clone)");
		sceneText = DalsadexUtils.GO("SceneText");
	}

	void Awake () {
		FindTextObjects();
	}

	public void OnTouchExit () {
		SetShowState(true);
	}

	public void OnMouseDown () {
		SetShowState(true);
	}
	
	/// <summary>
	/// Sets each descendant's own active flag as well as the root's, so children that were turned
	/// off separately come back on too.
	/// </summary>
	static void SetActiveRecursively (GameObject rootObject, bool active) {
			rootObject.SetActive(active);
		
			foreach (Transform childTransform in rootObject.transform) {
				SetActiveRecursively (childTransform.gameObject, active);
			}
	}
	
	public static void SetShowState (bool state) {
			if (complexTextObject == null)
				FindTextObjects();
			if (complexTextObject != null) {
			
				if (state) {
					// Refreshes the text's time before the panel becomes visible, so it never
					// shows for a frame with old text.
					sceneText.GetComponent<TextLanguage>().RefreshTime();
				}
				
				SetActiveRecursively(complexTextObject, state);
			}
	}
}
