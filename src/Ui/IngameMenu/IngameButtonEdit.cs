/*
 * HUD button that toggles the current level's editor edit mode.
 */
using UnityEngine;

public class IngameButtonEdit : IngameButton
{
	protected override void onButtonClicked ()
	{
		BtmMain.Instance.Level.editor.ToggleEdit();
	}
}
