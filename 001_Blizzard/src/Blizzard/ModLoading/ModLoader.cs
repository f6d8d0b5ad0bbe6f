using System;
using System.Linq;
using System.Reflection;
using Blizzard.Helpers;
using Blizzard.Log;
using Blizzard.Rule;
using UnityEngine;

namespace Blizzard.ModLoading
{
  /// <summary>
  /// Marks a static method that the mod loader invokes when the game boots.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  public class AssemblyMainAttribute : Attribute { }

  public static class ModLoader
  {
    /// <summary>
    /// Raised when the game begins a session.
    /// </summary>
    public static event EventHandler OnSessionBegin;
    public static ModSprites mainModSprites;

    /// <summary>
    /// The start, called once by the game when it boots: registers the rules, hooks the game's session start and
    /// invokes every static [AssemblyMain] method of the loaded assemblies.
    /// </summary>
    public static void Init()
    {
      BlizzardRuntimeLogger.Log($"Starting {BlizzardData.VERSION_TEXT}");
      RuleGetter.Register();
      Game.Session.Begun += (sender, e) => OnSessionBegin?.Invoke(sender, e);
      // Only Blizzard and the assemblies built against it can carry the attribute.
      Assembly blizzard = typeof(ModLoader).Assembly;
      foreach (MethodInfo method in AppDomain.CurrentDomain.GetAssemblies()
        .Where(assembly => assembly == blizzard || assembly.GetReferencedAssemblies().Any(name => name.Name == blizzard.GetName().Name))
        .SelectMany(assembly => assembly.GetTypes())
        .SelectMany(type => type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        .Where(m => m.IsDefined(typeof(AssemblyMainAttribute))))
      {
        BlizzardRuntimeLogger.Log($"Invoking {method.DeclaringType.FullName}.{method.Name}");
        method.Invoke(null, null);
      }
    }

    /// <summary>
    /// Makes mainModSprites once, on an object kept across scenes.
    /// </summary>
    public static void LoadSprites()
    {
      if (mainModSprites != null) return;
      GameObject holder = new GameObject("Blizzard");
      UnityEngine.Object.DontDestroyOnLoad(holder);
      mainModSprites = holder.AddComponent<ModSprites>();
    }
  }

  /// <summary>
  /// The sprites of Blizzard/Mods/resources; its object also runs the module's coroutines.
  /// </summary>
  public class ModSprites : MonoBehaviour
  {
    public Sprite LogoOverride => GetSpriteFromContent("mainmenu.logo");
    public Sprite BetaLogoOverride => GetSpriteFromContent("mainmenu.logo.beta");

    public Sprite GetSpriteFromContent(string name) => BundleHelper.LoadIfNotLoaded("Blizzard/Mods/resources")?.LoadAsset<Sprite>(name);
  }
}
