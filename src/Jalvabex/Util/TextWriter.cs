/*
 * Reveals a string one character at a time into the UI Text on this object from a coroutine;
 * SetText restarts the reveal, a left click shows all text at once, and ViewAllFlag stays false
 * until then.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace JALVABEX.Util
{
	public class TextWriter : MonoBehaviour
	{
		#region インターバル.
		
		/// <summary>
		///	1文字表示するのにかかる時間（秒）.
		/// </summary>
		public float interval = 0.5f;

		#endregion


		private float	timeTemp = 0;


		private float	prevTime = 0;

		private bool viewAllFlag = true;


		#region プロパティ.
		
		public bool ViewAllFlag {
			get { return viewAllFlag; }
		}

		#endregion

		#region public.
		
		/// <summary>
		/// インターバルを設定する.
		/// </summary>
		public void SetInterval(float interval)
		{
			this.interval = interval;
		}
		
		/// <summary>
		/// テキストを設定する.
		/// </summary>
		public void SetText(string text)
		{
			this.viewAllFlag = false;

			// Stops any earlier reveal first so two coroutines never append to the same label.
			StopAllCoroutines();
			StartCoroutine(Writer(text));
		}

		#endregion
		

		public void TEST (string str)
		{
			this.SetText (str);
		}
		
		#region プライベート（アクセス専用）メソッド.
		
		/// <summary>
		/// テキスト表示.
		/// </summary>
		private IEnumerator Writer(string text)
		{
			var label = GetComponent<Text>();


			label.text = string.Empty;
			yield return 0;
			var count  = 0;
			var length = text.Length;



			this.prevTime = Time.realtimeSinceStartup;



			do
			{
				// ヒットした瞬間にマウスが前回のフレームで押されていなかったかどうかを返す
				if(Input.GetMouseButtonDown(0))
				{
					label.text = text;
					break;
				}


				// Uses unscaled real time, so Time.timeScale does not slow or halt the reveal.
				this.timeTemp += Time.realtimeSinceStartup - this.prevTime;
				this.prevTime = Time.realtimeSinceStartup;


				// 1文字ずつ追加して表示する.
				if(this.timeTemp > this.interval && length > count)
				{
					// At most one character per frame, each after more than interval seconds; with
					// 0.5, four characters take just over 2 s.
					label.text += text[count++];

					this.timeTemp = 0f;

					if(length == count){
						break;
					}
				}
	
				yield return (0);
			} while (true);
			
			this.viewAllFlag = true;
		}

		#endregion



	}	// TextWriter
}	// SWFC.Util
