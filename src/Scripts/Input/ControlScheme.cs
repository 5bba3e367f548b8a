/// <summary>
/// How the player drives the game: the mouse (Touch) or a gamepad moving the in-game cursor (Classic).
/// </summary>
public enum ControlScheme
{
    Touch,
    Classic
}
