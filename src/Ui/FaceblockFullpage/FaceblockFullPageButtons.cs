/*
 * Registers the single close button with the base screen-button behavior on Awake.
 */
using UnityEngine;

public class FaceblockFullPageButtons : BaseScreenButtonBehavior
{
	public ScreenButton			buttonClose;

	void Awake ()
	{
		initButton(buttonClose);
	}
}
