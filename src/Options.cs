using UnityEngine;

/// <summary>
/// The player's options, kept in PlayerPrefs.
/// </summary>
public class Options {

	public static int GetLevel() {
		return PlayerPrefs.GetInt("level", 0);
	}
}
