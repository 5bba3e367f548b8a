using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class TestPanning : MonoBehaviour
{
	private AudioSource audioSource;

	// Use this for initialization
	void Start()
	{
		audioSource = GetComponent<AudioSource>();
		audioSource.playOnAwake = false;
	}

	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// The source must be enabled before Play, or it will not play.
	/// </summary>
	public void OnSelectedBegin()
	{
		audioSource.enabled = true;
		audioSource.Play();
	}

	public void OnSelectedEnd()
	{
		audioSource.Stop();
		audioSource.enabled = false;
	}
}
