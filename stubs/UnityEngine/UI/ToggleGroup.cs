// Engine stand-in: UnityEngine.UI.ToggleGroup. At most one member is on; with allowSwitchOff off, one stays on.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[DisallowMultipleComponent]
	public class ToggleGroup : UIBehaviour
	{
		[SerializeField]
		private bool m_AllowSwitchOff;

		[System.NonSerialized]
		private readonly List<Toggle> m_Toggles = new List<Toggle>();

		public bool allowSwitchOff
		{
			get { return m_AllowSwitchOff; }
			set { m_AllowSwitchOff = value; }
		}

		/// <summary>Turns every other member off (the toggle joins the group first if it has not yet).</summary>
		public void NotifyToggleOn(Toggle toggle)
		{
			RegisterToggle(toggle);
			foreach (var other in m_Toggles.ToList())
			{
				if (other == toggle)
				{
					continue;
				}
				other.isOn = false;
			}
		}

		public void UnregisterToggle(Toggle toggle)
		{
			m_Toggles.Remove(toggle);
		}

		public void RegisterToggle(Toggle toggle)
		{
			if (!m_Toggles.Contains(toggle))
			{
				m_Toggles.Add(toggle);
			}
		}

		public bool AnyTogglesOn()
		{
			return m_Toggles.Find(x => x.isOn) != null;
		}

		public IEnumerable<Toggle> ActiveToggles()
		{
			return m_Toggles.Where(x => x.isOn);
		}

		public void SetAllTogglesOff()
		{
			bool oldAllowSwitchOff = m_AllowSwitchOff;
			m_AllowSwitchOff = true;
			foreach (var toggle in m_Toggles.ToList())
			{
				toggle.isOn = false;
			}
			m_AllowSwitchOff = oldAllowSwitchOff;
		}
	}
}
