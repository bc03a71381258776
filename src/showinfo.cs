/*
 * Start finds the scene text, the info panel and the option panel by name. A touch release or
 * mouse press then activates all three and calls initGui on the text's TextLanguage.
 * GameObject.Find only finds active objects, so they must be active when Start runs.
 */
using UnityEngine;

public class showinfo : MonoBehaviour {
	GameObject g_info;
	GameObject g;
	GameObject g_option;

	// Use this for initialization
	void Start () {
		g = GameObject.Find ("SceneText");
		g_info = GameObject.Find ("InfoAboutScene(Clone)");
		g_option = GameObject.Find ("Option Panel");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public void OnTouchExit()
	{
		if (g != null) {
			g_info.SetActive (true);
			g_option.SetActive(true);
			g.SetActive(true);
			TextLanguage m = (TextLanguage)g.GetComponent ("TextLanguage");
			m.initGui();
		}
	}
	public void OnMouseDown()
	{
		if (g != null) {
			g_info.SetActive (true);
			g_option.SetActive(true);
			g.SetActive(true);
			print ("1.2");
			TextLanguage m = (TextLanguage)g.GetComponent ("TextLanguage");
			print ("2");
			m.initGui();
		}
	}

}
