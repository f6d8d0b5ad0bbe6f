/*
 * Tests each mod feature from end to end. All but the last test start the game through GameRun,
 * often with a prepare step that edits the copied folder. Each then sends show, click, hover,
 * type, load, wait and tool commands and matches the printed object tree with regexes. The path
 * constants name scene objects the way those commands address them. Found returns the first
 * capture group of every match in output order, so many asserts compare ordered sequences that
 * span several show commands. Tests that check files use the run directory that GameRun returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Blizzard;
using Blizzard.ModLoading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
  /// <summary>
  /// Each job of the module, run in the game program as a player types it.
  /// </summary>
  public class JobTests
  {
    /// <summary>
    /// These are slash-separated object names as the commands take them. Ok, Trees, Items and
    /// Editor end in "/" or are used as prefixes, and a child name is appended to them.
    /// </summary>
    const string Menu = "MainMenuCanvas/Main menu/Left/Menu/";
    const string Popup = "MainMenuCanvas/PopIn - Load - Incompatible save(Clone)(Clone)";
    const string Ok = Popup + "/Popup/Body/Buttons/Button - Classic - Ok";
    const string Settings = "CanvasRoot/Screen - Settings(Clone)/Content/Content/";
    const string GraphicList = Settings + "Screen - Settings - Graphic/Scroll View/Viewport/Content";
    const string Trees = GraphicList + "/Widget - Setting List - Enable Trees/Content/Value/";
    const string RulesList = Settings + "Screen - Settings - Rules/Scroll View/Viewport/Content";
    const string Editor = "CanvasRoot/SetNewValue(Clone)/FG/";
    const string Buildings = "UI/StaticUpdateCanvas/Buildings";
    const string Panel = "UI/StaticUpdateCanvas/Buildings - Content/Building - Configuration";
    const string Items = Panel + "/Content/Scroll View (1)/Viewport/Items/Line(Clone)/";

    /// <summary>
    /// Removing blzinit skips the first-launch install question, so only the bug popup opens.
    /// </summary>
    static void NoFirstLaunch(string dir) => Directory.Delete(Path.Combine(dir, "Blizzard/blzinit"), true);
    /// <summary>
    /// The file's folder must already exist in the copy, because File.WriteAllText does not create
    /// folders.
    /// </summary>
    static Action<string> Write(string file, string text) => dir => File.WriteAllText(Path.Combine(dir, file), text);
    /// <summary>
    /// Multiline lets ^ and $ match at each line. For example, a line `Text [TextMeshProUGUI "No"]`
    /// matched with `Text \[TextMeshProUGUI "(.*?)"` yields "No".
    /// </summary>
    static string[] Found(string output, string pattern) => Regex.Matches(output, pattern, RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();

    [Fact]
    public void Start_BootsThroughBlizzardsStartAndShowsTheBugPopup()
    {
      var (output, _) = GameRun.Run(null, $"show {Popup}");
      Assert.Contains("[Blizzard] Invoking Blizzard.Assemblies.CoreModule.AssemblyEntry.Entry", output);
      // The popup body text begins with the module's version text.
      Assert.Contains($"Body - Text [TextMeshProUGUI \"{BlizzardData.VERSION_TEXT} might contain bugs", output);
    }

    [Fact]
    public void BugPopup_CloseRemovesItAndEachMainMenuLoadShowsItAgain()
    {
      var (output, _) = GameRun.Run(NoFirstLaunch, $"show {Ok}", $"click {Ok}", $"show {Popup}", "load MainMenu", $"show {Ok}");
      // Splitting on the "Nothing at" message gives exactly two parts only if that message appears
      // once, which is after the close. Both parts must still show a Close button: the first from
      // the start and the second after MainMenu loads again.
      string[] parts = output.Split($"Nothing at {Popup}");
      Assert.Equal(2, parts.Length);
      Assert.All(parts, part => Assert.Contains("Text [TextMeshProUGUI \"Close\"", part));
    }

    [Fact]
    public void FirstLaunch_AppliesTheRefThenInstallsOrNot()
    {
      // Install: the .ref is applied, both files are copied and blzinit is deleted.
      var (output, dir) = GameRun.Run(Write("Blizzard/blzinit/blizinit.ref", "// trees\n\n[Blizzard.TreeConfig]\npublic static GetValue = false"),
        $"click {Ok}", $"show {Popup}/Popup/Body/Buttons", $"click {Ok}(Clone)", $"hover {Menu}Button - Settings", $"show {Trees}Button");
      // The first two texts are the install question's buttons. "No" is the trees row, which the
      // .ref file turned off.
      Assert.Equal(new[] { "Dont Install", "Install", "No" }, Found(output, "Text \\[TextMeshProUGUI \"(.*?)\""));
      Assert.True(File.Exists(Path.Combine(dir, "Blizzard/Mods/liftexpansion")) && File.Exists(Path.Combine(dir, "Blizzard/Mods/liftexpansion.manifest")));
      Assert.False(Directory.Exists(Path.Combine(dir, "Blizzard/blzinit")));

      // Install keeps a liftexpansion that is there already.
      (_, dir) = GameRun.Run(Write("Blizzard/Mods/liftexpansion", "mine"), $"click {Ok}", $"click {Ok}(Clone)");
      Assert.Equal("mine", File.ReadAllText(Path.Combine(dir, "Blizzard/Mods/liftexpansion")));
      Assert.False(Directory.Exists(Path.Combine(dir, "Blizzard/blzinit")));

      // Dont Install only deletes blzinit.
      (_, dir) = GameRun.Run(null, $"click {Ok}", $"click {Ok}");
      Assert.False(File.Exists(Path.Combine(dir, "Blizzard/Mods/liftexpansion")));
      Assert.False(Directory.Exists(Path.Combine(dir, "Blizzard/blzinit")));

      // Without blzinit no question opens.
      (output, _) = GameRun.Run(NoFirstLaunch, $"click {Ok}", $"show {Popup}");
      Assert.Contains($"Nothing at {Popup}", output);
    }

    [Fact]
    public void Reskin_SetsTheLinkTheLogoAfterIsBetaAndTheFittedBackground()
    {
      // The .ref file sets IS_BETA to false during first launch.
      var (output, _) = GameRun.Run(Write("Blizzard/blzinit/blizinit.ref", "[Blizzard.BlizzardData]\npublic static IS_BETA = false"),
        "show MainMenuCanvas", $"click {Ok}", $"click {Ok}", "load MainMenu", "show MainMenuCanvas/Main menu/Left/Logo");
      Assert.Contains("Discord [OpenLinkComponent https://discord.gg/INVITE_CODE]", output);
      Assert.Contains("AspectRatioFitter EnvelopeParent 2.3888888", output);
      // The first show, made before the popups are answered, has the beta logo. After MainMenu
      // loads again, the plain logo shows.
      Assert.Equal(new[] { "mainmenu.logo.beta", "mainmenu.logo" }, Found(output, "Icon \\[Image (.*)\\]$"));
    }

    [Fact]
    public void Workshop_SitsAtIndexThreeAndOpensTheMapSite()
    {
      var (output, dir) = GameRun.Run(NoFirstLaunch, $"show {Menu}", $"hover {Menu}Button - Settings(Clone)", $"show {GraphicList}", $"click {Menu}Button - Settings(Clone)");
      // Index 3 is the fourth "Button - " line at two-space indent, which is the added Workshop
      // button.
      Assert.Equal("Button - Settings(Clone) [Button, EventTrigger]", Found(output, "^  (Button - .*)$")[3]);
      Assert.Contains("Text [TextMeshProUGUI \"Workshop\"]", output);
      // Hovering the Workshop copy does not add the trees row that hovering the real Settings
      // button adds.
      Assert.DoesNotContain("Enable Trees", output);
      string log = Path.Combine(dir, "browser.log");
      // This polls up to 100 times at 100 ms, about ten seconds, for the log. ReadAllText throws
      // if the log never appears.
      for (int i = 0; i < 100 && !File.Exists(log); i++) Thread.Sleep(100);
      Assert.Equal("https://modhub.example/maps\n", File.ReadAllText(log));
    }

    [Fact]
    public void VersionLabels_ShowVersionTextAgainWhenTheGameChangesThem()
    {
      var (output, _) = GameRun.Run(NoFirstLaunch, "show MainMenuCanvas/Main menu", "type MainMenuCanvas/Main menu/Version=0.9.6", "show MainMenuCanvas/Main menu");
      // Two labels, Version and Version (1), are each shown twice, before and after the game sets
      // 0.9.6, which gives four matches.
      Assert.Equal(Enumerable.Repeat(BlizzardData.VERSION_TEXT, 4), Found(output, "^  Version(?: \\(1\\))? \\[TextMeshProUGUI \"(.*)\""));
    }

    [Fact]
    public void AnimatedBackground_PlaysTheFramesInNumberOrderAndLoops()
    {
      const string show = "show MainMenuCanvas/Main menu - Background/Background";
      var (output, _) = GameRun.Run(Write("Blizzard/Mods/animated_background_resource", "frame_10\nframe_2\nframe_1\ncover\n"),
        show, "wait 0.1", show, "wait 0.1", show, "wait 0.1", show, "wait 0.1", show);
      // Frames go 1, 2, 10 in number order and not text order, then cover. After cover, playback
      // wraps back to frame_1.
      Assert.Equal(new[] { "frame_1", "frame_2", "frame_10", "cover", "frame_1" }, Found(output, "^Background \\[Image (.*?),"));

      (output, _) = GameRun.Run(dir => File.Delete(Path.Combine(dir, "Blizzard/Mods/animated_background_resource")), show);
      Assert.Contains("[Blizzard] Failed to load asset bundle.", output);
      Assert.Contains("Background [Image mainmenu.background,", output);
    }

    [Fact]
    public void EnableTrees_HoverAddsOneRowWhoseArrowsFlipIt()
    {
      var (output, _) = GameRun.Run(NoFirstLaunch, $"hover {Menu}Button - Settings", $"show {Trees}Button", $"click {Trees}Next", $"show {Trees}Button",
        $"click {Trees}Previous", $"hover {Menu}Button - Settings", $"show {GraphicList}");
      // Next flips Yes to No, and Previous flips it back.
      Assert.Equal(new[] { "Yes", "No", "Yes" }, Found(output, "Text \\[TextMeshProUGUI \"(Yes|No)\"\\]"));
      // A second hover must not add a duplicate row.
      Assert.Single(Found(output, "(Widget - Setting List - Enable Trees) \\["));
    }

    [Fact]
    public void ModSettings_ListsTheRulesAndWritesEachChange()
    {
      string tab = $"click {Settings}Menu/Button - Settings - Rules", row = RulesList + "/Widget - Setting List - ";
      // Each rules line holds four pipe-separated fields, ending with a type and a value.
      var (output, dir) = GameRun.Run(Write("Blizzard/rules.txt", "Lifts|Night|Boolean|False\nLifts|Seats|Integer|4\nWeather|Snowfall|Float|1.5\n"),
        $"hover {Menu}Button - Settings", tab, $"show {RulesList}",
        $"click {row}Night/Content/Value/Previous",
        $"click {row}Seats/Content/Value/Next", $"show {Editor}", $"type {Editor}InputField (TMP)=abc", $"click {Editor}Button",
        $"type {Editor}InputField (TMP)=12", $"click {Editor}Button", "show CanvasRoot/SetNewValue(Clone)",
        $"click {row}Snowfall/Content/Value/Previous", $"type {Editor}InputField (TMP)=2.5", $"click {Editor}Button",
        tab, $"show {RulesList}", $"click {Settings}Menu/Button - Settings - Audio", $"show {Settings}Screen - Settings - Rules");
      // The pattern matches rows that have only a Name and are followed by a shallower line, which
      // are the group headings. There are two groups for three rules, in each of the two listings.
      Assert.Equal(new[] { "Lifts", "Weather", "Lifts", "Weather" }, Found(output, "^  Widget - Setting List - (\\w+) \\[\\]\\n    Content \\[\\]\\n      Name \\[[^\\n]*\\n  \\S"));
      // The first three values come from the first listing. Then come the Rules list after the tab
      // reopens and the inactive Rules screen after Audio is picked. Night is True via Previous,
      // Seats is 12, and Snowfall is 2.5.
      Assert.Equal(new[] { "False", "4", "1.5", "True", "12", "2.5", "True", "12", "2.5" }, Found(output, "Text \\[TextMeshProUGUI \"(.*)\"\\]"));
      // The editor opens prefilled with the rule's current value.
      Assert.Contains("Title [TextMeshProUGUI \"Update Value for Seats\"]\n  InputField (TMP) [TMP_InputField \"4\"]", output);
      // "abc" is not an Integer. It throws a FormatException into the output, and the editor stays
      // open so that 12 can be entered.
      Assert.Contains("FormatException", output);
      Assert.Contains("Nothing at CanvasRoot/SetNewValue(Clone)", output);
      // Each accepted change is written back in the same line format and order.
      Assert.Equal("Lifts|Night|Boolean|True\nLifts|Seats|Integer|12\nWeather|Snowfall|Float|2.5\n", File.ReadAllText(Path.Combine(dir, "Blizzard/rules.txt")));
      Assert.Contains("Screen - Settings - Rules (inactive) []", output);
      Assert.DoesNotContain("Restore", output);

      (output, _) = GameRun.Run(dir => File.Delete(Path.Combine(dir, "Blizzard/rules.txt")), $"hover {Menu}Button - Settings", tab, $"show {RulesList}");
      Assert.EndsWith("Content []\n", output);
      Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void ConfigurationMenu_ListsTheConfigurationPropsAndPicksTheirTools()
    {
      string slot = $"click {Buildings}/UI Slot - T1 - Build - ";
      var (output, _) = GameRun.Run(NoFirstLaunch, "load UI", $"show {Buildings}",
        slot + "Props", slot + "Configuration", "show UI/StaticUpdateCanvas/Buildings - Content",
        slot + "Configuration", $"show {Panel}", slot + "Configuration", slot + "Amenagement", $"show {Panel}",
        slot + "Configuration", $"click {Items}NAV_TOOL", "tool", $"show {Panel}",
        $"click {Items}TREE_BRUSH", "tool", $"click {Items}SLOPE_SIGN", "tool", $"click {Items}PISTE_MARKER", "tool",
        "load UI", $"show {Buildings}");
      Assert.Contains("Filled [Image configuration.filled]", output);
      Assert.Contains("Line [Image configuration.line]", output);
      Assert.Contains("Title [TextMeshProUGUI \"Configuration\"]", output);
      // Opening Configuration hides the Props content.
      Assert.Contains("Building - Props []\n    Content (inactive) []", output);
      // The panel is open after the first click. It is then closed by a second click, hidden by
      // Amenagement, and hidden again after NAV_TOOL is picked.
      Assert.Equal(new[] { "", " (inactive)", " (inactive)", " (inactive)" }, Found(output, "Building - Configuration \\[\\]\\n *Content(.*) \\[\\]"));
      Assert.Single(Found(output, "(PropBuildingWidget BENCH)"));
      // SLOPE_SIGN appears once in each of the four panel listings.
      Assert.Equal(4, Found(output, "(SLOPE_SIGN) \\[PropBuildingWidget SLOPE_SIGN, EventTrigger\\]").Length);
      // Each "tool" command prints the active tool, so every item is checked against the tool it
      // picks.
      Assert.Equal(new[] { "NavAreaToolCustom", "TreeAdderTool", "GenericConfigurationTool(False, False) SLOPE_SIGN", "GenericConfigurationTool(False, True) PISTE_MARKER" },
        Found(output, "^(NavAreaToolCustom|TreeAdderTool|GenericConfigurationTool.*)$"));
      // Built once in each session's UI scene.
      Assert.Equal(2, Found(output, "^  (UI Slot - T1 - Build - Configuration) \\[Button\\]$").Length);
    }

    [Fact]
    public void ConfigurationMenu_WaitsForASessionToBegin()
    {
      // The game program begins a session with each UI load, so this one runs in the test's own process.
      ModLoader.Init();
      // Sprites load after Init and before the UI scene, as in the game program.
      ModLoader.LoadSprites();
      SceneManager.LoadScene("UI");
      // Before a session begins, loading UI adds no Configuration slot.
      Assert.Null(GameObject.Find(Buildings + "/UI Slot - T1 - Build - Configuration"));
      Game.Session.Begin();
      // The same scene, loaded again after Begin, now holds the slot.
      SceneManager.LoadScene("UI");
      Assert.NotNull(GameObject.Find(Buildings + "/UI Slot - T1 - Build - Configuration"));
    }
  }
}
