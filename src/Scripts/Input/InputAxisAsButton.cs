/// <summary>
/// One direction of a gamepad axis used as a button.
/// The positive direction has the value of its InputAxis, the negative one that value plus BtmGamepadManager.NegativeAxisOffset.
/// </summary>
public enum InputAxisAsButton
{
    None = 0,

    Axis0Positive = (int)InputAxis.Axis0,
    Axis1Positive = (int)InputAxis.Axis1,
    Axis2Positive = (int)InputAxis.Axis2,
    Axis3Positive = (int)InputAxis.Axis3,
    Axis4Positive = (int)InputAxis.Axis4,
    Axis5Positive = (int)InputAxis.Axis5,
    Axis6Positive = (int)InputAxis.Axis6,
    Axis7Positive = (int)InputAxis.Axis7,
    Axis8Positive = (int)InputAxis.Axis8,
    Axis9Positive = (int)InputAxis.Axis9,

    Axis0Negative = (int)InputAxis.Axis0 + BtmGamepadManager.NegativeAxisOffset,
    Axis1Negative = (int)InputAxis.Axis1 + BtmGamepadManager.NegativeAxisOffset,
    Axis2Negative = (int)InputAxis.Axis2 + BtmGamepadManager.NegativeAxisOffset,
    Axis3Negative = (int)InputAxis.Axis3 + BtmGamepadManager.NegativeAxisOffset,
    Axis4Negative = (int)InputAxis.Axis4 + BtmGamepadManager.NegativeAxisOffset,
    Axis5Negative = (int)InputAxis.Axis5 + BtmGamepadManager.NegativeAxisOffset,
    Axis6Negative = (int)InputAxis.Axis6 + BtmGamepadManager.NegativeAxisOffset,
    Axis7Negative = (int)InputAxis.Axis7 + BtmGamepadManager.NegativeAxisOffset,
    Axis8Negative = (int)InputAxis.Axis8 + BtmGamepadManager.NegativeAxisOffset,
    Axis9Negative = (int)InputAxis.Axis9 + BtmGamepadManager.NegativeAxisOffset
}
