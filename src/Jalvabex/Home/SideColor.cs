/*
 * Tints an Image, or failing that the Renderer's material, with a light or dark color chosen by a
 * static side that every instance shares. Each instance compares that side with the last one it
 * applied in Update and recolors on a change.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalvabex.Core;

namespace Jalvabex.Home {
	public class SideColor : MonoBehaviour {
		public enum SideType : int {
			Light = 0,
			Dark,
		}

		private SideType prevSide;
		private Image image;

		private Material material;

		private static SideType side = SideType.Light;
		public static SideType Side {
			get {
				return side;
			}
			set {
				side = value;
			}
		}

		void Awake() {
			image = GetComponent<Image>();
			material = gameObject.GetComponent<Renderer>() != null
				? gameObject.GetComponent<Renderer>().material
				: null;
		}
		
		void OnEnable () {

		}

		void Start() {
			changeColor();
		}

		void Update () {
			if (prevSide != SideColor.side) {
				changeColor();
				prevSide = SideColor.side;
			}
		}

		private void changeColor() {
			Color color = new Color();
			if (side == SideType.Light) {
				color = SWFCCommon.Colors.LIGHT_SIDE;
			} else if (side == SideType.Dark) {
				color = SWFCCommon.Colors.DARK_SIDE;
			}

			if (image != null) {
				// The Image takes precedence over the material; alpha is kept, so only the hue
				// changes.
				image.color = new Color(color.r, color.g, color.b, image.color.a);
			} else if (material != null) {
				material.color = new Color(color.r, color.g, color.b, material.color.a);
			}
		}
	}
}
