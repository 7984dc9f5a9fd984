/*
 * Collects quest play events as JSON entries and posts them to the server's quest log API. Pool
 * appends entries to a string buffer and sends it early when it grows too large. A LogTimer
 * component created in the constructor flushes the buffer every Span seconds, while Immidiate
 * sends one entry straight away. FinishSendPoolingLog flushes what is left and sets EndFinishSend
 * once the request ends, so callers can poll for it. Every post begins with a header made of the
 * user id and the quest hash.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalvabex.Network;

namespace Jalvabex.Quest
{
	public class QuestPlayLog{
		public const string LogIdStart = "gs";
		public const string LogIdResumeStart = "gr";
		public const string LogIdEnd = "ge";
		public const string LogIdRetire = "rt";
		public const string LogIdLife = "lm";
		public const string LogIdEnemyLife = "le";
		public const string LogIdContainer = "ct";
		public const string LogIdPut = "cp";
		public const string LogIdMyDestory = "cdm";
		public const string LogIdEnemyDestory = "cde";

		/// <summary>
		/// The named levels alias the numbered ones, so System through Card equal 0 through 4;
		/// entries above Level are dropped, which means the default Level3 keeps everything except
		/// Card.
		/// </summary>
		public enum LogLevel{
			Level0 = 0,
			Level1,
			Level2,
			Level3,
			Level4,
			System = 0,
			Life,
			Reward,
			Put ,
			Card ,
		}
		public bool Enable
		{
			get;
			set;
		}


		public int Level
		{
			get;
			set;
		}

		/// <summary>
		/// Size limit for the buffer, compared against twice the character count; the default 2048
		/// therefore allows roughly 1024 characters.
		/// </summary>
		public int Length
		{
			get;
			set;
		}

		/// <summary>
		/// Seconds between timer flushes; a value of 0 or less turns timed flushing off.
		/// </summary>
		public int Span
		{
			get;
			set;
		}

		private string poolingLog = string.Empty;

		/// <summary>
		/// Adds up frame time and flushes once the total reaches Span; it then resets to zero, so
		/// any overshoot is dropped.
		/// </summary>
		private class LogTimer : MonoBehaviour {
			public QuestPlayLog PlayLog;
			private float timer;
			void Update()
			{
				if ((PlayLog != null) && (PlayLog.Span > 0))
				{
					timer += Time.deltaTime;
					if (timer >= PlayLog.Span)
					{
						PlayLog.SendPoolingLog();
						timer = 0.0f;
					}
				}
			}
		}
		private LogTimer timerObject;

		public QuestPlayLog (){
			Enable = true;
			Level = (int)LogLevel.Level3;
			Length = 1024 * 2;
			Span = 5;
			ClearPoolingLog();

			// A new GameObject is created so that the timer's Update runs every frame; each
			// QuestPlayLog instance creates its own.
			GameObject obj = new GameObject("LogTimer_DummyGameObject");
			timerObject = obj.AddComponent<LogTimer>();
			if (timerObject != null)
			{
				timerObject.PlayLog = this;
			}
		}

		private void ClearPoolingLog()
		{
			poolingLog = string.Empty;
		}

		/// <summary>
		/// The "o" and "h" header is put in front of every posted batch by Send.
		/// </summary>
		private string getLogHeader()
		{
			Dictionary<string, string> dic = new Dictionary<string, string>();
			dic["o"] = Core.SystemData.GetUserId();
			dic["h"] = QuestGameManager.Instance.Hash;
			return QuestUtil.ConvertDictionary2Json(dic);
		}

		/// <summary>
		/// Builds a copy with "t" set to the stage elapsed time to one decimal place; because the
		/// input is copied afterward, an input key "t" overwrites it.
		/// </summary>
		private Dictionary<string, string> addLogCommon(Dictionary<string, string> dic)
		{
			Dictionary<string, string> ret = new Dictionary<string, string>();
			if (dic == null)
				return ret;
			ret["t"] = QuestGameManager.Instance.Stage.StageElapsedTime.ToString("f1");
			foreach (KeyValuePair<string,string> key in dic){
				ret[key.Key.ToString()] = key.Value.ToString();
			}
			return ret;
		}

		public void Pool(LogLevel level, Dictionary<string, string> dic)
		{
			if (! Enable)
			{
				return;
			}

			if ((int)level > Level){
				return;
			}

			if (dic == null)
				return;

			string logData = QuestUtil.ConvertDictionary2Json(addLogCommon(dic));
			// Sends the existing buffer first when adding the entry would cross the limit. With
			// 900 characters pooled and a 200-character entry, (900+200)*2 = 2200 > 2048, so the
			// 900 are sent and the new entry starts a fresh buffer. A single entry larger than the
			// limit is still pooled.
			if (((poolingLog.Length + logData.Length) * 2) > Length)
			{
				SendPoolingLog();
			}
			// Entries are joined with no separator between the JSON objects.
			poolingLog += logData;

		}
		public void SendPoolingLog()
		{
			if (! Enable)
			{
				return;
			}

			if (poolingLog.Length <= 0)
			{
				return;
			}

			Send(poolingLog, false);
			ClearPoolingLog();
		}

		/// <summary>
		/// True once a finishing flush has completed or there was nothing left to send.
		/// </summary>
		public bool EndFinishSend = false;
		public void FinishSendPoolingLog()
		{
			if (! Enable)
			{
				EndFinishSend = true;
				return;
			}
			
			if (poolingLog.Length <= 0)
			{
				EndFinishSend = true;
				return;
			}
			
			Send(poolingLog, true);
			ClearPoolingLog();
		}

		public void Immidiate(LogLevel level, Dictionary<string, string> dic)
		{
			if (! Enable)
			{
				return;
			}

			if ((int)level > Level){
				return;
			}

			if (dic == null)
				return;

			Send(QuestUtil.ConvertDictionary2Json(addLogCommon(dic)), false);
		}

		private const string API = "api/quest/line/log";
		private const float URLEncodePower = 2.0f;

		private void Send(string log, bool isFinish = false)
		{
			if (! Enable)
			{
				return;
			}

			if (string.IsNullOrEmpty(log))
			{
				return;
			}
			if (isFinish)
			{
				// Reset here so that a caller polling EndFinishSend keeps waiting until one of the
				// callbacks sets it again.
				EndFinishSend = false;
			}

			NetworkManagerSecured networkSecured = NetworkManagerSecured.Instance;

			string uri = Core.NetworkManager.GetUri(API, null, true);
			bool SavePassport = true;
			Dictionary<string, string> forms = new Dictionary<string, string>();
			forms.Add("l", getLogHeader() + log);

			// All three callbacks do the same thing: end processing, mark a finishing send as
			// done, and release the request id.
			networkSecured.Request(
				uri,
				SavePassport,
				forms,
				delegate(int id, WWW www)
				{
					Controllers.Controller.EndProcessing();
					if (isFinish)
					{
						EndFinishSend = true;
					}
					NetworkManagerSecured.Instance.Release(id);
				},
				delegate(int id)
				{
					Controllers.Controller.EndProcessing();
					if (isFinish)
					{
						EndFinishSend = true;
					}
					NetworkManagerSecured.Instance.Release(id);
				},
				delegate(int id)
				{
					Controllers.Controller.EndProcessing();
					if (isFinish)
					{
						EndFinishSend = true;
					}
					NetworkManagerSecured.Instance.Release(id);
				}
			);
		}
	}
}
