using System;
using UnityEngine;

// The music loops of a chapter (or of the bonus levels, or an ambiance) and how the next one is chosen.
public class MusicTracklist : ScriptableObject
{
	public enum PlayMode
	{
		Sequential,
		Random,
		SequentialLinkedToLevel,
		SequentialLinkedToLevelKey
	}

	public PlayMode playMode = PlayMode.Sequential;

	public AudioNodes[] loops = new AudioNodes[0];

	// The chapter and level that last chose a loop (kept by the ambiance player for the play session).
	[NonSerialized] public int UserDataChapterId = -1;
	[NonSerialized] public int UserDataLevelrId = -1;

	[NonSerialized] private int m_lastIndex = -1;

	// The loop that goes with the _index-th level (or chapter); the list repeats.
	public AudioNodesBase GetAudioLoop(int _index)
	{
		if (loops.Length == 0)
		{
			return null;
		}
		// The list repeats: with 3 loops, index 4 gives loop 1. _index must not be negative.
		m_lastIndex = _index % loops.Length;
		return loops[m_lastIndex];
	}

	// The loop after the last one chosen (Random: another one at random).
	public AudioNodesBase GetNextAudioLoop()
	{
		if (loops.Length == 0)
		{
			return null;
		}
		if (playMode == PlayMode.Random && loops.Length > 1)
		{
			// never the same one twice in a row
			int index = UnityEngine.Random.Range(0, (m_lastIndex < 0) ? loops.Length : loops.Length - 1);
			m_lastIndex = (m_lastIndex >= 0 && index >= m_lastIndex) ? index + 1 : index;
		}
		else
		{
			// From -1, the first loop chosen is loop 0.
			m_lastIndex = (m_lastIndex + 1) % loops.Length;
		}
		return loops[m_lastIndex];
	}

	// The last loop chosen (the next one if none was).
	public AudioNodesBase GetLastAudioLoop()
	{
		// If no loop has been chosen yet, one is chosen here.
		if (m_lastIndex < 0)
		{
			return GetNextAudioLoop();
		}
		return loops[m_lastIndex];
	}
}
