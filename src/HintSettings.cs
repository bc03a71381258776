/*
 * Exposes an inspector-editable int array, notHintStates; Start and Update are empty.
 */
using UnityEngine;

public class HintSettings : MonoBehaviour {

	public int[] notHintStates;

	void Start () {
	}
	
	void Update () {
	}
}
