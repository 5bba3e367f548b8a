using UnityEngine;

/// <summary>
/// The portal a Psychobot comes out of when a level starts (see BtmMovesHandler.MakePortalAppeareance):
/// it plays for Duration seconds, then goes away
/// </summary>
public class PortalEntrance : MonoBehaviour {
	public float Duration = 0.5f;

	protected float m_timeLeft;

	/// <summary>
	/// Duration is read only here, so changing it after Start has no effect; the object destroys
	/// itself on the first frame the countdown reaches zero or below.
	/// </summary>
	void Start() {
		m_timeLeft = Duration;
	}

	void Update() {
		m_timeLeft -= Time.deltaTime;
		if (m_timeLeft <= 0f) {
			Destroy(gameObject);
		}
	}
}
