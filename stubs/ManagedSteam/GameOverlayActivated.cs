// Stand-in for ManagedSteam.CallbackStructures.GameOverlayActivated: the Steam overlay callback's data.
namespace ManagedSteam.CallbackStructures
{
    public struct GameOverlayActivated
    {
        public bool Active;
    }
}
