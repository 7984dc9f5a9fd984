using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvabex.MapBase
{
	/// <summary>
	/// Helpers shared by every map: reads of the current map's scene JSON ("variable" and
	/// "image", handed over by MapParams.Initialize), renderer material settings, and
	/// coroutines that wait for an animation, a time or a particle effect.
	/// </summary>
	public class MapUtil
	{
		/// <summary>
		/// A tile position on the map grid (x across, y down).
		/// </summary>
		[Serializable]
		public struct Point
		{
			public int x;
			public int y;

			public Point(int x, int y)
			{
				this.x = x;
				this.y = y;
			}

			public static Point operator +(Point a, Point b)
			{
				return new Point(a.x + b.x, a.y + b.y);
			}

			public static Point operator -(Point a, Point b)
			{
				return new Point(a.x - b.x, a.y - b.y);
			}

			public static bool operator ==(Point a, Point b)
			{
				return a.x == b.x && a.y == b.y;
			}

			public static bool operator !=(Point a, Point b)
			{
				return !(a == b);
			}

			/// <summary>
			/// Both coordinates made positive.
			/// </summary>
			public static Point Abs(Point p)
			{
				return new Point(Math.Abs(p.x), Math.Abs(p.y));
			}

			public override bool Equals(object obj)
			{
				return obj is Point && this == (Point)obj;
			}

			public override int GetHashCode()
			{
				return (x * 397) ^ y;
			}

			public override string ToString()
			{
				return "(" + x + ", " + y + ")";
			}
		}

		// 現在のマップのJSON ("variable" と "image")
		public static IDictionary VariableDic;
		public static IDictionary ImageDic;

		/// <summary>
		/// The key is in the map's variables (its value may be empty).
		/// </summary>
		public static bool CheckKey(string key)
		{
			return CheckKeyInDictionary(key, VariableDic);
		}

		/// <summary>
		/// The key is in the map's variables with a value that is not empty.
		/// </summary>
		public static bool CheckKeyNotEmpty(string key)
		{
			return CheckKey(key) && VariableDic[key] != null && !VariableDic[key].ToString().Equals(string.Empty);
		}

		/// <summary>
		/// The key is in the map's images.
		/// </summary>
		public static bool CheckImageKey(string key)
		{
			return CheckKeyInDictionary(key, ImageDic);
		}

		public static bool CheckKeyInDictionary(string key, IDictionary dic)
		{
			return dic != null && key != null && dic.Contains(key);
		}

		/// <summary>
		/// The map variable as a flag: "1" (or true) is on; anything else, or no key, is off.
		/// </summary>
		public static bool GetKey(string key)
		{
			return GetKeyInDictionary(key, VariableDic);
		}

		/// <summary>
		/// A flag of a reply: "1" (or true) is on; anything else, or no key, is off.
		/// </summary>
		public static bool GetKeyInDictionary(string key, IDictionary dic)
		{
			return CheckKeyInDictionary(key, dic) && IsOn(dic[key]);
		}

		public static bool GetBoolInDictionary(string key, IDictionary dic)
		{
			return GetKeyInDictionary(key, dic);
		}

		/// <summary>
		/// Sets the flag from the map variable; with no key the value stays.
		/// </summary>
		public static void SetParams(ref bool value, string key)
		{
			if (CheckKey(key))
			{
				value = IsOn(VariableDic[key]);
			}
		}

		/// <summary>
		/// Sets the flag from the map variable; with no key it is defaultValue.
		/// </summary>
		public static void SetParams(out bool value, string key, bool defaultValue = false)
		{
			value = defaultValue;
			SetParams(ref value, key);
		}

		/// <summary>
		/// Sets the number from the map variable; with no key or an empty value it stays.
		/// </summary>
		public static void SetIntParams(ref int value, string key)
		{
			if (CheckKeyNotEmpty(key))
			{
				value = Convert.ToInt32(VariableDic[key].ToString());
			}
		}

		/// <summary>
		/// Sets the number from the map variable; with no key or an empty value it stays.
		/// </summary>
		public static void SetFloatParams(ref float value, string key)
		{
			if (CheckKeyNotEmpty(key))
			{
				value = (float)Convert.ToDouble(VariableDic[key].ToString());
			}
		}

		/// <summary>
		/// Sets the number from the map variable; with no key or an empty value it is defaultValue.
		/// </summary>
		public static void SetFloatParams(out float value, string key, float defaultValue = 0f)
		{
			value = defaultValue;
			SetFloatParams(ref value, key);
		}

		/// <summary>
		/// Shows the map variable named by key; when there is no such key, the text is shown as given.
		/// </summary>
		public static void SetStringParams(ref Text text, string key)
		{
			if (text == null)
			{
				return;
			}
			text.text = CheckKey(key) && VariableDic[key] != null ? VariableDic[key].ToString() : key;
		}

		public static void SetTexture(Renderer renderer, string name, Texture texture)
		{
			renderer.material.SetTexture(name, texture);
		}

		public static void SetColor(Renderer renderer, Color color)
		{
			renderer.material.color = color;
		}

		public static void SetFloat(Renderer renderer, string name, float value)
		{
			renderer.material.SetFloat(name, value);
		}

		/// <summary>
		/// Plays the state and calls onEnd when it has played to normalizedTime (1 is its end).
		/// </summary>
		public static IEnumerator WaitAnimation(Animator animator, string stateName, Action onEnd, float normalizedTime = 1f)
		{
			animator.Play(stateName, 0, 0f);
			// 再生の反映を1フレーム待つ
			yield return null;
			while (animator != null)
			{
				var info = animator.GetCurrentAnimatorStateInfo(0);
				if (!info.IsName(stateName) || info.normalizedTime >= normalizedTime)
				{
					break;
				}
				yield return null;
			}
			if (onEnd != null)
			{
				onEnd();
			}
		}

		/// <summary>
		/// Calls method after the given seconds.
		/// </summary>
		public static IEnumerator WaitMethod(float seconds, Action method)
		{
			yield return new WaitForSeconds(seconds);
			if (method != null)
			{
				method();
			}
		}

		/// <summary>
		/// Destroys the effect's object once the effect is over.
		/// </summary>
		public static IEnumerator AutoDestroy(ParticleSystem particle)
		{
			if (particle == null)
			{
				yield break;
			}
			while (particle != null && particle.IsAlive())
			{
				yield return null;
			}
			if (particle != null)
			{
				UnityEngine.Object.Destroy(particle.gameObject);
			}
		}

		private static bool IsOn(object value)
		{
			if (value == null)
			{
				return false;
			}
			if (value is bool)
			{
				return (bool)value;
			}
			var text = value.ToString();
			return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
		}
	}
}
