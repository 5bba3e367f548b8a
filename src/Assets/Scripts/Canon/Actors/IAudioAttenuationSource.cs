// A sound source that the audio manager attenuates by its distance to the listener (the player).
public interface IAudioAttenuationSource
{
	bool IsAttenuationSourceDirty();
	/// <summary>
	/// Distance from this source to _node, which sets how much the source is attenuated.
	/// </summary>
	float EvalutateDistance(AudioNode _node);
}
