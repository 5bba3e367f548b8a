// Stand-in for NGUI's UICamera (the UI event camera), as modified for this game: it reads the mouse through
// mouseInterface (the game's input manager, which also stands for a gamepad cursor) instead of Input.
using UnityEngine;

public interface IMouseOrGamepad
{
	bool GetMouseButton(int _index);
	bool GetMouseButtonUp(int _index);
	bool GetMouseButtonDown(int _index);
	Vector2 mousePosition { get; }
}

public class UICamera : MonoBehaviour
{
	public static IMouseOrGamepad mouseInterface;
}
