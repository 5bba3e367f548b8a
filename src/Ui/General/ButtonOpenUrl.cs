/*
 * Opens Url when the button is clicked, with the button enabled only while its screen is focused.
 */
using UnityEngine;

public class ButtonOpenUrl : BaseMonoBehaviour
{
	public MenuScreen			screen;
	public SimpleScreenButton	button;

	public string Url = "www.studio.example";

	void Update ()
	{
		button.enabled = screen.focused;
		if (!screen.focused)
			return;
		
		if (button.isClicked)
			Application.OpenURL(Url);
	}
}
