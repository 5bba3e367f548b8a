using System;
using UnityEngine;

/// <summary>
/// The input that does one action: a key, a gamepad button, or an axis direction (an InputAxisAsButton held in a KeyCode).
/// </summary>
[Serializable]
public class InputButtonMapping
{
    public KeyCode input;

    public bool isPressed { get { return Manager.gamepad.getButton(input); } }
    public bool isJustDown { get { return Manager.gamepad.getButtonDown(input); } }
    public bool isJustUp { get { return Manager.gamepad.getButtonUp(input); } }
}
