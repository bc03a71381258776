/*
 * Serializable data for one animation step: a wait, a from and to state pair, sprite, collider
 * setting and scale.
 */
using UnityEngine;

[System.Serializable]
public class DalsadexAnimationStateElement
{
    [SerializeField]
	public float waitTime;
	
	[SerializeField]
	public int myStateFrom;
	
	[SerializeField]
	public int myStateTo;
	
	[SerializeField]
	public Sprite sprite;
	
	[SerializeField]
	public bool selfSprite;
	[SerializeField]
	public DalsadexColidorState colidor2d;
	[SerializeField]
	public float scale;
	
}
