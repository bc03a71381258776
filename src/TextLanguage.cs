using UnityEngine;

/// <summary>
/// The scene's text in each language, in the order of languagechoice's langname, shown on this
/// object's TextMesh in the language kept in PlayerPrefs "lang" from the scene's start.
/// </summary>
public class TextLanguage : MonoBehaviour {

	public string[] texts;
	public float shownTime;

	void Start() {
		initGui();
	}

	public void initGui() {
		GetComponent<TextMesh>().text = texts[PlayerPrefs.GetInt("lang", 1) % texts.Length];
	}

	public void RefreshTime() {
		initGui();
		shownTime = Time.time;
	}
}

/// <summary>
/// Shows every text of the scene again, so a new language shows at once.
/// </summary>
public class TextUtils {

	private static TextUtils instance;

	public static TextUtils Instance {
		get {
			if (instance == null)
				instance = new TextUtils();
			return instance;
		}
	}

	public void Init() {
		foreach (TextLanguage text in Object.FindObjectsOfType<TextLanguage>())
			text.initGui();
	}
}
