using UnityEngine;

public static class InputUtility
{
    /// <summary>The gamepad button pressed this frame, KeyCode.None if there is none.</summary>
    public static KeyCode anyGamepadButton()
    {
        for (KeyCode button = KeyCode.JoystickButton0; button <= KeyCode.JoystickButton19; button++) {
            if (Input.GetKeyDown(button)) {
                return button;
            }
        }
        return KeyCode.None;
    }
}
