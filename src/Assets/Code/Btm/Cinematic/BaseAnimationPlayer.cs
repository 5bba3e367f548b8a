/*
 * Base for components that play one clip at a time on a legacy Animation component, refusing a new
 * clip while the current state is still enabled.
 */
using UnityEngine;

public abstract class BaseAnimationPlayer : BaseMonoBehaviour
{
	public Animation animation;
	protected AnimationState currentAnim;

	protected bool isPlayingAnim
	{
		get { return currentAnim && currentAnim.enabled; }
	}
	
	protected AnimationClip currentClip
	{
		get { return isPlayingAnim ? currentAnim.clip : null; }
	}

	/// <summary>
	/// Returns false without playing while a clip is still playing.
	/// </summary>
	protected bool playAnim (AnimationClip _clip, float _speed = 1f)
	{
		if (isPlayingAnim)
			return false;

		currentAnim = animation[_clip.name];
		currentAnim.speed = _speed;
		return animation.Play(_clip.name);
	}
}
