/*
 * Generic base that stores one serialized object per derived type in PlayerPrefs. Load reads the
 * string under the profile's prefsKey, passes it through the profile's dec hook and deserializes
 * it as XML, while Save serializes, applies enc and writes it back. Instance loads once and
 * caches, and Clear deletes the stored entry and drops the cache so the next access loads afresh.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Contra
{
	/// <summary>
	/// セーブデータベースクラス
	/// </summary>
	/// <typeparam name="T">セーブデータの型(SaveDataBase派生型)</typeparam>
	/// <typeparam name="P">SaveProfileの型(SaveProfileBase派生型)</typeparam>
	[Serializable, XmlType]
	public class SaveDataBase<T, P> where T : SaveDataBase<T, P>, new() where P : SaveDataBase<T, P>.SaveProfileBase, new()
	{
		//-----------------------
		// Class.
		//-----------------------
		public class SaveProfileBase
		{
			//-----------------------
			// Variables.
			//-----------------------
			public string prefsKey = "SaveDataBase";

			/// <summary>
			/// Identity by default, so a profile that keeps these hooks stores the XML as plain
			/// text.
			/// </summary>
			public System.Func<string , string> enc = DefaultEncryption;

			public System.Func<string , string> dec = DefaultDecryption;

			static string DefaultEncryption(string text)
			{
				return text;
			}

			static string DefaultDecryption(string text)
			{
				return text;
			}
		};

		[XmlIgnore]
		protected static P profile;

		[XmlIgnore]
		public static T instance;

		//---------------------------------
		protected virtual void OnInit()
		{
		}

		//---------------------------------
		protected virtual void OnLoad()
		{
		}

		//---------------------------------
		protected virtual void OnSave()
		{
		}

		//---------------------------------
		[XmlIgnore]
		protected static P Profile
		{
			get
			{
				if(profile == null)
				{
					// Each closed T and P pair gets its own static profile, since static fields
					// are separate per generic instantiation.
					profile = new P();
				}
				return profile;
			}
		}

		//---------------------------------
		[XmlIgnore]
		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = Load();
				}
				return instance;
			}
		}

		//---------------------------------
		public static T Load()
		{
			T t = null;
			string data = PlayerPrefs.GetString(Profile.prefsKey, string.Empty);
			if (string.IsNullOrEmpty(data))
			{
				// With no stored data a new object gets OnInit then OnLoad, and nothing is written
				// unless one of those saves.
				t = new T();
				t.OnInit();
				t.OnLoad();
				return t;
			}

			try
			{
				XmlSerializer xs = new XmlSerializer(typeof(T));
				XmlReaderSettings settings = new XmlReaderSettings();
				// A null resolver keeps the reader from fetching external DTDs or entities.
				settings.XmlResolver = null;
				using (StringReader sr = new StringReader(Profile.dec(data)))
				using (XmlReader xr = XmlReader.Create(sr, settings))
				{
					t = (T)xs.Deserialize(xr);
					t.OnLoad();
				}
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
				// Any decode or parse failure discards the stored data for a new default object;
				// the old prefs entry stays until the next Save overwrites it.
				t = new T();	//エラー時はデータ全体を再生成してしまう（情けない、、）
				t.OnInit();
				t.OnLoad();
				return t;
			}

			return t;
		}

		//---------------------------------
		public void Save()
		{
			OnSave();
			//シリアライズしてString取得
			XmlSerializer xs = new XmlSerializer(typeof(T));
			StringWriter sw = new StringWriter();
			xs.Serialize(sw, this);
			string data = sw.ToString();

			//PlayerPrefsにString保存（要暗号化）
			PlayerPrefs.SetString(Profile.prefsKey, Profile.enc(data));
			PlayerPrefs.Save();
		}

		//---------------------------------
		static public void Clear()
		{
			PlayerPrefs.DeleteKey(Profile.prefsKey);
			PlayerPrefs.Save();

			instance = null;
		}
	};
}
