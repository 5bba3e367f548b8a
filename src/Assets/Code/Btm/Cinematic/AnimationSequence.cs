/*
 * Plays a list of steps in order on a host MonoBehaviour's coroutines, where each step is either
 * one animation node or a nested sequence. Each step returns what the loop must wait on before
 * starting the next step, so a step with no delay and no waiting lets the next one start in the
 * same frame. goToStart and goToEnd snap every step to its start or end without playing it.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class AnimationSequenceNode
{
	public AnimationNode node;
	public AnimationSequence subSequence;
	public bool waitForEnd;
	public float delay;

	/// <summary>
	/// When node is set, subSequence is ignored; for example, with waitForEnd, a node of length 2
	/// and a delay of 0.5 return WaitForSeconds(2.5), while a total of 0 returns null so the
	/// sequence moves on at once.
	/// </summary>
	public YieldInstruction play (MonoBehaviour _coroutineHolder)
	{
		if (node)
		{
			node.play(false, false);
			float addedDelay = delay;
			if (waitForEnd)
				addedDelay += node.length;
			return addedDelay > 0 ? new WaitForSeconds(addedDelay) : null;
		}
		
		// A wrapper coroutine makes the caller wait for the whole sub-sequence and then the delay.
		if (waitForEnd)
			return _coroutineHolder.StartCoroutine(playSubSequenceCoroutine(_coroutineHolder));
		
		// Without waitForEnd the sub-sequence runs alongside, and only the delay holds back the
		// caller.
		subSequence.play(_coroutineHolder);
		return delay > 0 ? new WaitForSeconds(delay) : null;
	}

	IEnumerator playSubSequenceCoroutine (MonoBehaviour _coroutineHolder)
	{
		yield return subSequence.play(_coroutineHolder);
		yield return new WaitForSeconds(delay);
	}

	public void goToStart ()
	{
		if (node) node.goToStart();
		else subSequence.goToStart();
	}

	public void goToEnd ()
	{
		if (node) node.goToEnd();
		else subSequence.goToEnd();
	}
}

[System.Serializable]
public class AnimationSequence
{
	public AnimationSequenceNode[] nodes;

	public Coroutine play (MonoBehaviour _coroutineHolder)
	{
		return _coroutineHolder.StartCoroutine(playCoroutine(_coroutineHolder));
	}

	IEnumerator playCoroutine (MonoBehaviour _coroutineHolder)
	{
		for (int i=0;i<nodes.Length;i++)
		{
			var node = nodes[i];
			var delay = node.play(_coroutineHolder);
			if (delay != null)
				yield return delay;
		}
	}

	public void goToStart ()
	{
		for (int i=0;i<nodes.Length;i++)
		{
			var node = nodes[i];
			node.goToStart();
		}
	}

	public void goToEnd ()
	{
		for (int i=0;i<nodes.Length;i++)
		{
			var node = nodes[i];
			node.goToEnd();
		}
	}
}
