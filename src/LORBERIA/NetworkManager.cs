using System;
using System.Collections.Generic;
using UnityEngine;

namespace LORBERIA
{
	/// <summary>
	/// システム通信を管理するクラス
	/// </summary>
	public class NetworkManager : SystemBase
	{
		/// <summary>
		/// リクエストクラス
		/// </summary>
		public class Request
		{
			/// <summary>
			/// 接続の成功を伝えるコールバックの型
			/// </summary>
			public delegate void ConnectSuccessDelegate(WWW www);

			/// <summary>
			/// エラーを伝えるコールバックの型
			/// </summary>
			public delegate void ConnectErrorDelegate(WWW www, string message);

			/// <summary>
			/// After the connection ends this becomes null while m_isStart stays true. That pair is
			/// what isFinished reports as finished.
			/// </summary>
			WWW m_www;
			float m_timeOut;
			float m_startTime;
			string m_errorMessage;
			bool m_isStart;
			ConnectSuccessDelegate m_callbackSuccess;
			ConnectErrorDelegate m_callbackError;


			/// <summary>
			/// コンストラクタです.
			/// </summary>
			protected Request()
			{
			}

			/// <summary>
			/// リクエストを開始する関数です.
			/// </summary>
			public virtual bool Start()
			{
				// The base request cannot start. Subclasses supply the URL and data.
				return false;
			}

			/// <summary>
			/// 通信のタイムアウトを行う秒数を設定します
			/// </summary>
			/// <param name="second">秒数</param>
			public void SetTimeOut(float second)
			{
				// Settings are frozen once the request has started.
				if (m_isStart) {
					return;
				}
				m_timeOut = second;
			}

			/// <summary>
			/// 通信成功、エラー時のコールバックを設定します
			/// </summary>
			/// <param name="success">成功した場合のコールバック</param>
			/// <param name="error">エラーの際のコールバック</param>
			public void SetCallback(ConnectSuccessDelegate success, ConnectErrorDelegate error = null)
			{
				if (m_isStart) {
					return;
				}
				m_callbackSuccess = success;
				m_callbackError = error;
			}

            /// <summary>
            /// 通信をキャンセルします
            /// </summary>
            public void Cancel()
            {
                // A request that was never started has no connection to cancel.
                if(m_isStart == false)
                {
                    return;
                }

                // No callback is called on cancel. The message is stored only.
                m_errorMessage = "message=Cancel, url=" + m_www.url;

                // 通信の切断
                DeleteConnection();

                // 経過時間も初期化しておく
                m_startTime = 0;
            }

			/// <summary>
			/// 通信の状態を更新します.
			/// </summary>
			/// <returns>通信が正常に終了していれば、<c>true</c> を返しています.<br />
			/// Return <c>true</c>, if finish connect.<br />
			/// Return <c>false</c>, if not finish connect.<br />
			/// </returns>
			public virtual bool Update()
			{
				// スタートしていないのならば処理を行わない
				if (m_isStart == false) {
					return false;
				}

				// urlに対して、接続が行われていない場合
				if (m_www == null) {
					return true;
				}

				// 接続中のままの場合
				if (m_www.isDone == false) {

					// タイムアウト判定
					if (m_timeOut > 0.0f && (Time.time - m_startTime) >= m_timeOut) {

						// A timeout of 0 or less disables this check, so the request waits until
						// WWW finishes.
						m_errorMessage = "message=TimeOut, url=" + m_www.url;

						// タイムアウトに達したら接続エラーのコールバック
						if (m_callbackError != null) {
							m_callbackError(m_www, m_errorMessage);
						}

						// 通信の切断
						DeleteConnection();
						// Returns true because the request is now finished, even though it failed.
						return true;
					}

					return false;
				}

				// エラーが発生してる
				if (m_www.error != null && m_www.error.Equals(string.Empty) != true) {

					// A null or empty error string counts as success.
					m_errorMessage = "message=" + m_www.error + ", url=" + m_www.url;

					// エラー通知のコールバックを呼び出す
					if (m_callbackError != null) {
						m_callbackError(m_www, m_errorMessage);
					}
				} else {

					// 正常に通信が行われていた場合
					if (m_callbackSuccess != null) {
						m_callbackSuccess(m_www);
					}
				}

				// 通信の切断
				DeleteConnection();

				// Each branch deletes the connection exactly once, so callbacks must not keep
				// using www after they return.
				return true;
			}

			/// <summary>
			/// 外部に通信時の内容を伝えます
			/// </summary>
			/// <returns><c>true</c>, if finished was gotten, <c>false</c> otherwise.</returns>
			public bool isFinished()
			{
				// 開始されていない場合はfalse
				if (m_isStart == false) {
					return false;
				}

				// 通常終了.
				return m_www == null;
			}

			/// <summary>
			/// 外部に通信時の内容を伝えます
			/// </summary>
			/// <returns><c>true</c>, if started, <c>false</c> otherwise.</returns>
			public bool isStarted()
			{
				// Stays true after completion, so a request runs at most once and cannot be added
				// to the queue again.
				return m_isStart;
			}

			protected bool startRequest(string url, byte[] data, Dictionary<string, string> header)
			{
				// 開始実行済みの場合は常に false
				if (m_isStart) {
					return false;
				}

				// 経過時間計測のために現在時刻を保存しておく
				m_startTime = Time.time;


				if (header == null) {
					// 通信開始
					m_www = new WWW (url, data);
				} else {
					// 通信開始
					m_www = new WWW (url, data, header);
				}

				m_isStart = true;

				return true;
			}

			/// <summary>
			/// 通信の接続を削除する
			/// </summary>
			private void DeleteConnection()
			{
				// m_isStart は false にしない
				// 通信が終了したことを確認するために、m_wwwを初期化する
				// m_isStart && m_www == null

				m_www.Dispose();
				// Clearing the reference is what marks the request as finished.
				m_www = null;
			}
		}

		/// <summary>
		/// POST通信をするクラス
		/// </summary>
		public class PostRequest : Request
		{
			string m_url;
			byte[] m_data;
			Dictionary<string, string> m_header;


			/// <summary>
			/// 通信先を指定します
			/// </summary>
			/// <param name="url">URL</param>
			public PostRequest(string url, WWWForm form, Dictionary<string, string> header = null)
			{
				m_header = new Dictionary<string, string>();
				if (header != null) {
					foreach (KeyValuePair<string, string> v in header) {
						// Caller headers are copied first, so form headers with the same key
						// replace them.
						m_header[v.Key] = v.Value;
					}
				}

				foreach (KeyValuePair<string, string> v in form.headers) {
					m_header[Convert.ToString(v.Key)] = Convert.ToString(v.Value);
				}

				m_url = url;
				m_data = form.data;
			}

			/// <summary>
			/// 通信を開始します.
			/// </summary>
			/// <returns><c>true</c>, if start was successful, <c>false</c> otherwise.</returns>
			public override bool Start()
			{
				return startRequest(m_url, m_data, m_header);
			}
		}

		/// <summary>
		/// GET通信をするクラス
		/// </summary>
		public class GetRequest : Request
		{
			string m_url;
			Dictionary<string, string> m_header;


			/// <summary>
			/// 通信先を指定します
			/// </summary>
			/// <param name="url">URL</param>
			public GetRequest(string url, Dictionary<string, string> header = null)
			{
				m_url = url;
				// The header dictionary is kept by reference, unlike in PostRequest.
				m_header = header;
			}

			/// <summary>
			/// 通信を開始します.
			/// </summary>
			/// <returns><c>true</c>, if start was successful, <c>false</c> otherwise.</returns>
			public override bool Start()
			{
				return startRequest(m_url, null, m_header);
			}
		}

		bool m_isTransmission;
		List<Request> m_requestQue = new List<Request>();


		public NetworkManager()
		{
		}

		/// <summary>
		/// 通信リクエストを追加します
		/// </summary>
		/// <param name="req">追加するリクエスト</param>
		public bool Add(Request req)
		{
			// req must not be null. Started or already queued requests are refused.
			if (req.isStarted() || m_requestQue.Contains(req)) {
				return false;
			}

			m_requestQue.Add(req);

			return true;
		}

		/// <summary>
		/// 通信リクエスト内容をクリアします.
		/// </summary>
		/// <returns>通信リクエストが行われていた場合は、 <c>true</c> を返します。<br />
		/// Return <c>true</c>, if request are.<br />
		/// Return <c>false</c>, if no request.<br /></returns>
		public bool Clear()
		{
			// キューを確認し、なにもなければ何もしない
			if (m_requestQue.Count < 1) {
				return false;
			}

			// 送受信を停止する
			m_isTransmission = false;

            // キャンセル処理
            Request req = m_requestQue[0];
            // Only the head of the queue can have started, so only it needs to be canceled.
            if(req.isStarted() == true)
            {
                req.Cancel();
            }

			m_requestQue.Clear();

			return true;
		}

		/// <summary>
		/// 送受信を開始します.
		/// </summary>
		/// <returns>通信を開始したときは、<c>true</c> を返しています.<br />
		/// Return <c>true</c>, if start.<br />
		/// Return <c>false</c>, if not start.<br />
		/// </returns>
		public bool Start()
		{
			// Queued requests are not sent until Start is called.
			if (m_isTransmission == true || m_requestQue.Count == 0) {
				return false;
			}

			m_isTransmission = true;

			return true;
		}

		/// <summary>
		/// 送受信の状態を監視するメソッドです
		/// </summary>
		public void UpdateSystem()
		{
			if (m_isTransmission == false) {
				return;
			}

			// Requests run one at a time from the head of the queue. The next one starts only
			// after the head is removed.
			Request req = m_requestQue[0];
			if (req.isStarted() == false) {
				req.Start();
			}
			req.Update();

			// キューの最初の要素（＝送受信が完了したリクエスト）を削除
			if (req.isFinished()) {
				// Removing the head lets the next request start on a later frame.
				m_requestQue.Remove(req);

				// 送受信完了状態へ移行
				if (m_requestQue.Count == 0) {
					// An empty queue stops transmission. Requests added later need another Start.
					m_isTransmission = false;
				}
			}
		}
	}
}
