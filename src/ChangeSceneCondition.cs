/*
 * Pairs a watched object with three states, any of which satisfies ChangeSceneComplex.
 */
using UnityEngine;

[System.Serializable]
public class ChangeSceneCondition
{
    [SerializeField]
    public GameObject who;
    [SerializeField]
    public int acceptableState1;
    [SerializeField]
    public int acceptableState2;
    [SerializeField]
    public int acceptableState3;
}
