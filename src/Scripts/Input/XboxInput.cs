/// <summary>
/// Any input of an Xbox gamepad: its buttons (values of XboxButton) and the directions of its axes (values of InputAxisAsButton).
/// </summary>
public enum XboxInput
{
    /// <summary>
    /// None is 0, which InputAxisExtensions.getType treats as a button.
    /// </summary>
    None = 0,

    /// <summary>
    /// Buttons take the KeyCode joystick-button numbers, which are zero or above, so they can be
    /// held in a KeyCode as buttons.
    /// </summary>
    ButtonA = (int)XboxButton.A,
    ButtonB = (int)XboxButton.B,
    ButtonX = (int)XboxButton.X,
    ButtonY = (int)XboxButton.Y,
    ButtonLeftShoulder = (int)XboxButton.LeftShoulder,
    ButtonRightShoulder = (int)XboxButton.RightShoulder,
    ButtonBack = (int)XboxButton.Back,
    ButtonStart = (int)XboxButton.Start,
    ButtonLeftThumb = (int)XboxButton.LeftThumb,
    ButtonRightThumb = (int)XboxButton.RightThumb,

    /// <summary>
    /// Axis directions are negative: on each stick axis, left or down takes the Negative value and
    /// right or up the Positive one.
    /// </summary>
    LeftThumbLeft = (int)InputAxisAsButton.Axis0Negative,
    LeftThumbRight = (int)InputAxisAsButton.Axis0Positive,
    LeftThumbDown = (int)InputAxisAsButton.Axis1Negative,
    LeftThumbUp = (int)InputAxisAsButton.Axis1Positive,
    RightThumbLeft = (int)InputAxisAsButton.Axis3Negative,
    RightThumbRight = (int)InputAxisAsButton.Axis3Positive,
    RightThumbDown = (int)InputAxisAsButton.Axis4Negative,
    RightThumbUp = (int)InputAxisAsButton.Axis4Positive,
    DpadLeft = (int)InputAxisAsButton.Axis5Negative,
    DpadRight = (int)InputAxisAsButton.Axis5Positive,
    DpadDown = (int)InputAxisAsButton.Axis6Negative,
    DpadUp = (int)InputAxisAsButton.Axis6Positive,
    /// <summary>
    /// Each trigger uses the positive side of its own axis, 8 or 9, not XboxAxis.Triggers on axis
    /// 2.
    /// </summary>
    LeftTrigger = (int)InputAxisAsButton.Axis8Positive,
    RightTrigger = (int)InputAxisAsButton.Axis9Positive
}
