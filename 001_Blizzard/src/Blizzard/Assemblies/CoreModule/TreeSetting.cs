/*
 * Adds an "Enable Trees" row to the Graphics settings list by cloning the Color grading row,
 * detaching the game's setting and localization components, and rebinding its arrows. Both arrows
 * flip TreeConfig.GetValue and redraw the row as "Yes" or "No", so the row mirrors that static
 * flag.
 */
using System;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.Object;

namespace Blizzard.Assemblies.CoreModule
{
  public static class TreeSetting
  {
    private const string CanvasRootPath = "CanvasRoot/Screen - Settings(Clone)/Content/Content/";
    private const string GraphicsSettingsPath = $"{CanvasRootPath}Screen - Settings - Graphic/Scroll View/Viewport/Content/Widget - Setting List - Color grading";
    private const string RulesSettingsPath = $"{CanvasRootPath}Screen - Settings - Rules";
    private const string EnableTreesSettingName = "Widget - Setting List - Enable Trees";
    private const string SettingName = "Enable Trees";

    /// <summary>
    /// Does anything only while the Graphics list is active, since GameObject.Find skips inactive
    /// objects. Before building the row, it hides the rules page if that page is showing.
    /// </summary>
    public static void Add()
    {
      GameObject graphicsSettings = GameObject.Find(GraphicsSettingsPath);

      if (graphicsSettings == null)
        return;

      GameObject rulesSetting = GameObject.Find(RulesSettingsPath);
      if (rulesSetting != null)
      {
        rulesSetting.SetActive(false);
      }

      // Transform.Find also sees inactive children, so a row added by an earlier call prevents a
      // second copy even while that row is hidden.
      if (graphicsSettings.transform.parent.Find(EnableTreesSettingName) != null)
        return;

      GameObject enableTrees = Instantiate(graphicsSettings, graphicsSettings.transform.parent);
      enableTrees.name = EnableTreesSettingName;

      // Removing WidgetSettingList and Localize keeps the game's own setting and translation logic
      // from driving or renaming the cloned row.
      Destroy(enableTrees.GetComponent<WidgetSettingList>());

      GameObject content = enableTrees.transform.Find("Content/Name").gameObject;
      Destroy(content.GetComponent<Localize>());

      content.GetComponent<TextMeshProUGUI>().text = SettingName;
      Button nextButton = enableTrees.transform.Find("Content/Value/Next").GetComponent<Button>();
      Button previousButton = enableTrees.transform.Find("Content/Value/Previous").GetComponent<Button>();
      TextMeshProUGUI valueUI = enableTrees.transform.Find("Content/Value/Button/Text").GetComponent<TextMeshProUGUI>();

      ConfigureButtons(nextButton, previousButton, valueUI);
    }

    private static void ConfigureButtons(Button nextButton, Button previousButton, TextMeshProUGUI valueUI)
    {
      nextButton.onClick.RemoveAllListeners();
      previousButton.onClick.RemoveAllListeners();

      // The label is drawn from the flag before any click, so the new row starts out showing the
      // current value.
      UpdateValueUI(valueUI);

      nextButton.onClick.AddListener(() =>
      {
        ToggleValue(valueUI);
      });

      previousButton.onClick.AddListener(() =>
      {
        ToggleValue(valueUI);
      });
    }

    private static void ToggleValue(TextMeshProUGUI valueUI)
    {
      TreeConfig.GetValue = !TreeConfig.GetValue;
      UpdateValueUI(valueUI);
    }

    private static void UpdateValueUI(TextMeshProUGUI valueUI)
    {
      valueUI.text = TreeConfig.GetValue ? "Yes" : "No";
    }
  }
}
