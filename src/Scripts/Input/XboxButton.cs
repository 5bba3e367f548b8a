using UnityEngine;

/// <summary>
/// The buttons of an Xbox gamepad, as the joystick buttons Unity numbers them.
/// </summary>
public enum XboxButton
{
    None = 0,
    A = (int)KeyCode.JoystickButton0,
    B = (int)KeyCode.JoystickButton1,
    X = (int)KeyCode.JoystickButton2,
    Y = (int)KeyCode.JoystickButton3,
    LeftShoulder = (int)KeyCode.JoystickButton4,
    RightShoulder = (int)KeyCode.JoystickButton5,
    Back = (int)KeyCode.JoystickButton6,
    Start = (int)KeyCode.JoystickButton7,
    LeftThumb = (int)KeyCode.JoystickButton8,
    RightThumb = (int)KeyCode.JoystickButton9
}
