/*
 * Places one collectible on a map cell and applies its effect when the player reaches it.
 * Initialize picks the visual by type: recovery points get a child prefab with the base mesh
 * hidden, and other types get a billboard texture. Both kinds then register on the minimap and
 * show. EncountPlayer spawns a pickup effect, drops the item from the item manager's ObjDic and
 * applies HP changes for two of the types.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalvabex.MapBase;

namespace Jalvabex.GalacticOperations
{
	/// <summary>
	/// GOアイテム
	/// </summary>
	public class GOItem : MapItem<GOManager>
	{	
		// アイテムのタイプ
		public ItemType ItemTypeParams;

		private readonly string hpUPPrefabPath = "Prefab/QuestMap/GalacticOperations/Recover";		
		public void Initialize (GOManager mapManager, int x, int y, ItemType itemType)
		{
			base.Initialize (mapManager, x, y);

			ItemTypeParams = itemType;

			if (ItemTypeParams == ItemType.RecoverPoint) { 
				Debug.Log ("<color=lime> recover " + x + "_" + y + "</color>");
				isBillBoard = false;
				GameObject obj2 = Instantiate (Resources.Load (hpUPPrefabPath)) as GameObject;
				obj2.transform.SetParent (obj.transform);
				obj2.transform.localPosition = Vector3.zero;
				obj2.transform.localRotation = Quaternion.Euler (270f, 0f, 0f);
				transform.localPosition = new Vector3 (0, -40, 0);
				transform.localRotation = new Quaternion (0, 0, 0, 0);
				obj.GetComponent<MeshRenderer> ().enabled = false;
				Destroy (obj.GetComponent<MeshFilter> ());

			} else {
				// The texture index is the enum value minus one, e.g. Silver_Container (3) reads
				// ItemTextureArray[2], so the array must hold an entry for the highest type used.
				imageTexture = mapManager.GOItemManager.ItemTextureArray [(int)itemType - 1];
				MapUtil.SetTexture (obj.GetComponent<Renderer> (), "_MainTex", imageTexture);
				isBillBoard = true;
			}
			mapManager.GOMap.MapPieceArray [x, y].SetMiniMap (this.MapObjectParamsData, false);
			Show ();
			this.isInitialized = true;
		}

		public override void EncountPlayer ()
		{
			base.EncountPlayer ();
			mapManager.GOUiManager.GetItem ();

			var effect = Instantiate (Resources.Load ("Prefab/QuestMap/Effect/EffGetItem")) as GameObject;
			effect.transform.position = this.transform.position;
			StartCoroutine(MapUtil.AutoDestroy (effect.GetComponent<ParticleSystem> ()));

			Debug.Log ("ITEM " + ItemTypeParams);
			// Removing the point lets a later GOItemManager.Create place an item here again, since
			// Create skips only points still in ObjDic.
			mapManager.GOItemManager.ObjDic.Remove (point);
			switch (ItemTypeParams) {
			case ItemType.HpUpContainer:
				mapManager.GOPlayer.ExceedHp (mapManager.GOParams.MaxUpHpNum);
				break;
			case ItemType.RecoverPoint:
				mapManager.GOPlayer.RecoverHp (mapManager.GOParams.RecoverHpNum);
				break;
			}

		}

		public enum ItemType
		{			
			RecoverPoint 		= 1,
			Bronze_Container 	= 2,
			Silver_Container 	= 3,
			Gold_Container 		= 4,
			ComLink_Container   = 5,
			HpUpContainer       = 6,
		}
	}
}
