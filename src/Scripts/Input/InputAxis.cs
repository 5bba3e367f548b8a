/// <summary>
/// The gamepad axes read by BtmGamepadManager ("Axis0" to "Axis9").
/// Negative values, so that an axis used as a button can be held in a KeyCode (see InputAxisAsButton).
/// </summary>
public enum InputAxis
{
    None = 0,
    Axis0 = -1,
    Axis1 = -2,
    Axis2 = -3,
    Axis3 = -4,
    Axis4 = -5,
    Axis5 = -6,
    Axis6 = -7,
    Axis7 = -8,
    Axis8 = -9,
    Axis9 = -10
}
