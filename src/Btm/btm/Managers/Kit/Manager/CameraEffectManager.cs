using UnityEngine;

// Plays the camera effects of the feedbacks on the game's camera.
public class CameraEffectManager : MonoBehaviour
{
	void Awake()
	{
		Manager.camera = this;
	}

	void OnDestroy()
	{
		if (Manager.camera == this)
		{
			Manager.camera = null;
		}
	}

	// Shakes the camera if it sees _position (no camera outside a game).
	public void play(CameraEffectOneshot _effect, Vector3 _position)
	{
		if (BtmMain.Instance != null && BtmMain.Instance.MainCamera != null)
		{
			BtmMain.Instance.MainCamera.Shake(_effect, _position.x, _position.y);
		}
	}
}
