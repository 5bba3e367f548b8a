/*
 * A switch block that the player flips by hand. Gaining input focus sets a flag, and the next
 * Update marks the last rewind frame as a key frame and inverts the switch state. Focus is held
 * until input goes up. After each toggle or rewind load, the icon offset is re-applied to match
 * the on or off state.
 */
using UnityEngine;

public class BtmBlockManualSwitch : BtmBlockSwitch
{
    public Vector2 iconOffsetOn;
    public Vector2 iconOffsetOff;

    private bool m_bToggleThisFrame = false;

    public override void Start()
    {
        base.Start();
        _updateSwitchIconOffset();
    }

    protected override void Update()
    {
        base.Update();

        if (m_bToggleThisFrame)
        {
            m_bToggleThisFrame = false;
            // ! snapshot now not to restore manual block switch state when rewinding
            BtmRewind.instance.MarkLastFrameAsKeyFrame();
            toggle();
        }
    }

    public override void Init()
    {
        base.Init();
        // Runs after base initialisation so the switch is set to need manual activation rather
        // than using the base class default.
        _setRequireManualActivation(true);
    }

    public override bool NeedInputFocus()
    {
        return true;
    }

    public override void OnInputFocusBegin()
    {
        // The toggle is deferred to this block's next Update, where it runs after base.Update.
        m_bToggleThisFrame = true;
    }

    public override void OnInputFocusEnd()
    {
    }

    public override void OnInputFocusUpdate()
    {
        // Focus is released only when input goes up, so one held press gives only one toggle.
        if (Manager.input.InputUp &&
            m_level.IsInputFocus(this))
        {
            m_level.ReleaseInputFocus(this);
        }
    }

    void toggle()
    {
        _handleManualActivation(!IsSwitchActive());
    }

    void _handleManualActivation(bool _bActivated)
    {
        _setManualActivation(_bActivated);
        _updateSwitchIconOffset();
    }

    void _updateSwitchIconOffset()
    {
        if (IsSwitchActive())
        {
            m_switchIcon.OffsetizeIcon(iconOffsetOn.x, iconOffsetOn.y);
        }
        else
        {
            m_switchIcon.OffsetizeIcon(iconOffsetOff.x, iconOffsetOff.y);
        }
    }

    public override void Load(object _frame)
    {
        base.Load(_frame);
        // Re-applies the state just restored by base.Load, so manual activation and the icon match
        // the loaded frame.
        _handleManualActivation(IsSwitchActive());
    }
}
