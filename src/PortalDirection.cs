/// <summary>
/// The side the level's exit portal faces.
/// </summary>
public enum PortalDirection
{
    Right,
    Left
}
