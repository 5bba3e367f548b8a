using UnityEngine;

/// <summary>
/// A button of the menus. Its <see cref="button"/> is the ScreenButton of its object (itself when it is one): the rectangle
/// that the menu cursor hits. It is clicked when the cursor is released over that rectangle, while both are enabled.
/// </summary>
public class SimpleScreenButton : BaseMonoBehaviour
{
    private ScreenButton _button;

    public ScreenButton button
    {
        get
        {
            if (!_button) _button = GetComponent<ScreenButton>();
            return _button;
        }
    }

    public bool isClicked
    {
        get { return enabled && button.enabled && button.clickedThisFrame; }
    }
}
