using UnityEngine;

public static class ColorExt
{
	// the same colour with another alpha
	public static Color a(this Color _color, float _alpha)
	{
		_color.a = _alpha;
		return _color;
	}

	// the colour _rgb, with this colour's alpha
	public static Color rgb(this Color _color, Color _rgb)
	{
		_rgb.a = _color.a;
		return _rgb;
	}
}
