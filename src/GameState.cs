/// <summary>
/// State of the battle's main controller (TELRIRELMainController.GameState).
/// </summary>
public enum GameState
{
    Playing = 2,
}
