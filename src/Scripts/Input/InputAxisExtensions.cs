using System.Linq;
using UnityEngine;

public static class InputAxisExtensions
{
    /// <summary>Both directions of every gamepad axis.</summary>
    public static readonly InputAxisAsButton[] AxisAsButtonValues = ((InputAxisAsButton[])System.Enum.GetValues(typeof(InputAxisAsButton)))
        .Where(v => v != InputAxisAsButton.None).ToArray();

    /// <summary>The index of the axis among the values read by BtmGamepadManager.</summary>
    public static int index(this InputAxis _this)
    {
        return -(int)_this - 1;
    }

    public static InputType type(this InputAxisAsButton _this)
    {
        return getType((int)_this);
    }

    /// <summary>The axis that an input (a key, a button or an axis direction) uses, None for a key or a button.</summary>
    public static InputAxis toAxis(this KeyCode _this)
    {
        switch (getType((int)_this)) {
        case InputType.AxisPositive:
            return (InputAxis)_this;
        case InputType.AxisNegative:
            return (InputAxis)((int)_this - BtmGamepadManager.NegativeAxisOffset);
        default:
            return InputAxis.None;
        }
    }

    /// <summary>Keys and buttons have positive values, axis directions negative ones (see InputAxisAsButton).</summary>
    public static InputType getType(int _input)
    {
        if (_input >= 0) {
            return InputType.Button;
        }
        return _input > BtmGamepadManager.NegativeAxisOffset ? InputType.AxisPositive : InputType.AxisNegative;
    }
}
