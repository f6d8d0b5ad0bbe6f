// Stand-in of the host game's program: it boots the game, calls the mod loader's start, loads MainMenu,
// then reads typed commands, one a line, and runs a frame after each. Its working directory is the game folder.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Blizzard.ModLoading;
using Interface;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
  public static void Main()
  {
    // The browser stand-in, xdg-open, lies beside the program.
    Environment.SetEnvironmentVariable("PATH", AppContext.BaseDirectory + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
    Console.WriteLine("Game booting");
    Game.ModMapCacheSystem.hasBeenInit = true;
    ModLoader.Init();
    Run("load MainMenu");
    string line;
    while ((line = Console.ReadLine()?.Trim()) != null && line != "quit") Run(line);
  }

  static void Run(string line)
  {
    string[] words = line.Split(' ', 2);
    string arg = words.Length > 1 ? words[1] : "";
    GameObject target = arg == "" ? null : GameObject.Find(arg.Split('=')[0]);
    switch (words[0])
    {
      case "load":
        // Loading the UI scene is what starting a map does: a session begins first.
        if (arg == "UI") Game.Session.Begin();
        SceneManager.LoadScene(arg);
        break;
      case "wait":
        double end = Engine.time + double.Parse(arg, CultureInfo.InvariantCulture);
        while (Engine.time < end - 1e-9) Engine.Frame();
        break;
      case "tool":
        Console.WriteLine(InterfaceService.CurrentTool?.ToString() ?? "none");
        break;
      case "hover" or "click" or "type" or "show" when target == null:
        Console.WriteLine($"Nothing at {arg}");
        break;
      case "hover":
        Trigger(target, EventTriggerType.PointerEnter);
        break;
      case "click":
        Engine.Safe(() => target.GetComponent<Button>()?.onClick.Invoke());
        Trigger(target, EventTriggerType.PointerClick);
        break;
      case "type":
        // An input field's text, or else the object's label.
        string text = arg.Substring(arg.IndexOf('=') + 1);
        if (target.GetComponent<TMP_InputField>() is TMP_InputField field) field.text = text;
        else target.GetComponent<TMP_Text>().text = text;
        break;
      case "show":
        Show(target.transform, "");
        break;
      default:
        Console.WriteLine("Commands: load SCENE, hover PATH, click PATH, type PATH=TEXT, wait SECONDS, show PATH, tool, quit");
        break;
    }
    Engine.Frame();
  }

  static void Trigger(GameObject target, EventTriggerType type)
  {
    foreach (var entry in target.GetComponent<EventTrigger>()?.triggers.Where(e => e.eventID == type).ToArray() ?? new EventTrigger.Entry[0])
      Engine.Safe(() => entry.callback.Invoke(new PointerEventData()));
  }

  static void Show(Transform t, string indent)
  {
    var components = t.gameObject.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c switch
    {
      TMP_Text text => $"{c.GetType().Name} \"{text.text}\"",
      TMP_InputField field => $"TMP_InputField \"{field.text}\"",
      Image image => $"Image {image.sprite?.name ?? "none"}",
      AspectRatioFitter fitter => $"AspectRatioFitter {fitter.aspectMode} {fitter.aspectRatio}",
      OpenLinkComponent link => $"OpenLinkComponent {link.Url}",
      PropBuildingWidget widget => $"PropBuildingWidget {widget.Prop?.ID}",
      _ => c.GetType().Name
    });
    Console.WriteLine($"{indent}{t.name}{(t.gameObject.activeSelf ? "" : " (inactive)")} [{string.Join(", ", components)}]");
    for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i), indent + "  ");
  }
}
