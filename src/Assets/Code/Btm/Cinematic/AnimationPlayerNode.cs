using UnityEngine;

/// <summary>
/// An animation of a node animation player: an optional in clip, a loop clip, an optional out clip (played when stopped with StopMode.PlayOut)
/// </summary>
[System.Serializable]
public class AnimationPlayerNode
{
	public AnimationClip clipIn;
	public AnimationClip clipLoop;
	public AnimationClip clipOut;
	public float speed = 1f;
}
