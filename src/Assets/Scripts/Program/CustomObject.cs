/// <summary>
/// Lists placeable custom objects and game/editor modes. It also defines CameraMode, where Default
/// and Photos share 0.
/// </summary>
public enum CustomObject
{
  Spikes      = 0,
  Smasher     = 1,
}
public enum Mode
{
  game=0,
  editor
}
namespace Photography
{
  public enum CameraMode
  {
    Default       = 0,
    Photos        = 0,
    PhotoBrowser  = 1,
    Menu          = 2,
    Spyglass      = 3,
    Hidden        = 4,
    Lair          = 5,
  }
}
