/// <summary>
/// Static game flags and the player count, shared by every script and kept across scene loads.
/// </summary>
public class GameState
{
    public static bool GamePaused;
    public static bool gameInProgress;
    public static int numPlayersConnected;
}
