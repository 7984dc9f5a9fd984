/*
 * Persistent player profile with settings, per-difficulty high scores and a set of unlocked game
 * keys, stored through SaveDataBase under its own prefs key. The nested profile plugs an
 * XOR-then-Base64 transform into the base class's enc and dec hooks, so Save writes encoded XML
 * and Load decodes it. Keys can be handled by enum or by name, where unknown names are logged and
 * ignored. OnLoad adds the first stage unlock key after any load that lacks it.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Contra
{
	[Serializable, XmlType]
	public class SaveData : SaveDataBase<SaveData, SaveData.SaveProfile>
	{
		//-----------------------
		// Variables.
		//-----------------------
		public string userId;
		public int playCount;
		public int deadCount;
		public bool isOpSkip;
		public bool isManualShotMode;
		public ContraType.STAGE_DIFFICULT selectedDifficult;
		public bool isBGMSilent;
		public bool isSESilent;
		public int bgmVolume;
		public int seVolume;

		[XmlArray("playList")]
		[XmlArrayItem("playInfo", typeof(PlayInfo))]
		public List<PlayInfo> playList;

		public int assetBundleVersion;
		public int loadedSoundVersion;
		public HashSet<ContraType.GAME_KEY> gameKeys;

		public class PlayInfo
		{
			public string difficultyName;
			public int highScore;

			public PlayInfo()
			{}
		}

		public class SaveProfile : SaveProfileBase
		{
			static private string m_key = "YOUR_SAVE_DATA_KEY";

			public SaveProfile()
			{
				prefsKey = "ContraSaveData";
				// Replacing the base identity hooks means data written with this profile can only
				// be read back through Decryption.
				enc		= Encryption;
				dec		= Decryption;
			}

			//--------------------------------------------------------
			// 暗号化
			//--------------------------------------------------------
			static string Encryption(string text)
			{
				var byteData = System.Text.Encoding.Default.GetBytes(text);
				var cipher = ExecuteXor(byteData, m_key);
				var result = System.Convert.ToBase64String(cipher);
				return result;
			}

			//--------------------------------------------------------
			// 復号化
			//--------------------------------------------------------
			static string Decryption(string text)
			{
				// Reverses Encryption by Base64-decoding and then applying the same XOR, which
				// undoes itself because the key stream depends only on the key and the unchanged
				// length.
				var byteData = System.Convert.FromBase64String(text);
				var cipher = ExecuteXor(byteData, m_key);
				var result = System.Text.Encoding.Default.GetString(cipher);
				return result;
			}

			//--------------------------------------------------------
			// 排他的論理和実行
			//--------------------------------------------------------
			static byte[] ExecuteXor(byte[] data, string key)
			{
				var keyByte = System.Text.Encoding.Default.GetBytes(key);
				// The four bytes of the data length join the key stream, so the mask changes with
				// input length; decoding sees the same length, so it builds the same mask.
				var lenByte = System.BitConverter.GetBytes(data.Length);
				var keyByteIdx = 0;
				var lenByteIdx = 0;
				for (var i = 0; i < data.Length; i++)
				{
					keyByteIdx %= keyByte.Length;
					lenByteIdx %= lenByte.Length;
					// Each byte is XORed with the low eight bits of a key byte times a length
					// byte, with both indices wrapping; with a key of k bytes, byte 5 uses
					// keyByte[5 % k] and lenByte[1].
					data[i] ^= (byte)(keyByte[ keyByteIdx ] * lenByte[ lenByteIdx ]);
					keyByteIdx++;
					lenByteIdx++;
				}

				return data;
			}
		}

		// シリアライズ処理に使う。
		public SaveData()
		{
			// XmlSerializer calls this constructor before filling stored fields, so values missing
			// from older saved XML keep these defaults.
			playList = new List<PlayInfo>();
			assetBundleVersion = -1;
			loadedSoundVersion = -1;
			gameKeys = new HashSet<ContraType.GAME_KEY>();
			userId = string.Empty;
			isManualShotMode = true;
			selectedDifficult = ContraType.STAGE_DIFFICULT.NORMAL;
			bgmVolume = 100;
			seVolume  = 100;
		}

		/// <summary>
		/// Linear search by exact name; on a miss a zero-score entry is appended, so later lookups
		/// find it, but it is only stored once Save runs.
		/// </summary>
		public PlayInfo GetPlayInfo(string difficultyName)
		{
			foreach (var info in playList)
			{
				if (info.difficultyName == difficultyName)
				{
					return info;
				}
			}
			// 見つからないので追加
			var playInfo = new PlayInfo();
			playInfo.difficultyName = difficultyName;
			playList.Add(playInfo);
			return playInfo;
		}

		public bool HasGameKey(ContraType.GAME_KEY key)
		{
			return gameKeys.Contains(key);
		}
		public void SetGameKey(ContraType.GAME_KEY key, bool withSave = true)
		{
			gameKeys.Add(key);
			if (withSave)
			{
				Save();
			}
		}
		public void RemoveGameKey(ContraType.GAME_KEY key, bool withSave = true)
		{
			gameKeys.Remove(key);
			if (withSave)
			{
				Save();
			}
		}

		public bool HasGameKey(string stringKey)
		{
			// Names that fail to parse come back as UNKNOWN, so the string overloads report false
			// or do nothing instead of throwing.
			ContraType.GAME_KEY key = ParseGameKey(stringKey);
			if (key == ContraType.GAME_KEY.UNKNOWN)
			{
				return false;
			}
			return HasGameKey(key);
		}
		public void SetGameKey(string stringKey, bool withSave)
		{
			ContraType.GAME_KEY key = ParseGameKey(stringKey);
			if (key == ContraType.GAME_KEY.UNKNOWN)
			{
				return;
			}
			SetGameKey(key, withSave);
		}
		public void RemoveGameKey(string stringKey, bool withSave)
		{
			ContraType.GAME_KEY key = ParseGameKey(stringKey);
			if (key == ContraType.GAME_KEY.UNKNOWN)
			{
				return;
			}
			RemoveGameKey(key, withSave);
		}
		ContraType.GAME_KEY ParseGameKey(string stringKey)
		{
			ContraType.GAME_KEY key = ContraType.GAME_KEY.UNKNOWN;
			try
			{
				// Enum.Parse is case-sensitive here and throws on null or an unknown name; a
				// numeric string also parses, even with no matching member.
				key = (ContraType.GAME_KEY)Enum.Parse(typeof(ContraType.GAME_KEY), stringKey);
			}
			catch
			{
				Debug.LogError("GameKey '" + stringKey + "' not found?");
			}
			return key;
		}


		public string ToJson()
		{
			using (var sw = new System.IO.StringWriter())
			{
				sw.Write("{");
				Key(sw, "userId");				BuildField(sw, userId);					Delim(sw);
				Key(sw, "playList");			BuildField(sw, playList);				Delim(sw);
				Key(sw, "isHardUnlock");		BuildField(sw, HasGameKey(ContraType.GAME_KEY.HARD_UNLOCK) ? 1 : 0);
				sw.Write("}");
				return sw.ToString();
			}
		}
		protected void BuildField(System.IO.StringWriter sw, PlayInfo info)
		{
			sw.Write("{");
			Key(sw, "difficultyName");		BuildField(sw, info.difficultyName);	Delim(sw);
			Key(sw, "highScore");			BuildField(sw, info.highScore);
			sw.Write("}");
		}
		protected void BuildField(System.IO.StringWriter sw, List<PlayInfo> list)
		{
			int count = list.Count;
			sw.Write("[");
			for (int i = 0; i < count; ++i)
			{
				if (i > 0)
				{
					Delim(sw);
				}
				BuildField(sw, list[i]);
			}
			sw.Write("]");
		}
		protected void BuildField(System.IO.StringWriter sw, int val)
		{
			sw.Write(string.Format("{0}", val));
		}
		protected void BuildField(System.IO.StringWriter sw, string val)
		{
			sw.Write(string.Format("\"{0}\"", val));
		}
		protected void Key(System.IO.StringWriter sw, string key)
		{
			sw.Write(string.Format("\"{0}\":", key));
		}
		protected void Delim(System.IO.StringWriter sw)
		{
			sw.Write(", ");
		}

		protected override void	OnLoad()
		{
			// GAME_KEY.STAGE1_NORMAL_UNLOCK を自動付与し忘れていたのを救済
			if (!HasGameKey(ContraType.GAME_KEY.STAGE1_NORMAL_UNLOCK))
			{
				// Load calls OnLoad on the fresh-profile path too, so a brand-new profile is
				// written to prefs at once when this key is added.
				SetGameKey(ContraType.GAME_KEY.STAGE1_NORMAL_UNLOCK, true);
			}
		}
	}
}
