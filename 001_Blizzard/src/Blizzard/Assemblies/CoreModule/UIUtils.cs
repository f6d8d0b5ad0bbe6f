using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Blizzard.Assemblies.CoreModule
{
  /// <summary>
  /// Cloning helpers for rows of the game's settings list, plus version text.
  /// </summary>
  internal static class UIUtils
  {
    private const string RULE_PATH = "CanvasRoot/Screen - Settings(Clone)/Content/Content/Screen - Settings - Graphic/Scroll View/Viewport/Content/Widget - Setting List - Color grading";
    private const string VERSION_ROOT_1 = "MainMenuCanvas/Main menu/Version";
    private const string VERSION_ROOT_2 = "MainMenuCanvas/Main menu/Version (1)";

    /// <summary>
    /// Clones the Color grading row and strips its settings logic, localization and click handlers,
    /// leaving a blank row the caller can wire up.
    /// </summary>
    internal static GameObject CreateRuleTemplate(Transform parent, string settingName, string text)
    {
      GameObject source = UnityEngine.Object.Instantiate(GameObject.Find(RULE_PATH), parent);

      source.name = $"Widget - Setting List - {settingName}";
      UnityEngine.Object.Destroy(source.GetComponent<WidgetSettingList>());
      GameObject content = source.transform.Find("Content/Name").gameObject;
      UnityEngine.Object.Destroy(content.GetComponent<I2.Loc.Localize>());
      content.GetComponent<TextMeshProUGUI>().text = settingName;

      var nextButton = source.transform.Find("Content/Value/Next").GetComponent<Button>();
      var previousButton = source.transform.Find("Content/Value/Previous").GetComponent<Button>();
      var valueUI = source.transform.Find("Content/Value/Button/Text").GetComponent<TextMeshProUGUI>();

      nextButton.onClick.RemoveAllListeners();
      previousButton.onClick.RemoveAllListeners();
      valueUI.text = text;

      return source;
    }

    /// <summary>
    /// A header is a centred row with its value part removed; the name argument only fills text
    /// that is then destroyed.
    /// </summary>
    internal static void CreateHeaderRule(Transform parent, string group, string name)
    {
      GameObject template = CreateRuleTemplate(parent, group, name);
      template.transform.Find("Content/Name").GetComponent<TextMeshProUGUI>().horizontalAlignment = HorizontalAlignmentOptions.Center;
      UnityEngine.Object.Destroy(template.transform.Find("Content/Value").gameObject);
    }

    /// <summary>
    /// The text passed in is ignored; both version labels are always set to
    /// BlizzardData.VERSION_TEXT.
    /// </summary>
    internal static void UpdateVersionText(string newText)
    {
      GameObject _version = GameObject.Find(VERSION_ROOT_1);
      GameObject _version2 = GameObject.Find(VERSION_ROOT_2);

      _version.GetComponent<TextMeshProUGUI>().text = BlizzardData.VERSION_TEXT;
      _version2.GetComponent<TextMeshProUGUI>().text = BlizzardData.VERSION_TEXT;
    }
  }
}
