using System;

namespace Blizzard.Log
{
  /// <summary>
  /// Writes one line on the console for each message.
  /// </summary>
  public static class BlizzardRuntimeLogger
  {
    public static void Log(string message) => Console.WriteLine($"[Blizzard] {message}");
    public static void Debug(string message) => Console.WriteLine($"[Blizzard] [Debug] {message}");
  }
}
