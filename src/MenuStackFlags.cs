/// <summary>
/// How a menu state pushed onto the MenuStateMachine treats the states beneath it: None leaves
/// them as they are, DrawOnly takes their focus but keeps them drawn, HideAndDontUpdate takes their
/// focus, hides them and stops their updates.
/// </summary>
public enum MenuStackFlags
{
    None,
    DrawOnly,
    HideAndDontUpdate
}
