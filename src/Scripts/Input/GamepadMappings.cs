/*
 * Holds one serializable InputButtonMapping for each Xbox gamepad input the game reads, plus a
 * hasData flag, and answers queries by XboxInput through a lookup that init() builds. The lookup
 * is not serialized, so init() must run after the object is created or loaded and before anyButton
 * or the isPressed/isJustDown/isJustUp queries, which throw on a null lookup. Each query passes to
 * its mapping, which asks Manager.gamepad.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The input chosen for every button and stick direction of the Xbox gamepad the game is played with
/// (a profile's defaults, or the player's own mapping kept in the user settings).
/// </summary>
[Serializable]
public class GamepadMappings
{
    /// <summary>
    /// init() stores these same objects, so assigning a new mapping to a field after init leaves
    /// the lookup on the old one until init runs again.
    /// </summary>
    public InputButtonMapping A = new InputButtonMapping();
    public InputButtonMapping B = new InputButtonMapping();
    public InputButtonMapping X = new InputButtonMapping();
    public InputButtonMapping Y = new InputButtonMapping();
    public InputButtonMapping back = new InputButtonMapping();
    public InputButtonMapping start = new InputButtonMapping();
    public InputButtonMapping leftShoulder = new InputButtonMapping();
    public InputButtonMapping rightShoulder = new InputButtonMapping();
    public InputButtonMapping leftTrigger = new InputButtonMapping();
    public InputButtonMapping rightTrigger = new InputButtonMapping();
    public InputButtonMapping dpadLeft = new InputButtonMapping();
    public InputButtonMapping dpadRight = new InputButtonMapping();
    public InputButtonMapping leftThumbLeft = new InputButtonMapping();
    public InputButtonMapping leftThumbRight = new InputButtonMapping();
    public InputButtonMapping leftThumbDown = new InputButtonMapping();
    public InputButtonMapping leftThumbUp = new InputButtonMapping();

    /// <summary>Set once the player has configured the gamepad: only then does the mapping replace the defaults.</summary>
    public bool hasData;

    [NonSerialized]
    private Dictionary<XboxInput, InputButtonMapping> m_byInput;

    public void init()
    {
        // It has sixteen entries: ButtonLeftThumb, ButtonRightThumb, the right-stick directions,
        // DpadDown and DpadUp have none.
        m_byInput = new Dictionary<XboxInput, InputButtonMapping> {
            { XboxInput.ButtonA, A },
            { XboxInput.ButtonB, B },
            { XboxInput.ButtonX, X },
            { XboxInput.ButtonY, Y },
            { XboxInput.ButtonBack, back },
            { XboxInput.ButtonStart, start },
            { XboxInput.ButtonLeftShoulder, leftShoulder },
            { XboxInput.ButtonRightShoulder, rightShoulder },
            { XboxInput.LeftTrigger, leftTrigger },
            { XboxInput.RightTrigger, rightTrigger },
            { XboxInput.DpadLeft, dpadLeft },
            { XboxInput.DpadRight, dpadRight },
            { XboxInput.LeftThumbLeft, leftThumbLeft },
            { XboxInput.LeftThumbRight, leftThumbRight },
            { XboxInput.LeftThumbDown, leftThumbDown },
            { XboxInput.LeftThumbUp, leftThumbUp },
        };
    }

    public bool anyButton
    {
        get {
            // Stops at the first held mapping and checks only the sixteen mapped inputs.
            foreach (InputButtonMapping mapping in m_byInput.Values) {
                if (mapping.isPressed) {
                    return true;
                }
            }
            return false;
        }
    }

    public bool isPressed(XboxInput _button)
    {
        // An XboxInput with no entry throws KeyNotFoundException here, as in the two queries
        // below.
        return m_byInput[_button].isPressed;
    }

    public bool isJustDown(XboxInput _button)
    {
        return m_byInput[_button].isJustDown;
    }

    public bool isJustUp(XboxInput _button)
    {
        return m_byInput[_button].isJustUp;
    }
}
