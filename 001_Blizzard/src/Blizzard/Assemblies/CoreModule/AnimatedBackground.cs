/*
 * Plays a looping sprite animation on the Image attached to the same GameObject. Start finds the
 * Image, loads an asset bundle, sorts the bundle's sprites by the number after "frame_" in each
 * name, and starts a coroutine that swaps the Image's sprite at a fixed rate with no end. If the
 * Image, the bundle or the sprites are missing, Start logs a message and returns before the
 * coroutine starts.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;             // GameObject, MonoBehaviour, Sprite, etc.
using UnityEngine.UI;          // UI.Image
using Blizzard.Log;
using Blizzard.Helpers;

namespace Blizzard.Assemblies.CoreModule
{
    public class AnimatedBackground : MonoBehaviour
    {
        private float framesPerSecond = 10f;
        private Image targetImage;
        private List<Sprite> sprites;
        private int currentFrame = 0;

        void Start()
        {
            targetImage = GetComponent<Image>();
            if (targetImage == null)
            {
                BlizzardRuntimeLogger.Log("Missing Image component.");
                return;
            }

            sprites = new List<Sprite>();

            var bundle = BundleHelper.LoadIfNotLoaded("Blizzard/Mods/animated_background_resource");
            if (bundle == null)
            {
               BlizzardRuntimeLogger.Log("Failed to load asset bundle.");
                return;
            }

            Sprite[] loadedSprites = bundle.LoadAllAssets<Sprite>();

            // The sort is numeric, not alphabetical: "bg_frame_2" gets key 2 and sorts before
            // "bg_frame_10" with key 10. Names without "frame_", or with a non-numeric suffix, get
            // int.MaxValue and go last. OrderBy is stable, so those keep their load order.
            sprites = loadedSprites
                .OrderBy(s =>
                {
                    string name = s.name;
                    int index = name.IndexOf("frame_");
                    if (index < 0) return int.MaxValue;
                    string numberPart = name.Substring(index + "frame_".Length);
                    return int.TryParse(numberPart, out int num) ? num : int.MaxValue;
                })
                .ToList();

            if (sprites.Count == 0)
            {
                BlizzardRuntimeLogger.Log("No frames decoded from GIF.");
                return;
            }

            StartCoroutine(PlayGif());
        }

        IEnumerator PlayGif()
        {
            while (true)
            {
                targetImage.sprite = sprites[currentFrame];
                // At 10 frames per second each sprite stays for 0.1 seconds.
                yield return new WaitForSeconds(1f / framesPerSecond);
                // The modulo wraps the index, so with 5 frames the index goes 4 then 0, and the
                // animation loops.
                currentFrame = (currentFrame + 1) % sprites.Count;
            }
        }
    }
}
