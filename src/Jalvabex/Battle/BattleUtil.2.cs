/*
 * Static battle helpers for capped sound playback, particle cleanup coroutines, delayed calls, and
 * setting colour, alpha and shader values on renderers. Initialize must run before a managed
 * PlaySound or any method that uses the shared property block, because it creates that block and
 * the per-type sound dictionaries. Destroy sets them back to null. Managed plays raise counters
 * that are reset only by ClearSound. The property-block methods share one static block and clear
 * it before each use.
 */
using UnityEngine; 
using System.Collections;
using System.Collections.Generic;

namespace JALVABEX.Battle
{
	public class BattleUtil : MonoBehaviour
	{
		/// <summary>
		/// One block shared by every setter below, so each use clears or reloads it first;
		/// otherwise values from the previous renderer would carry over.
		/// </summary>
		private static MaterialPropertyBlock matPB = null;      //マテリアルのプロパティ
		/// <summary>
		/// Counts only grow during managed plays, so a label plays at most 3 times per type until
		/// ClearSound runs.
		/// </summary>
		private static readonly int SAME_SE_MAX_NUM = 3;        //同音の最大再生数
		/// <summary>
		/// Checked against the per-type total before playing: once a type has 12 counted plays,
		/// every later managed play of that type is skipped, even a new label.
		/// </summary>
		private static readonly int SE_MAX_NUM = 12;            //SEの最大再生数
		/// <summary>
		/// LENGTH is the loop bound in Initialize and ClearSound, so any new type must go before
		/// it.
		/// </summary>
		public  enum SOUND_TYPE
		{
			WEAPON = 0,//兵器の音
			DAMAGE,    //ダメージの音
			OTHER,     //その他
			LENGTH,    //要素数
		}

		//サウンド管理用辞書
		private static Dictionary<SOUND_TYPE, Dictionary<string, int>> soundDic;
		//サウンドナンバー管理用辞書
		private static Dictionary<SOUND_TYPE, int> soundNumDic;


		//サウンドラベルからサウンドを再生
		public static void PlaySound(string label, SOUND_TYPE soundType = SOUND_TYPE.OTHER, bool manageFlag = false)
		{
			//管理することだとしたら
			if (manageFlag)
			{
				//辞書取得
				Dictionary<string, int> dic = soundDic[soundType];
				//種類に合わせた辞書のSE数取得
				int num = soundNumDic[soundType];

				//再生数がＳＥの最大再生数より小さかったら
				if (num < SE_MAX_NUM) {
					//辞書に存在したら
					if(dic.ContainsKey(label)) {
						//SEの最大数より小さかったら
						if(dic[label] < SAME_SE_MAX_NUM) {
							//サウンドを再生
							DNSound.PlayWithName(label);
							//辞書のSE数を増やす
							dic[label]++;
							//同じ種類のSE数を増やす
							soundNumDic[soundType]++;
						}
						//SEの最大数より小さくなかったら
						else {
						}
					}
					//辞書に存在しなかったら
					else {
						//サウンド再生
						DNSound.PlayWithName(label);
						//存在しなかったので、追加
						dic.Add(label, 1);
						//同じ種類のSE数を増やす
						soundNumDic[soundType]++;
					}
				}
				//再生数がＳＥの最大再生数より小さくなかったら
				else {
				}
			}
			//管理することじゃなかったら、問答無用再生
			else
			{
				// Unmanaged plays leave the counters untouched, so they also work before
				// Initialize or after Destroy.
				DNSound.PlayWithName(label);
			}


		}


		//サウンドの消去
		public static void ClearSound()
		{
			// This guard lets ClearSound run before Initialize or after Destroy; it relies on both
			// dictionaries being set and nulled together.
			if (BattleUtil.soundDic != null)
			{
				for (int i = 0; i < (int)SOUND_TYPE.LENGTH; ++i)
				{
					BattleUtil.soundDic[(SOUND_TYPE)i].Clear();
					BattleUtil.soundNumDic[(SOUND_TYPE)i] = 0;
				}
			}
		}


		//初期化
		public static void Initialize()
		{
			matPB = new MaterialPropertyBlock();
			soundDic = new Dictionary<SOUND_TYPE, Dictionary<string, int>>();
			soundNumDic = new Dictionary<SOUND_TYPE, int>();

			// Every type needs an entry, because PlaySound indexes both dictionaries directly and
			// a missing key would throw.
			for(int i = 0; i < (int)SOUND_TYPE.LENGTH; ++i){
				soundDic[(SOUND_TYPE)i] = new Dictionary<string, int>();
			}

			for(int i = 0; i<(int)SOUND_TYPE.LENGTH; ++i){
				soundNumDic[(SOUND_TYPE)i] = 0;
			}
		}

		/// <summary>
		/// After this, a managed PlaySound or any method that uses the block throws a null
		/// reference until Initialize runs again.
		/// </summary>
		public static void Destroy()
		{
			matPB = null;
			if (BattleUtil.soundDic != null)
			{
				soundDic.Clear();
			}

			if (BattleUtil.soundNumDic != null)
			{
				BattleUtil.soundNumDic.Clear();
			}

			BattleUtil.soundDic		= null;
			BattleUtil.soundNumDic	= null;
		}

		// particleが生存している間
		public static IEnumerator AutoDestroy(ParticleSystem particle)
		{
			// Unity's null check becomes true once the object is destroyed elsewhere, which ends
			// the coroutine without doing anything.
			while (particle != null)
			{
				if (particle.IsAlive() == false)
				{
					Object.Destroy(particle.gameObject);
					break;
				}
				// Waits one frame before checking again.
				yield return 0;
			}

		}

		// particleが生存している間
		public static IEnumerator AutoStop(ParticleSystem particle)
		{
			while (particle != null)
			{
				if (particle.IsAlive() == false)
				{
					// Deactivates instead of destroying, so the object stays available.
					particle.gameObject.SetActive(false);
					Debug.Log("Auto stop");
					break;
				}
				yield return 0;
			}
		}

		public static IEnumerator CallMethodAsync(BattleDefine.BattleMethod method,float time, bool randomize = false)
		{
			// With randomize, the delay is picked uniformly from 0 to time; for example, time 2
			// gives between 0 and 2 seconds.
			float t = randomize ? Random.Range(0.0f, time) : time;
			yield return new WaitForSeconds(t);
			method();
		}

		public static void SetRenderBlock(BattleDefine.RendererBlock renderBlock,Color color)
		{
			// Clearing first means the block carries only _Color and, when tex is set, _MainTex.
			matPB.Clear();
			matPB.AddColor("_Color",color);
			if (renderBlock.tex != null)
			{
				matPB.AddTexture("_MainTex", renderBlock.tex);
			}

			renderBlock.render.SetPropertyBlock(matPB);
		}

		public static void SetAlpha(SpriteRenderer spriteRenderer, float alpha)
		{
			if(spriteRenderer != null)
			{
				// The RGB tint is reset to white and only alpha is kept from the argument.
				spriteRenderer.color = new Color(1.0f, 1.0f, 1.0f, alpha);
			}
		}

		public static void SetAlpha(Renderer renderer, float alpha)
		{
			if (renderer != null)
			{
				// Reading material gives this renderer its own material instance, whose RGB is
				// kept.
				Color col = renderer.material.color;
				renderer.material.color = new Color(col.r, col.g, col.b, alpha);
			}
		}

		public static void SetAlpha(Renderer[] rendererArray, float alpha)
		{
			matPB.Clear();
			matPB.AddColor("_Color", new Color(1.0f,1.0f,1.0f,alpha));
			// The loop stops at the first null element, so any entries after it keep their old
			// alpha.
			for (int i = 0; i < rendererArray.Length && rendererArray[i] != null; i++)
			{
				Color col = rendererArray[i].material.color;
				rendererArray[i].material.color = new Color(col.r, col.g, col.b, alpha);
			}
		}

		public static void SetAlpha(List<Renderer> rendererList, float alpha)
		{
			matPB.Clear();
			matPB.AddColor("_Color", new Color(1.0f,1.0f,1.0f,alpha));
			for (int i = 0; i < rendererList.Count; i++)
			{
				Color col = rendererList[i].material.color;
				rendererList[i].material.color = new Color(col.r, col.g, col.b, alpha);
			}
		}

		public static void SetAlpha(BattleDefine.RendererBlock renderBlock, float alpha)
		{
			// Returns before touching the shared block.
			if(renderBlock.render == null)
			{
				return;
			}

			matPB.Clear();
			matPB.AddColor("_Color", new Color(1.0f, 1.0f, 1.0f, alpha));
			if (renderBlock.tex != null)
			{
				matPB.AddTexture("_MainTex", renderBlock.tex);
			}

			renderBlock.render.SetPropertyBlock(matPB);
		}

		public static IEnumerator PlaySoundAsync(string label, float time, bool randomize = false )
		{
			float t = randomize ? Random.Range(0.0f, time) : time;
			yield return new WaitForSeconds(t);
			DNSound.PlayWithName(label);
		}

		public static void SetShaderFloat(GameObject obj, string paramName, float alpha)
		{
			if(obj == null)
			{
				return;
			}

			matPB.Clear();
			// The renderer's current block is read first, so its other properties survive and only
			// paramName changes.
			obj.renderer.GetPropertyBlock(matPB);
			matPB.SetFloat(paramName, alpha);
			obj.renderer.SetPropertyBlock(matPB);
		}

		public static float GetShaderFloat(GameObject obj, string paramName)
		{
			if (obj == null)
			{
				// A missing object reads as 0.
				return 0.0f;
			}

			matPB.Clear();
			obj.renderer.GetPropertyBlock(matPB);
			return matPB.GetFloat(paramName);
		}

		public static void SetShaderTexture(GameObject obj, string paramName, Texture2D tex)
		{
			if (obj == null)
			{
				return;
			}

			matPB.Clear();
			obj.renderer.GetPropertyBlock(matPB);
			matPB.SetTexture(paramName, tex);
			obj.renderer.SetPropertyBlock(matPB);
		}
	}
}
