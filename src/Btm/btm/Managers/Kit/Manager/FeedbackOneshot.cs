using UnityEngine;

// A feedback that plays once: a sound, a particle and a camera effect (each optional).
public class FeedbackOneshot : MonoBehaviour
{
	public AudioNodes sound;
	public ParticleEffect particle;
	public CameraEffectOneshot cameraEffect;
}
