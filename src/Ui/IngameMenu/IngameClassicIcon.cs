/*
 * Fades an icon in under the classic control scheme and out otherwise, or while a popup shows when
 * hideIfPopupVisible is set.
 */
using UnityEngine;

public class IngameClassicIcon : BaseMonoBehaviour
{
	public BaseSlaveColor icon;
	public bool hideIfPopupVisible;

	bool visible
	{
		get { return Manager.input.controlScheme == ControlScheme.Classic && !(hideIfPopupVisible && MenuManager.popupVisible); }
	}

	void Start ()
	{
		icon.color.a = visible ? 1 : 0;
	}

	void Update ()
	{
		var goalAlpha	= visible ? 1 : 0;
		icon.color.a += (goalAlpha - icon.color.a) * 0.1f;
	}
}
