/*
 * Pairs a watched object with any number of accepted states.
 */
using UnityEngine;

[System.Serializable]
public class ChangeSceneConditionGeneral
{
    [SerializeField]
    public GameObject who;
	[SerializeField]
	public int[] acceptableStates;
	
}
