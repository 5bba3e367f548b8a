// Told by the level each time the player stops on a grid cell.
public interface IPlayerGridAlignedListerner
{
	/// <summary>
	/// _li and _co are the line and column of the reached cell.
	/// </summary>
	void OnPlayerGridAlign(Psychobot _psychobot, int _li, int _co);
}
