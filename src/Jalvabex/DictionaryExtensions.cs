/*
 * Two IDictionary helpers: a key check that also rejects null values, and an add-or-replace.
 */
using System.Collections.Generic;

namespace Jalvabex
{
	/// <summary>
	/// Dictionaryの拡張
	/// </summary>
	public static class DictionaryExtensions
	{
		/// <summary>
		/// キーがあり、その値がnullでないか
		/// </summary>
		public static bool ContainsKeyAndValueIsNotNull<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
		{
			return dictionary.ContainsKey(key) && dictionary[key] != null;
		}

		/// <summary>
		/// キーがあれば値を置き換え、なければ追加する
		/// </summary>
		public static void AddOrSetValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
		{
			// The indexer setter adds or replaces, so unlike Add it never throws on an existing
			// key.
			dictionary[key] = value;
		}
	}
}
