/*
 * Loads key/value text files from Resources under "Localization/<language>" into a static
 * dictionary, then swaps each attached UI Text's scene text, which is treated as a key, for the
 * looked-up value. Awake loads the dictionary once, registers the component, records the Text's
 * starting font settings and applies the translation. Refresh reloads the dictionary and
 * re-applies text to every registered component, and OnDestroy unregisters one. The dictionary,
 * component list and current language are static and shared by all instances. One malformed line
 * in any file empties the whole dictionary, so every lookup then returns the default value.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections.Generic;

namespace JALVABEX.Core
{
    /// <summary>
    /// テキストに多言語対応を追加するコンポーネント.
    /// </summary>
    public class Localization : MonoBehaviour
    {
        public static class StringConsts
        {
          /// <summary>
          /// Each access does a fresh lookup, so these values follow the dictionary after Refresh,
          /// and a missing key yields "Undefined".
          /// </summary>
          public static string OK { get { return GetValue("UNITY_CLIENT_OK", false, DEFAULT_VALUE); } }
          public static string Cancel { get { return GetValue("UNITY_CLIENT_CANCEL", false, DEFAULT_VALUE); } }
          public static string Yes { get { return GetValue("UNITY_CLIENT_YES", false, DEFAULT_VALUE); } }
          public static string No { get { return GetValue("UNITY_CLIENT_NO", false, DEFAULT_VALUE); } }
          public static string Error { get { return GetValue("UNITY_CLIENT_ERROR", false, DEFAULT_VALUE); } }
          public static string Retry { get { return GetValue("UNITY_CLIENT_RETRY", false, DEFAULT_VALUE); } }
          public static string Quit { get { return GetValue("UNITY_CLIENT_QUIT", false, DEFAULT_VALUE); } }
        }

        public static class Language
        {
          public const string JA = "ja";
          public const string EN = "en";
          public const string DE = "de";
          public const string FR = "fr";

          public static readonly List<string> List = new List<string>{ JA, EN, DE, FR };
        }


        #region Data Definition
        /// <summary>
        /// A per-language override of Text settings; replaceText uses the first entry whose
        /// Language exactly equals the current language code.
        /// </summary>
        [System.Serializable]
        public class LocalizedFontData
        {
          /// <summary>
          /// The defaults copy Unity's default FontData, so a new entry starts out matching a fresh
          /// Text.
          /// </summary>
          public bool ToUpper = false;
          public string Language = string.Empty;

          [Header("Character")]
          public FontStyle FontStyle = FontData.defaultFontData.fontStyle;
          public int FontSize = FontData.defaultFontData.fontSize;
          [Header("Paragraph")]
          public HorizontalWrapMode HorizontalOverflow = FontData.defaultFontData.horizontalOverflow;
          public VerticalWrapMode VerticalOverflow = FontData.defaultFontData.verticalOverflow;
          public bool BestFit = FontData.defaultFontData.bestFit;
          public int MinSize = FontData.defaultFontData.minSize;
          public int MaxSize = FontData.defaultFontData.maxSize;
        }
        #endregion

        /// <summary>
        /// Returned by GetValue when a key is absent.
        /// </summary>
        private const string DEFAULT_VALUE = "Undefined";

        public bool ToUpper = false;
        public List<LocalizedFontData> LocalizedFontDataList = new List<LocalizedFontData>();

        private static Dictionary<string, string> dictionary = new Dictionary<string, string>();
        private static List<Localization> components = new List<Localization>();
        private static string language = Language.EN;
        private static bool isInitialized = false;
        private Text text;
        /// <summary>
        /// Captured once in Awake and never re-read, so later lookups use the original key and not
        /// the already translated text.
        /// </summary>
        private string initialKey;
        /// <summary>
        /// Fallback settings used when no LocalizedFontDataList entry matches the language; Awake
        /// fills it from the Text.
        /// </summary>
        private LocalizedFontData initialLocalizedFontData = new LocalizedFontData();

        // ########## Initialize ##########

        /// <summary>
        /// アプリケーション開始時に実行する
        /// </summary>
        public static void Init()
        {
          // Repeated calls do nothing; reloading goes through Refresh.
          if (isInitialized)
          {
    		    return;
    		  }

          setDictionary();

          isInitialized = true;
        }

        /// <summary>
        /// アプリケーションにて,ゲーム情報が更新されたときに再度言語辞書を読み込む
        /// </summary>
        public static void Refresh()
        {
          // Before Init has run, Refresh does nothing.
          if (isInitialized)
          {
            setDictionary();
            foreach (var component in components)
            {
              component.replaceText();
            }
          }
        }

        // ########## Public Method ##########

        public static string GetValue(string key, bool toUpper = false, string defaultValue = DEFAULT_VALUE)
        {
          // Replaceで無理やりKeyを作っていたため、同じKeyとみなしていない
          if (key.StartsWith("@") && !dictionary.ContainsKey(key))
          {
            // The "@" form is stripped only when the prefixed key itself is missing, and TrimStart
            // removes every leading '@': "@@OK" is looked up as "OK".
            key = key.TrimStart('@');
          }

          string value = dictionary.ContainsKey(key) ? dictionary[key] : defaultValue;

          // The default value is uppercased too, e.g. "UNDEFINED".
          return toUpper ?  value.ToUpperInvariant() : value;
        }

        // ########## Private Method ##########

        private static void setDictionary()
        {
          // Cleared first so that entries from a previous language do not survive a reload.
          dictionary.Clear();

          // データ破損の検知
          var isCorrupted = false;

          // 言語初期化
          language = SystemData.GetLanguage();

          var txtFiles = Resources.LoadAll<TextAsset>("Localization/" + language);

          foreach (var txtFile in txtFiles)
          {
            Debug.Log("<color=yellow>FILE: " + txtFile.name + "</color>");

            // 一つでも読み込みエラーがあれば,それまで作成した辞書はクリア
            if (isCorrupted)
            {
              // Once a file is corrupt, the remaining files are skipped.
              break;
            }

            using (var stringReader = new StringReader(txtFile.text))
            {
              // 末尾に達するか,破損を検知するまで一行ずつ読み込む.
              while (!isCorrupted && -1 < stringReader.Peek())
              {
                // 実データ
                var line = stringReader.ReadLine().Trim();

                // 前後の""内のデータを切り出す
                var list = line.Split('"');

                // リスト要素の数を確認
                if (list == null || list.Length == 0)
                {
                  Debug.LogError(string.Format("次のファイルが破損しています. ({0})", txtFile.name));
                  isCorrupted = true;
                  break;
                }

                // left(コメント判定用)
                list[0] = list[0].Trim();

                // && binds tighter than ||, so a line is skipped if it starts with // or if it is
                // blank (one empty part). A valid line `"ID" = "Text"` splits on quotes into five
                // parts: "", "ID", " = ", "Text", "".
                if (list[0].StartsWith("//") || list[0] == string.Empty && list.Length == 1)
                {
                  // ---------- コメント or 改行判定
                }
                else
                {
                  // ---------- 通常の言語セットを検出した場合

                  if (list.Length == 5)
                  {
                    // ---------- 辞書に登録

                    var id = list[1];   // (例) "ID" = "取扱説明書"
                    // Literal backslash-n sequences become real newlines. A value cannot contain a
                    // quote, because an extra quote changes the part count from five.
                    var value = list[3].Replace("\\n", "\n");
                    // Nothing may appear before the first quote or after the last one, e.g. `x"ID"
                    // = "A"` fails. Because the line was trimmed, surrounding spaces are allowed.
                    var isEmptyStringMatch = list[0] == string.Empty && list[4] == string.Empty;
                    // Only "=" with optional whitespace may sit between the two quoted parts.
                    var isDelimiterMatch = list[2].Trim() == "=";

                    // 空文字列判定 and デリミタ判定
                    if (!isEmptyStringMatch || !isDelimiterMatch)
                    {
                      Debug.LogError(string.Format("構造が破損しています. ({0} at {1})", line, txtFile.name));
                      isCorrupted = true;
                      break;
                    }

                    // The first definition wins, even across files, and later duplicates are only
                    // logged.
                    if (dictionary.ContainsKey(id))
                    {
                      Debug.LogWarning(string.Format("キー:{0}は,{1}として既に登録されています.", id, dictionary[id]));
                    }
                    else
                    {
                      dictionary.Add(id, value);
                    }

                  }
                  else
                  {
                    Debug.LogError(string.Format("構造が破損しています. ({0} at {1})", line, txtFile.name));
                    isCorrupted = true;
                    break;
                  }
                }
              }
            }
          }

          // A single bad line discards the entries from files that loaded successfully too.
          if (isCorrupted)
          {
            dictionary.Clear();
          }
        }

        /// <summary>
        /// Picks the language override or the fallback, applies its font and paragraph settings,
        /// and then sets the translated text.
        /// </summary>
        private void replaceText()
        {
          if (text == null)
          {
            return;
          }

          var fontData = initialLocalizedFontData;

          foreach (var localizedData in LocalizedFontDataList)
          {
            if (localizedData.Language == language)
            {
              // 各言語ごとに,文字の大きさなどは異なるので,指定する
              fontData = localizedData;
              break;
            }
          }

          // Overwrites the public ToUpper with the chosen entry's flag. The original inspector
          // value is preserved in initialLocalizedFontData.
          ToUpper = fontData.ToUpper;

          // Character
          text.fontStyle = fontData.FontStyle;
          text.fontSize = fontData.FontSize;

          // Paragraph
          text.resizeTextForBestFit = fontData.BestFit;
          // The size limits are written only when best fit is on. Otherwise the Text keeps its
          // existing limits.
          if (text.resizeTextForBestFit == true)
          {
            text.resizeTextMaxSize = fontData.MaxSize;
            text.resizeTextMinSize = fontData.MinSize;
          }
          text.horizontalOverflow = fontData.HorizontalOverflow;
          text.verticalOverflow = fontData.VerticalOverflow;

          // Uses the key captured in Awake, so repeated calls re-localize correctly after a
          // language change.
          text.text = GetValue(this.initialKey, ToUpper, DEFAULT_VALUE);
        }

        // ########## MonoBehaviour ##########
        private void Awake()
        {
          // Loading happens here on demand, so the first component works without an explicit Init
          // call.
          if (!isInitialized)
          {
            Init();
          }

          // Registered even without a Text; replaceText returns early for such components.
          components.Add(this);

          text = GetComponent<Text>();
          if (text != null)
          {
            // シーンに配置してある初期のテキストはKeyとなっている
            initialKey = text.text;

            initialLocalizedFontData.ToUpper = ToUpper;

            initialLocalizedFontData.FontStyle = text.fontStyle;
            initialLocalizedFontData.FontSize = text.fontSize;
            initialLocalizedFontData.BestFit = text.resizeTextForBestFit;
            initialLocalizedFontData.MaxSize = text.resizeTextMaxSize;
            initialLocalizedFontData.MinSize = text.resizeTextMinSize;
            initialLocalizedFontData.HorizontalOverflow = text.horizontalOverflow;
            initialLocalizedFontData.VerticalOverflow = text.verticalOverflow;

            replaceText();
          }
        }

        private void OnDestroy()
        {
          // Keeps Refresh from calling replaceText on destroyed components.
          components.Remove(this);
        }
    }
}
