using UnityEngine;

// A sound asset that the AudioManager plays: its nodes (oneshots and loops) start together.
public abstract class AudioNodesBase : MonoBehaviour
{
	/// <summary>
	/// Never null by default: a new asset starts with no nodes.
	/// </summary>
	public AudioNode[] nodes = new AudioNode[0];

	// Sound effects are heard through the level's attenuation and the effects volume; the rest is music.
	public abstract bool IsSfx { get; }
}
