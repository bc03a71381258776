using UnityEngine;

/// <summary>
/// What a node's action does to its object; KGAlgorithm.performAction carries each one out.
/// </summary>
public enum ActionOnGOType
{
	SHOW,
	HIDE,
	CHANGE_TEXTURE,
	MOVE_UP,
	MOVE_DOWN,
	ALLOW_ANIMATION_SHOW,
	ALLOW_ANIMATION_HIDE,
	CHANGE_TEXTURE_TO_TOUCHED_OBJ,
	PLAY_SOUND,
	CHANGE_TEXTURE_TO_OTHER_OBJ,
	DEACTIVE,
	CHANGE_TEXTURE_TO_NEXT
}

[System.Serializable]
public class ActionOnGO
{
	public GameObject obj;
	public ActionOnGOType type;
	public Texture2D texture;
	public string animationState;
	public GameObject copyTextureSource;

	public ActionOnGO()
	{
	}

	public ActionOnGO(ActionOnGO action)
	{
		obj = action.obj;
		type = action.type;
		texture = action.texture;
		animationState = action.animationState;
		copyTextureSource = action.copyTextureSource;
	}
}

/// <summary>
/// A clip, and whether the sounds of the touched (src) and target (dst) objects play with it.
/// </summary>
[System.Serializable]
public class SoundActionInEvent
{
	public AudioClip audioClip;
	public bool srcSound;
	public bool dstSound;

	public SoundActionInEvent()
	{
	}

	public SoundActionInEvent(bool srcSound)
	{
		this.srcSound = srcSound;
	}

	public SoundActionInEvent(bool srcSound, bool dstSound, AudioClip clip)
	{
		this.srcSound = srcSound;
		this.dstSound = dstSound;
		audioClip = clip;
	}

	public SoundActionInEvent(SoundActionInEvent sound)
	{
		audioClip = sound.audioClip;
		srcSound = sound.srcSound;
		dstSound = sound.dstSound;
	}
}
