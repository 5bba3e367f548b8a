/// <summary>
/// The axes of an Xbox gamepad, among the axes read by BtmGamepadManager.
/// </summary>
public enum XboxAxis
{
    None = 0,
    LeftThumbX = (int)InputAxis.Axis0,
    LeftThumbY = (int)InputAxis.Axis1,
    Triggers = (int)InputAxis.Axis2,
    RightThumbX = (int)InputAxis.Axis3,
    RightThumbY = (int)InputAxis.Axis4,
    DpadX = (int)InputAxis.Axis5,
    DpadY = (int)InputAxis.Axis6,
    LeftTrigger = (int)InputAxis.Axis8,
    RightTrigger = (int)InputAxis.Axis9
}
