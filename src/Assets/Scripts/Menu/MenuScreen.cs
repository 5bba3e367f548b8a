/*
 * Base for menu screens. It tracks a focus state, updates buttons only while focused, and enables
 * or disables the registered simple buttons whenever focus changes. Subclasses register their
 * buttons with initButton, usually in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuScreen : BaseScreenButtonBehavior
{
    private MenuScreenState _focusState;

    public MenuScreenState focusState
    {
        get { return _focusState; }
        set
        {
            // The early return makes onFocusStateChanged and the button toggling fire only on a
            // real change.
            if (_focusState == value) return;
            _focusState = value;
            if (onFocusStateChanged != null) onFocusStateChanged();
            enableButtons(focused);
        }
    }

    public Action onFocusStateChanged;

    public bool focused
    {
        get
        {
            switch (focusState)
            {
                case MenuScreenState.Unfocused:
                // A screen in transition counts as unfocused, so its buttons stay disabled and are
                // not updated.
                case MenuScreenState.Transition:
                    return false;

                case MenuScreenState.Focused:
                case MenuScreenState.FocusedInstant:
                    return true;

                default: throw new ArgumentOutOfRangeException();
            }
        }
    }

    protected override void Update()
    {
        if (focused) updateButtons();
    }

    private readonly List<SimpleScreenButton> simpleButtons = new List<SimpleScreenButton>();

    protected void initButton(SimpleScreenButton _button)
    {
        simpleButtons.Add(_button);
    }

    private void enableButtons(bool _enabled)
    {
        foreach (SimpleScreenButton btn in simpleButtons) btn.enabled = _enabled;
    }
}
