using UnityEngine;

public static class ColorExt
{
	// the same colour with another alpha
	public static Color a(this Color _color, float _alpha)
	{
		_color.a = _alpha;
		return _color;
	}
}
