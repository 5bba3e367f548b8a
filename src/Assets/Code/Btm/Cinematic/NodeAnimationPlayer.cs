using UnityEngine;

/// <summary>
/// Plays nodes (in, loop, out clips) on its Animation; the Animation queues the clips, so the player needs no update.
/// </summary>
public abstract class NodeAnimationPlayer : BaseAnimationPlayer
{
	protected AnimationPlayerNode m_lastNode = null;

	/// <summary>
	/// Play the node now, or after the playing clips when _bQueued
	/// </summary>
	public void Play(AnimationPlayerNode _node, bool _bQueued)
	{
		if (_node == null)
		{
			return;
		}

		// Without an in clip the loop starts at once. A node with neither clip does nothing, and
		// m_lastNode keeps the previous node.
		AnimationClip first = _node.clipIn != null ? _node.clipIn : _node.clipLoop;
		if (first == null)
		{
			return;
		}

		if (_bQueued)
		{
			// PlayQueued returns a new queued state, so that state is the one to set up, not
			// animation[first.name].
			_setup(animation.PlayQueued(first.name), _node, first);
		}
		else
		{
			animation.Play(first.name);
			_setup(animation[first.name], _node, first);
		}

		// The loop is queued behind the in clip, so it starts when that clip ends.
		if (first != _node.clipLoop && _node.clipLoop != null)
		{
			_setup(animation.PlayQueued(_node.clipLoop.name), _node, _node.clipLoop);
		}

		m_lastNode = _node;
	}

	public void Play(AnimationPlayerNode _node)
	{
		Play(_node, false);
	}

	public void PlayQueued(AnimationPlayerNode _node)
	{
		Play(_node, true);
	}

	/// <summary>
	/// Stop the loop of the last node played
	/// </summary>
	public void StopLastUberNode(StopMode _mode)
	{
		if (m_lastNode == null)
		{
			return;
		}

		if (_mode == StopMode.PlayOut && m_lastNode.clipOut != null)
		{
			animation.Play(m_lastNode.clipOut.name);
			_setup(animation[m_lastNode.clipOut.name], m_lastNode, m_lastNode.clipOut);
		}
		else if (m_lastNode.clipLoop != null)
		{
			animation.Stop();	// every state, so the loop's queued clone too (stopping it by the clip's name leaves that)
		}

		// The node is forgotten in every case, so a second stop does nothing.
		m_lastNode = null;
	}

	protected void _setup(AnimationState _state, AnimationPlayerNode _node, AnimationClip _clip)
	{
		if (_state != null)
		{
			_state.speed = _node.speed;
			// Only the loop clip repeats; the in and out clips play once.
			_state.wrapMode = (_clip == _node.clipLoop) ? WrapMode.Loop : WrapMode.Once;
		}
	}
}
