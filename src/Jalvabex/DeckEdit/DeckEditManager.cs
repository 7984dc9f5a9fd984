/*
 * Awake publishes the scene's instance. Start finds one object of each manager type in the scene
 * and brings them up in a fixed order, between Controller.StartProcessing and
 * Controller.EndProcessing. Params is awaited first. The network, block, ability and UI managers
 * then initialize in one frame. Classify and deck wait, frame by frame, until the card manager
 * reports its cards created. GameStart runs last.
 */
using System.Collections;
using UnityEngine;
using Jalvabex.Controllers;

namespace Jalvabex.DeckEdit
{
	/// <summary>
	/// デッキ編集シーンの管理: シーン内の各マネージャーを探して保持し、初期化の順番を決めて画面を開始する。
	/// Params の初期化が終わるまで、他のマネージャーは VariableDic を読めない。
	/// </summary>
	public class DeckEditManager : MonoBehaviour
	{
		public static DeckEditManager Instance { get; private set; }

		public DeckEditParams Params { get; private set; }
		public DeckEditNetworkManager NetworkManager { get; private set; }
		public DeckEditBlockManager BlockManager { get; private set; }
		public DeckEditUiManager UiManager { get; private set; }
		public DeckEditCardManager CardManager { get; private set; }
		public DeckEditDeckManager DeckManager { get; private set; }
		public DeckEditClassifyManager ClassifyManager { get; private set; }
		public DeckEditAbilityManager AbilityManager { get; private set; }

		private void Awake()
		{
			Instance = this;
		}

		private void OnDestroy()
		{
			// If another manager's Awake has already replaced Instance, this check keeps that
			// newer one published when the old one is destroyed.
			if (Instance == this)
			{
				Instance = null;
			}
		}

		/// <summary>
		/// 開始処理。カードの生成が終わってからデッキを読み込む (デッキはシリアルでカードを引くため)。
		/// </summary>
		private IEnumerator Start()
		{
			Controller.StartProcessing();

			// FindObjectOfType gives null when no such object is in the scene, and the Initialize
			// calls below would then throw.
			Params = FindObjectOfType<DeckEditParams>();
			NetworkManager = FindObjectOfType<DeckEditNetworkManager>();
			BlockManager = FindObjectOfType<DeckEditBlockManager>();
			UiManager = FindObjectOfType<DeckEditUiManager>();
			CardManager = FindObjectOfType<DeckEditCardManager>();
			DeckManager = FindObjectOfType<DeckEditDeckManager>();
			ClassifyManager = FindObjectOfType<DeckEditClassifyManager>();
			AbilityManager = FindObjectOfType<DeckEditAbilityManager>();

			yield return StartCoroutine(Params.Initialize());

			NetworkManager.Initialize();
			BlockManager.Initialize();
			AbilityManager.Initialize();
			UiManager.Initialize();
			UiManager.Ready();

			CardManager.Initialize();
			// Polls once per frame. If IsCreateCard never turns true, EndProcessing and GameStart
			// are never reached.
			while (!CardManager.IsCreateCard)
			{
				yield return null;
			}

			ClassifyManager.Initialize();
			DeckManager.Initialize();

			Controller.EndProcessing();
			UiManager.GameStart();
		}
	}
}
