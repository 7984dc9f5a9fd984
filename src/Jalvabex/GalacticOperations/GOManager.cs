/*
 * Boots the GO map scene as one coroutine. It fetches the sibling and child components, registers
 * them with the MapManager base and initializes them in a fixed order. It then waits for image
 * loading before applying textures and starting the game. GOParams is initialized first because
 * the map, the items and the music lookup all read its VariableDic. Controller processing is
 * started at the beginning and ended only once textures are applied and the UI is initialized;
 * network game start follows the UI start, and the player starts last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

using Jalvabex.MapBase;
using Jalvabex.Controllers;

namespace Jalvabex.GalacticOperations
{	
	/// <summary>
	/// GOのマップシステムを管理するクラス
	/// </summary>
	[RequireComponent(typeof(GOTurnManager))]
	[RequireComponent(typeof(GONetworkManager))]
	[RequireComponent(typeof(GOBackground))]
	[RequireComponent(typeof(GOCardManager))]
	[RequireComponent(typeof(GOItemManager))]
	[RequireComponent(typeof(GOParams))]
	[RequireComponent(typeof(GOEnemyManager))]
	[RequireComponent(typeof(GOTraderManager))]
	public class GOManager : MapManager<GOManager>
	{
		public GOMap GOMap { get; private set; }
		public GOPlayer GOPlayer { get; private set; }
		public GOUiManager GOUiManager { get; private set; }
		public GOCamera GOCamera { get; private set; }
		public GOItemManager GOItemManager { get; private set;}
		public GOCardManager GOCardManager { get; private set; } 
		public GOTraderManager GOTraderManager { get; private set; } 
		public GOEnemyManager GOEnemyManager { get; private set; }
		public GONetworkManager GONetworkManager { get; private set; }
		public GOBackground GOBackground { get; private set; }
		public GOParams GOParams { get; private set; }
		public GOTurnManager GOTurnManager { get; private set; }

		public enum ContainerType 
		{ 
			Bronze,	
			Silver,
			Gold 
		}

		private IEnumerator Start()
		{
			Debug.Log ("<color=lime><b>GO MAP MANAGER START</b></color>");
			Controller.StartProcessing ();
			{
				GOParams = base.gameObject.GetComponent<GOParams> ();
				MapParams = GOParams;				
			}
			yield return StartCoroutine (GOParams.Initialize ());
			{
				GOItemManager = base.gameObject.GetComponent<GOItemManager> ();
				MapItemManager = GOItemManager;				
			}
			{
				GOEnemyManager = base.gameObject.GetComponent<GOEnemyManager> ();
				MapEnemyManager = GOEnemyManager;				
			}
			{
				GOTraderManager = base.gameObject.GetComponent<GOTraderManager> ();			
			}
			{
				GONetworkManager = base.gameObject.GetComponent<GONetworkManager> ();
				MapNetworkManager = GONetworkManager;
				
			}
			{
				GOBackground = base.gameObject.GetComponent<GOBackground> ();
			MapNetworkManager = GONetworkManager;				
			}

			{
				GOMap = base.transform.FindChild("Game/Map").gameObject.AddComponent<GOMap>();
				Map = GOMap;
				Debug.Log ("MAP " + Map.transform.parent + "/" + Map);
			}
			{
				// GOCamera must be fetched before GOMap.Initialize runs, since that call positions
				// GOCamera.MiniMapTarget.
				GOCamera = Camera.main.GetComponent<GOCamera> ();
				MapCamera = GOCamera;				
			}
			{
				GOPlayer = base.transform.FindChild("Game/Player").GetComponent<GOPlayer> ();
				MapPlayer = GOPlayer;				
			}
			{
				GOUiManager = base.transform.FindChild ("Canvas/Content").GetComponent<GOUiManager> ();
				MapUiManager = GOUiManager;
			}
			{				
				GOTurnManager = base.gameObject.GetComponent<GOTurnManager> ();
			}
			{				
				GOCardManager = base.gameObject.GetComponent<GOCardManager>();			
			}

			// Order matters here: GOMap.Initialize builds MapPieceDic and MapPieceArray, which
			// GOItemManager.Initialize indexes when placing items, so the map must come before the
			// item manager.
			GONetworkManager.Initialize (this);
			GOUiManager.Ready (this);
			GOMap.Initialize (this);
			GOCamera.Initialize (this);
			GOItemManager.Initialize (this);
			GOEnemyManager.Initialize (this);
			GOTraderManager.Initialize (this);
			GOPlayer.Initialize (this);
			GOBackground.Initialize (this);
			GOTurnManager.Initialize (this);
			GOCardManager.Initialize (this);

			if (GOPlayer.isGameOver) {
				Debug.Log ("GAME OVER");
			}

			Debug.Log ("Load Image Start");
			// Polls once a second, with no timeout, until the player, enemies, background and map
			// all report their images loaded; ApplyMapTexture below relies on that.
			while (true) {
				if (GOPlayer.IsLoadImage && GOEnemyManager.IsLoadImageComplete() && GOBackground.IsLoadImageComplete() && GOMap.IsLoadImageComplete()) 
					break;
				Debug.Log ("load image...");
				Debug.Log ("player " + GOPlayer.IsLoadImage);
				Debug.Log ("enemy  " + GOEnemyManager.IsLoadImageComplete());
				Debug.Log ("map  " + GOMap.IsLoadImageComplete());
				Debug.Log ("background  " + GOBackground.IsLoadImageComplete());
				yield return new WaitForSeconds (1f);
			}
			GOMap.ApplyMapTexture ();
			Debug.Log ("<color=lime><b>APPLY TEXTURE OK!!!!</b></color>");

			GOUiManager.Initialize (this);
			Controller.EndProcessing ();

			// Game start at first, we do play music and initialize UI.
			// After that, loading server data.
			if (GOParams.VariableDic.Contains ("music_file")) {
				MapSoundManager.Play (GOParams.VariableDic ["music_file"].ToString ());
			}
			GOUiManager.GameStart ();

			yield return StartCoroutine(GONetworkManager.GameStart());
			// If the first network start leaves GOParams.isGameStart false, it is run one more
			// time before the player starts, whatever that second result is.
			if (!GOParams.isGameStart) {
				yield return StartCoroutine(GONetworkManager.GameStart());
			}
			GOPlayer.GameStart ();
		}

		void OnDestroy()
		{
			// Resets the global time scale so any slowdown or pause set during the map does not
			// outlive this object.
			Time.timeScale = 1f;
		}
	}
}
