/// <summary>
/// The screens of the main menu, in the order of MainMenu's screen array.
/// </summary>
public enum MainMenuScreen
{
    /// <summary>
    /// -1, so that Title is 0 and each value indexes the screen array directly.
    /// </summary>
    Unknown = -1,
    Title,
    Main,
    Play,
    Gallery,
    Community,
}
