/*
 * Builds settings rows by cloning the Graphics screen's Color grading row, and keeps the main-menu
 * version labels showing the mod's version.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Blizzard.Assemblies.CoreModule
{
  internal static class UIUtils
  {
    private const string RULE_PATH = "CanvasRoot/Screen - Settings(Clone)/Content/Content/Screen - Settings - Graphic/Scroll View/Viewport/Content/Widget - Setting List - Color grading";
    private const string VERSION_ROOT_1 = "MainMenuCanvas/Main menu/Version";
    private const string VERSION_ROOT_2 = "MainMenuCanvas/Main menu/Version (1)";

    /// <summary>
    /// The template row must exist and be active for Find to locate it. The clone loses
    /// WidgetSettingList and Localize, so the game's logic and translations cannot drive or rename
    /// it. It then gets the given label and value text, and its arrow listeners are cleared for the
    /// caller to rebind.
    /// </summary>
    internal static GameObject CreateRuleTemplate(Transform parent, string settingName, string text)
    {
      GameObject row = UnityEngine.Object.Instantiate(GameObject.Find(RULE_PATH), parent);

      row.name = $"Widget - Setting List - {settingName}";
      UnityEngine.Object.Destroy(row.GetComponent<WidgetSettingList>());
      GameObject content = row.transform.Find("Content/Name").gameObject;
      UnityEngine.Object.Destroy(content.GetComponent<I2.Loc.Localize>());
      content.GetComponent<TextMeshProUGUI>().text = settingName;

      var nextButton = row.transform.Find("Content/Value/Next").GetComponent<Button>();
      var previousButton = row.transform.Find("Content/Value/Previous").GetComponent<Button>();
      var valueUI = row.transform.Find("Content/Value/Button/Text").GetComponent<TextMeshProUGUI>();

      nextButton.onClick.RemoveAllListeners();
      previousButton.onClick.RemoveAllListeners();
      valueUI.text = text;

      return row;
    }

    internal static void CreateHeaderRule(Transform parent, string group, string name)
    {
      // The name argument only fills the value text, which is destroyed just after, so a header
      // shows only the centred group title.
      GameObject template = CreateRuleTemplate(parent, group, name);
      template.transform.Find("Content/Name").GetComponent<TextMeshProUGUI>().horizontalAlignment = HorizontalAlignmentOptions.Center;
      UnityEngine.Object.Destroy(template.transform.Find("Content/Value").gameObject);
    }

    /// <summary>
    /// The argument is ignored: both labels are always set to BlizzardData.VERSION_TEXT. Both
    /// labels must exist, since neither lookup is checked.
    /// </summary>
    internal static void UpdateVersionText(string newText)
    {
      GameObject version = GameObject.Find(VERSION_ROOT_1);
      GameObject version2 = GameObject.Find(VERSION_ROOT_2);

      version.GetComponent<TextMeshProUGUI>().text = BlizzardData.VERSION_TEXT;
      version2.GetComponent<TextMeshProUGUI>().text = BlizzardData.VERSION_TEXT;
    }
  }
}
