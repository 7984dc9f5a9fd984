/*
 * Nests LabelAttribute, a Unity PropertyAttribute carrying no data of its own.
 */
using UnityEngine;

namespace Contra
{
	public class SoundSelector
	{
		public class LabelAttribute : PropertyAttribute{}
	}
}
