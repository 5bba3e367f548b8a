using UnityEngine;

public static class BtmTime
{
	// the time of this frame for the game's timers: 0 while the game is paused (Time.timeScale 0, see BtmLevel.isPaused, BtmRewind)
	public static float frozenDeltaTime
	{
		get { return (Time.timeScale > 0f) ? Time.deltaTime : 0f; }
	}
}
