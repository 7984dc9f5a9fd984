/*
 * Mesh effect that tints a Graphic's vertices. Each vertex colour is optionally turned to grey by
 * luminance, then multiplied by a tint. A Neutral force uses the serialized color, and Light or
 * Dark use the entry in Jalvabex.Consts.Color.Color32s. The force comes from SystemData, polled
 * every frame in Update, when useSystemData is on, and from the serialized mode otherwise. Every
 * setter and every detected force change calls SetVerticesDirty, so ModifyMesh rebuilds the mesh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalvabex.Consts;
using Jalvabex.Core;
using Color = UnityEngine.Color;


namespace Jalvabex.Utils {
	/// <summary>
	/// カラーの乗算処理
	/// </summary>
	/// -----------------------------------------------------------------------------------------------------------
	[ExecuteInEditMode]
	[RequireComponent(typeof(Graphic))]
	public class GraphicColorMultiplier : BaseMeshEffect {
		/// <summary>
		/// ライトカラーとダークカラーの参照テーブルを定義する
		/// </summary>
		private static readonly Dictionary<Force.ForceType, Color32> paleColor32s = new Dictionary<Force.ForceType, Color32>() {
			{ Force.ForceType.Light,	new Color32( 145, 205, 255, 255 ) },
			{ Force.ForceType.Dark,		new Color32( 255, 145, 145, 255 ) },
			{ Force.ForceType.Neutral,	new Color32( 255, 255, 255, 255 ) }
		};
		
		// --------------------------------------------------------
		// SerializeField
		//
		[SerializeField]
		private bool useSystemData = true;
		/// <summary>
		/// When on, vertices are reduced to grey before tinting, so bright textures still show the
		/// tint.
		/// </summary>
		[SerializeField]
		private bool isLuminance = false;
		/// <summary>
		/// Only consulted when useSystemData is false.
		/// </summary>
		[SerializeField]
		private Force.ForceType mode;
		/// <summary>
		/// Tint for the Neutral force only. Light and Dark use the constant table instead.
		/// </summary>
		[SerializeField]
		private Color color = Color.white;

		// --------------------------------------------------------
		private Force.ForceType force;
		/// <summary>
		/// Last force that triggered a rebuild. Update compares against it so the mesh is only
		/// dirtied when the system force actually changes.
		/// </summary>
		private Force.ForceType prevForce;

		/// <summary>
		/// System.Data.Force.UseCache を参照し、現在の表示モードを取得する
		/// GameManagerクラス を 使った 更新操作をしないとキャッシュ更新が掛かりません。
		/// </summary>
		public bool UseSystemData {
			get{ return useSystemData; }
			set {
				useSystemData = value;
				// Marking the vertices dirty makes the new source of the force apply on the next
				// mesh rebuild, not just the next force change.
				graphic.SetVerticesDirty();
			}
		}

		/// <summary>
		/// このモードは UseSystemData = false の 場合 のみ 有効 になります。
		/// </summary>
		public Force.ForceType Mode {
			get{ return mode; }
			set {
				mode = value;
				graphic.SetVerticesDirty();
			}
		}
		
		/// <summary>
		/// ライトモード/ダークモード時に、colorで色を乗算して、表示色を指定する
		/// LightMode/DarkMode は SystemModeを参照したり、任意で切り替えることができます。
		/// </summary>
		public Color Color {
			get{ return color; }
			set {
				color = value;
				graphic.SetVerticesDirty();
			}
		}
		
		/// <summary>
		/// モード色と Texture(or sprite)色 を乗算する際、
		/// Textureが明るい場合、Texture色の元のまま表示されます。
		/// この状況を打破したい場合は、このプロパティをONにします。
		/// </summary>
		public bool IsLuminance {
			get{ return isLuminance; }
			set {
				isLuminance = value;
				graphic.SetVerticesDirty();
			}
		}

		/// <summary>
		/// それぞれに輝度フィルターを掛ける
		/// </summary>
		private static Color getLuminance( Color color ) {
			// Weighted sum with the BT.601 luma weights. For example, pure red (1,0,0) becomes
			// grey 0.299. Alpha is forced to 1, so the vertex alpha is dropped when isLuminance is
			// on.
			var luminance = 0.299f * color.r + 0.587f * color.g + 0.114f * color.b;
			return new Color( luminance, luminance, luminance, 1.0f );
		}

		/// <summary>
		/// SystemData.Forceを取得
		/// </summary>
		private static Force.ForceType getForce() {
			// Reads the force with the cache turned on, then restores the previous flag so other
			// readers of SystemData are unaffected.
			var useCache = SystemData.UseCache;
			SystemData.UseCache = true;
			var value = SystemData.Force;
			SystemData.UseCache = useCache;
			return value;
		}

		// ----------------------------------------------------------------
		#region MonoBehaviour
		// --------------------------------------------------------
		protected override void OnEnable() {
			base.OnEnable();
			force = getForce();
			// A graphic already coloured with the Light or Dark constant is reset to white, so the
			// same tint is not multiplied in a second time.
			if( graphic.color == Jalvabex.Consts.Color.Color32s[ Force.ForceType.Light ] ||
				graphic.color == Jalvabex.Consts.Color.Color32s[ Force.ForceType.Dark ] )
			{ // カラーコード変更後でデザイン調整済の場合、乗算前に以前の処理を通常色に
				graphic.color = Color.white;
			}
		}

		// --------------------------------------------------------
		private void Update() {
			force = getForce();
			// The comparison only happens while useSystemData is on. A force change made while it
			// is off is picked up the next time it is turned on.
			if( this.useSystemData && force != this.prevForce ) {
				graphic.SetVerticesDirty();
				prevForce = force;
			}
		}
		#endregion
		
		// ----------------------------------------------------------------
		#region BaseMeshEffect
		// ------------------------------------------------------------
		public override void ModifyMesh( VertexHelper vertexHelper ) {
			if( !IsActive() ) {
				return;
			}
			// The mesh is read as a triangle list, modified in place, and written back after
			// clearing the original.
			var vertices = new List<UIVertex>();
			vertexHelper.GetUIVertexStream(vertices);
			this.modifyVertices( vertices );
			vertexHelper.Clear();
			vertexHelper.AddUIVertexTriangleStream( vertices );
		} // # method
		#endregion
		
		// ------------------------------------------------------------
		private void modifyVertices( List<UIVertex> verts ) {
			if( !IsActive() || verts == null || verts.Count == 0 ) {
				return;
			}
			
			for( int i = 0, iLoopLen = verts.Count; i < iLoopLen; i++ ) {
				var v 			= verts[ i ];
				// The force is chosen per vertex, but the result is the same for every vertex in
				// one pass.
				var forceType	= useSystemData ? force: mode;
				var c			= default(Color);
				if( forceType == Force.ForceType.Neutral ) {
					c = isLuminance ? getLuminance( v.color ): (Color)v.color;
					// Component-wise product. For example, white vertex (1,1,1,1) times color
					// (0.5,0.5,0.5,1) gives mid grey.
					c = c * this.color;
				} else {
					c = isLuminance ? getLuminance( v.color ): (Color)v.color;
					// Light and Dark multiply by the constant table colour. Any force type missing
					// from that dictionary throws KeyNotFoundException.
					c = c * (Color)Jalvabex.Consts.Color.Color32s[forceType];
				}
				
				v.color = c;
				// UIVertex is a struct, so the changed copy has to be written back into the list.
				verts[ i ] = v;
			}
		}
	} // # class
} // # namespace
