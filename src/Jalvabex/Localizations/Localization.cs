/*
 * Keeps a UI Text showing the localized string for its key, with per-language font settings.
 * setText is registered with LocalizationManager in Awake and removed in OnDestroy, and it also
 * reruns whenever the key, the upper-case flag or the font list changes. When the current language
 * has an entry in the font list, the Text's own settings are saved on the switch into an entry.
 * They are restored when a later language has no entry. StringConsts gives lookups for a few
 * common button and error labels.
 */
namespace Jalvabex.Localizations
{
  using System;
  using System.Collections.Generic;
  using UnityEngine;
  using UnityEngine.Serialization;
  using UnityEngine.UI;

  [DisallowMultipleComponent]
  [ExecuteInEditMode]
  [RequireComponent(typeof (Text))]
  public class Localization : MonoBehaviour
  {
    [FormerlySerializedAs("ToUpper")]
    [SerializeField]
    private bool toUpper = false;

    public bool ToUpper
    {
      get
      {
        return toUpper;
      }
      set
      {
        toUpper = value;
        setText();
      }
    }

    /// <summary>
    /// True while a font-list entry is applied. It decides whether setText snapshots the Text's
    /// settings or restores the snapshot.
    /// </summary>
    private bool applyFromLocalizedFontData = false;

    [SerializeField]
    private string key = string.Empty;

    public string Key
    {
      get
      {
        return key;
      }
      set
      {
        key = value;
        setText();
      }
    }

    [Serializable]
    public class LocalizedFontData
    {
      /// <summary>
      /// Matched by exact equality against LocalizationManager.Instance.Language. The other
      /// defaults come from Unity's default FontData.
      /// </summary>
      public string Language = string.Empty;
      public bool ToUpper = false;
      public FontStyle FontStyle = FontData.defaultFontData.fontStyle;
      public int FontSize = FontData.defaultFontData.fontSize;
      public HorizontalWrapMode HorizontalOverflow = FontData.defaultFontData.horizontalOverflow;
      public VerticalWrapMode VerticalOverflow = FontData.defaultFontData.verticalOverflow;
      public bool BestFit = FontData.defaultFontData.bestFit;
      public int MinSize = FontData.defaultFontData.minSize;
      public int MaxSize = FontData.defaultFontData.maxSize;
    }

    [FormerlySerializedAs("LocalizedFontDataList")]
    [SerializeField]
    private List<LocalizedFontData> localizedFontDataList = new List<LocalizedFontData>();

    public List<LocalizedFontData> LocalizedFontDataList
    {
      get
      {
        return localizedFontDataList;
      }
      set
      {
        localizedFontDataList = value;
        setText();
      }
    }

    /// <summary>
    /// Snapshot of the Text's settings from before any language entry was applied, used to undo the
    /// entry.
    /// </summary>
    private LocalizedFontData originalData = new LocalizedFontData();

    [Obsolete]
    public static class StringConsts
    {
      public static string OK
      {
        get
        {
          return LocalizationManager.Instance.GetValue("UNITY_CLIENT_OK");
        }
      }

      public static string Cancel
      {
        get
        {
          return LocalizationManager.Instance.GetValue("UNITY_CLIENT_CANCEL");
        }
      }

      public static string Yes
      {
        get
        {
          return LocalizationManager.Instance.GetValue("UNITY_CLIENT_YES");
        }
      }

      public static string No
      {
        get
        {
          return LocalizationManager.Instance.GetValue("UNITY_CLIENT_NO");
        }
      }

      public static string Error
      {
        get
        {
          return LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR");
        }
      }

      public static string Retry
      {
        get
        {
          return LocalizationManager.Instance.GetValue("UNITY_CLIENT_RETRY");
        }
      }

      public static string Quit
      {
        get
        {
          return LocalizationManager.Instance.GetValue("UNITY_CLIENT_QUIT");
        }
      }
    }

    private void Awake()
    {
      LocalizationManager.Instance.Register(setText);
    }

    private void Start()
    {
      var text = GetComponent<Text> ();
      // A Text with content but no key uses its current text as the key, so a label typed in the
      // editor is looked up as it stands.
      if (text != null && !string.IsNullOrEmpty(text.text) && string.IsNullOrEmpty(key))
      {
        key = text.text;
      }

      setText();
    }

    private void OnDestroy()
    {
      LocalizationManager.Instance.Unregister(setText);
    }

    private void setText()
    {
      var text = GetComponent<Text>();
      if (text == null) return;

      int index = -1;
      // Takes the first entry whose language matches; later duplicates are ignored.
      for (int i = 0, max = localizedFontDataList.Count; i < max; i++)
      {
        if (localizedFontDataList[i].Language == LocalizationManager.Instance.Language)
        {
          index = i;
          break;
        }
      }

      LocalizedFontData data = new LocalizedFontData();

      if (index >= 0)
      {
        // The list entry itself is used, so edits to it take effect on the next call.
        data = localizedFontDataList[index];

        // The snapshot is taken only on the switch from no entry to an entry. Moving between two
        // listed languages therefore keeps the original settings, not the previous language's.
        if (applyFromLocalizedFontData == false)
        {
          originalData.ToUpper = ToUpper;
          originalData.FontStyle = text.fontStyle;
          originalData.FontSize = text.fontSize;
          originalData.BestFit = text.resizeTextForBestFit;
          originalData.MaxSize = text.resizeTextMaxSize;
          originalData.MinSize = text.resizeTextMinSize;
          originalData.HorizontalOverflow = text.horizontalOverflow;
          originalData.VerticalOverflow = text.verticalOverflow;
        }
        
        applyFromLocalizedFontData = true;
      }
      else
      {
        if (applyFromLocalizedFontData == true)
        {
          // Returning to an unlisted language restores the snapshot, including its upper-case flag
          // rather than the current toUpper field.
          data = originalData;
        }
        else
        {
          // With nothing to restore, the Text's current settings are reapplied unchanged, with the
          // upper-case flag taken from the field.
          data.ToUpper = ToUpper;
          data.FontStyle = text.fontStyle;
          data.FontSize = text.fontSize;
          data.BestFit = text.resizeTextForBestFit;
          data.MaxSize = text.resizeTextMaxSize;
          data.MinSize = text.resizeTextMinSize;
          data.HorizontalOverflow = text.horizontalOverflow;
          data.VerticalOverflow = text.verticalOverflow;
        }
        
        applyFromLocalizedFontData = false;
      }

      // The Text is flagged DontSave while its settings are rewritten, and the flags are reset to
      // None at the end.
      text.hideFlags = HideFlags.DontSave;
      
      text.fontStyle = data.FontStyle;
      text.fontSize = data.FontSize;
      text.resizeTextForBestFit = data.BestFit;
      // Min and max sizes are written only when best fit is on; otherwise the Text keeps its
      // existing values.
      if (text.resizeTextForBestFit)
      {
        text.resizeTextMaxSize = data.MaxSize;
        text.resizeTextMinSize = data.MinSize;
      }
      text.horizontalOverflow = data.HorizontalOverflow;
      text.verticalOverflow = data.VerticalOverflow;

      text.text = LocalizationManager.Instance.GetValue(key, data.ToUpper);

      text.hideFlags = HideFlags.None;
    }
  }
}
