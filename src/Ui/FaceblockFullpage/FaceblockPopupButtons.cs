/*
 * Registers a notification popup's show-full-page and close buttons with the base button behavior.
 */
using UnityEngine;

public class FaceblockPopupButtons : BaseScreenButtonBehavior
{
	public AnimatedScreenButton buttonShowFullPage;
	public AnimatedScreenButton buttonClosePopup;

	void Awake ()
	{
		initButton(buttonShowFullPage);
		initButton(buttonClosePopup);
	}
}
