/*
 * Sets a Renderer's sortingOrder from a serialized value. OnEnable applies it, Update reapplies it
 * when the serialized field changes (in edit mode too), and OnDisable resets the renderer to 0.
 * The SortingOrder property writes the renderer and both fields at once.
 */
using UnityEngine;


namespace Jalvabex.Utils {
	/// <summary>
	/// SWFC2.5 Renderer SortingOrder 描画順序をスクリプトで管理できる
	/// </summary>
	/// -----------------------------------------------------------------------------------------------------------
	[RequireComponent(typeof(Renderer))]
	[ExecuteInEditMode]
	public class RendererSortingOrder : MonoBehaviour {
		// ------------------------------------------------------------
		// SerializeField
		[SerializeField]
		private int sortingOrder;
		/// <summary>
		/// Last applied value. Update compares it with sortingOrder to catch inspector edits.
		/// </summary>
		private int prevSortingOrder;

		// ------------------------------------------------------------
		// variables
		private Renderer renderer;
		
		// -----------------------------------------------------------------------------------------------------------
		public int SortingOrder {
			get {
				// Reads the renderer itself, so a sortingOrder changed elsewhere shows here until
				// Update next reapplies the field.
				return this.renderer.sortingOrder;
			}
			set {
				// The chained assignment keeps all three values equal, so Update sees no
				// difference after a set.
				this.renderer.sortingOrder = this.sortingOrder = this.prevSortingOrder = value;
			}
		}
		
		// ----------------------------------------------------------------
		#region MonoBehaviour
		// ----------------------------------------------------------------
		private void OnEnable() {
			this.renderer = GetComponent<Renderer>();
			// Caches the renderer and applies the serialized value through the property, which
			// also syncs prevSortingOrder.
			this.SortingOrder = this.sortingOrder;
		}

		// ----------------------------------------------------------------
		private void OnDisable() {
			// Disabling always restores 0, not the value the renderer had before this component
			// was enabled.
			this.renderer.sortingOrder = 0;
		}

		/// <summary>
		///	入力受付描画フレーム処理
		/// </summary>
		// ----------------------------------------------------------------
		private void Update() {
			// Only reapplies on a change, so setting renderer.sortingOrder directly sticks until
			// the field is edited.
			if( this.sortingOrder != this.prevSortingOrder ) {
				this.SortingOrder = this.sortingOrder;
			}
		}
		#endregion
	} // # class
} // namespace
