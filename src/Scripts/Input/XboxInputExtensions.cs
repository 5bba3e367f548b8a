/*
 * Classifies an XboxInput by its integer value and turns XboxAxis values and axis-direction inputs
 * into axis indices, passing the sign rules to InputAxisExtensions.
 */
using System.Linq;

public static class XboxInputExtensions
{
    public static readonly XboxAxis[] AxisValues = ((XboxAxis[])System.Enum.GetValues(typeof(XboxAxis)))
        .Where(v => v != XboxAxis.None).ToArray();

    public static readonly XboxButton[] ButtonValues = ((XboxButton[])System.Enum.GetValues(typeof(XboxButton)))
        .Where(v => v != XboxButton.None).ToArray();

    public static int index(this XboxAxis _this)
    {
        return ((InputAxis)_this).index();
    }

    public static InputType type(this XboxInput _this)
    {
        return InputAxisExtensions.getType((int)_this);
    }

    public static bool isAxis(this XboxInput _this)
    {
        return _this.type() != InputType.Button;
    }

    /// <summary>The index of the axis of an axis direction.</summary>
    public static int axisIndex(this XboxInput _this)
    {
        // A negative direction first loses NegativeAxisOffset to get back its InputAxis, so
        // LeftThumbLeft and LeftThumbRight both become Axis0 (-1), index -(-1)-1 = 0.
        InputAxis axis = _this.type() == InputType.AxisNegative
            ? (InputAxis)((int)_this - BtmGamepadManager.NegativeAxisOffset)
            : (InputAxis)_this;
        return axis.index();
    }
}
