/*
 * This sets the layer on the object and all its descendants, through its Transform.
 */
using UnityEngine;

public static class GameObjectExtensions
{
	public static void setLayerRecursively(this GameObject _gameObject, int _layer)
	{
		_gameObject.transform.setLayerRecursively(_layer);
	}
}
