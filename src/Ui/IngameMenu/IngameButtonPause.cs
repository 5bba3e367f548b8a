/*
 * HUD button that opens the in-game menu on the default pause tab.
 */
using UnityEngine;

public class IngameButtonPause : IngameButton
{
	protected override void onButtonClicked ()
	{
		BtmMain.Instance.loadIngameMenu(BtmMain.Instance.defaultPauseTab);
	}
}
