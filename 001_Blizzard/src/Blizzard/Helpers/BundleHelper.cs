using System.Collections.Generic;
using UnityEngine;

namespace Blizzard.Helpers
{
  public static class BundleHelper
  {
    private static readonly Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

    /// <summary>
    /// Loads the bundle the first time and then hands back the same one, since a bundle can't be loaded twice;
    /// null where there is none.
    /// </summary>
    public static AssetBundle LoadIfNotLoaded(string path)
    {
      if (!bundles.TryGetValue(path, out AssetBundle bundle) || bundle == null)
      {
        bundles[path] = bundle = AssetBundle.LoadFromFile(path);
      }
      return bundle;
    }
  }
}
