/*
 * Waits one second after a touch release or mouse release, playing a sound in the meantime, and
 * then loads a scene picked at random from randomScenes. Update polls changeSceneTime, where 0
 * means nothing is pending. The chosen scene goes through the same help-us check as fixed icons:
 * it loads directly when IsHelpUsRemoved is true, and otherwise it is stored in
 * DalsadexIcon.nextScene while scene_helpus loads.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DalsadexRandomIcon : MonoBehaviour
{
	/// <summary>
	/// Time.time at which the change fires. Update resets it to 0 after firing so the change runs
	/// only once.
	/// </summary>
	private float changeSceneTime = 0.0f;
	public static string nextScene = string.Empty;
	public List<string> randomScenes = new List<string>();

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		if (changeSceneTime != 0.0f)
			if (changeSceneTime <= Time.time)
			{
				changeScene();
				changeSceneTime = 0.0f;
			}
			else
			{
			}
	}
	public void OnTouchEnter()
	{
	}
	public void OnTouchExit()
	{
		// A second release within the second moves the deadline one second past that release.
		changeSceneTime = Time.time + 1.0f;
		startChangeScene();
	}
	public void OnMouseDown()
	{
	}
	public void OnMouseUp()
	{
		changeSceneTime = Time.time + 1.0f;
		startChangeScene();
	}
	private static void setScene(IconPair icon_pair)
	{
		if (DalsadexUtils.IsHelpUsRemoved())
			DalsadexUtils.changeScene(icon_pair.goToScene);
		else
		{
			// The target goes into DalsadexIcon.nextScene, which fixed icons share.
			DalsadexIcon.nextScene = icon_pair.goToScene;
			DalsadexUtils.changeScene("scene_helpus");
		}
	}
	private static void setScene(string sceneName)
	{
		if (DalsadexUtils.IsHelpUsRemoved())
			DalsadexUtils.changeScene(sceneName);
		else
		{
			DalsadexIcon.nextScene = sceneName;
			DalsadexUtils.changeScene("scene_helpus");
		}
	}
	
	private void changeScene()
	{
		System.Random randomizer = new System.Random();
		// The upper bound is exclusive, so with 3 scenes the index is 0, 1 or 2. With an empty
		// list the index 0 is out of range and the indexer throws.
		int currentNumber = randomizer.Next(0, randomScenes.Count);
		setScene(randomScenes[currentNumber]);
		return;
		
	}
	private void startChangeScene()
	{
		// Plays the sound of the first DalsadexIconScene found, whether or not it lists this icon.
		GameObject[] sceneObjects = GameObject.FindObjectsOfType(typeof(GameObject)) as GameObject[];
		foreach (GameObject sceneObject in sceneObjects)
		{
			DalsadexIconScene icon_scene = sceneObject.GetComponent<DalsadexIconScene>();
			if (icon_scene != null)
			{
				DalsadexUtils.playSound(icon_scene.sound);
				return;
			}
		}
		return;
	}
}
