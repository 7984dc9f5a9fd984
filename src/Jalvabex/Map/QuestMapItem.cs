/*
 * Places a container item on a cell with a texture picked by its type, and marks it on the minimap
 * when target search is on. On pickup it starts the UI's item coroutine and a one-off particle
 * effect.
 */
using UnityEngine;
using Jalvabex.MapBase;

namespace Jalvabex.Map
{
	public class QuestMapItem : MapBase.MapItem<QuestMapManager>
	{
		public ItemType ItemTypeParams;

		public enum ItemType
		{
			Bronze_Container = 1,
			Silver_Container = 2,
			Gold_Container = 3,
		}

		public void Initialize (QuestMapManager mapManager, int x, int y, ItemType itemType)
		{
			base.Initialize (mapManager, x, y);

			ItemTypeParams = itemType;

			// The enum's numeric value is used as the array index, so Gold_Container reads element
			// 3.
			imageTexture = mapManager.QuestMapItemManager.ItemTextureArray [(int)itemType];

			MapUtil.SetTexture (obj.GetComponent<Renderer> (), "_MainTex", imageTexture);

			// The texture comes from the manager, so no dummy image is waited on.
			IsLoadDummyImage = true;

			if (mapManager.QuestMapParams.IsTargetSearch) {
				mapManager.QuestMap.GetMapPiece (point).SetMiniMap (MapObjectParamsData, false);
			}

			if (mapManager.QuestMap.MapPieceArray [x, y].IsVisible) {
				Show ();
			}

			isInitialized = true;
		}

		public override void EncountPlayer()
		{
			base.EncountPlayer ();

			StartCoroutine (mapManager.QuestMapUiManager.GetItem (this));

			var effGo = Instantiate (Resources.Load ("Prefab/QuestMap/Effect/EffGetItem")) as GameObject;
			effGo.transform.position = transform.position;

			StartCoroutine (MapUtil.AutoDestroy (effGo.GetComponent<ParticleSystem> ()));
		}
	}
}
