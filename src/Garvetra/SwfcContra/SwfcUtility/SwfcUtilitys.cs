/*
 * Helpers that find an asset bundle entry by its name without extension, get sprite bounds that
 * fall back to a point, and check by reflection whether a host controller type is loaded.
 */
using System.IO;
using UnityEngine;

namespace Garvetra.SwfcContra.SwfcUtility {
  public static class AssetBundleUtility {
    public static string FormatAssetName(AssetBundle assetBundle, string oldAssetName) {
      string newAssetName = oldAssetName;
      if (assetBundle != null && !string.IsNullOrEmpty(oldAssetName)) {
        string[] assetNames = assetBundle.GetAllAssetNames();
        foreach (string assetName in assetNames) {
          // Matches when removing every occurrence of oldAssetName leaves only the extension, so
          // "folder/icon" matches "folder/icon.png". With no match or no bundle, the input is
          // returned unchanged.
          if (assetName.Replace(oldAssetName, string.Empty) == Path.GetExtension(assetName)) {
            newAssetName = assetName;
            break;
          }
        }
      }
      return newAssetName;
    }
  }

  public static class SpriteRendererUtility {
    public static Bounds GetBounds(SpriteRenderer spriteRenderer) {
      Bounds bounds = new Bounds();
      if (spriteRenderer != null) {
        if (spriteRenderer.sprite != null) {
          bounds = spriteRenderer.bounds;
        } else {
          // With no sprite, the bounds have zero size but sit at the renderer's position. A null
          // renderer gives default Bounds.
          bounds.center = spriteRenderer.transform.position;
        }
      }
      return bounds;
    }
  }

  public static class SwfcApplication {
    public static RuntimeEnvironment Environment {
      get {
        // The type is looked up on every property access. With throwOnError false, an absent type
        // yields null rather than an exception.
        System.Type typeSwfcController = System.Type.GetType("Jalvabex.Controllers.Controller", false);
        return typeSwfcController != null ? RuntimeEnvironment.Swfc : RuntimeEnvironment.ContraStandalone;
      }
    }

    public static bool IsSwfc {
      get { return Environment == RuntimeEnvironment.Swfc; }
    }

    public static bool IsContraStandalone {
      get { return Environment == RuntimeEnvironment.ContraStandalone; }
    }
  }
}
