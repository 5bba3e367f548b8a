/*
 * Samples ten generic controller axes once per frame and turns each one into held, just-pressed
 * and just-released flags, while keeping last frame's raw values. Update fills every state array
 * before it asks the input profile to refresh, so the profile and all getters read one consistent
 * snapshot for the frame. The getters accept several input enums and reduce each one to an index
 * into these arrays, or to a Unity key query for real buttons. A signed axis can be read as two
 * virtual buttons, one for each direction. The any* methods scan for the first active input, and
 * the instance registers itself as Manager.gamepad whenever it wakes or is enabled.
 */
using UnityEngine;

public class BtmGamepadManager : MonoBehaviour
{
    public const int AxisCount = 10;
    /// <summary>
    /// An axis counts as active when its value is beyond this magnitude in either direction: 0.6 or
    /// -0.6 is active, and 0.5 is not.
    /// </summary>
    public const float AxisThreshold = 0.5f;
    /// <summary>
    /// A negative-direction axis-as-button value is mapped back to its axis by subtracting this
    /// offset, which adds 100, so a value of -97 becomes axis 3.
    /// </summary>
    public const int NegativeAxisOffset = -100;

    /// <summary>
    /// getButtonUp reads these values because on the release frame the current value is already
    /// inside the threshold and no longer shows which direction was held.
    /// </summary>
    private readonly float[] prevAxisValues = new float[AxisCount];
    private readonly float[] axisValues = new float[AxisCount];
    private readonly bool[] axis = new bool[AxisCount];
    /// <summary>
    /// True only in the frame an axis goes from inactive to active; axisUp is the reverse.
    /// </summary>
    private readonly bool[] axisDown = new bool[AxisCount];
    private readonly bool[] axisUp = new bool[AxisCount];

    /// <summary>
    /// Awake and OnEnable both set Manager.gamepad, so re-enabling this component makes it the
    /// registered instance again.
    /// </summary>
    protected void Awake()
    {
        Manager.gamepad = this;
    }

    protected void OnEnable()
    {
        Manager.gamepad = this;
    }

    protected void Update()
    {
        // The copy happens before sampling so that prevAxisValues holds the previous frame and not
        // the current one.
        for (int i = 0; i < AxisCount; i++) {
            prevAxisValues[i] = axisValues[i];
        }

        // Each of these axis names must be defined in the project's Input Manager settings,
        // because Unity throws for an unknown axis name.
        axisValues[0] = Input.GetAxis("Axis0");
        axisValues[1] = Input.GetAxis("Axis1");
        axisValues[2] = Input.GetAxis("Axis2");
        axisValues[3] = Input.GetAxis("Axis3");
        axisValues[4] = Input.GetAxis("Axis4");
        axisValues[5] = Input.GetAxis("Axis5");
        axisValues[6] = Input.GetAxis("Axis6");
        axisValues[7] = Input.GetAxis("Axis7");
        axisValues[8] = Input.GetAxis("Axis8");
        axisValues[9] = Input.GetAxis("Axis9");

        for (int i = 0; i < AxisCount; i++) {
            bool b = axisValues[i] > AxisThreshold || axisValues[i] < -AxisThreshold;
            // Each axis is compared with last frame's held flag. With axis[i] false and a value of
            // 0.7, axisDown is true for this frame only; on the next frame, with the value still
            // at 0.7, it goes back to false.
            axisDown[i] = !axis[i] && b;
            axisUp[i] = axis[i] && !b;
            axis[i] = b;
        }

        // This runs last so that the profile's analog movement, read through getAxisValue, sees
        // this frame's values rather than last frame's.
        if (Manager.input) {
            Manager.input.gamepadProfile.update();
        }
    }

    public float getPrevAxisValue(InputAxis _axis)
    {
        return prevAxisValues[_axis.index()];
    }

    public float getAxisValue(InputAxis _axis)
    {
        return axisValues[_axis.index()];
    }

    public bool getAxis(InputAxis _axis)
    {
        return axis[_axis.index()];
    }

    public bool getAxisDown(InputAxis _axis)
    {
        return axisDown[_axis.index()];
    }

    public bool getAxisUp(InputAxis _axis)
    {
        return axisUp[_axis.index()];
    }

    /// <summary>
    /// Only the AxisPositive and AxisNegative types are valid here, and anything else throws. A
    /// direction counts as pressed when the axis is active and its sign matches, so a value of -0.8
    /// presses the negative button and not the positive one.
    /// </summary>
    public bool getButton(InputAxisAsButton _axis)
    {
        switch (_axis.type()) {
        case InputType.AxisPositive:
        {
            InputAxis axis = (InputAxis)_axis;
            return getAxis(axis) && getAxisValue(axis) > 0.0f;
        }
        case InputType.AxisNegative:
        {
            InputAxis axis = (InputAxis)((int)_axis - NegativeAxisOffset);
            return getAxis(axis) && getAxisValue(axis) < 0.0f;
        }
        default:
            throw new System.ArgumentOutOfRangeException();
        }
    }

    public bool getButtonDown(InputAxisAsButton _axis)
    {
        switch (_axis.type()) {
        case InputType.AxisPositive:
        {
            InputAxis axis = (InputAxis)_axis;
            return getAxisDown(axis) && getAxisValue(axis) > 0.0f;
        }
        case InputType.AxisNegative:
        {
            InputAxis axis = (InputAxis)((int)_axis - NegativeAxisOffset);
            return getAxisDown(axis) && getAxisValue(axis) < 0.0f;
        }
        default:
            throw new System.ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// The previous value's sign is used because the axis has just dropped inside the threshold. A
    /// stick released from -0.8 to 0.1 reports the negative button as released, not the positive
    /// one.
    /// </summary>
    public bool getButtonUp(InputAxisAsButton _axis)
    {
        switch (_axis.type()) {
        case InputType.AxisPositive:
        {
            InputAxis axis = (InputAxis)_axis;
            return getAxisUp(axis) && getPrevAxisValue(axis) > 0.0f;
        }
        case InputType.AxisNegative:
        {
            InputAxis axis = (InputAxis)((int)_axis - NegativeAxisOffset);
            return getAxisUp(axis) && getPrevAxisValue(axis) < 0.0f;
        }
        default:
            throw new System.ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Negative key codes are treated as axis-as-button values, and non-negative ones go straight
    /// to Unity's key queries.
    /// </summary>
    public bool getButton(KeyCode _input)
    {
        return (int)_input < 0 ? getButton((InputAxisAsButton)_input) : Input.GetKey(_input);
    }

    public bool getButtonDown(KeyCode _input)
    {
        return (int)_input < 0 ? getButtonDown((InputAxisAsButton)_input) : Input.GetKeyDown(_input);
    }

    public bool getButtonUp(KeyCode _input)
    {
        return (int)_input < 0 ? getButtonUp((InputAxisAsButton)_input) : Input.GetKeyUp(_input);
    }

    public float getAxisValue(XboxAxis _axis)
    {
        return axisValues[_axis.index()];
    }

    public bool getAxis(XboxAxis _axis)
    {
        return axis[_axis.index()];
    }

    public bool getAxisDown(XboxAxis _axis)
    {
        return axisDown[_axis.index()];
    }

    public bool getAxisUp(XboxAxis _axis)
    {
        return axisUp[_axis.index()];
    }

    /// <summary>
    /// Each XboxButton value is cast straight to KeyCode and used as a Unity key code as-is.
    /// </summary>
    public bool getButton(XboxButton _button)
    {
        return Input.GetKey((KeyCode)_button);
    }

    public bool getButtonDown(XboxButton _button)
    {
        return Input.GetKeyDown((KeyCode)_button);
    }

    public bool getButtonUp(XboxButton _button)
    {
        return Input.GetKeyUp((KeyCode)_button);
    }

    /// <summary>
    /// Each XboxInput axis getter asserts that the value is an axis before indexing with axisIndex.
    /// </summary>
    public float getAxisValue(XboxInput _axis)
    {
        DebugExt.AssertError(_axis.isAxis(), _axis + " is not an axis!");
        return axisValues[_axis.axisIndex()];
    }

    public bool getAxis(XboxInput _axis)
    {
        DebugExt.AssertError(_axis.isAxis(), _axis + " is not an axis!");
        return axis[_axis.axisIndex()];
    }

    public bool getAxisDown(XboxInput _axis)
    {
        DebugExt.AssertError(_axis.isAxis(), _axis + " is not an axis!");
        return axisDown[_axis.axisIndex()];
    }

    public bool getAxisUp(XboxInput _axis)
    {
        DebugExt.AssertError(_axis.isAxis(), _axis + " is not an axis!");
        return axisUp[_axis.axisIndex()];
    }

    /// <summary>
    /// Buttons go to the key query, and axis directions follow the same sign rule as the
    /// InputAxisAsButton overloads.
    /// </summary>
    public bool getButton(XboxInput _input)
    {
        switch (_input.type()) {
        case InputType.Button:
            return getButton((XboxButton)_input);
        case InputType.AxisPositive:
        {
            InputAxis axis = (InputAxis)_input;
            return getAxis(axis) && getAxisValue(axis) > 0.0f;
        }
        case InputType.AxisNegative:
        {
            InputAxis axis = (InputAxis)((int)_input - NegativeAxisOffset);
            return getAxis(axis) && getAxisValue(axis) < 0.0f;
        }
        default:
            throw new System.ArgumentOutOfRangeException();
        }
    }

    public bool getButtonDown(XboxInput _input)
    {
        switch (_input.type()) {
        case InputType.Button:
            return getButtonDown((XboxButton)_input);
        case InputType.AxisPositive:
        {
            InputAxis axis = (InputAxis)_input;
            return getAxisDown(axis) && getAxisValue(axis) > 0.0f;
        }
        case InputType.AxisNegative:
        {
            InputAxis axis = (InputAxis)((int)_input - NegativeAxisOffset);
            return getAxisDown(axis) && getAxisValue(axis) < 0.0f;
        }
        default:
            throw new System.ArgumentOutOfRangeException();
        }
    }

    public bool getButtonUp(XboxInput _input)
    {
        switch (_input.type()) {
        case InputType.Button:
            return getButtonUp((XboxButton)_input);
        case InputType.AxisPositive:
        {
            InputAxis axis = (InputAxis)_input;
            return getAxisUp(axis) && getPrevAxisValue(axis) > 0.0f;
        }
        case InputType.AxisNegative:
        {
            InputAxis axis = (InputAxis)((int)_input - NegativeAxisOffset);
            return getAxisUp(axis) && getPrevAxisValue(axis) < 0.0f;
        }
        default:
            throw new System.ArgumentOutOfRangeException();
        }
    }


    /// <summary>
    /// The loop counts down from 9, so when several axes go active in the same frame the
    /// highest-numbered one is returned. None is returned when no axis went active this frame.
    /// </summary>
    public InputAxis anyGamepadAxis()
    {
        for (int i = 9; i > 0; i--) {
            InputAxis _axis = (InputAxis)i;
            if (getAxisDown(_axis)) {
                return _axis;
            }
        }

        return InputAxis.None;
    }

    public InputAxisAsButton anyGamepadAxisAsButton()
    {
        // The loop walks AxisAsButtonValues from index 2*AxisCount-1 (19) down to 0, so that array
        // needs at least 20 entries. It returns the first direction pressed this frame.
        for (int i = 2*AxisCount -1; i >= 0; i--) {
            var _axis = InputAxisExtensions.AxisAsButtonValues[i];
            if (getButtonDown(_axis)) {
                return _axis;
            }
        }

        return InputAxisAsButton.None;
    }

    public KeyCode anyGamepadButton()
    {
        return InputUtility.anyGamepadButton();
    }

    /// <summary>
    /// Axis directions take precedence over buttons. A direction is returned cast to KeyCode, and
    /// the KeyCode overloads send it back to the axis path when its value is negative.
    /// </summary>
    public KeyCode anyGamepadInput()
    {
        InputAxisAsButton axis = anyGamepadAxisAsButton();
        return axis != InputAxisAsButton.None ? (KeyCode)axis : anyGamepadButton();
    }

    /// <summary>
    /// Unlike anyGamepadAxis, this checks held state rather than the press edge, and it returns the
    /// first active entry in AxisValues order.
    /// </summary>
    public XboxAxis anyXboxAxis()
    {
        for (int i = 0; i < XboxInputExtensions.AxisValues.Length; i++) {
            XboxAxis _axis = XboxInputExtensions.AxisValues[i];
            if (getAxis(_axis)) {
                return _axis;
            }
        }

        return XboxAxis.None;
    }

    /// <summary>
    /// The first held button in ButtonValues order is returned, or None when none is held.
    /// </summary>
    public XboxButton anyXboxButton()
    {
        for (int i = 0; i < XboxInputExtensions.ButtonValues.Length; i++) {
            XboxButton _button = XboxInputExtensions.ButtonValues[i];
            if (getButton(_button)) {
                return _button;
            }
        }
        
        return XboxButton.None;
    }
}
