using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A behaviour with screen buttons: it takes their state at the start of its Update, before it reads them, and they work
/// only while it is enabled.
/// </summary>
public class BaseScreenButtonBehavior : BaseMonoBehaviour
{
    private readonly List<SimpleScreenButton> buttons = new List<SimpleScreenButton>();

    protected void initButton(SimpleScreenButton _button)
    {
        buttons.Add(_button);
        _button.enabled = enabled;
    }

    protected void updateButtons()
    {
        foreach (SimpleScreenButton btn in buttons) btn.button.updateState();
    }

    protected virtual void Update()
    {
        updateButtons();
    }

    protected void OnEnable()
    {
        foreach (SimpleScreenButton btn in buttons) btn.enabled = true;
    }

    protected void OnDisable()
    {
        foreach (SimpleScreenButton btn in buttons) btn.enabled = false;
    }
}
