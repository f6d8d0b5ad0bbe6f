namespace Blizzard
{
  /// <summary>
  /// The Enable Trees setting.
  /// </summary>
  public static class TreeConfig
  {
    public static bool GetValue = true;
  }
}
