/// <summary>
/// What a gamepad input is: a button, or one direction of an axis.
/// </summary>
public enum InputType
{
    Button,
    AxisPositive,
    AxisNegative
}
