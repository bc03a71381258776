using UnityEngine;
using System.Collections.Generic;
using System;

public class DalsadexIcon : MonoBehaviour
{
	/// <summary>
	/// 0 means no load is pending; otherwise this is the Time.time at which the scene changes.
	/// </summary>
	private float changeSceneTime = 0.0f;
	public static string nextScene = string.Empty;

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		if (changeSceneTime != 0.0f && changeSceneTime <= Time.time)
		{
			changeScene();
			changeSceneTime = 0.0f;
		}
	}
	public void OnTouchEnter()
	{
	}
	public void OnTouchExit()
	{
		// The sound plays now and the scene loads one second later. Another tap restarts the delay
		// and plays the sound again.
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
	/// <summary>
	/// While the rate-us prompt is due, the target is kept in nextScene and scene_helpus opens
	/// instead. Either way, the current scene goes onto the back stack.
	/// </summary>
	private static void setScene(IconPair icon_pair)
	{
		if (DalsadexUtils.IsHelpUsRemoved())
			DalsadexUtils.changeScene(icon_pair.goToScene);
		else
		{
			nextScene = icon_pair.goToScene;
			DalsadexUtils.changeScene("scene_helpus");
		}
	}
	/// <summary>
	/// Each DalsadexIconScene listing this icon triggers setScene, so an icon should be listed only
	/// once.
	/// </summary>
	private void changeScene()
	{
		GameObject[] sceneObjects = FindObjectsOfType<GameObject>();
		foreach (GameObject sceneObject in sceneObjects)
		{
			DalsadexIconScene icon_scene = sceneObject.GetComponent<DalsadexIconScene>();
			if (icon_scene != null)
			{
				foreach (IconPair iconPair in icon_scene.icons)
				{
					if (iconPair.icon == gameObject)
						setScene(iconPair);
				}
			}
		}
	}
	private void startChangeScene()
	{
		GameObject[] sceneObjects = FindObjectsOfType<GameObject>();
		foreach (GameObject sceneObject in sceneObjects)
		{
			DalsadexIconScene icon_scene = sceneObject.GetComponent<DalsadexIconScene>();
			if (icon_scene != null)
			{
				foreach (IconPair iconPair in icon_scene.icons)
				{
					if (iconPair.icon == gameObject)
						DalsadexUtils.playSound(icon_scene.sound);
				}
			}
		}
	}
}

[System.Serializable]

public class IconPair
{
	public GameObject icon;
	public string goToScene;

	public IconPair()
	{
		icon = null;
		goToScene = string.Empty;
	}
	public IconPair(IconPair ip)
	{
		icon = ip.icon;
		goToScene = ip.goToScene;
	} 
	public IconPair(GameObject go)
	{
		icon = go;
		goToScene = string.Empty;
	}
}

[System.Serializable]
public class DalsadexIconScene : MonoBehaviour
{
    public AudioClip sound;
    public List<IconPair> icons;

	public DalsadexIconScene()
	{
		icons = new List<IconPair>();
	}
	// Use this for initialization
	void Start () 
	{
        Init();
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

    /// <summary>
    /// Mouse events reach only objects with a collider, and DalsadexIcon handles them. A null icon
    /// entry throws here.
    /// </summary>
    public void Init()
    {
        // Надо для каждого глобуса добавить коллайдер и компонент DalsadexIcon
        foreach (IconPair iconPair in icons)
        {
            DalsadexIcon iconController = iconPair.icon.GetComponent<DalsadexIcon>();
            if (iconController == null)
                iconPair.icon.AddComponent<DalsadexIcon>();
            DalsadexUtils.addCollider2d(iconPair.icon);
        }
    }

	public void OnTouchEnter()
	{
	}
	public void OnTouchExit()
	{
	}
	public void OnMouseDown()
	{
	}
    public void OnMouseUp()
    {
    }
}
