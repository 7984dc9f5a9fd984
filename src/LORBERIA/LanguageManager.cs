/*
 * Resolves which language to display and serves localized strings from a Language table through a
 * per-language cache. GetCurrentLanguage computes the language once and memoizes it in
 * m_selectedLanguage. Each setter, and SetLanguageData through them, resets that memo, and
 * GetString clears its cache whenever the resolved language changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LORBERIA
{
	public class LanguageManager : SystemBase
	{
		public Language m_languageData;
		public SystemLanguage m_defaultLanguage = SystemLanguage.Unknown;
		public SystemLanguage m_currentLanguage = SystemLanguage.Unknown;
		public SystemLanguage[] m_supportedLanguages = new SystemLanguage[] { };
		public SystemLanguage m_selectedLanguage = SystemLanguage.Unknown;
		Dictionary<string, string> m_cache = new Dictionary<string, string> ();
		SystemLanguage m_cacheLanguage = SystemLanguage.Unknown;


		public void Clear()
		{
			m_cache.Clear ();
		}

		public void SetDefaultLanguage(SystemLanguage language)
		{
			m_defaultLanguage = language;
			m_selectedLanguage = SystemLanguage.Unknown;
		}

		public void SetCurrentLanguage(SystemLanguage language)
		{
			m_currentLanguage = language;
			m_selectedLanguage = SystemLanguage.Unknown;
		}

		public void SetSupportedLanguages(params SystemLanguage[] supportedLanguages)
		{
			m_supportedLanguages = supportedLanguages;
			m_selectedLanguage = SystemLanguage.Unknown;
		}

		public SystemLanguage GetCurrentLanguage()
		{
			if (m_selectedLanguage != SystemLanguage.Unknown) {
				return m_selectedLanguage;
			}

			SystemLanguage language = Application.systemLanguage;

			if (m_currentLanguage != SystemLanguage.Unknown) {
				language = m_currentLanguage;
			}

			// With supported {English, Japanese}, default English, no current override and a
			// device set to French, French is not in the list, so English is chosen. With an empty
			// list, any language passes through.
			if (null != m_supportedLanguages && m_supportedLanguages.Length > 0) {
				int index = Array.IndexOf (m_supportedLanguages, language);
				if (index >= 0) {
					language = m_supportedLanguages [index];
				} else {
					language = m_defaultLanguage;
				}
			}

			// Catches an Unknown that survives the steps above, for example an empty supported
			// list with an Unknown system language.
			if (language == SystemLanguage.Unknown) {
				language = m_defaultLanguage;
			}

			m_selectedLanguage = language;
			return language;
		}

		public void SetLanguageData (Language languageData)
		{
			m_languageData = languageData;
			this.SetDefaultLanguage (m_languageData.defaultLanguage);
			this.SetSupportedLanguages (m_languageData.supportLanguages.ToArray ());
			m_cache.Clear ();
		}

		public string GetString (string key)
		{
			SystemLanguage language = this.GetCurrentLanguage ();

			if (language != m_cacheLanguage) {
				m_cache.Clear ();
				m_cacheLanguage = language;
			}

			if (m_cache.ContainsKey (key)) {
				return m_cache [key];
			}

			if (null != m_languageData) {
				string value = m_languageData.GetString (language, key);
				if (null != value) {
					m_cache [key] = value;
					return value;
				}
			}

			// Misses are cached as null too, so a key absent from the table is not searched again
			// until the language changes or Clear runs.
			m_cache [key] = null;

			return null;
		}
	}

}
