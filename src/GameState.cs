/// <summary>
/// Lists six screens the game can be in, from credits to play.
/// </summary>
public enum GameState
{
    CREDITS,
    MAIN_MENU,
    SELECTION,
    SETTINGS,
    STORE,
    PLAY
}
