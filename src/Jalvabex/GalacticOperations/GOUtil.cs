/*
 * Subclasses MapUtil without adding or overriding any member.
 */
using UnityEngine;
using Jalvabex.Core;
using Jalvabex.MapBase;

namespace Jalvabex.GalacticOperations {
	public class GOUtil : MapUtil  {
		public GOUtil()
		{
		}
	}
}
