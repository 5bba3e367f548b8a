using System.Collections.Generic;
using UnityEngine;

public static class GUIExt
{
	static Stack<Color> s_colors = new Stack<Color>();

	// draws the next GUI controls in _color, until EndColor gives back the previous colour
	public static void BeginColor(Color _color)
	{
		s_colors.Push(GUI.color);
		GUI.color = _color;
	}

	public static void EndColor()
	{
		GUI.color = s_colors.Pop();
	}
}
