// Stand-in of the host game's own classes, with only the members that the module calls, and of its
// scenes MainMenu and UI, which hold only the objects at the paths that the module looks up. No art.
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Data;
using I2.Loc;
using ModelShark;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game
{
  public static class ModMapCacheSystem
  {
    public static bool hasBeenInit;
  }

  /// <summary>
  /// The game raises Begun when a session (a new or loaded map) begins.
  /// </summary>
  public static class Session
  {
    public static event EventHandler Begun;
    public static void Begin() => Begun?.Invoke(null, EventArgs.Empty);
  }
}

namespace Game.Data
{
  public static class PropsData
  {
    public static readonly List<PropDescriptor> Props = new List<PropDescriptor>
    {
      new PropDescriptor { ID = "BENCH" },
      new PropDescriptor { ID = "NAV_TOOL", IsConfigurationProp = true },
      new PropDescriptor { ID = "TREE_BRUSH", IsConfigurationProp = true },
      new PropDescriptor { ID = "SLOPE_SIGN", IsConfigurationProp = true },
      new PropDescriptor { ID = "PISTE_MARKER", IsConfigurationProp = true },
    };
  }
}

namespace Interface
{
  public static class InterfaceService
  {
    public static object CurrentTool { get; private set; }
    public static void SetTool(object tool) => CurrentTool = tool;
  }
}

namespace LBF.Unity
{
  public static class TransformExtensions
  {
    public static List<GameObject> GetChildren(this Transform transform) =>
      Enumerable.Range(0, transform.childCount).Select(i => transform.GetChild(i).gameObject).ToList();
  }
}

public class BasePropScript { }

public class PropDescriptor
{
  public string ID;
  public bool IsConfigurationProp;
  public object PropScript = new BasePropScript();
}

public class BuildingToolbarElementWidget : MonoBehaviour
{
  public class BuildingToolbarElementCategoryData
  {
    public string Tag;
    public int Order;
  }
}

public class PropBuildingWidget : MonoBehaviour
{
  public PropDescriptor Prop;

  /// <summary>
  /// Keeps the prop and names the widget's object after its ID.
  /// </summary>
  public void Inflate(BuildingToolbarElementWidget.BuildingToolbarElementCategoryData category, int index, PropDescriptor prop, BasePropScript script)
  {
    Prop = prop;
    name = prop.ID;
  }
}

public class NavAreaToolCustom { }

public class TreeAdderTool { }

public class GenericConfigurationTool
{
  public readonly bool First, Second;
  public PropDescriptor PropDescriptor;
  public GenericConfigurationTool(bool first, bool second) { First = first; Second = second; }
  public override string ToString() => $"GenericConfigurationTool({First}, {Second}) {PropDescriptor?.ID}";
}

public class ChoicePopInController : MonoBehaviour { }

public class ButtonShortcut : MonoBehaviour { }

public class WidgetSettingList : MonoBehaviour { }

public class UIModuleToolbox : MonoBehaviour { }

public class OpenLinkComponent : MonoBehaviour
{
  public string Url;
}

public static class MenuAudioHelper
{
  public static void AddListener(EventTrigger trigger, EventTriggerType type, UnityAction<PointerEventData> callback)
  {
    var entry = new EventTrigger.Entry { eventID = type };
    entry.callback.AddListener(data => callback(data as PointerEventData));
    trigger.triggers.Add(entry);
  }
}

/// <summary>
/// Builds the stand-in's scenes.
/// </summary>
public static class GameScenes
{
  static GameObject Make(string path, params Type[] components) => Engine.MakePath(null, path, components);

  static GameObject Text(string path, string text, params Type[] more)
  {
    var o = Make(path, more.Prepend(typeof(TextMeshProUGUI)).ToArray());
    o.GetComponent<TMP_Text>().text = text;
    return o;
  }

  public static void Build(string scene)
  {
    if (scene == "MainMenu") MainMenu();
    if (scene == "UI") UI();
  }

  static void MainMenu()
  {
    const string menu = "MainMenuCanvas/Main menu/", popup = "MainMenuCanvas/PopIn - Load - Incompatible save";
    foreach (var label in new[] { "Continue", "New game", "Load", "Settings", "Quit" })
    {
      Make(menu + "Left/Menu/Button - " + label, typeof(Button), typeof(EventTrigger));
      Text(menu + "Left/Menu/Button - " + label + "/Text", label);
    }
    Make(menu + "Left/Menu/Button - Settings", typeof(UIModuleToolbox));
    Make(menu + "Left/Links/Discord", typeof(OpenLinkComponent)).GetComponent<OpenLinkComponent>().Url = "https://discord.example/game";
    Make(menu + "Left/Logo/Icon", typeof(Image)).GetComponent<Image>().sprite = new Sprite { name = "logo" };
    Text(menu + "Version", "0.9.5");
    Text(menu + "Version (1)", "0.9.5");
    Make("MainMenuCanvas/Main menu - Background/Background", typeof(Image), typeof(AspectRatioFitter)).GetComponent<Image>().sprite = new Sprite { name = "background" };

    Make(popup, typeof(ChoicePopInController)).SetActive(false);
    Text(popup + "/Popup/Body/Body - Text", "This save is not compatible.", typeof(Localize));
    Make(popup + "/Popup/Body/Buttons/Button - Classic - Ok", typeof(Button));
    Text(popup + "/Popup/Body/Buttons/Button - Classic - Ok/Text", "Ok", typeof(Localize));

    // The settings screen, already open, shows its Graphic screen; each stock tab shows its own screen.
    const string settings = "CanvasRoot/Screen - Settings(Clone)/Content/Content/";
    const string widget = settings + "Screen - Settings - Graphic/Scroll View/Viewport/Content/Widget - Setting List - Color grading", row = widget + "/Content/";
    var screens = new[] { "General", "Graphic", "Audio", "Controls" }.Select(s => Make(settings + "Screen - Settings - " + s)).ToArray();
    Make(widget, typeof(WidgetSettingList));
    Text(row + "Name", "Color grading", typeof(Localize));
    Make(row + "Value/Previous/Icon", typeof(Image)).transform.parent.gameObject.AddComponent<Button>();
    Make(row + "Value/Next/Icon", typeof(Image)).transform.parent.gameObject.AddComponent<Button>();
    Text(row + "Value/Button/Text", "On");
    Make(settings + "Screen - Settings - Graphic/Buttons/Button - Classic - Restore", typeof(Button));
    Make(settings + "Screen - Settings - Graphic/Buttons/Button - Classic - Apply", typeof(Button));
    var tabs = new[] { "General", "Graphics", "Audio", "Controls" };
    for (int i = 0; i < tabs.Length; i++)
    {
      var screen = screens[i];
      Make(settings + "Menu/Button - Settings - " + tabs[i], typeof(Button)).GetComponent<Button>().onClick.AddListener(() =>
      {
        foreach (var s in screens) s.SetActive(s == screen);
      });
      Text(settings + "Menu/Button - Settings - " + tabs[i] + "/Text", tabs[i]);
      screen.SetActive(screen == screens[1]);
    }
  }

  static void UI()
  {
    const string bar = "UI/StaticUpdateCanvas/Buildings/", panels = "UI/StaticUpdateCanvas/Buildings - Content/";
    Make(bar + "Background", typeof(Image));
    var contents = new List<GameObject>();
    foreach (var category in new[] { "Amenagement", "Props" })
    {
      var slot = bar + "UI Slot - T1 - Build - " + category;
      Make(slot, typeof(Button), typeof(TooltipTrigger), typeof(ButtonShortcut));
      Make(slot + "/Widget/Icon/Filled", typeof(Image));
      Make(slot + "/Widget/Icon/Line", typeof(Image));
      var content = Make(panels + "Building - " + category + "/Content");
      Text(panels + "Building - " + category + "/Content/Title/Title", category, typeof(Localize));
      content.SetActive(false);
      contents.Add(content);
      // A category button toggles its own panel and closes the others.
      GameObject.Find(slot).GetComponent<Button>().onClick.AddListener(() =>
      {
        foreach (var c in contents) c.SetActive(c == content && !c.activeSelf);
      });
    }
    Make(panels + "Building - Props/Content/Scroll View (1)/Viewport/Items/Line/Widget", typeof(PropBuildingWidget))
      .GetComponent<PropBuildingWidget>().Inflate(null, 0, PropsData.Props[0], null);
  }
}
