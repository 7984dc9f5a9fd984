/*
 * Keeps one lazily created, process-wide string table for the language reported by SystemData,
 * built from every JSON text asset under Resources at Json/Localization/<language>. Callers read
 * strings through GetValue and register callbacks, which Refresh runs after rebuilding the table,
 * so Refresh must be called when the language or assets change. The table and callback list are
 * shared by all users of Instance, and creation takes no lock.
 */
using Jalvabex.Core;
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace Jalvabex.Localizations
{
    public class LocalizationManager
    {
        private LocalizationManager()
        {
            // The table is built in the constructor, so the first read of Instance already loads
            // the assets.
            loadDictionary();
        }

        private static LocalizationManager instance = null;
        public static LocalizationManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LocalizationManager();
                }
                return instance;
            }
        }
        public string Language
        {
            get
            {
                return language;
            }
        }
        private Dictionary<string, string> dictionary = new Dictionary<string, string>();
        private List<Action> setTexts = new List<Action>();

        ///<sammury>
        ///テキストを取得する対象を登録する
        ///</sammury>
        public void Register(Action setText)
        {
            // Null and already registered delegates are ignored, so each callback runs at most
            // once per Refresh.
            if (setText == null || setTexts.Contains(setText))
            {
                return;
            }
            setTexts.Add(setText);
        }
        ///<sammury>
        ///テキストを取得する対象を登録解除する
        ///</sammury>
        public void Unregister(Action setText)
        {
            if (setText == null || !setTexts.Contains(setText))
            {
                return;
            }
            setTexts.Remove(setText);
        }

        string language = "en";

        ///<sammury>
        ///データベースが更新されたらSetTextを呼び出す
        ///</sammury>
        public void Refresh()
        {
            // Reloading before the callbacks run means they read the new table.
            loadDictionary();
            // Walking a copy lets a callback register or unregister during the loop without
            // altering the list being iterated.
            var copy = new List<Action>(setTexts);
            for (int i = 0, len = copy.Count; i < len; i++)
            {
                var setText = copy[i];
                if (setText != null)
                {
                    setText();
                }
                else
                {
                    setTexts.RemoveAt(i);
                }
            }
        }

        ///<sammury>
        ///キーから説明文を取得する
        ///</sammury>
        public string GetValue(string key, bool toUpper = false, string defaultValue = "Undefined")
        {
            // The @ prefix is stripped only when the prefixed key is absent, so "@title" falls
            // back to "title"; TrimStart removes every leading @.
            if (key.StartsWith("@") && !dictionary.ContainsKey(key))
            {
                key = key.TrimStart('@');
            }
            // A missing key yields defaultValue, which is also uppercased when toUpper is true.
            string s = dictionary.ContainsKey(key) ? dictionary[key] : defaultValue;

            return toUpper ? s.ToUpperInvariant() : s;
        }

        ///<sammury>
        ///現在登録されているキーを取得する
        ///</sammury>
        public string[] GetKeys()
        {
            return new List<string>(dictionary.Keys).ToArray();
        }

        ///<sammury>
        ///指定した言語のデータベースを構築する
        ///</sammury>
        private void loadDictionary()
        {
            // Clearing first keeps keys from the previous language from lingering.
            dictionary.Clear();
            var isFailedLoadText = false;
            language = SystemData.GetLanguage();
            var jsons = Resources.LoadAll<TextAsset>("Json/Localization/" + language);
            foreach (var json in jsons)
            {
                // Any unreadable asset stops loading, and the table is then cleared, so lookups
                // return defaults instead of a partial set.
                if (json == null || json.text == null)
                {
                    isFailedLoadText = true;
                    Debug.Log("error 01");
                    break;
                }

                var dictionary_ = Json.Deserialize(json.text) as Dictionary<string, object>;
                // JSON whose top level is not an object counts as a failure in the same way.
                if (dictionary_ == null)
                {
                    isFailedLoadText = true;
                    Debug.Log("error 02 + " + json.name);
                    break;
                }

                foreach (var kvp in dictionary_)
                {
                    // The first value loaded for a key wins, and later duplicates across files are
                    // skipped with a warning.
                    if (!dictionary.ContainsKey(kvp.Key))
                    {
                        // Values of any JSON type are stored as their ToString text.
                        dictionary.Add(kvp.Key, kvp.Value.ToString());
                    }
                    else
                    {
                        Debug.LogWarning(string.Format("Key \"{0}\" already contains dictionary. This process is skipped.", kvp.Key));
                    }
                }
            }

            if (isFailedLoadText)
            {
                dictionary.Clear();
            }
        }
    }
}
