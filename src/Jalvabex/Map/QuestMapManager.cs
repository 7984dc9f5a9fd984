/*
 * Drives quest map startup as a Unity coroutine. It gathers the manager components, exposes each
 * one through both a quest-typed and a base-typed property, and initializes them in a fixed order.
 * It then polls every second until all image loads report complete, applies the map texture, sets
 * up the UI and music, and starts the UI and the player. Controller processing begins at the start
 * and ends just before play starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Jalvabex.Controllers;
using Jalvabex.MapBase;

namespace Jalvabex.Map
{
	/// <summary>
	/// RequireComponent makes Unity add the listed components to this GameObject when the manager
	/// is added.
	/// </summary>
	[RequireComponent(typeof(QuestMapItemManager))]
	[RequireComponent(typeof(QuestMapBackground))]
	[RequireComponent(typeof(QuestMapNetworkManager))]
	[RequireComponent(typeof(QuestMapBossManager))]
	[RequireComponent(typeof(QuestMapAllyManager))]
	[RequireComponent(typeof(QuestMapEnemyManager))]
	[RequireComponent(typeof(QuestMapPopupEventManager))]
	[RequireComponent(typeof(QuestMapParams))]
	public class QuestMapManager : MapBase.MapManager<QuestMapManager>
	{
		public QuestMap QuestMap { get; private set; }
		public QuestMapPlayer QuestMapPlayer { get; private set; }
		public QuestMapUiManager QuestMapUiManager { get; private set; }
		public QuestMapCamera QuestMapCamera { get; private set; }
		public QuestMapItemManager QuestMapItemManager { get; private set; }
		public QuestMapPopupEventManager QuestMapPopupEventManager { get; private set; }
		public QuestMapEnemyManager QuestMapEnemyManager { get; private set; }
		public QuestMapAllyManager QuestMapAllyManager { get; private set; }
		public QuestMapBossManager QuestMapBossManager { get; private set; }
		public QuestMapCutinManager QuestMapCutinManager { get; private set; }
		public QuestMapNetworkManager QuestMapNetworkManager { get; private set; }
		public QuestMapBackground QuestMapBackground { get; private set; }
		public QuestMapImageManager QuestMapImageManager { get; private set; }
		public QuestMapParams QuestMapParams { get; private set; }

		public enum ContainerType
		{
			Bronze,
			Silver,
			Gold,
		}

		private IEnumerator Start()
		{
			Debug.Log ("<color=lime><b>QUEST MAP MANAGER START</b></color>");

			Controller.StartProcessing ();

			// Params are initialized first and awaited, because every later manager reads
			// VariableDic.
			QuestMapParams = gameObject.GetComponent<QuestMapParams> ();
			// Each component is stored twice: the quest-typed property serves quest code and the
			// base-typed one serves shared map code.
			MapParams = QuestMapParams;
			yield return StartCoroutine (QuestMapParams.Initialize ());

			QuestMapPopupEventManager = gameObject.GetComponent<QuestMapPopupEventManager> ();
			MapPopupEventManager = QuestMapPopupEventManager;

			QuestMapImageManager = gameObject.GetComponent<QuestMapImageManager> ();
			MapImageManager = QuestMapImageManager;

			QuestMapItemManager = gameObject.GetComponent<QuestMapItemManager> ();
			MapItemManager = QuestMapItemManager;

			QuestMapAllyManager = gameObject.GetComponent<QuestMapAllyManager> ();
			MapAllyManager = QuestMapAllyManager;

			QuestMapEnemyManager = gameObject.GetComponent<QuestMapEnemyManager> ();
			MapEnemyManager = QuestMapEnemyManager;

			QuestMapBossManager = gameObject.GetComponent<QuestMapBossManager> ();
			MapBossManager = QuestMapBossManager;

			QuestMapCutinManager = gameObject.GetComponent<QuestMapCutinManager> ();
			MapCutinManager = QuestMapCutinManager;

			QuestMapNetworkManager = gameObject.GetComponent<QuestMapNetworkManager> ();
			MapNetworkManager = QuestMapNetworkManager;

			QuestMapBackground = gameObject.GetComponent<QuestMapBackground> ();
			MapBackground = QuestMapBackground;

			// The Map component is added at runtime to the Game/Map child rather than looked up.
			QuestMap = transform.FindChild("Game/Map").gameObject.AddComponent<QuestMap>();
			Map = QuestMap;
			Debug.Log ("MAP " + Map.transform.parent + "/" + Map);

			QuestMapCamera = Camera.main.GetComponent<QuestMapCamera> ();
			MapCamera = QuestMapCamera;

			QuestMapPlayer = transform.FindChild ("Game/Player").GetComponent<QuestMapPlayer> ();
			MapPlayer = QuestMapPlayer;

			QuestMapUiManager = transform.FindChild ("Canvas/Content").GetComponent<QuestMapUiManager> ();
			MapUiManager = QuestMapUiManager;

			// The network manager comes first because image loads go through MapNetworkManager.
			// QuestMap is initialized before the item, enemy and cut-in managers, which read its
			// scale and cell tables.
			QuestMapNetworkManager.Initialize (this);

			QuestMap.Initialize (this);

			QuestMapImageManager.Initialize (this);

			QuestMapCamera.Initialize (this);

			QuestMapPopupEventManager.Initialize (this);

			QuestMapItemManager.Initialize (this);

			QuestMapAllyManager.Initialize (this);

			QuestMapEnemyManager.Initialize (this);

			QuestMapBossManager.Initialize (this);

			QuestMapCutinManager.Initialize (this);

			QuestMapPlayer.Initialize (this);

			QuestMapBackground.Initialize (this);

			Debug.Log ("Load Image Start");

			// There is no timeout, so if any loader never reports complete, this loop keeps
			// polling once per second.
			while (true) {
				if (
					(
						QuestMapPlayer.IsLoadImageComplete () &&
						QuestMapEnemyManager.IsLoadImageComplete () &&
						QuestMapBossManager.IsLoadImageComplete () &&
						QuestMapAllyManager.IsLoadImageComplete () &&
						QuestMapCutinManager.IsLoadImageComplete () &&
						QuestMapBackground.IsLoadImageComplete () &&
						QuestMapPopupEventManager.IsLoadImageComplete () &&
						QuestMapImageManager.IsLoadImageComplete () && 
						QuestMap.IsLoadImageComplete ()
					)
				) 
				{
					break;
				}
				Debug.Log ("load image...");
				Debug.Log ("player " + QuestMapPlayer.IsLoadImageComplete ());
				Debug.Log ("enemy  " + QuestMapEnemyManager.IsLoadImageComplete ());
				Debug.Log ("boss  " + QuestMapBossManager.IsLoadImageComplete ());
				Debug.Log ("ally  " + QuestMapAllyManager.IsLoadImageComplete ());
				Debug.Log ("cutin  " + QuestMapCutinManager.IsLoadImageComplete ());
				Debug.Log ("map  " + QuestMap.IsLoadImageComplete ());
				Debug.Log ("image  " + QuestMapImageManager.IsLoadImageComplete ());
				Debug.Log ("background  " + QuestMapBackground.IsLoadImageComplete ());

				yield return new WaitForSeconds (1f);
			}

			// The map texture is applied only after every image check has passed.
			QuestMap.ApplyMapTexture ();

			Debug.Log ("<color=lime><b>APPLY TEXTURE OK!!!!</b></color>");

			QuestMapUiManager.Initialize (this);

			if (MapUtil.CheckKey ("music_file")) {
				MapSoundManager.Play(QuestMapParams.VariableDic ["music_file"].ToString ());
			}

			Controller.EndProcessing ();
			// The UI starts before the player, and then callback_status is reported through the
			// network manager.
			QuestMapUiManager.GameStart ();
			QuestMapPlayer.GameStart ();

			QuestMapNetworkManager.CallbackStatus (false, false, null, null, "callback_status");
		}

		private void Initialize()
		{
			
		}

		private void OnDestroy()
		{
			// Time.timeScale is global in Unity, so resetting it keeps any scale changed during
			// the map from carrying into the next scene.
			Time.timeScale = 1;
		}
	}
}
