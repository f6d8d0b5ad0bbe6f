namespace Blizzard
{
  /// <summary>
  /// The module's version, shown on the main menu and in the bug popup.
  /// </summary>
  public static class BlizzardData
  {
    public static string VERSION_TEXT = "Blizzard 1.0 Beta";
    public static bool IS_BETA = true;
  }
}
