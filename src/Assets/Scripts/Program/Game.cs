/// <summary>
/// Shared game state: time of day, player health starting at 100, money and mode.
/// </summary>
public static class Game
{
  public static float timeofday     = 0.0f;
  public static float player_health = 100.0f;
  public static float player_money  = 0.0f;
  public static Mode  mode          = Mode.game;
}
