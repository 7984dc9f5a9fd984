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
	}
}
