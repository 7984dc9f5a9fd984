/*
 * Tints the Graphic on this object with the Consts.Color.Color32s entry for its force, also in
 * edit mode; each instance joins a static list in Awake and leaves it in OnDestroy, so SetForceAll
 * can recolor all of them.
 */
using System.Collections.Generic;
using Jalvabex.Consts;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvabex.Utils
{
	[ExecuteInEditMode]
	[RequireComponent (typeof (Graphic))]
	public class GraphicColor : MonoBehaviour
	{
		#region members: SerializeField

		[SerializeField]
		private	Force.ForceType	force = Jalvabex.Consts.Force.ForceType.Light;

		#endregion
	
		#region members: private

		private Graphic graphic;

		#endregion
		
		#region members: private property

		private static List<GraphicColor> graphicColors = new List<GraphicColor>();

		#endregion
	
		#region members: public property

		public Force.ForceType Force {
			get { return this.force; }
			set {
				this.force    = value;
				this.graphic.color = Consts.Color.Color32s[this.force];
			}
		}

		#endregion
	
		public static void SetForceAll (Force.ForceType force)
		{
			// Disabled instances are recolored too, since only OnDestroy removes them from the
			// list.
			foreach (GraphicColor graphic in graphicColors) {
				graphic.Force = force;
			}
		}

		private void Awake ()
		{
			this.graphic = GetComponent<Graphic> ();
			graphicColors.Add (this);
		}
		
		private void OnEnable ()
		{
			Force = force;
		}

		private void OnDestroy ()
		{
			graphicColors.Remove (this);
		}
	}
}
