/// <summary>
/// The tabs of the gallery screen, in the order of its tab array.
/// </summary>
public enum GalleryTab
{
    Block,
    Maya,
    Robot,
    Music,
    Achievement,
    Options,
    Help,
}
