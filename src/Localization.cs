/*
 * Loads key/value strings for the current language from text files under Resources into one shared
 * static dictionary, and localizes UI Text components. Each component treats its Text's authored
 * content as a lookup key, replaces it with the matching string and applies font settings for that
 * language. Awake sets up the shared state on first use, registers the component and records its
 * authored font settings. Refresh reloads the dictionary and re-applies text to every registered
 * component. A malformed line in any file empties the whole dictionary, so every lookup then falls
 * back to the default value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class Localization : MonoBehaviour
{
    /// <summary>
    /// Each property looks its label up again on every read, so it follows the dictionary after
    /// Refresh.
    /// </summary>
    public static class StringConsts
    {
        public static string OK
        {
            get { return Localization.GetValue("UNITY_CLIENT_OK"); }
        }
        public static string Cancel
        {
            get { return Localization.GetValue("UNITY_CLIENT_CANCEL"); }
        }
        public static string Yes
        {
            get { return Localization.GetValue("UNITY_CLIENT_YES"); }
        }
        public static string No
        {
            get { return Localization.GetValue("UNITY_CLIENT_NO"); }
        }
        public static string Error
        {
            get { return Localization.GetValue("UNITY_CLIENT_ERROR"); }
        }
        public static string Retry
        {
            get { return Localization.GetValue("UNITY_CLIENT_RETRY"); }
        }
        public static string Quit
        {
            get { return Localization.GetValue("UNITY_CLIENT_QUIT"); }
        }
    }

    public static class Language
    {
        public const string JA = "ja";
        public const string EN = "en";
        public const string DE = "de";
        public const string FR = "fr";

        public static readonly List<string> List = new List<string>
        {
            Language.JA,
            Language.EN,
            Language.DE,
            Language.FR
        };
    }

    [System.Serializable]
    public class LocalizedFontData
    {
        /// <summary>
        /// Compared by exact string equality with the current language code in replaceText; the
        /// first matching entry in the list wins.
        /// </summary>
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
        public bool ToUpper;
    }

    /// <summary>
    /// Returned by GetValue for any missing key, including every key after a failed load has
    /// cleared the dictionary.
    /// </summary>
    private const string DEFAULT_VALUE = "Undefined";
    private static Dictionary<string, string> dictionary;
    private static List<Localization> components;
    private static bool isInitialized = false;
    public bool ToUpper;
    private Text text;
    private string initialKey;
    public List<LocalizedFontData> LocalizedFontDataList = new List<LocalizedFontData>();
    private LocalizedFontData initialLocalizedFontData = new LocalizedFontData();
    /// <summary>
    /// Overwritten by SystemData.GetLanguage() on each dictionary load.
    /// </summary>
    private static string language = Localization.Language.EN;

    void Awake()
    {
        // Init must come first because components stays null until Init creates it.
        if (!isInitialized)
        {
            Init();
        }

        components.Add(this);
        text = GetComponent<Text>();
        if (text != null)
        {
            // The authored text is kept as the key, so a later Refresh looks up the original key
            // rather than the already translated text.
            initialKey = text.text;
            // This snapshot is the fallback when no entry in LocalizedFontDataList matches the
            // language.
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

    void OnDestroy()
    {
        components.Remove(this);
    }

    private void replaceText()
    {
        if (text == null)
        {
            return;
        }

        // With language "de" and entries for "ja" and "de", the "de" entry is applied; if nothing
        // matches, the settings captured in Awake restore the authored look.
        LocalizedFontData fontData = initialLocalizedFontData;
        foreach (var data in LocalizedFontDataList)
        {
            if (data.Language == language)
            {
                fontData = data;
                break;
            }
        }

        // The public ToUpper field is overwritten here, so its inspector value survives only
        // through the Awake snapshot.
        this.ToUpper = fontData.ToUpper;
        text.fontStyle = fontData.FontStyle;
        text.fontSize = fontData.FontSize;
        text.resizeTextForBestFit = fontData.BestFit;
        // Min and max sizes are copied only when best fit is on; otherwise the Text keeps its
        // current limits.
        if (text.resizeTextForBestFit)
        {
            text.resizeTextMaxSize = fontData.MaxSize;
            text.resizeTextMinSize = fontData.MinSize;
        }
        text.horizontalOverflow = fontData.HorizontalOverflow;
        text.verticalOverflow = fontData.VerticalOverflow;
        
        text.text = Localization.GetValue(initialKey, this.ToUpper);
    }

    public static void Init()
    {
        if (isInitialized)
        {
            return;
        }
        dictionary = new Dictionary<string, string>();
        components = new List<Localization>();
        setDictionary();

        isInitialized = true;
    }
    /// <summary>
    /// Does nothing before Init; otherwise it re-reads files for whatever language SystemData now
    /// reports and updates each registered component in registration order.
    /// </summary>
    public static void Refresh()
    {
        if (isInitialized)
        {
            setDictionary();

            foreach (Localization element in components)
            {
                element.replaceText();
            }
        }
    }

    /// <summary>
    /// Requires Init to have run, since dictionary is null until then.
    /// </summary>
    public static string GetValue(string key, bool toUpper = false, string defaultValue = DEFAULT_VALUE)
    {
        // '@'が計算式側で文字列扱いに書き換えられている可能性がある
        if (key.StartsWith("@") && !dictionary.ContainsKey(key))
        {
            // For example, "@UNITY_CLIENT_OK" becomes "UNITY_CLIENT_OK"; TrimStart removes every
            // leading '@', not just one.
            key = key.TrimStart('@');
        }

        string tempData = dictionary.ContainsKey(key) ? dictionary[key] : defaultValue;
        // Upper-casing also applies to the default, so a missing key with toUpper gives
        // "UNDEFINED".
        return toUpper ? tempData.ToUpperInvariant() : tempData;
    }

    private static void setDictionary()
    {
        // Clearing first keeps keys from a previous language from surviving a Refresh.
        dictionary.Clear();
        var isError = false;

        language = SystemData.GetLanguage();
        // The order in which these files are read decides which definition of a duplicate key is
        // kept.
        var textAssetList = Resources.LoadAll<TextAsset>("Localization/" + language);
        foreach (var textAsset in textAssetList)
        {
            DebugEx.Log("<color=yellow>FILE: " + textAsset.name + "</color>");
            // After an error, the next file's name is still logged before the loop stops.
            if (isError)
            {
                break;
            }

            using (StringReader sr = new StringReader(textAsset.text))
            {
                while (!isError && sr.Peek() > -1)
                {
                    var line = sr.ReadLine().Trim();
                    // A line such as "OK" = "Yes" splits on quotes into "", "OK", " = ", "Yes",
                    // "", which is five columns; a quote inside a value adds columns and fails the
                    // check.
                    var cols = line.Split('"');
                    if (cols == null || cols.Length == 0)
                    {
                        DebugEx.LogError(string.Format("次のファイルが破損しています. ({0})", textAsset.name));
                        isError = true;
                        break;
                    }

                    cols[0] = cols[0].Trim();
                    // An empty line splits into a single empty column, so it is skipped here.
                    if (cols[0].StartsWith("//") || (cols[0] == string.Empty && cols.Length == 1))
                    {
                        // 先頭が'//'はコメント行、または空行はスキップして次の行へ
                        continue;
                    }
                    else if (cols.Length == 5)
                    {
                        var key = cols[1];
                        // Literal backslash-n sequences in the file become real line breaks.
                        var value = cols[3].Replace("\\n", "\n");
                        // Text outside the quotes is not allowed, so x"k"="v" is rejected.
                        var isValidLine = cols[0] == string.Empty && cols[4] == string.Empty;
                        var isValidAssign = cols[2].Trim() == "=";
                        if (!isValidLine || !isValidAssign)
                        {
                            DebugEx.LogError(string.Format("構造が破損しています. ({0} at {1})", line, textAsset.name));
                            isError = true;
                            break;
                        }
                        else if (dictionary.ContainsKey(key))
                        {
                            // The first definition is kept; a later duplicate only produces a
                            // warning.
                            DebugEx.LogWarning(string.Format("キー:{0}は,{1}として既に登録されています.", key, dictionary[key]));
                        }
                        else
                        {
                            dictionary.Add(key, value);
                        }
                    }
                    else
                    {
                        DebugEx.LogError(string.Format("構造が破損しています. ({0} at {1})", line, textAsset.name));
                        isError = true;
                        break;
                    }
                }
            }
        }

        // One bad line discards everything loaded, including earlier valid files.
        if (isError)
        {
            dictionary.Clear();
        }
    }
}
