/*
 * Adds a "Workshop" entry to the main menu's left column. It clones the existing Settings button,
 * removes the clone's UIModuleToolbox component and clears its click listeners, then sets a click
 * handler that opens a web page through the OS shell. Finally it moves the clone to sibling
 * position 3.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Diagnostics;

namespace Blizzard.Assemblies.CoreModule
{
  public static class MapUI
  {
    private const string leftParent = "MainMenuCanvas/Main menu/Left/Menu";
    private const string buttonTemplate = "MainMenuCanvas/Main menu/Left/Menu/Button - Settings";

    public static void Init()
    {
      GameObject newButton = UnityEngine.Object.Instantiate(GameObject.Find(buttonTemplate), GameObject.Find(leftParent).transform);
      UnityEngine.Object.Destroy(newButton.GetComponent<UIModuleToolbox>());

      Button buttonComponent = newButton.GetComponent<Button>();
      buttonComponent.onClick.RemoveAllListeners();
      buttonComponent.onClick.AddListener(() =>
      {
        Process.Start(new ProcessStartInfo { FileName = "https://modhub.example/maps", UseShellExecute = true });
      });

      newButton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = "Workshop";
      newButton.transform.SetSiblingIndex(3);
    }
  }
}
