/// <summary>
/// Where a menu screen is: away, moving in or out, or shown (after its transition, or at once).
/// </summary>
public enum MenuScreenState
{
    Unfocused,
    Transition,
    Focused,
    FocusedInstant,
}
