/*
 * Asset created from the JALVABEX menu that stores string variables and object references as
 * arrays of key and value pairs.
 */
using System;
using UnityEngine;

namespace Jalvabex.Tween {
	[CreateAssetMenu(fileName = "TweenDebugData", menuName = "JALVABEX/TweenDebugData", order = 100)]
	public class TweenDebugData : ScriptableObject {
		[SerializeField]
		StringAndStringPair[] variables = new StringAndStringPair[0];

		[SerializeField]
		StringAndObjectPair[] textures = new StringAndObjectPair[0];

		[Serializable]
		class KeyAndValuePairBase<TKey, TValue> {
			/// <summary>
			/// Both fields are public so the serializer stores them, and they start at default
			/// values.
			/// </summary>
			public TKey Key = default(TKey);
			public TValue Value = default(TValue);

			public KeyAndValuePairBase() {
				Key = default(TKey);
				Value = default(TValue);
			}

			public KeyAndValuePairBase(TKey key, TValue value) {
				Key = key;
				Value = value;
			}
		}

		/// <summary>
		/// Closed non-generic subclasses give the serializer concrete element types for the arrays.
		/// </summary>
		[Serializable]
		class StringAndStringPair : KeyAndValuePairBase<string, string> {
		}

		[Serializable]
		class StringAndObjectPair : KeyAndValuePairBase<string, UnityEngine.Object> {
		}
	}
}
