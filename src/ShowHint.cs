using UnityEngine;

public enum ShowHintState
{
	WAIT_FOR_HINT
}

/// <summary>
/// The hint finger "palec": every touch makes it wait for the hint again from that moment.
/// </summary>
public class ShowHint : MonoBehaviour {

	public ShowHintState state;
	public float waitStartTime;

	public void SetState(ShowHintState newState) {
		state = newState;
		if (newState == ShowHintState.WAIT_FOR_HINT)
			waitStartTime = Time.time;
	}
}
