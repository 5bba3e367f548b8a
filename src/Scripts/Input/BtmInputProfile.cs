/*
 * Maps game actions such as interact, reject and paging onto entries of a GamepadMappings set, and
 * turns the left-thumb entries into per-frame movement. init picks the mappings: the defaults, or,
 * for the gamepad profile, a saved custom set when settings hold one. Only the gamepad profile
 * works out whether movement comes from two analog axes or from four digital inputs. update must
 * run each frame before movement or anyInput is read. apply, resetToDefaults and save change and
 * persist the active set.
 */
using UnityEngine;

public class BtmInputProfile : BaseScriptableObject
{
    public GamepadMappings defaultMappings;

    private GamepadMappings mappings;

    public bool editorUseXboxGamepad = true;

    /// <summary>
    /// Several actions share a mapping: focus and screen use the triggers, and inventory and tab
    /// use the shoulders, so each pair reads the same input.
    /// </summary>
    public InputButtonMapping interact { get { return mappings.A; } }
    public InputButtonMapping reject { get { return mappings.B; } }
    public InputButtonMapping collect { get { return mappings.X; } }
    public InputButtonMapping rewind { get { return mappings.Y; } }

    public InputButtonMapping inventoryLeft { get { return mappings.leftShoulder; } }
    public InputButtonMapping inventoryRight { get { return mappings.rightShoulder; } }

    public InputButtonMapping focusLeft { get { return mappings.leftTrigger; } }
    public InputButtonMapping focusRight { get { return mappings.rightTrigger; } }

    public InputButtonMapping screenLeft { get { return mappings.leftTrigger; } }
    public InputButtonMapping screenRight { get { return mappings.rightTrigger; } }

    public InputButtonMapping tabLeft { get { return mappings.leftShoulder; } }
    public InputButtonMapping tabRight { get { return mappings.rightShoulder; } }

    public InputButtonMapping pageLeft { get { return mappings.dpadLeft; } }
    public InputButtonMapping pageRight { get { return mappings.dpadRight; } }

    public InputButtonMapping toggleEdit { get { return mappings.back; } }

    public bool isPressed(XboxInput _button)
    {
        return mappings.isPressed(_button);
    }

    public bool isJustDown(XboxInput _button)
    {
        return mappings.isJustDown(_button);
    }

    public bool isJustUp(XboxInput _button)
    {
        return mappings.isJustUp(_button);
    }

    public void init(bool _isGamepad)
    {
        mappings = defaultMappings;

        // Saved mappings are taken only when settings exist and the stored set is non-null and
        // marked hasData; otherwise the defaults stay.
        if (_isGamepad) {
            if (Manager.settings && Manager.settings.data.gamepad != null && Manager.settings.data.gamepad.hasData) {
                mappings = Manager.settings.data.gamepad;
            }
            // Only the gamepad profile runs this, so a mouse profile keeps isAnalogic false and
            // uses the digital path.
            setupMoveAxes();
        }

        mappings.init();
    }

    /// <summary>
    /// Movement is updated before anyButton so that anyInput combines both from the same frame.
    /// </summary>
    public void update()
    {
        updateMove();
        anyButton = mappings.anyButton;
    }

    public bool anyButton { get; private set; }
    public bool anyInput { get { return anyButton || isMove; } }

    private void setupMoveAxes()
    {
        InputAxis axisH1 = mappings.leftThumbLeft.input.toAxis();
        InputAxis axisH2 = mappings.leftThumbRight.input.toAxis();
        InputAxis axisV1 = mappings.leftThumbDown.input.toAxis();
        InputAxis axisV2 = mappings.leftThumbUp.input.toAxis();

        // Analog mode needs left and right on one axis and down and up on one axis, with neither
        // being None. If, for example, left and right sit on two different axes, movement falls
        // back to four digital directions.
        isAnalogic = axisH1 != InputAxis.None && axisH1 == axisH2 && axisV1 != InputAxis.None && axisV1 == axisV2;

        if (isAnalogic) {
            moveX = axisH1;
            moveY = axisV1;
        } else {
            moveX = moveY = InputAxis.None;
        }

        Debug.Log("move axes analogic: " + isAnalogic);
    }

    private bool isAnalogic;
    private InputAxis moveX;
    private InputAxis moveY;

    private Vector2 move;

    public Vector2 moveRaw
    {
        get { return move; }
    }

    private const float moveThreshold = 0.1f;

    private void updateMove()
    {
        if (isAnalogic) {
            updateMoveAnalogic();
        } else {
            isMoveLeft = mappings.leftThumbLeft.isPressed;
            isMoveRight = mappings.leftThumbRight.isPressed;
            isMoveDown = mappings.leftThumbDown.isPressed;
            isMoveUp = mappings.leftThumbUp.isPressed;
            isMove = isMoveLeft || isMoveRight || isMoveDown || isMoveUp;
            // Left wins over right, and down over up, when both are pressed, which gives -1.
            move.x = isMoveLeft ? -1 : isMoveRight ? +1 : 0;
            move.y = isMoveDown ? -1 : isMoveUp ? +1 : 0;
        }
    }

    private void updateMoveAnalogic()
    {
        move.x = Manager.gamepad.getAxisValue(moveX);
        move.y = Manager.gamepad.getAxisValue(moveY);
        // Readings that approx treats as zero at a 0.1 tolerance count as no movement.
        isMove = !move.approx(Vector2.zero, moveThreshold);

        if (isMove) {
            // Only the dominant direction is reported, and ties go to the vertical one. For
            // example, (0.6, -0.3) sets only isMoveRight, and (0.4, 0.4) sets only isMoveUp.
            if (Mathf.Abs(move.x) > Mathf.Abs(move.y)) {
                isMoveLeft = move.x < 0f;
                isMoveRight = !isMoveLeft;
                isMoveDown = false;
                isMoveUp = false;
            } else {
                isMoveLeft = false;
                isMoveRight = false;
                isMoveDown = move.y < 0f;
                isMoveUp = !isMoveDown;
            }
        } else {
            isMoveLeft = false;
            isMoveRight = false;
            isMoveDown = false;
            isMoveUp = false;
        }
    }

    public bool isMove { get; private set; }
    public bool isMoveLeft { get; private set; }
    public bool isMoveRight { get; private set; }
    public bool isMoveDown { get; private set; }
    public bool isMoveUp { get; private set; }

    /// <summary>
    /// This changes the in-memory set only; nothing is persisted until save.
    /// </summary>
    public void resetToDefaults()
    {
        mappings = defaultMappings;
        mappings.init();
        setupMoveAxes();
    }

    /// <summary>
    /// Marks the set hasData so that, once saved, init loads it back instead of the defaults.
    /// </summary>
    public void apply(GamepadMappings _mappings)
    {
        mappings = _mappings;
        mappings.hasData = true;
        mappings.init();
        setupMoveAxes();
    }

    public void save()
    {
        // Stores null while the defaults are active, so settings keep only a custom set, and init
        // falls back to the defaults when it finds null.
        Manager.settings.data.gamepad = mappings == defaultMappings ? null : mappings;
        Manager.settings.save();
    }
}
