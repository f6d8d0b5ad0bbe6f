/*
 * Restyles the main menu and adds mod entries each time the scene named "MainMenu" loads. On each
 * such load it loads sprites, repoints the Discord link, adds the Workshop button, replaces the
 * logo and background, and keeps the version label overwritten. The settings pages are built
 * later: hovering the Settings button starts a coroutine that adds the tree row and the Mod
 * Settings page at the end of the frame.
 */
using System.Collections;
using Blizzard.ModLoading;
using Blizzard.Rule;
using Blizzard.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Blizzard.Assemblies.CoreModule
{
  public static class UIMain
  {
    private static TextChangeListener versionListener;

    internal static void Init()
    {
      // Only scene loads after this call reach OnSceneLoaded, and each call adds another
      // subscription.
      SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
      if (scene.name == "MainMenu")
      {
        InitUI();
      }
    }

    /// <summary>
    /// Runs on every pointer-enter over Settings. Find sees only active objects, so the early exit
    /// happens only while the rules page is showing; in that case the page is hidden and setup is
    /// skipped.
    /// </summary>
    private static IEnumerator SettingHandler()
    {
      yield return new WaitForEndOfFrame();

      if (GameObject.Find("CanvasRoot/Screen - Settings(Clone)/Content/Content/Screen - Settings - Rules"))
      {
        GameObject.Find("CanvasRoot/Screen - Settings(Clone)/Content/Content/Screen - Settings - Rules").SetActive(false);
        yield break;
      }

      // Add runs first, so the Graphics screen that Scrape clones already holds the Enable Trees
      // row.
      TreeSetting.Add();
      RuleScraper.Scrape();
    }

    private static void InitUI()
    {
      ModLoader.LoadSprites();

      // Make the Discord link go to an actual server
      GameObject.Find("MainMenuCanvas/Main menu/Left/Links/Discord").GetComponent<OpenLinkComponent>().Url = "https://discord.gg/INVITE_CODE";

      MapUI.Init();

      MenuAudioHelper.AddListener(GameObject.Find("MainMenuCanvas/Main menu/Left/Menu/Button - Settings").GetComponent<EventTrigger>(), EventTriggerType.PointerEnter, pointerEventData =>
      {
        ModLoader.mainModSprites.StartCoroutine(SettingHandler());
      });

      // Add version text with backwards compatability with old logo settings
      versionListener = GameObject.Find("MainMenuCanvas/Main menu/Version").AddComponent<TextChangeListener>();
      // The handler ignores the new text and writes the mod's version string to both version
      // labels, so every change to this label gets overwritten.
      versionListener.OnTextChanged.AddListener(UIUtils.UpdateVersionText);

      GameObject.Find("MainMenuCanvas/Main menu/Left/Logo/Icon").GetComponent<Image>().sprite = BlizzardData.IS_BETA ? ModLoader.mainModSprites.BetaLogoOverride : ModLoader.mainModSprites.LogoOverride;

      GameObject mainMenuBackground = GameObject.Find("MainMenuCanvas/Main menu - Background/Background");
      Image mainMenuBackgroundImage = mainMenuBackground.GetComponent<Image>();

      mainMenuBackgroundImage.sprite = ModLoader.mainModSprites.GetSpriteFromContent("mainmenu.background");
      Fix();
      mainMenuBackground.AddComponent<AnimatedBackground>();
    }

    private static void Fix()
    {
      GameObject mainMenuBackground = GameObject.Find("MainMenuCanvas/Main menu - Background/Background");
      Image mainMenuBackgroundImage = mainMenuBackground.GetComponent<Image>();
      AspectRatioFitter mainMenuBackgroundAspectRatio = mainMenuBackground.GetComponent<AspectRatioFitter>();

      mainMenuBackgroundImage.sprite = ModLoader.mainModSprites.GetSpriteFromContent("mainmenu.background");
      mainMenuBackgroundAspectRatio.aspectMode = AspectRatioFitter.AspectMode.EnvelopeParent;
      // EnvelopeParent scales the background to cover its parent at this fixed width-to-height
      // ratio, cropping whatever overflows.
      mainMenuBackgroundAspectRatio.aspectRatio = 2.3888888f;
    }
  }
}
