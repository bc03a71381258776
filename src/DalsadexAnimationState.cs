using UnityEngine;
using System.Collections.Generic;

public enum DalsadexColidorState
{
	NOT_CHANGE
}

/// <summary>
/// Shows on the object's SpriteRenderer the frame whose state range holds the object's KigaState,
/// once that state has held for the frame's waitTime.
/// </summary>
public class DalsadexAnimationState : MonoBehaviour {

	public List<DalsadexAnimationStateElement> frames = new List<DalsadexAnimationStateElement>();

	private int shownState;
	private float stateTime;

	void Update () {
		int state = KigaState.getState(gameObject);
		if (state != shownState) {
			shownState = state;
			stateTime = Time.time;
		}
		DalsadexAnimationStateElement frame = findFrame(state);
		if (frame == null || Time.time - stateTime < frame.waitTime)
			return;
		// selfSprite keeps the object's own sprite.
		if (!frame.selfSprite)
			GetComponent<SpriteRenderer>().sprite = frame.sprite;
		if (frame.scale != 0)
			transform.localScale = new Vector3(frame.scale, frame.scale, frame.scale);
	}

	private DalsadexAnimationStateElement findFrame(int state) {
		return frames.Find(frame => frame.myStateFrom <= state && frame.myStateTo >= state);
	}

	/// <summary>
	/// The texture of the frame holding the state just past the current frame's range; past the
	/// last frame, that of the frame with the lowest state above HIDE_STATE.
	/// </summary>
	public Texture2D findNextTexture(int state) {
		DalsadexAnimationStateElement current = findFrame(state);
		DalsadexAnimationStateElement next = findFrame(current != null ? current.myStateTo + 1 : state + 1);
		if (next == null) {
			foreach (DalsadexAnimationStateElement frame in frames) {
				if (frame.myStateFrom > IxriTix.KGAlgorithm.HIDE_STATE && (next == null || frame.myStateFrom < next.myStateFrom))
					next = frame;
			}
		}
		return next != null && next.sprite != null ? next.sprite.texture : null;
	}
}
