using System;
using UnityEngine;

/// <summary>
/// A rectangle of the screen (in its object's local space) that the menu cursor hovers and clicks (see MenuManager;
/// nothing is hovered while the menu takes no input).
/// Its state is taken once a frame, from its own Update or from the behaviour that reads it first.
/// </summary>
public class ScreenButton : SimpleScreenButton
{
    public Rect rect = new Rect(-0.5f, -0.5f, 1f, 1f);

    public Action onClick;

    private int stateFrame = -1;
    protected bool mouseOver;
    private bool mouseOverBefore;
    private bool clicked;

    public bool isMouseOver
    {
        get
        {
            updateState();
            return mouseOver;
        }
    }

    public bool isMouseEnter
    {
        get
        {
            updateState();
            return mouseOver && !mouseOverBefore;
        }
    }

    public bool isMouseExit
    {
        get
        {
            updateState();
            return !mouseOver && mouseOverBefore;
        }
    }

    public bool clickedThisFrame
    {
        get
        {
            updateState();
            return clicked;
        }
    }

    public void updateState()
    {
        if (stateFrame == Time.frameCount) return;
        stateFrame = Time.frameCount;

        MenuManager menu = Manager.menu;
        mouseOverBefore = mouseOver;
        mouseOver = enabled && gameObject.activeInHierarchy && menu && menu.enabled && menu.isFocused(this);
        clicked = mouseOver && menu.isJustUp;
    }

    protected virtual void Update()
    {
        updateState();
        if (clicked && onClick != null) onClick();
    }

    protected virtual void OnDisable()
    {
        mouseOver = false;
        clicked = false;
    }
}
