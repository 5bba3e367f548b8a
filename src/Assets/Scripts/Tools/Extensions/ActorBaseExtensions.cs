/*
 * This forwards to GetComponentsInChildren, including inactive children when asked.
 */
using UnityEngine;

public static class ActorBaseExtensions
{
	public static T[] getComponentsInChildren<T>(this ActorBase _actor, bool _includeInactive) where T : Component
	{
		return _actor.GetComponentsInChildren<T>(_includeInactive);
	}
}
