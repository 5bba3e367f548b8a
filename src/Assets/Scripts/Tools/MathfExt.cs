public static class MathfExt
{
	// eases 0..1 in and out (smoothstep): slow at both ends
	public static float Smooth(float _t)
	{
		return _t * _t * (3f - 2f * _t);
	}
}
