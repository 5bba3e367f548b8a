using UnityEngine;

/// <summary>
/// The title screen: its intro shows the game's title; a click on the title, Start or Enter opens the main screen, and the
/// profile panel moves from the title to its place on the main screen.
/// </summary>
public class MenuScreenTitle : MenuScreen
{
    public SimpleScreenButton buttonStart;
    public AnimationGroup animIntro;
    public AnimationGroup animProfile;

    protected void Awake()
    {
        initButton(buttonStart);
    }

    protected override void Update()
    {
        if (!focused) return;
        base.Update();

        bool startPressed = MenuManager.allowInput
                            && (Input.GetKeyUp(KeyCode.Return) || Manager.action && Manager.action.isJustUp(XboxInput.ButtonStart));
        if (buttonStart.isClicked || startPressed)
        {
            if (Manager.mainMenu.goToScreen(MainMenuScreen.Main)) animProfile.play();
        }
    }

    /// <summary>
    /// The intro plays forward when the menu opens on the title; reversed, it is undone at once (the menu opens past the title).
    /// </summary>
    public void playIntro(bool reverse)
    {
        animIntro.play(reverse, skipToEnd: reverse);
    }

    /// <summary>The profile panel at its place on the main screen at once.</summary>
    public void teleportProfile()
    {
        animProfile.goToEnd();
    }

    /// <summary>The main screen goes back to the title: the profile panel moves back.</summary>
    public void backToTitle()
    {
        animProfile.play(reverse: true);
    }
}
