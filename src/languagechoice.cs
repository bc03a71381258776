/*
 * Cycles the game language through the matching langsprite and langname arrays. It stores the
 * index under "lang" and the name under "langname" in PlayerPrefs and shows the matching sprite.
 * Start keeps the saved index, or 1 by default, inside the array. Each touch release or mouse
 * press moves to the next entry, wraps to 0 at the end, and reinitializes TextUtils.
 */
using UnityEngine;

[System.Serializable]
public class languagechoice : MonoBehaviour
{   
	[SerializeField]
	public Sprite[] langsprite;
	[SerializeField]
	public string[] langname;
	[SerializeField]
	public AudioClip sound;
	// Use this for initialization
	void Start() {
		// With 3 sprites, a saved 4 becomes 1.
		int j = PlayerPrefs.GetInt ("lang",1) % langsprite.Length;
		PlayerPrefs.SetInt ("lang", j);
		PlayerPrefs.SetString ("langname", langname [j]);
		PlayerPrefs.Save ();
		GetComponent<SpriteRenderer>().sprite=langsprite[j];

	}

	void Update() {
	
	}

	public void OnTouchExit()
	{
		DalsadexUtils.playSound(sound);
		int j = (PlayerPrefs.GetInt("lang") +1) % langsprite.Length;
		PlayerPrefs.SetInt ("lang", j);
		PlayerPrefs.SetString ("langname", langname [j]);
		PlayerPrefs.Save ();
		GetComponent<SpriteRenderer>().sprite=langsprite[j];
		TextUtils.Instance.Init();	
	}
	public void OnMouseDown()
	{
		DalsadexUtils.playSound(sound);
		int j = (PlayerPrefs.GetInt("lang") +1) % langsprite.Length;
		PlayerPrefs.SetInt ("lang", j);
		PlayerPrefs.SetString ("langname", langname [j]);
		PlayerPrefs.Save ();
		GetComponent<SpriteRenderer>().sprite=langsprite[j];
		TextUtils.Instance.Init();	
	}

}
