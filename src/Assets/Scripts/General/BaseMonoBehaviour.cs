using System.Collections;
using UnityEngine;

// The game's MonoBehaviour: coroutine helpers and the search of a component up the hierarchy.
public class BaseMonoBehaviour : MonoBehaviour
{
	// the nearest T on the parents (not on this object itself), or null
	protected T getComponentInAncestors<T>() where T : Component
	{
		for (Transform ancestor = transform.parent; ancestor != null; ancestor = ancestor.parent)
		{
			T component = ancestor.GetComponent<T>();
			if (component != null)
				return component;
		}
		return null;
	}

	protected YieldInstruction waitForSeconds(float _seconds)
	{
		// Uses scaled time, so a Time.timeScale of zero never ends the wait.
		return new WaitForSeconds(_seconds);
	}

	// runs both coroutines side by side and ends when both have ended
	protected IEnumerator waitForSimultaneous(IEnumerator _first, IEnumerator _second)
	{
		// Both are started before any yield, so they overlap, and waiting on each in turn ends
		// when the later one finishes.
		Coroutine first = StartCoroutine(_first);
		Coroutine second = StartCoroutine(_second);
		yield return first;
		yield return second;
	}
}
