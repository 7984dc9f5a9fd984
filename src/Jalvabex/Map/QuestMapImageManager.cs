/*
 * Preloads enemy and boss insignia textures through the network manager. It reports completion
 * once every requested key has had its load callback, whether the load succeeded or failed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Jalvabex.MapBase;

namespace Jalvabex.Map
{
	public class QuestMapImageManager : MapBase.MapImageManager<QuestMapManager>
	{
		Dictionary<string, bool> imageLoadList;

		public override void Initialize (QuestMapManager questMapManager)
		{
			base.Initialize (questMapManager);

			imageLoadList = new Dictionary<string, bool> ();

			var variableDic = mapManager.QuestMapParams.VariableDic;
			// Both counts default to 10 and can be overridden from the table. A count of 3 loads
			// indexes 0 to 2, and a count of zero or less loads none.
			var enemy_insignia_num = 10;
			var boss_insignia_num = 10;
			if (MapUtil.CheckKey ("enemy_insignia_num")) {
				enemy_insignia_num = Convert.ToInt32 (variableDic ["enemy_insignia_num"]);
			}
			if (MapUtil.CheckKey ("boss_insignia_num")) {
				boss_insignia_num = Convert.ToInt32 (variableDic ["boss_insignia_num"]);
			}

			for (var i = 0; i < enemy_insignia_num; i++) {
				var key = "ene_insignia_img[" + i + "]";
				// Each key is added before its load starts, because the callback writes the flag
				// by key and a later Add of an existing key would throw.
				imageLoadList.Add (key, false);
				LoadImage (key);
			}

			imageLoadList.Add ("boss_insignia_img", false);
			LoadImage ("boss_insignia_img");

			for (var i = 0; i < boss_insignia_num; i++) {
				var key = "boss_insignia_img[" + i + "]";
				imageLoadList.Add (key, false);
				LoadImage (key);
			}
		}

		public override bool IsLoadImageComplete ()
		{
			var result = true;

			foreach(KeyValuePair<string, bool> keyValue in imageLoadList)
			{
				if (keyValue.Value == false) {
					return false;
				}
			}

			return result;
		}

		protected void LoadImage (string key)
		{
			StartCoroutine (mapManager.MapNetworkManager.LoadImage (key, (Texture2D tex) => {
				
				if (tex != null) {
					Debug.Log("TEXTURE LOAD SUCCESS key: " + key);
				} else {
					Debug.Log("TEXTURE LOAD FAILED key: " + key);
				}
				
				imageLoadList [key] = true;
				
				return;
			}));
		}
	}
}
