/*
 * Static helpers for battle presentation: they run delayed method calls and sounds as coroutines,
 * clean up particles, and change color, alpha and shader values on renderers. Several helpers
 * share one static MaterialPropertyBlock, so Initialize must run before SetRenderBlock, the array,
 * list and block SetAlpha overloads, and the shader helpers. After Destroy, those calls throw a
 * NullReferenceException. Each user clears the shared block before filling it, so no values carry
 * over between calls. The coroutine methods do nothing until a caller runs them, for instance
 * through StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleUtil : MonoBehaviour
{
	// 色やテクスチャの設定に使うマテリアルのプロパティブロック
	private static MaterialPropertyBlock matPB;

	/// <summary>
	/// 初期化
	/// </summary>
	public static void Initialize()
	{
		matPB = new MaterialPropertyBlock();
	}

	/// <summary>
	/// 破棄
	/// </summary>
	public static void Destroy()
	{
		matPB = null;
	}

	/// <summary>
	/// メソッドの呼び出し（非同期）
	/// </summary>
	/// <param name="method">呼び出すメソッド</param>
	/// <param name="time">呼び出し時間（秒）</param>
	/// <param name="randomize">指定した時間の間でほかす場合はtrue</param>
	public static IEnumerator CallMethodAsync(BattleDefine.BattleMethod method, float time, bool randomize = false)
	{
		// With randomize, the delay is drawn uniformly between 0 and time inclusive, so time 2
		// gives any wait from 0 to 2 seconds; otherwise the wait is exactly time.
		float t = randomize ? Random.Range(0f, time) : time;

		// 指定時間待つ
		yield return new WaitForSeconds(t);

		// メソッドを実行
		method();
	}

    public static IEnumerator AutoDestroy(ParticleSystem particle)
    {
        while (particle != null)
        {
            // パーティクルが生存していないなら破棄する
            if(particle.IsAlive() == false)
            {
                // Unity destroys the object at the end of the frame, after which particle compares
                // equal to null and the while loop ends on its next check.
                DestroyObject(particle.gameObject);
            }

            yield return 0;
        }

        yield break;
    }

	/// <summary>
	/// レンダーブロックの色を変える
	/// </summary>
	/// <param name="renderBlock">レンダーブロック</param>
	/// <param name="color">変更色</param>
	public static void SetRenderBlock(BattleDefine.RendererBlock renderBlock, Color color)
	{
		// Clear drops anything left by earlier callers. SetPropertyBlock then replaces the
		// renderer's whole block, so values set earlier through SetShaderFloat or SetShaderTexture
		// are lost.
		matPB.Clear();
		matPB.AddColor("_Color", color);

		if(renderBlock.tex != null)
		{
			matPB.AddTexture("_MainTex", renderBlock.tex);
		}
		
		renderBlock.render.SetPropertyBlock(matPB);
	}

	/// <summary>
	/// SpriteRendererのアルファを変更する
	/// </summary>
	/// <param name="spriteRenderer"></param>
	/// <param name="alpha"></param>
	public static void SetAlpha(SpriteRenderer spriteRenderer, float alpha)
	{
		if(spriteRenderer != null)
		{
			// RGB is forced to white, so any tint is discarded; alpha 0.5 gives (1, 1, 1, 0.5).
			spriteRenderer.color = new Color(1f, 1f, 1f, alpha);
		}
	}

	/// <summary>
	/// Rendererのアルファを変更する
	/// </summary>
	/// <param name="renderer"></param>
	/// <param name="alpha"></param>
	public static void SetAlpha(Renderer renderer, float alpha)
	{
		if(renderer != null)
		{
			// Keeps the material's RGB and replaces only alpha, unlike the SpriteRenderer
			// overload.
			Color col = renderer.material.color;
			renderer.material.color = new Color(col.r, col.g, col.b, alpha);
		}
	}

	/// <summary>
	/// 配列で指定されたレンダラーのアルファを変更する
	/// </summary>
	/// <param name="rendererArray">配列レンダラー</param>
	/// <param name="alpha">アルファ</param>
	public static void SetAlpha(Renderer[] rendererArray, float alpha)
	{
		matPB.Clear();
		matPB.AddColor("_Color", new Color(1f, 1f, 1f, alpha));

		// The loop stops at the first null entry, so renderers after it keep their old alpha.
		for(int i = 0; i < rendererArray.Length && rendererArray[i] != null; i++)
		{
			Color col = rendererArray[i].material.color;
			rendererArray[i].material.color = new Color(col.r, col.g, col.b, alpha);
		}
	}

	/// <summary>
	/// リストで指定されたレンダラーのアルファを変更する
	/// </summary>
	/// <param name="rendererList">リストレンダラー</param>
	/// <param name="alpha">アルファ</param>
	public static void SetAlpha(List<Renderer> rendererList, float alpha)
	{
		matPB.Clear();
		matPB.AddColor("_Color", new Color(1f, 1f, 1f, alpha));

		for(int i = 0; i < rendererList.Count; i++)
		{
			Color col = rendererList[i].material.color;
			rendererList[i].material.color = new Color(col.r, col.g, col.b, alpha);
		}
	}

	/// <summary>
	/// レンダーブロックのアルファを変更する
	/// </summary>
	/// <param name="renderBlock"></param>
	/// <param name="alpha"></param>
	public static void SetAlpha(BattleDefine.RendererBlock renderBlock, float alpha)
	{
		matPB.Clear();
		matPB.AddColor("_Color", new Color(1f, 1f, 1f, alpha));

		// Same block rebuild as SetRenderBlock, with white as the color, so any shader values set
		// earlier on this renderer are also replaced.
		if(renderBlock.tex != null)
		{
			matPB.AddTexture("_MainTex", renderBlock.tex);
		}
		
		renderBlock.render.SetPropertyBlock(matPB);
	}

	/// <summary>
	/// サウンドの再生
	/// </summary>
	/// <param name="label">サウンドラベル</param>
	public static int PlaySound(string label)
	{
		// サウンドマネージャーにラベルを指定して再生を行う
        return DNSound.PlayWithName(label, -1, 100, false, false);
	}
    public static IEnumerator PlaySoundAsync(string label, float time, bool randomize = false)
    {
        // Same delay rule as CallMethodAsync; the sound manager's return value is discarded here,
        // whereas PlaySound returns it.
        float t = randomize ? Random.Range(0f, time) : time;

        // 指定時間待つ
        yield return new WaitForSeconds(t);

        // サウンドマネージャーにラベルを指定して再生を行う
        DNSound.PlayWithName(label, -1, 100, false, false);
    }

	/// <summary>
	/// shaderのfloat値を直接変える
	/// </summary>
	/// <param name="obj"></param>
	/// <param name="paramName"></param>
	/// <param name="alpha"></param>
	public static void SetShaderFloat(GameObject obj, string paramName, float alpha)
	{
		if(obj == null)
		{
			return;
		}

		matPB.Clear();
		// Clearing and then reading back copies the renderer's current block, so only paramName
		// changes and the other overrides survive the following SetPropertyBlock.
		obj.renderer.GetPropertyBlock(matPB);
		matPB.SetFloat(paramName, alpha);
		obj.renderer.SetPropertyBlock(matPB);
	}

	/// <summary>
	/// shaderのfloat値を取得する
	/// </summary>
	/// <param name="obj"></param>
	/// <param name="paramName"></param>
	public static float GetShaderFloat(GameObject obj, string paramName)
	{
		if(obj == null)
		{
			// A missing object reads as 0, which cannot be told apart from a stored 0.
			return 0f;
		}

		matPB.Clear();
		obj.renderer.GetPropertyBlock(matPB);
		return matPB.GetFloat(paramName);
	}

	/// <summary>
	/// shaderのテクスチャを直接変える
	/// </summary>
	public static void SetShaderTexture(GameObject obj, string paramName, Texture2D tex)
	{
		if(obj == null)
		{
			return;
		}
		
		matPB.Clear();
		// As in SetShaderFloat, reading the current block first keeps the other overrides while
		// only paramName's texture changes.
		obj.renderer.GetPropertyBlock(matPB);
		matPB.SetTexture(paramName, tex);
		obj.renderer.SetPropertyBlock(matPB);
	}
}
