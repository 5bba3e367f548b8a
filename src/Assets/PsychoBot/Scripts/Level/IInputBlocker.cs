// Registered on the level (BtmLevel.m_inputBlockers): while any blocks input, the player's input is ignored.
public interface IInputBlocker
{
	/// <summary>
	/// BtmCamera answers true whenever it is not in its idle state.
	/// </summary>
	bool IsBlockingInput();
}
