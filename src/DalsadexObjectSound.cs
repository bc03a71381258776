using UnityEngine;

/// <summary>
/// The sound of one object, played by PLAY_SOUND actions and by event sounds that name the
/// touched (src) or target (dst) object.
/// </summary>
public class DalsadexObjectSound : MonoBehaviour {

	public AudioClip clip;

	public static void playSound(GameObject obj) {
		if (obj == null)
			return;
		DalsadexObjectSound sound = obj.GetComponent<DalsadexObjectSound>();
		if (sound != null)
			DalsadexUtils.playSound(sound.clip);
	}
}
