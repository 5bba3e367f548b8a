/*
 * Runs the in-game pause menu. Awake registers it as Manager.ingameMenu, hooks up the buttons and
 * sets the starting animation poses. The show and hide coroutines fade the level and play the
 * appear or disappear animation, and hide finishes by asking BtmMain to unload the menu. The
 * retry, main menu and resume actions all go through BtmMain.
 */
using System.Collections;
using UnityEngine;

public class IngameMenu : BaseScreenButtonBehavior
{
	public MenuScreenGallery screen;
	public SimpleScreenButton	buttonRetry;
	public SimpleScreenButton	buttonMainMenu;
	public SimpleScreenButton	buttonResume;
	public ScreenButton			buttonResumeFullscreen1;
	public ScreenButton			buttonResumeFullscreen2;
	public ScreenButton			buttonResumeFullscreen3;
	public AnimationGroupWithDelay animOpenPanels;
	public AnimationGroupWithDelay animAppear;
	public AnimationGroupWithDelay animDisappear;
	public UILabel levelTitle;
	public string levelTitleFormat;
 
	void Awake ()
	{
		Manager.ingameMenu = this;
		buttonRetry   .button.onClick += onButtonRetry;
		buttonMainMenu.button.onClick += onButtonMainMenu;
		buttonResume  .button.onClick += onButtonResume;

		initButton(buttonResumeFullscreen1);
		initButton(buttonResumeFullscreen2);
		initButton(buttonResumeFullscreen3);

		screen.focusState = MenuScreenState.Focused;
		// Because the appear animation starts at its beginning, show plays all of it.
		animOpenPanels.goToEnd();
		animAppear.goToStart();


		levelTitle.text = BtmMain.Instance.GetLevelTitle(levelTitleFormat);

		BtmMain.onEnterMainMenu += onEnterMainMenu;
	}
	
	void OnDestroy ()
	{
		BtmMain.onEnterMainMenu -= onEnterMainMenu;
	}

	public void unload ()
	{
		GameObject.Destroy(gameObject);
		// Clearing the manager reference stops later lookups of Manager.ingameMenu from reaching
		// this menu while Destroy completes at the end of the frame.
		Manager.ingameMenu = null;
	}

	protected override void Update ()
	{
		base.Update();

		if (buttonResumeFullscreen1.isClicked || buttonResumeFullscreen2.isClicked || buttonResumeFullscreen3.isClicked)
		{
			// A click on a fullscreen resume area is ignored while the pointer is over a real
			// button, so pressing Retry or Main Menu never also resumes.
			if (!buttonRetry.button.isMouseOver && !buttonMainMenu.button.isMouseOver && !buttonResume.button.isMouseOver)
				onButtonResume();
		}
	}

	public Coroutine show (bool _disableButtons)
	{
		return StartCoroutine(showCoroutine(_disableButtons));
	}

	IEnumerator showCoroutine (bool _disableButtons)
	{
		BtmMain.Instance.LevelFadeIn(false);

		if (_disableButtons)
		{
			buttonRetry   .gameObject.SetActive(false);
			buttonMainMenu.gameObject.SetActive(false);
			buttonResume  .gameObject.SetActive(false);
		}

		yield return animAppear.playAndWait(false);
	}
	
	public Coroutine hide ()
	{
		return StartCoroutine(hideCoroutine());
	}
	
	IEnumerator hideCoroutine ()
	{
		yield return animDisappear.playAndWait(false);
		BtmMain.Instance.LevelFadeOut(false);
		BtmMain.Instance.unloadIngameMenu();
	}

	void onButtonRetry ()
	{
		StartCoroutine(onButtonRetryCoroutine());
	}

	IEnumerator onButtonRetryCoroutine ()
	{
		BtmMain.Instance.retry();
		
		yield return animDisappear.playAndWait(false);
		BtmMain.Instance.LevelFadeOut(false);
		BtmMain.Instance.unloadIngameMenu();
	}

	void onButtonMainMenu ()
	{
		StartCoroutine(onButtonMainMenuCoroutine());
	}
	
	IEnumerator onButtonMainMenuCoroutine ()
	{
		// Loading starts before the animations so the two overlap, and the main menu is activated
		// only once the animations and the load have both finished.
		var loading = BtmMain.Instance.preloadMainMenu(MainMenuScreen.Play, true);

		yield return waitForSimultaneous(
			animDisappear.playCoroutine(false),
			animOpenPanels.playCoroutine(true)
		);

		yield return loading;

		BtmMain.Instance.activateMainMenu();
	}

	void onEnterMainMenu ()
	{
		// Entering the main menu by any route unloads this menu.
		BtmMain.Instance.unloadIngameMenu();
	}

	void onButtonResume ()
	{
		BtmMain.Instance.toggleIngameMenu();
	}
}
