/*
 * Keeps an integer state on a GameObject; static helpers read or write it, returning -1 or doing
 * nothing when the object or component is missing, and addStates adds an animation event's integer
 * to another object's state.
 */
using UnityEngine;

public class KigaState : MonoBehaviour {

	public int state = 1;

	public static int getState(GameObject obj){
		if(obj == null){
			return -1;
		}
		KigaState state = obj.GetComponent("KigaState") as KigaState;
		if(state == null){
			return -1;
		}
		return state.state;
	}

	public static void setState(GameObject obj, int newState){
		if(obj == null){
			return;
		}
		KigaState state = obj.GetComponent("KigaState") as KigaState;
		if(state == null){
			return;
		}
		state.state = newState;
	}


	/// <summary>
	/// The target comes from DalsadexUtils.FindGameObject given the event's string; a null object
	/// or missing component leaves everything unchanged.
	/// </summary>
	public void addStates(AnimationEvent value){
		GameObject target = DalsadexUtils.FindGameObject(value.stringParameter);
		if(target != null){
			KigaState targetState = target.GetComponent<KigaState>();
			if(targetState != null){
				targetState.state += value.intParameter;
			}
		}
	}
}
