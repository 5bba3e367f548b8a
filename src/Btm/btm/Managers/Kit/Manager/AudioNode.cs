using System;
using UnityEngine;

// One sound of an AudioNodes: a clip played once or looped, heard fully up to minDistance from its
// source and not at all from maxDistance (distances given by the source, see IAudioAttenuationSource).
[Serializable]
public class AudioNode
{
	public enum AudioNodeType
	{
		Oneshot,
		Loop
	}

	public AudioClip clip;
	public AudioNodeType type = AudioNodeType.Oneshot;
	public float volume = 1.0f;
	public float minDistance = 2.0f;
	public float maxDistance = 12.0f;

	// Volume factor for a source at _distance.
	public float Attenuation(float _distance)
	{
		// Both bounds are checked before the division, so a node whose minDistance equals
		// maxDistance never divides by zero.
		if (_distance <= minDistance)
		{
			return 1.0f;
		}
		if (_distance >= maxDistance)
		{
			return 0.0f;
		}
		// Linear fade between the two distances: with the defaults 2 and 12, a distance of 7 gives
		// 1 - 5/10 = 0.5.
		return 1.0f - (_distance - minDistance) / (maxDistance - minDistance);
	}
}
