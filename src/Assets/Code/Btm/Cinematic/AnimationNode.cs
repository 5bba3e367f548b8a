using UnityEngine;

/// <summary>
/// One animation of a menu or a cinematic: the clip of its Animation, played forward or back, or put at its start or end.
/// </summary>
public class AnimationNode : BaseMonoBehaviour
{
	public new Animation animation;

	AnimationState state
	{
		// This is the state of the Animation's default clip, found by its name.
		get { return animation[animation.clip.name]; }
	}

	public float length
	{
		get { return animation.clip.length; }
	}

	public bool isPlaying
	{
		get { return state.enabled; }
	}

	/// <summary>
	/// Play forward, or back from the end; a clip already playing turns round where it is. With _skipToEnd it goes
	/// at once to where it would end.
	/// </summary>
	public void play (bool _reverse, bool _skipToEnd)
	{
		if (_skipToEnd)
		{
			if (_reverse) goToStart();
			else goToEnd();
			return;
		}

		var animState = state;
		// Only the sign changes, so a speed set elsewhere keeps its size.
		animState.speed = _reverse ? -Mathf.Abs(animState.speed) : Mathf.Abs(animState.speed);
		if (_reverse && !animState.enabled && animState.time <= 0f)
		{
			animState.time = length;	// stopped at its start: back from the end, not over at once
		}
		animation.Play(animState.name);
	}

	public void goToStart ()
	{
		goTo(0f);
	}

	public void goToEnd ()
	{
		goTo(length);
	}

	void goTo (float _time)
	{
		// Stopping first means no other playing state mixes into the sample.
		animation.Stop();
		var animState = state;
		animState.time = _time;
		// sampled there once, so the object takes that pose, then stopped again
		animState.enabled = true;
		animState.weight = 1f;
		animation.Sample();
		// The state is disabled again, so isPlaying is false after goTo.
		animState.enabled = false;
	}
}
