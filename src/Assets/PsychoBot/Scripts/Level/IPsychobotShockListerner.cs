// Told by the level when the player gets a shock.
public interface IPsychobotShockListerner
{
	/// <summary>
	/// Called with the player that received the shock.
	/// </summary>
	void OnShock(Psychobot _psy);
}
