using UnityEngine;

// Plays the game's feedbacks (sound, particles, camera effect) at a screen and a position, for an owner.
// Oneshots play and end by themselves; loops give a LoopInstance that the owner stops.
public class FeedbackManager : MonoBehaviour
{
	// A started loop feedback: its particle (if any) and its sound, until stop().
	public class LoopInstance
	{
		public ParticleEffect particle;
		public AudioManager.AudioNodesHandler sound;
		public Transform m_parent;

		// Puts the particle under _parent (a sprite or visual base), at _localPosition, so that it follows it.
		public void AttachTo(Transform _parent, Vector3 _localPosition)
		{
			if (particle != null)
			{
				particle.transform.parent = _parent;
				particle.localPosition = _localPosition;
			}
		}

		// Gives the particle back to the screen it was started in, where it is now.
		public void Unattach()
		{
			if (particle != null)
			{
				particle.transform.parent = m_parent;
			}
		}
	}

	public FeedbackBank.Block blockFeedbackBank = new FeedbackBank.Block();
	public FeedbackBank.Gui guiFeedbackBank = new FeedbackBank.Gui();

	// While a level loads (set by BtmMain until the level runs), oneshots are not played and loops start without their oneshot sounds.
	public bool SkipOneshotAndStartLoop { get; set; }

	private ParticleManager.OneshotInstance m_lastOneshotParticle = null;

	void Awake()
	{
		Manager.feedback = this;
	}

	void OnDestroy()
	{
		if (Manager.feedback == this)
		{
			Manager.feedback = null;
		}
	}

	// GUI oneshot: not placed in the level.
	public void play(FeedbackOneshot _feedback)
	{
		play(_feedback, null, Vector3.zero, Quaternion.identity, null);
	}

	public void play(FeedbackOneshot _feedback, BtmLevelScreen _screen, Vector3 _position, ActorBase _owner = null)
	{
		play(_feedback, _screen, _position, Quaternion.identity, _owner);
	}

	public void play(FeedbackOneshot _feedback, BtmLevelScreen _screen, Vector3 _position, Quaternion _rotation, ActorBase _owner)
	{
		m_lastOneshotParticle = null;
		if (_feedback == null || SkipOneshotAndStartLoop)
		{
			return;
		}
		// a oneshot in the level is only played where the camera sees it
		if (_screen != null && !IsInsideVisibleScreen(_position.x, _position.y))
		{
			return;
		}
		if (_feedback.sound != null)
		{
			Manager.audio.play(_owner, _feedback.sound, false);
		}
		if (_feedback.particle != null)
		{
			m_lastOneshotParticle = Manager.particle.play(_feedback.particle, _parentOf(_screen), _position, _rotation);
		}
		if (_feedback.cameraEffect != null)
		{
			Manager.camera.play(_feedback.cameraEffect, _position);
		}
	}

	// GUI loop (cinematics): not placed in the level.
	public LoopInstance play(FeedbackLoop _feedback)
	{
		return play(_feedback, null, Vector3.zero, Quaternion.identity, null);
	}

	public LoopInstance play(FeedbackLoop _feedback, BtmLevelScreen _screen, Vector3 _position, ActorBase _owner)
	{
		return play(_feedback, _screen, _position, Quaternion.identity, _owner);
	}

	// A loop is always started (its sound is attenuated by its owner's distance), and runs until stop().
	public LoopInstance play(FeedbackLoop _feedback, BtmLevelScreen _screen, Vector3 _position, Quaternion _rotation, ActorBase _owner)
	{
		LoopInstance instance = new LoopInstance();
		instance.m_parent = _parentOf(_screen);
		if (_feedback != null)
		{
			if (_feedback.sound != null)
			{
				instance.sound = Manager.audio.play(_owner, _feedback.sound, SkipOneshotAndStartLoop);
			}
			if (_feedback.particle != null)
			{
				instance.particle = Manager.particle.startLoop(_feedback.particle, instance.m_parent, _position, _rotation);
			}
		}
		return instance;
	}

	public void stop(ref LoopInstance _instance)
	{
		if (_instance.sound != null)
		{
			Manager.audio.stop(ref _instance.sound, false);
		}
		if (_instance.particle != null)
		{
			Manager.particle.stopLoop(_instance.particle);
			_instance.particle = null;
		}
		_instance = null;
	}

	// The particle of the last oneshot that play() started (null if it had none or was skipped).
	public ParticleManager.OneshotInstance GetParticleInLastStartedOneshotFeedback()
	{
		return m_lastOneshotParticle;
	}

	// A beam (laser, electricity) left the actor it reached: plays the feedback where the beam now goes through,
	// at the next reached actor or, if none, at the beam's owner.
	public void helperPlayPassThrough(ActorBase _reachedActor, ActorBase _owner, FeedbackOneshot _feedback)
	{
		ActorBase at = (_reachedActor != null) ? _reachedActor : _owner;
		play(_feedback, _owner.getScreen(), at.position, _owner);
	}

	public bool IsInsideVisibleScreen(float _x, float _y)
	{
		return BtmMain.Instance.MainCamera.Contains(_x, _y);
	}

	private Transform _parentOf(BtmLevelScreen _screen)
	{
		return (_screen != null) ? _screen.Root : transform;
	}
}
