/*
 * Sets the image under key as _MainTex on one material slot, chosen by materialIndex. Animation
 * card data, and renderers with fewer than two materials, fall back to the base property-block
 * path with a warning. An index past the last slot only warns. The edit goes through the
 * renderer's instanced materials, which OnDestroy destroys.
 */
using UnityEngine;

namespace Jalvabex.Tween.MeshRendererAction {
	[TweenDocument]
	public class TweenMeshRendererAction_SetTextureToSpecifiedMaterial : TweenMeshRendererAction_SetTexture {
		[SerializeField]
		protected int materialIndex;

		Material[] materials;

		public int MaterialIndex {
			get { return Mathf.Max(0, materialIndex); }
			set { materialIndex = Mathf.Max(0, value); }
		}

		public override void Invoke() {
			System.Type type = null;
			Object targetResource = indexable ? manager.GetTexture(string.Format("{0}[{1}]", key, index.ToString()), out type) : manager.GetTexture(key, out type);

			if (type == typeof(AnimationCard.AnimationCardData)) {
				// The base repeats the lookup and attaches the animation card player component.
				base.Invoke();
				Debug.LogWarning("The value type (AnimationCard) is not supported in TweenMeshRendererAction_SetTextureToSpecifiedMaterial.");
			} else {
				if (cachedMainComponent.sharedMaterials.Length < 2) {
					base.Invoke();
					Debug.LogWarning("Material size is less than 2.");
				} else if (materialIndex >= cachedMainComponent.sharedMaterials.Length) {
					Debug.LogWarning("The material index is greater than material size.");
				} else {
					// Renderer.materials hands back per-renderer copies, so shared material assets
					// stay untouched.
					materials = cachedMainComponent.materials;
					if (materials[materialIndex] != null) {
						materials[materialIndex].SetTexture("_MainTex", targetResource as Texture2D);
					} else {
						Debug.LogWarning("Material is none or missing.");
					}
					cachedMainComponent.materials = materials;
				}
			}
		}

		protected override void OnDestroy() {
			if (materials != null) {
				for (int i = 0; i < materials.Length; ++i) {
					if (materials[i] != null) {
						Destroy(materials[i]);
					}
				}
			}
			base.OnDestroy();
		}
	}
}
