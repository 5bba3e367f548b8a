using UnityEngine;

// A sound asset: a music track (a tracklist's loop, a menu music) or sound effects.
public class AudioNodes : AudioNodesBase
{
	public enum Type
	{
		Music,
		Sfx
	}

	public Type type = Type.Music;

	/// <summary>
	/// Only the Sfx type counts as an effect; the default Music does not.
	/// </summary>
	public override bool IsSfx { get { return type == Type.Sfx; } }
}
