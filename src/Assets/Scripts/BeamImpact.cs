using UnityEngine;

// The impact drawn where a beam (laser, electricity, wind) starts, crosses a mirror or ends; shared by the
// beams of a kind and placed by their WindTrail.
public class BeamImpact : MonoBehaviour
{
	// Shows the impact at _position, turned along the beam (_angle: degrees around z).
	public void ShowAt(Vector3 _position, float _angle)
	{
		transform.position = _position;
		transform.localEulerAngles = new Vector3(0.0f, 0.0f, _angle);
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
