/*
 * Reveals a string one character at a time in the Text component on the same object, timed by real
 * time so it ignores the game time scale; a left mouse click shows the whole string at once.
 * SetText stops any running reveal before starting a new one, and ViewAllFlag stays false until
 * the reveal ends.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace Jalvabex.Utils {

	public class TextWriter : MonoBehaviour {
		float timeTemp;
		float prevTime;
		/// <summary>
		/// True when no reveal is running; SetText clears it and Writer sets it again when it
		/// finishes or is clicked through.
		/// </summary>
		bool viewAllFlag = true;
		public float interval = 0.5f;

		public bool ViewAllFlag{
			get{ return this.viewAllFlag; }
		}

		public void SetInterval(float interval)
		{
			this.interval = interval;
		}
		/// <summary>
		/// 指定の文字列を1文字毎を出現させる
		/// </summary>
		/// <param name="text">COMにセットするString</param>
		public void SetText(string text)
		{
			viewAllFlag = false;
			this.StopAllCoroutines ();
			StartCoroutine (this.Writer (text));
		}


		public void TEST(string str){

			SetText (str);
		}

		private IEnumerator Writer(string text)
		{
			var label = this.GetComponent<Text> ();


			label.text = string.Empty;

			yield return 0;


			int count = 0;
			int length = text.Length;
			prevTime = Time.realtimeSinceStartup;
				
			while (true) {

				if(Input.GetMouseButtonDown(0)){
					label.text = text;
					break;
				}
					

				timeTemp += Time.realtimeSinceStartup - prevTime;
				prevTime = Time.realtimeSinceStartup;

				// Example: with interval 0.5, a character is appended only once more than 0.5
				// seconds have built up in timeTemp, which then drops back to zero.
				if (timeTemp > interval) {
					
					if(length > count){
						label.text += text [count++];
						timeTemp = 0;
						if (length == count) {
							break;
						}
					}
				}
				yield return 0;
			}
			this.viewAllFlag = true;
		}

	}

}
