/*
 * Starts the game as a child process inside a fresh temp copy of the game folder, feeds it
 * commands on stdin and returns its stdout with the copy's path; tests in this assembly run one at
 * a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
  /// <summary>
  /// Runs the game program in a fresh copy of the game folder, types the commands and hands back what it printed.
  /// </summary>
  static class GameRun
  {
    public static (string output, string dir) Run(Action<string> prepare, params string[] commands)
    {
      // The directory is new for each run and is not deleted, so callers can still read the files
      // the game wrote.
      string dir = Path.Combine(Path.GetTempPath(), "blizzard-" + Guid.NewGuid());
      string source = Path.Combine(AppContext.BaseDirectory, "Blizzard");
      foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
      {
        string to = Path.Combine(dir, "Blizzard", Path.GetRelativePath(source, file));
        Directory.CreateDirectory(Path.GetDirectoryName(to));
        File.Copy(file, to);
      }
      // prepare runs after the copy and before start, so it can change files the game reads at
      // startup.
      prepare?.Invoke(dir);
      var game = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Game.dll"))
      {
        WorkingDirectory = dir,
        RedirectStandardInput = true,
        RedirectStandardOutput = true
      });
      foreach (string command in commands) game.StandardInput.WriteLine(command);
      // Without quit the game keeps waiting for input and ReadToEnd never returns.
      game.StandardInput.WriteLine("quit");
      // Reading all output before WaitForExit keeps a full output pipe from blocking the child.
      string output = game.StandardOutput.ReadToEnd();
      game.WaitForExit();
      Assert.Equal(0, game.ExitCode);
      return (output, dir);
    }
  }
}
