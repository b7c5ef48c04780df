/// <summary>
/// What the input controllers handle: play, or the level's intro pan.
/// </summary>
public enum InputState
{
    Gameplay,
    LevelPan
}
