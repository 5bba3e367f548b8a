using UnityEngine;

// A feedback that plays until stopped: a looping sound and a looping particle (each optional).
public class FeedbackLoop : MonoBehaviour
{
	public AudioNodes sound;
	public ParticleEffect particle;
}
