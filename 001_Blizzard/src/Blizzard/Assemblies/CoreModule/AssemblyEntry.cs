/*
 * Sets up the mod's core UI at startup. The entry point registers a main-menu warning popup, calls
 * UIMain.Init, and schedules a configuration toolbar that is built once a session begins. Closing
 * the warning popup hands off to a first-run prompt, which can copy bundled mod files out of a
 * setup folder and then deletes that folder. Both popups are cloned from the game's
 * incompatible-save popup: localization is stripped, new text is set, and the result is kept
 * inactive as a template that is instantiated under the main menu canvas. The configuration setup
 * clones an existing build button and props panel, then fills the panel with one widget per
 * configuration prop.
 */
using Blizzard;
using Blizzard.Log;
using Blizzard.ModLoading;
using WeldaNex.Unity.Ext;
using I2.Loc;
using Interface;
using LBF.Unity;
using ModelShark;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Blizzard.Assemblies.CoreModule
{
    public static class AssemblyEntry
    {
        [AssemblyMain]
        public static void Entry()
        {
            // The first-run handler is not started here; it only runs after the warning popup is
            // closed.
            BlizzardBugPopup.Init();
            UIMain.Init();
            // ConfigurationSetup does nothing until ModLoader.OnSessionBegin fires. Only then does
            // it subscribe to scene loads.
            GameDispacther.Init<ConfigurationSetup>();
            
        }
    }


    public static class BlizzardBugPopup
    {
        /// <summary>
        /// This is an inactive template made by CreatePopup. ShowPopup instantiates a fresh visible
        /// copy from it.
        /// </summary>
        static GameObject popupObject;
        public static void Init()
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
        }
        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // The handler stays subscribed, so every MainMenu load with an initialised map cache
            // builds a new template and shows another popup.
            if (scene.name == "MainMenu" && Game.ModMapCacheSystem.hasBeenInit)
            {
                CreatePopup();
                ShowPopup();
            }
        }

        static void CreatePopup()
        {
            // Get template
            ChoicePopInController template = null;
            // FindObjectsOfTypeAll also returns inactive objects, so the template is found even
            // while that popup is not shown.
            foreach (ChoicePopInController c in Resources.FindObjectsOfTypeAll<ChoicePopInController>())
            {
                if (c.name == "PopIn - Load - Incompatible save")
                {
                    template = c;
                    break;
                }
            }
            if (template == null)
            {
                BlizzardRuntimeLogger.Log("[ERROR] CANNOT FIND POPUP TEMPLATE");
                return;
            }

            // ACTUAL POPUP
            popupObject = GameObject.Instantiate(template.gameObject);
            // The copy is deactivated so it never appears itself; it only serves as the source for
            // ShowPopup.
            popupObject.SetActive(false);
            // The I2 Localize components are removed so they do not overwrite the custom text set
            // below.
            popupObject.ClearI2Loc();
            TMP_Text text = popupObject.transform.Find("Popup/Body/Body - Text").GetComponent<TextMeshProUGUI>();
            text.text = BlizzardData.VERSION_TEXT + " might contain bugs, report any bugs to @ModHelper in the snowtopia modding discord. Or visit modding-site.example.";
            GameObject okObject = popupObject.transform.Find("Popup/Body/Buttons/Button - Classic - Ok").gameObject;
            TMP_Text okText = okObject.transform.Find("Text").GetComponent<TextMeshProUGUI>();
            okText.text = "Close";
            Button okButton = okObject.GetComponent<Button>();
            // The copied click handlers are cleared; ShowPopup attaches the close action to each
            // visible clone instead.
            okButton.onClick.RemoveAllListeners();

        }
        static void ShowPopup()
        {
            // This requires an object named MainMenuCanvas. SetAsLastSibling draws the popup above
            // the canvas's other children.
            GameObject canvas = GameObject.Find("MainMenuCanvas");
            GameObject popup = GameObject.Instantiate(popupObject, canvas.transform);
            popup.SetActive(true);
            popup.transform.SetAsLastSibling();
            Button okButton = popup.transform.Find("Popup/Body/Buttons/Button - Classic - Ok").gameObject.GetComponent<Button>();
            // Closing destroys only this clone and then runs the first-run check.
            okButton.onClick.AddListener(() =>
            {
                GameObject.Destroy(popup);
                BlizzardFirstHandler.Init();
            });
        }
    }
    public static class BlizzardFirstHandler
    {
        static GameObject askObject;
        public static void Init()
        {
            // Both buttons in Ask delete the blzinit folder. Once either is clicked, this check
            // fails on later calls and the prompt does not return.
            if (Directory.Exists("Blizzard/blzinit") && Game.ModMapCacheSystem.hasBeenInit)

            {
                Reflector.AssemblyReflector.Init("Blizzard/blzinit/blizinit.ref");

                CreateAsk();
                Ask();
            }
        }

        private static void Ask()
        {

            GameObject canvas = GameObject.Find("MainMenuCanvas");
            GameObject popup = GameObject.Instantiate(askObject, canvas.transform);
            popup.SetActive(true);
            popup.transform.SetAsLastSibling();
            // The template's original Ok button serves as "Dont Install". The copy made in
            // CreateAsk gets Unity's "(Clone)" suffix, and that suffix is how the install button
            // is found below.
            Button dontInstallButton = popup.transform.Find("Popup/Body/Buttons/Button - Classic - Ok").GetComponent<Button>();
            dontInstallButton.onClick.AddListener(() =>
            {
                Directory.Delete("Blizzard/blzinit", true);
                GameObject.Destroy(popup);
            });
            Button installButton = popup.transform.Find("Popup/Body/Buttons/Button - Classic - Ok(Clone)").GetComponent<Button>();
            installButton.onClick.AddListener(() =>
            {
                // The bundle and its manifest are copied together, but only if the destination
                // bundle does not exist yet. The setup folder is deleted in either case.
                if (!File.Exists("Blizzard/Mods/liftexpansion"))
                {
                    File.Copy("Blizzard/blzinit/liftexpansion", "Blizzard/Mods/liftexpansion");
                    File.Copy("Blizzard/blzinit/liftexpansion.manifest", "Blizzard/Mods/liftexpansion.manifest");

                }
                Directory.Delete("Blizzard/blzinit", true);
                GameObject.Destroy(popup);
            });
        }

        private static void CreateAsk()
        {
            ChoicePopInController template = null;
            foreach (ChoicePopInController c in Resources.FindObjectsOfTypeAll<ChoicePopInController>())
            {
                if (c.name == "PopIn - Load - Incompatible save")
                {
                    template = c;
                    break;
                }
            }
            if (template == null)
            {
                BlizzardRuntimeLogger.Log("[ERROR] CANNOT FIND BLZINIT TEMPLATE");
                return;
            }

            // ACTUAL POPUP
            askObject = GameObject.Instantiate(template.gameObject);
            askObject.SetActive(false);
            askObject.ClearI2Loc();
            TMP_Text text = askObject.transform.Find("Popup/Body/Body - Text").GetComponent<TextMeshProUGUI>();
            text.text = "This is a new instance of blizzard, you have the option to install additional mods. Such as the 3S & MRG.";
            GameObject dontInstallButton = askObject.transform.Find("Popup/Body/Buttons/Button - Classic - Ok").gameObject;
            TMP_Text dontInstallText = dontInstallButton.transform.Find("Text").GetComponent<TextMeshProUGUI>();
            dontInstallText.text = "Dont Install";

            // The button is cloned into the same parent, so it sits beside the original. Its name
            // ends in "(Clone)", which Ask relies on.
            TMP_Text installText = GameObject.Instantiate(dontInstallButton, dontInstallButton.transform.parent).transform.Find("Text").GetComponent<TextMeshProUGUI>();
            installText.text = "Install";
        }
    }

    /// <summary>
    /// Builds the toolbar entry once, on the first load of the "UI" scene after the session begins,
    /// and then unsubscribes.
    /// </summary>
    public class ConfigurationSetup : GameDispacther
    {
        public override void Init()
        {
            SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        }

        void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.name == "UI")
            {
                Build();
                SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
            }
        }

        void Build()
        {
            // The existing build slot is cloned as the new Configuration button. The scene paths
            // are hard-coded, so renamed objects break this.
            GameObject template = GameObject.Find("UI/StaticUpdateCanvas/Buildings/UI Slot - T1 - Build - Amenagement");
            GameObject myBuildButton = GameObject.Instantiate(template, template.transform.parent);
            myBuildButton.name = "UI Slot - T1 - Build - Configuration";

            // The tooltip and shortcut components copied from the cloned slot are removed.
            MonoBehaviour.Destroy(myBuildButton.GetComponent<TooltipTrigger>());
            MonoBehaviour.Destroy(myBuildButton.GetComponent<ButtonShortcut>());

            Transform iconTransform = myBuildButton.transform.Find("Widget/Icon");
            Image top = iconTransform.Find("Filled").GetComponent<Image>();
            Image bottom = iconTransform.Find("Line").GetComponent<Image>();
            top.sprite = ModLoader.mainModSprites.GetSpriteFromContent("configuration.filled");
            bottom.sprite = ModLoader.mainModSprites.GetSpriteFromContent("configuration.line");

            GameObject templateContent = GameObject.Find("UI/StaticUpdateCanvas/Buildings - Content/Building - Props");
            GameObject myContent = GameObject.Instantiate(templateContent, templateContent.transform.parent);
            GameObject content = myContent.transform.Find("Content").gameObject;
            // The panel's content starts hidden; the button below toggles it.
            content.SetActive(false);
            myContent.ClearI2Loc();
            myContent.name = "Building - Configuration";

            Button myButton = myBuildButton.GetComponent<Button>();
            myButton.onClick.RemoveAllListeners();
            // A click toggles this panel and hides the Content of every sibling panel, so only one
            // panel is open at a time.
            myButton.onClick.AddListener(() =>
            {
                content.SetActive(!content.activeSelf);

                foreach (GameObject g in templateContent.transform.parent.GetChildren())
                {
                    if (g.name != myContent.name)
                    {
                        if (g.transform.Find("Content") != null)
                        {
                            g.transform.Find("Content").gameObject.SetActive(false);
                        }
                    }
                }

            });
            TMP_Text text = content.transform.Find("Title/Title").GetComponent<TextMeshProUGUI>();
            text.text = "Configuration";
            GameObject items = content.transform.Find("Scroll View (1)/Viewport/Items").gameObject;

            // The first row is cloned before the rows are cleared, then reparented as the only
            // row. Instantiate without a parent puts the clone at the scene root first.
            GameObject lineWidget = GameObject.Instantiate(items.transform.GetChild(0)).gameObject;
            items.ClearChildren();
            lineWidget.transform.parent = items.transform;

            // The item template is a separate copy taken before the row is cleared, so the
            // deferred Destroy calls do not affect it.
            GameObject itemTemplate = GameObject.Instantiate(lineWidget.transform.GetChild(0)).gameObject;
            lineWidget.ClearChildren();

            // Setting transform.parent keeps the world scale, which can change the local scale, so
            // the local scale is reset to 1.
            lineWidget.transform.localScale = new Vector3(1, 1, 1);

            // Every other toolbar slot except "Background" also closes this panel when clicked.
            // Each such sibling must carry a Button.
            foreach (GameObject g in template.transform.parent.GetChildren())
            {
                if (g.name != "UI Slot - T1 - Build - Configuration" && g.name != "Background")
                {
                    g.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        content.SetActive(false);
                    });
                }
            }

            Inflate(lineWidget, itemTemplate, content);
        }

        void Inflate(GameObject lineWidget, GameObject template, GameObject content)
        {
            // All prop widgets share this single category entry.
            BuildingToolbarElementWidget.BuildingToolbarElementCategoryData data = new BuildingToolbarElementWidget.BuildingToolbarElementCategoryData
            {
                Tag = "Configuration",
                Order = 0
            };
            // The count only grows for configuration props, so the widgets receive indices 0, 1, 2
            // and so on in the order the props are kept.
            int count = 0;

            foreach (PropDescriptor prop in Game.Data.PropsData.Props)
            {

                if (prop.IsConfigurationProp == false) continue;
                // Inflate props
                GameObject propWidget = GameObject.Instantiate(template, lineWidget.transform);
                propWidget.GetComponent<PropBuildingWidget>().Inflate(data, count, prop, prop.PropScript as BasePropScript);

                // Add Listener
                MenuAudioHelper.AddListener(propWidget.AddComponent<EventTrigger>(), EventTriggerType.PointerClick, delegate (PointerEventData eventData)
                {
                    // Each foreach iteration has its own prop variable, so every closure sees its
                    // own prop. SLOPE_SIGN is the only prop that passes false as the second
                    // constructor argument.
                    if (prop.ID == "NAV_TOOL") InterfaceService.SetTool(new NavAreaToolCustom());
                    else if (prop.ID == "TREE_BRUSH") InterfaceService.SetTool(new TreeAdderTool());
                    else
                    {
                        InterfaceService.SetTool(new GenericConfigurationTool(false, prop.ID != "SLOPE_SIGN")
                        {
                            PropDescriptor = prop
                        });
                    }
                    content.SetActive(false);
                });


                count++;
            }

        }
    }
}
