/*
 * Main menu screen. While it is focused, the first clicked button in a fixed order sends the menu
 * to the title, gallery, community or play screen, opens the gallery on its options tab, or quits
 * the application.
 */
using UnityEngine;

public class MenuScreenMain : MenuScreen
{
    public AnimatedScreenButton buttonTitleUp;
    public SimpleScreenButton buttonGallery;
    public SimpleScreenButton buttonCommunity;
    public SimpleScreenButton buttonPlay;
    public SimpleScreenButton buttonOptions;
    public SimpleScreenButton buttonTitle;
    public SimpleScreenButton buttonQuit;

    protected void Awake()
    {
        initButton(buttonTitleUp);
        initButton(buttonTitle);
        initButton(buttonGallery);
        initButton(buttonCommunity);
        initButton(buttonPlay);
        initButton(buttonOptions);
    }

    protected override void Update()
    {
        if (!focused) return;
        base.Update();

        if (buttonTitle.isClicked || buttonTitleUp.isClicked) Manager.mainMenu.goToScreen(MainMenuScreen.Title);
        else if (buttonGallery.isClicked) Manager.mainMenu.goToScreen(MainMenuScreen.Gallery);
        else if (buttonCommunity.isClicked) Manager.mainMenu.goToScreen(MainMenuScreen.Community);
        else if (buttonPlay.isClicked) Manager.mainMenu.goToScreen(MainMenuScreen.Play);
        else if (buttonOptions.isClicked)
        {
            // The screen change comes first and then the gallery switches to its Options tab, so
            // options have no screen of their own.
            Manager.mainMenu.goToScreen(MainMenuScreen.Gallery);
            Manager.mainMenu.screenGallery.goToTab(GalleryTab.Options);
        }
        else if (buttonQuit.isClicked) Application.Quit();
    }
}
