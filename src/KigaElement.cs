using UnityEngine;

/// <summary>
/// What the player does with an object: tap it, tap its check box, hold it over a target, drop it
/// on a target, drop it on a target to compare pictures, or trace a path through targets.
/// </summary>
public enum DalsadexDragType
{
	CLICK,
	CHECKBOX_CLICK,
	DRAG,
	DROP,
	MATCH,
	ROUND
}

/// <summary>
/// How an action changes a state: set it, add to it, subtract from it, or copy the source's.
/// </summary>
public enum KigaActionType
{
	INIT,
	INCREMENT,
	DEINCREMENT,
	COPY
}

/// <summary>
/// One change that a rule makes: obj's state, a sound, an animation clip and an animator parameter.
/// </summary>
[System.Serializable]
public class KigaAction
{
	public GameObject obj;
	public KigaActionType actionType;
	public int value;
	public AudioClip audioClip;
	public AnimationClip animationClip;
	public string animatorParam;
	public KigaActionType animatorParamType;
	public int animatorValue;
	[System.NonSerialized]
	public float lastTimePlayed;
}

/// <summary>
/// One rule of the old managers: when source, in a state of its range or list, is tapped or brought
/// to destation, in a state of its range or list, the actions of stateTo run.
/// </summary>
[System.Serializable]
public class KigaElement
{
	public DalsadexDragType dragType;
	public GameObject source;
	public GameObject destation;
	public int destationStateFrom;
	public int destationStateTo;
	public int[] destationsStateIn;
	public int myStateFrom;
	public int myStateTo;
	public int[] myStateIn;
	public bool srcStateLikeDst;
	public bool dstStateLikeDst;
	public float moveTime;
	public float nextBehaviourTime;
	public float waittime;
	public KigaAction[] stateTo = new KigaAction[0];
}

/// <summary>
/// A rule for every source with every destination; unpacked into KigaElements at Start.
/// </summary>
[System.Serializable]
public class KigaElementComplex
{
	public DalsadexDragType dragType;
	public GameObject[] source = new GameObject[0];
	public GameObject[] destation = new GameObject[0];
	public int destationStateFrom;
	public int destationStateTo;
	public int[] destationsStateIn;
	public int myStateFrom;
	public int myStateTo;
	public int[] myStateIn;
	public bool srcStateLikeDst;
	public bool dstStateLikeSrc;
	public float moveTime;
	public float nextBehaviourTime;
	public float waittime;
	public KigaAction[] stateTo = new KigaAction[0];
}

/// <summary>
/// A rule for each pair of objects; unpacked into KigaElements at Start.
/// </summary>
[System.Serializable]
public class KigaPair
{
	public KigaSinglePair[] pairs = new KigaSinglePair[0];
	public DalsadexDragType dragType;
	public int destationStateFrom;
	public int destationStateTo;
	public int[] destationsStateIn;
	public int myStateFrom;
	public int myStateTo;
	public int[] myStateIn;
	public bool srcStateLikeDst;
	public bool dstStateLikeSrc;
	public float moveTime;
	public float nextBehaviourTime;
	public float waittime;
	public KigaAction[] stateTo = new KigaAction[0];
}

/// <summary>
/// A mixed pair works both ways: either object can be brought to the other.
/// </summary>
[System.Serializable]
public class KigaSinglePair
{
	public GameObject source;
	public GameObject destation;
	public bool mixed;
}
