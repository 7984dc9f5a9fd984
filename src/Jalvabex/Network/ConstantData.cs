/*
 * Stores three serialized string arrays as a ScriptableObject asset and exposes each one as a
 * single joined string. Fqdn, Sfqdn and Dir return the same values as their Amw counterparts.
 */
using UnityEngine;
using System.Text;
using Jalvabex.Core;

namespace Jalvabex.Network
{
	public class ConstantData : ScriptableObject {
		[SerializeField] string[] afd = new string[]{ };
		[SerializeField] string[] asd = new string[]{ };
		[SerializeField] string[] @add = new string[]{ };

		/// <summary>
		/// Joins the parts in order with no separator. A null or empty array gives an empty string,
		/// and the string is rebuilt on every property read.
		/// </summary>
		string a2s(string[] parts) {
			if (parts != null) {
				var builder = new StringBuilder();
				for (int i = 0, l = parts.Length; i < l; i++) {
					builder.Append(parts[i]);
				}
				return builder.ToString();
			} else {
				return string.Empty;
			}
		}
		public string AmwFqdn { get { return a2s(afd); } }
		public string AmwSfqdn { get { return a2s(asd); } }
		public string AmwDir { get { return a2s(@add); } }

		public string Fqdn { get { return AmwFqdn; } }
		public string Sfqdn { get { return AmwSfqdn; } }
		public string Dir { get { return AmwDir; } }
	}
}
