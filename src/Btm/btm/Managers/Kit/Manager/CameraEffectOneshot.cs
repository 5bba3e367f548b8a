using UnityEngine;

// A camera shake played by a oneshot feedback (BtmCamera.Shake).
public class CameraEffectOneshot : ScriptableObject
{
	public Vector3 shakeValue = new Vector3(0.1f, 0.1f, 0f);
	public float timeShake = 0.3f;
}
