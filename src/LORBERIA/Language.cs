/*
 * XML-serializable string table in which each Item pairs a key with per-language Strings, and
 * GetString looks up a text by key and SystemLanguage.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

namespace LORBERIA
{
	public class Language : XmlObjectProcessor<Language>
	{
		[XmlArray("items")]
		[XmlArrayItem("Item", typeof(Language.Item))]
		public List<Language.Item> items = new List<Language.Item>();

		public string GetString (SystemLanguage language, string key)
		{	
			int item_index = items.FindIndex (
				delegate (Language.Item i) {
					return i.key == key;
				}
			);
			if (item_index < 0) {
				return null;
			}
			Language.Item item = items [item_index];

			int str_index = item.strings.FindIndex (
				delegate (Language.Strings str) {
					// Entries match on the enum's name, so SystemLanguage.Japanese only finds a
					// Strings whose language is "Japanese". A missing key or language yields null,
					// and with duplicates the first entry in list order wins.
					return str.language == language.ToString ();
				}
			);
			if (str_index < 0) {
				return null;
			}
			Language.Strings str0 = item.strings [str_index];

			return str0.value;
		}

		public SystemLanguage defaultLanguage = SystemLanguage.English;
		public List<SystemLanguage> supportLanguages = new List<SystemLanguage>();


		public class Item
		{
			public string key;
			[XmlArray("strings")]
			[XmlArrayItem("Strings", typeof(Language.Strings))]
			public List<Language.Strings> strings = new List<Language.Strings>();
		}

		public class Strings
		{
			public string language;
			public string value;
		}
	}
}
