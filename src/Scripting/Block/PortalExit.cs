using UnityEngine;

/// <summary>
/// The way out of a level: the robot reaching its cell is grabbed (Psychobot.ExitPortalGrab), and once in, the level is finished
/// </summary>
public class PortalExit : Portal {
	public string AnimGrab = "grab";

	// seconds for the robot to be drawn in
	public float GrabDuration = 0.5f;

	/// <summary>
	/// The portal manager tells the exit portal a player reached its cell
	/// </summary>
	public void OnPlayerReached(Psychobot _player) {
		// The grab animation starts before the player is handed to the portal.
		Play(AnimGrab, true);
		_player.ExitPortalGrab(this);
	}
}
