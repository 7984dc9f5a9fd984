/*
 * Mesh effect for a Text component that adds a drop shadow and a ring of outline copies behind the
 * glyphs. modifyVertices first writes a uv1 value for each vertex from its quad's uv0. applyEffect
 * then duplicates a block of vertices, moving the untouched originals to the end of the list and
 * putting the offset, recoloured copies in their place. Because the shadow pass runs first and
 * each outline pass copies the block appended by the pass before it, the original glyphs always
 * end up last and are drawn on top.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Jalvabex.Utils {
	/// <summary>
	/// TextGradienct
	/// </summary>
	/// -----------------------------------------------------------------------------------------------------------
	[ExecuteInEditMode]
	[DisallowMultipleComponent]
	[RequireComponent(typeof(Text))]
	[AddComponentMenu("SWFC/UI/Text Gradient")]
	public class TextGradient : BaseMeshEffect {
		// ------------------------------------------------------------
		// SerializeField
		
		// shadow
		[SerializeField]
		private bool useShadow			= true;
		[SerializeField]
		private bool shadowUseTextAlpha	= true;
		[SerializeField]
		private Color shadowColor		= Color.black;
		[SerializeField]
		private Vector2 shadowDistance	= new Vector2(5f, -5f);
		
		// outline
		[SerializeField]
		private bool useOutline			= true;
		[SerializeField]
		private bool outlineUseTextColor	= true;
		[SerializeField]
		private Color outlineColor		= Color.white;
		[SerializeField]
		private float outlineSize		= 1.0f;
		[SerializeField] [Range( 0.0f, 1.0f )]
		private float outlineQuality	= 0.25f;

		// ------------------------------------------------------------
		// variables
		private Text text;

		// -----------------------------------------------------------------------------------------------------------
		// helper for GraphicOutline
		private void applyEffect( List <UIVertex> verts, Color color, bool? onlyAlpha, int start, int end, float x, float y ) {
			
			// Reserves room for a doubled list up front, so the appends in the loop do not trigger
			// repeated growth.
			var nLength = verts.Count * 2;
			if( verts.Capacity < nLength ) {
				verts.Capacity = nLength;
			}
			
			// The end index is fixed by the caller, so the vertices appended by this loop are not
			// processed again in the same pass.
			for( int i = start; i < end; i++ ) {
				var v			= verts[ i ];
				verts.Add( v );
				v.position		= new Vector3( v.position.x + x, v.position.y + y, v.position.z );
				var newColor	= color;
				// Null uses the flat effect colour. True multiplies only its alpha by the vertex
				// alpha, and false multiplies the whole colour by the vertex colour.
				if( onlyAlpha.HasValue ) {
					if( onlyAlpha.Value ) {
						// For example, a black shadow with alpha 1 under text with alpha 0.5 gets
						// alpha 0.5.
						newColor.a *= ((Color)verts[i].color).a;
					} else {
						newColor	*= verts[i].color;
					}
				}
				v.color			= newColor;
				// Effect copies get uv1 of zero, while the appended originals keep the uv1 set in
				// modifyVertices.
				v.uv1			= new Vector2( 0f, 0f );
				verts[i]		= v;
			}
		}
		
		// ----------------------------------------------------------------
		#region BaseMeshEffect
		// ------------------------------------------------------------
		public override void ModifyMesh( VertexHelper vertexHelper ) {
			if (!IsActive()) {
				return;
			}
			var vertices = new List<UIVertex>();
			// The mesh is read as a triangle list of 6 vertices per glyph quad and replaced with
			// the enlarged list.
			vertexHelper.GetUIVertexStream(vertices);
			modifyVertices(vertices);
			vertexHelper.Clear();
			vertexHelper.AddUIVertexTriangleStream(vertices);
		} // # method

		// ------------------------------------------------------------
		protected override void OnEnable() {
			base.OnEnable();
			text = GetComponent<Text>();
		}
		#endregion
		
		// ------------------------------------------------------------
		private void modifyVertices( List<UIVertex> verts ) {
			
			// The effect only runs on whole quads. A vertex count that is not a multiple of 6
			// leaves the mesh unchanged.
			if( !IsActive() ||
				verts == null ||
				verts.Count == 0 ||
				verts.Count % 6 != 0 )
			{
				return;
			}
			
			for( int i = 0; i < verts.Count; i++ ) {
				UIVertex v			= verts[ i ];
				// Index of the first vertex of this vertex's 6-vertex quad. For example, vertex 8
				// gives 6.
				int unitIndex		= ( i / 6 ) * 6;
				// Checks whether uv0.x differs between the quad's first two vertices. The result
				// selects which uv0 axis feeds uv1.
				bool usingYDirection= ( verts[unitIndex + 1].uv0.x - verts[unitIndex].uv0.x ) != 0f;
				// Every vertex of a quad gets the same uv1, taken from the quad's vertices 0 and
				// 3. It is either their uv0.y values, or their negated uv0.x values.
				v.uv1				= usingYDirection ? new Vector2( verts[unitIndex].uv0.y, verts[unitIndex + 3].uv0.y ): new Vector2( -verts[unitIndex].uv0.x, -verts[unitIndex + 3].uv0.x );
				verts[ i ]			= v;
			}
			
			int start	= 0;
			int end		= 0;
			
			if( useShadow ) {
				start	= 0;
				// After the shadow pass, end marks the original count N. The outline passes start
				// from there, where the moved originals now sit.
				end		= verts.Count;
				// The shadow copies all N vertices, so the list grows to 2N.
				applyEffect(
					verts,
					shadowColor,
					shadowUseTextAlpha ? (bool?)true: null,
					start,
					verts.Count,
					shadowDistance.x,
					shadowDistance.y
				);
			}

			if( useOutline ) {
				// The angle step is 360/(16×quality). For example, the default quality 0.25 gives
				// 90° steps and 4 copies, and 1.0 gives 22.5° steps and 16 copies. A quality of 0
				// gives an infinite step, so only one copy is made, at 0°.
				for( float r = 0.0f; r < 360.0f; r += 360.0f / ( 16.0f * outlineQuality ) ) {
					// Each pass takes the block appended by the previous pass, which holds the
					// untouched originals. Offsets therefore do not accumulate. With shadow and 4
					// outline copies, N vertices grow to 6N.
					start	= end;
					end		= verts.Count;
					applyEffect(
						verts,
						outlineColor,
						outlineUseTextColor ? (bool?)false: null,
						start,
						verts.Count,
						outlineSize * Mathf.Cos( r * Mathf.Deg2Rad ),
						outlineSize * Mathf.Sin( r * Mathf.Deg2Rad )
					);
				}
			}
		}
	} // class
} // namespace
