using UnityEngine;

// A particle prefab that the feedbacks play: its particle system, placed and scaled by the feedback's owner.
[RequireComponent(typeof(ParticleSystem))]
public class ParticleEffect : MonoBehaviour
{
	// How long a oneshot lives (and a stopped loop keeps its last particles), in seconds.
	public float duration = 1.0f;

	private ParticleSystem m_particleSystem;

	public ParticleSystem ParticleSystem { get { return m_particleSystem; } }

	public Vector3 scale
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	public Vector3 localPosition
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	// Euler angles, in degrees.
	public Vector3 localRotation
	{
		get { return transform.localEulerAngles; }
		set { transform.localEulerAngles = value; }
	}

	public Color startColor
	{
		get { return m_particleSystem.startColor; }
		set { m_particleSystem.startColor = value; }
	}

	void Awake()
	{
		m_particleSystem = GetComponent<ParticleSystem>();
	}

	// Starts emitting again from the start; _bClear removes the particles already out.
	public void ForceRestart(bool _bClear = true)
	{
		if (_bClear)
		{
			m_particleSystem.Clear();
		}
		m_particleSystem.enableEmission = true;
		m_particleSystem.Play();
	}

	// Stops emitting; the particles already out live on.
	public void StopEmission()
	{
		m_particleSystem.enableEmission = false;
		m_particleSystem.Stop();
	}
}
