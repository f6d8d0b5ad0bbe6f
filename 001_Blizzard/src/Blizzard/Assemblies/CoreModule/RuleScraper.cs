/*
 * Builds a "Mod Settings" page inside the game's settings screen and fills it with one row per mod
 * rule. Scrape clones the Graphics menu button and Graphics screen, removes the cloned Restore and
 * Apply buttons, and wires the stock menu buttons to hide the new page. Each click on the new
 * button rebuilds the list through RefreshConfig and then shows the page. Boolean rows toggle in
 * place, while other rows open a prefab editor, and both paths write through UpdateConfig.
 */
using Blizzard.Log;
using Blizzard.Rule;
using WeldaNex.Unity.Ext;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Globalization;
using System.Linq;

namespace Blizzard.Assemblies.CoreModule
{
  public static class RuleScraper
  {
    private const string CanvasRootPath = "CanvasRoot/Screen - Settings(Clone)/Content/Content/";
    private const string MenuPath = $"{CanvasRootPath}Menu/";
    private const string GraphicsScreenPath = $"{CanvasRootPath}Screen - Settings - Graphic";
    private const string GeneralScreenPath = $"{CanvasRootPath}Screen - Settings - General";
    private const string AudioScreenPath = $"{CanvasRootPath}Screen - Settings - Audio";
    private const string ControlsScreenPath = $"{CanvasRootPath}Screen - Settings - Controls";
    private const string RulesButtonName = "Button - Settings - Rules";

    /// <summary>
    /// Called on each click of the Mod Settings button, so the rows are rebuilt from RuleGetter
    /// every time. GroupBy keeps categories in the order each title first appears, and each group
    /// gets a centred header row before its rules.
    /// </summary>
    private static void RefreshConfig(Transform parent)
    {
      parent.gameObject.ClearChildren();

      var groupedRules = RuleGetter
        .GetAllRules()
        .GroupBy(s => s.categoryTitle)
        .Select(g => g.ToList());

      foreach (var group in groupedRules)
      {
        UIUtils.CreateHeaderRule(parent, group[0].categoryTitle, $"Category - {group[0].categoryTitle}");
        foreach (var rule in group)
        {
          // The value text is the rule value formatted with the invariant culture, so a boolean
          // true shows as "True" and 1.5 as "1.5" whatever the player's locale.
          GameObject template = UIUtils.CreateRuleTemplate(parent, rule.title, Convert.ToString(rule.ruleValue, CultureInfo.InvariantCulture));

          Button nextButton = template.transform.Find("Content/Value/Next").GetComponent<Button>();
          Button previousButton = template.transform.Find("Content/Value/Previous").GetComponent<Button>();
          TextMeshProUGUI valueUI = template.transform.Find("Content/Value/Button/Text").GetComponent<TextMeshProUGUI>();

          // A boolean has two states, so both arrows do the same flip: "True" becomes "False", and
          // any other text becomes "True". The new text string, not a bool, is what UpdateConfig
          // receives.
          if (rule.ruleType == RuleType.Boolean)
          {
            nextButton.onClick.AddListener(() =>
            {
              valueUI.text = valueUI.text == "True" ? "False" : "True";
              UpdateConfig(rule, valueUI.text);
            });
            previousButton.onClick.AddListener(() =>
            {
              valueUI.text = valueUI.text == "True" ? "False" : "True";
              UpdateConfig(rule, valueUI.text);
            });
          }
          else
          {
            // Non-boolean rows hide both arrow icons but keep the buttons clickable, and either
            // arrow opens the value editor instead of stepping the value.
            template.transform.Find("Content/Value/Previous/Icon").gameObject.SetActive(false);
            template.transform.Find("Content/Value/Next/Icon").gameObject.SetActive(false);

            nextButton.onClick.AddListener(() =>
            {
              OpenConfigEditor(nextButton, rule, valueUI);
            });

            previousButton.onClick.AddListener(() =>
            {
              OpenConfigEditor(previousButton, rule, valueUI);
            });
          }
        }
      }
    }

    /// <summary>
    /// Every edit from both row kinds ends here, and WriteRule always runs before Register.
    /// </summary>
    private static void UpdateConfig(RuleContainer rule, object newValue)
    {
      RuleGetter.WriteRule(rule, newValue);
      RuleGetter.Register();
    }

    /// <summary>
    /// Instantiates a fresh editor prefab over the canvas on each call, so repeated arrow clicks
    /// stack separate editors. Each lookup logs a debug message and returns if it fails; an
    /// instance already created before a later lookup fails stays in the scene.
    /// </summary>
    private static void OpenConfigEditor(Button button, RuleContainer rule, TextMeshProUGUI valueUI)
    {
      var canvasRoot = GameObject.Find("CanvasRoot");
      if (canvasRoot == null)
      {
        BlizzardRuntimeLogger.Debug("CanvasRoot not found!");
        return;
      }

      var asset = Helpers.BundleHelper.LoadIfNotLoaded("Blizzard/Mods/resources")?.LoadAsset<GameObject>("SetNewValue");
      if (asset == null)
      {
        BlizzardRuntimeLogger.Debug("Failed to load SetNewValue prefab.");
        return;
      }

      var editorInstance = UnityEngine.Object.Instantiate(asset, canvasRoot.transform);
      if (editorInstance == null)
      {
        BlizzardRuntimeLogger.Debug("Failed to instantiate SetNewValue prefab.");
        return;
      }

      var fgTransform = editorInstance.transform.Find("FG");
      if (fgTransform == null)
      {
        BlizzardRuntimeLogger.Debug("Failed to find FG in prefab.");
        return;
      }

      var titleText = fgTransform.Find("Title")?.GetComponent<TextMeshProUGUI>();
      if (titleText == null)
      {
        BlizzardRuntimeLogger.Debug("Title TextMeshProUGUI component not found.");
        return;
      }

      titleText.text = $"Update Value for {rule.title}";

      var inputField = fgTransform.Find("InputField (TMP)")?.GetComponent<TMP_InputField>();
      if (inputField == null)
      {
        BlizzardRuntimeLogger.Debug("InputField (TMP) component not found.");
        return;
      }

      inputField.interactable = true;
      // SetTextWithoutNotify fills the field with the rule's invariant-formatted value, matching
      // the row, without raising the field's change events.
      inputField.SetTextWithoutNotify(Convert.ToString(rule.ruleValue, CultureInfo.InvariantCulture));

      var saveButton = fgTransform.Find("Button")?.GetComponent<Button>();
      if (saveButton == null)
      {
        BlizzardRuntimeLogger.Debug("Save Button not found.");
        return;
      }

      saveButton.onClick.AddListener(() =>
      {
        // The feedback object is looked up at click time. While it is active the click is ignored
        // and the editor stays open so the entry can be corrected.
        var validationFeedback = fgTransform.Find("ValidationFeedback")?.gameObject;
        if (validationFeedback != null && validationFeedback.activeSelf)
        {
          return;
        }

        if (valueUI != null && inputField != null)
        {
          object newValue = null;
          // Only Integer and Float are parsed, in the invariant culture as rules.txt is; any other
          // type passes null to UpdateConfig. Parse throws on text it cannot read, and then the
          // row keeps its value and the editor is not destroyed.
          if (rule.ruleType == RuleType.Integer)
          {
            newValue = int.Parse(inputField.text);
          }
          if (rule.ruleType == RuleType.Float)
          {
            newValue = float.Parse(inputField.text, CultureInfo.InvariantCulture);
          }
          // The row shows the raw typed text rather than a reformatted parsed value, so "1.50"
          // stays "1.50" on the row.
          valueUI.text = inputField.text;

          UpdateConfig(rule, newValue);
        }
        else
        {
          BlizzardRuntimeLogger.Debug("ValueUI or InputField is null.");
        }

        UnityEngine.Object.Destroy(editorInstance);
      });
    }


    /// <summary>
    /// The Graphics button and the menu are checked, but the Graphics screen and the content root
    /// are looked up unchecked. All of them must be active, because GameObject.Find skips inactive
    /// objects.
    /// </summary>
    public static void Scrape()
    {
      GameObject graphicsButton = GameObject.Find($"{CanvasRootPath}Menu/Button - Settings - Graphics");
      GameObject menu = GameObject.Find(MenuPath);

      if (graphicsButton == null || menu == null)
      {
        BlizzardRuntimeLogger.Debug("Required UI elements not found!");
        return;
      }

      var instance = UnityEngine.Object.Instantiate(graphicsButton, menu.transform);
      instance.name = RulesButtonName;
      instance.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = "Mod Settings";
      var button = instance.GetComponent<Button>();
      button.onClick.RemoveAllListeners();

      // The rules page is a copy of the Graphics screen, placed beside the stock screens and named
      // to match the path that TreeSetting and UIMain look for.
      GameObject rulesScreen = UnityEngine.Object.Instantiate(GameObject.Find(GraphicsScreenPath), GameObject.Find(CanvasRootPath).transform);
      rulesScreen.name = "Screen - Settings - Rules";

      UnityEngine.Object.Destroy(rulesScreen.transform.Find("Buttons/Button - Classic - Restore").gameObject);
      UnityEngine.Object.Destroy(rulesScreen.transform.Find("Buttons/Button - Classic - Apply").gameObject);

      // Each of the four stock tab buttons gets an extra listener that hides the rules page when
      // that tab is clicked.
      ConfigureMenuButton("Button - Settings - General", GeneralScreenPath, rulesScreen);
      ConfigureMenuButton("Button - Settings - Graphics", GraphicsScreenPath, rulesScreen);
      ConfigureMenuButton("Button - Settings - Audio", AudioScreenPath, rulesScreen);
      ConfigureMenuButton("Button - Settings - Controls", ControlsScreenPath, rulesScreen);

      button.onClick.AddListener(() =>
      {
        RefreshConfig(rulesScreen.transform.Find("Scroll View/Viewport/Content"));
        SetActiveScreen(rulesScreen);
      });
    }

    private static void ConfigureMenuButton(string buttonName, string screenPath, GameObject rulesScreen)
    {
      GameObject menuButton = GameObject.Find(MenuPath + buttonName);
      if (menuButton != null)
      {
        menuButton.GetComponent<Button>().onClick.AddListener(() =>
        {
          rulesScreen.SetActive(false);
        });
      }
    }

    private static void SetActiveScreen(GameObject activeScreen)
    {
      // Find sees only active objects, so a screen that is already hidden returns null and ?.
      // skips it. The rules page is shown last.
      GameObject.Find(GraphicsScreenPath)?.SetActive(false);
      GameObject.Find(GeneralScreenPath)?.SetActive(false);
      GameObject.Find(AudioScreenPath)?.SetActive(false);
      GameObject.Find(ControlsScreenPath)?.SetActive(false);
      activeScreen.SetActive(true);
    }
  
  }
}
