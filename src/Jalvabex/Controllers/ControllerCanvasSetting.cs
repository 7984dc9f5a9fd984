/*
 * Keeps the Canvas on this object at a fixed sorting order picked by the layer that its
 * ControllerLayer reports. The order is applied on enable and again every frame, in the editor
 * too.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalvabex.Controllers
{
	[RequireComponent(typeof(Canvas), typeof(ControllerLayer))]
	[DisallowMultipleComponent]
	[ExecuteInEditMode]
	public class ControllerCanvasSetting : MonoBehaviour
	{
		/// <summary>
		/// A higher sorting order draws in front, so Root is above every other listed layer and
		/// ContentOverlay is below them. A layer missing from this table leaves the canvas order as
		/// it is.
		/// </summary>
		private static readonly Dictionary<LayerType, int> layerSortingOrders = new Dictionary<LayerType, int>()
        {
			{ LayerType.ContentOverlay, 22670 },
			{ LayerType.Menus, 22680 },
			{ LayerType.Chat, 22690 },
			{ LayerType.HeaderAndFooter, 22700 },
			{ LayerType.DialogBottom, 22730 },
			{ LayerType.DialogTop, 22740 },
			{ LayerType.DebugMenu, 22745 },
			{ LayerType.Express, 22750 },
			{ LayerType.Root, 22760 }
		};

		private int prevOrder;
		private Canvas canvas;
		private ControllerLayer controllerLayer;

		private void handle()
		{
			// A nested canvas ignores its own sortingOrder unless overrideSorting is on, so it is
			// turned on here. Root canvases are left unchanged.
			if (!canvas.isRootCanvas && !canvas.overrideSorting)
			{
				canvas.overrideSorting = true;
			}
			if (layerSortingOrders.ContainsKey(controllerLayer.Layer) && canvas.sortingOrder != layerSortingOrders[controllerLayer.Layer])
			{
				canvas.sortingOrder = prevOrder = layerSortingOrders[controllerLayer.Layer];
			}
		}

		private void OnEnable()
		{
			prevOrder = 0;
			canvas = GetComponent<Canvas>();
			controllerLayer = GetComponent<ControllerLayer>();
			handle();
		}

		private void Update()
		{
			handle();
		}
	}
}
