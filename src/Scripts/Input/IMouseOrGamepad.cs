using UnityEngine;

/// <summary>
/// The mouse as the UI reads it (UICamera.mouseInterface): the real mouse, or the gamepad driving the cursor.
/// </summary>
public interface IMouseOrGamepad
{
    bool GetMouseButton(int _index);
    bool GetMouseButtonDown(int _index);
    bool GetMouseButtonUp(int _index);
    Vector2 mousePosition { get; }
}
