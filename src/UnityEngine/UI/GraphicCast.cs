/*
 * A Graphic that draws nothing: the mesh the base class builds is cleared straight away. It keeps
 * a Graphic's other behaviour, such as raycastTarget and its RectTransform, without any visible
 * geometry.
 */
using UnityEngine;
using UnityEngine.UI;


namespace UnityEngine.UI {
	/// <summary>
	/// GraphicCast
	/// </summary>
	/// --------------------------------------------------------------------------------------------------
	public class GraphicCast : Graphic {
		// ----------------------------------------------------------------
		/// <summary>
		/// OnPopulateMesh
		/// </summary>
		/// <param name="vh">VertexHelper</param>
		/// --------------------------------------------------------------------------------------------------
		protected override void OnPopulateMesh( VertexHelper vh ) {
			base.OnPopulateMesh( vh );
			// Clearing after the base call leaves an empty mesh, so the base fill is discarded and
			// no vertices reach the renderer.
			vh.Clear();
		} // # method
	} // # class
} // # namespace
