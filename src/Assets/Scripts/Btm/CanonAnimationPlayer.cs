using UnityEngine;

/// <summary>
/// The animations of the canon model: loading a block, idle while loaded, shooting (unloading) and coming back, idle while empty
/// </summary>
public class CanonAnimationPlayer : NodeAnimationPlayer
{
	public AnimationPlayerNode nodeIdleFull;
	public AnimationPlayerNode nodeLoading;
	public AnimationPlayerNode nodeUnloaded;
	public AnimationPlayerNode nodeUnloading;
	public AnimationPlayerNode nodeUnloadingReturn;
}
