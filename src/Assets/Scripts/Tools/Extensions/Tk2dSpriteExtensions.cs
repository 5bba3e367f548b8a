// Play state of a tk2d animated sprite, in the game's lower-case style.
public static class Tk2dSpriteExtensions
{
	public static bool isPlaying(this tk2dAnimatedSprite _sprite)
	{
		return _sprite.Playing;
	}

	public static bool isPlaying(this tk2dAnimatedSprite _sprite, string _clipName)
	{
		return _sprite.IsPlaying(_clipName);
	}
}
