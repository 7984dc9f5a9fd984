/*
 * Holds fixed default level constants and a set of static, writable current values copied from
 * them. Aspect, height and units per pixel are derived once, at type initialization. Static
 * initializers run in declaration order, so SceneBlockHeight can use the width and aspect declared
 * above it.
 */
using UnityEngine;

namespace LORBERIA {
  // レベル別設定用クラス
  public class CurrentLevelSettings {
    public static float SceneBlockAspect = DefaultLevelSettings.SceneBlockAspectH / DefaultLevelSettings.SceneBlockAspectV;
    public static float SceneBlockWidth = DefaultLevelSettings.SceneBlockWidth;
    /// <summary>
    /// Example: the aspect is 16 / 9 ≈ 1.778, so the height is 15 / 1.778 = 8.4375. Changing
    /// SceneBlockWidth later does not update this value.
    /// </summary>
    public static float SceneBlockHeight = CurrentLevelSettings.SceneBlockWidth / CurrentLevelSettings.SceneBlockAspect;
    public static float SceneBlockResolution = DefaultLevelSettings.SceneBlockResolution;
    public static float PixelsPerUnit = DefaultLevelSettings.PixelsPerUnit;
    /// <summary>
    /// 1 / 45.6 ≈ 0.0219 units per pixel.
    /// </summary>
    public static float UnitsPerPixel = 1.0f / DefaultLevelSettings.PixelsPerUnit;
    public static float CameraZ = DefaultLevelSettings.CameraZ;
    public static float UIHeightRatio = DefaultLevelSettings.UIHeightRatio;
  }

  // デフォルト設定用クラス
  public class DefaultLevelSettings {
    public const float SceneBlockAspectH = 16.0f;
    public const float SceneBlockAspectV = 9.0f;
    public const float SceneBlockWidth = 15.0f;
    public const float SceneBlockResolution = 2.0f;
    public const float PixelsPerUnit = 45.6f;
    public const float CameraZ = -3.0f;
    public const float UIHeightRatio = 0.15f;
  }
}
