/*
 * Holds the paired texture and sprite frames of one animation as a ScriptableObject asset. Players
 * read the frames through getters that return new arrays, so callers cannot alter the stored ones.
 */
using UnityEngine;
using System;

namespace Jalvabex.AnimationCard
{
	/// <summary>
	/// アニメーションカードデータ
	/// </summary>
	public class AnimationCardData : ScriptableObject
	{
		[SerializeField]
		private Texture2D[] textures = new Texture2D[0];

		[SerializeField]
		private Sprite[] sprites = new Sprite[0];

		/// <summary>
		/// 配列長
		/// </summary>
		public int Size{
			get{
				int size = 0;
				// Mismatched lengths yield 0, so a player treats the asset as empty and never
				// shows a frame.
				if (textures.Length == sprites.Length) { // ここで配列長チェックします
					size = textures.Length;
				}
				return size;
			}
		}

		/// <summary>
		/// テクスチャデータ
		/// </summary>
		public Texture2D[] Textures{
			get{
				int len = textures.Length;
				Texture2D[] result = new Texture2D[len];
				Array.Copy(textures, result, len); // 配列はコピーします
				return result;
			}
		}

		/// <summary>
		/// スプライトデータ
		/// </summary>
		public Sprite[] Sprites{
			get{
				int len = sprites.Length;
				Sprite[] result = new Sprite[len];
				Array.Copy(sprites, result, len); // 配列はコピーします
				return result;
			}
		}
	}
}
