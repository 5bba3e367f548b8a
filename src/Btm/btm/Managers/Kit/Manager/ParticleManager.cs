/*
 * Spawns particle effect instances and destroys them when their time is up, and registers itself
 * as Manager.particle while it lives. play spawns an instance and queues it for its prefab's
 * duration. startLoop spawns one that stays until the caller passes it to stopLoop, which stops
 * emission and queues it the same way so its last particles can fade. Update counts every queued
 * entry down each frame.
 */
using System.Collections.Generic;
using UnityEngine;

// Spawns the feedbacks' particles: oneshots live for their duration, loops until stopped (then their particles die out).
public class ParticleManager : MonoBehaviour
{
	public class OneshotInstance
	{
		public ParticleEffect particle;
		public float timeLeft;
	}

	private readonly List<OneshotInstance> m_dying = new List<OneshotInstance>();

	void Awake()
	{
		Manager.particle = this;
	}

	void OnDestroy()
	{
		if (Manager.particle == this)
		{
			Manager.particle = null;
		}
	}

	public OneshotInstance play(ParticleEffect _prefab, Transform _parent, Vector3 _position, Quaternion _rotation)
	{
		OneshotInstance instance = new OneshotInstance();
		instance.particle = _spawn(_prefab, _parent, _position, _rotation);
		instance.timeLeft = instance.particle.duration;
		m_dying.Add(instance);
		return instance;
	}

	public ParticleEffect startLoop(ParticleEffect _prefab, Transform _parent, Vector3 _position, Quaternion _rotation)
	{
		return _spawn(_prefab, _parent, _position, _rotation);
	}

	public void stopLoop(ParticleEffect _particle)
	{
		_particle.StopEmission();
		OneshotInstance instance = new OneshotInstance();
		instance.particle = _particle;
		instance.timeLeft = _particle.duration;
		m_dying.Add(instance);
	}

	void Update()
	{
		// Iterates backwards so that RemoveAt(i) does not shift entries still to be visited. With
		// a 1 s duration and 0.25 s frames, an entry is destroyed on the fourth Update (0.75, 0.5,
		// 0.25, then 0).
		for (int i = m_dying.Count - 1; i >= 0; --i)
		{
			OneshotInstance instance = m_dying[i];
			instance.timeLeft -= Time.deltaTime;
			// gone with its screen, or done
			if (instance.particle == null || instance.timeLeft <= 0f)
			{
				if (instance.particle != null)
				{
					Destroy(instance.particle.gameObject);
				}
				m_dying.RemoveAt(i);
			}
		}
	}

	private ParticleEffect _spawn(ParticleEffect _prefab, Transform _parent, Vector3 _position, Quaternion _rotation)
	{
		ParticleEffect particle = Instantiate(_prefab, _position, _rotation) as ParticleEffect;
		particle.transform.parent = _parent;
		particle.ForceRestart();
		return particle;
	}
}
