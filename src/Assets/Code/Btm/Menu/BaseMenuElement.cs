/*
 * Abstract menu element that refreshes its slave color every frame through updateColor.
 */
using UnityEngine;

public abstract class BaseMenuElement : BaseSlaveColor
{
	public bool disableGameObject = true;

	protected void Update ()
	{
		updateColor();
	}
}
