using UnityEngine;

/// <summary>
/// A screen button that animates: its mouse-over animation plays forward as the cursor enters it and back as it leaves,
/// its click animation plays when it is clicked.
/// </summary>
public class AnimatedScreenButton : ScreenButton
{
    public AnimationGroup animMouseOver;
    public AnimationGroup animClick;

    protected override void Update()
    {
        base.Update();

        if (isMouseEnter) animMouseOver.play(reverse: false, skipToEnd: false);
        else if (isMouseExit) animMouseOver.play(reverse: true, skipToEnd: false);

        if (clickedThisFrame && animClick) animClick.play();
    }

    protected override void OnDisable()
    {
        if (mouseOver) animMouseOver.goToStart();
        base.OnDisable();
    }
}
