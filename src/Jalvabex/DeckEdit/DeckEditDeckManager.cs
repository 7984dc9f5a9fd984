/*
 * Manages the deck-edit slot list, in which each slot holds at most one card and is addressed by a
 * 1-based index. It loads and saves the main deck and the support deck through the shared network
 * manager. Each request's success callback passes the server's key/value reply to LoadProcess,
 * LoadSupportDeckProcess or SaveProcess, and each retry callback re-issues the same request. A
 * load clears the blocks, places cards, optionally rebuilds every card's flags, resets the
 * classify filters and then recalculates totals. Calc handles attack, defence, cost and stack
 * count, and CalcRaceStrength handles per-race sums and ability levels. Both calculations hand the
 * new and previous values to the UI and keep the new value for the next call.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Jalvabex.Core;
using Jalvabex.Controllers;
using Jalvabex.Localizations;

namespace Jalvabex.DeckEdit {
	/// <summary>
	/// デッキ編集管理スクリプト
	/// </summary>
	public class DeckEditDeckManager : MonoBehaviour {

		/// <summary>デッキ編集デッキリスト</summary>
		[SerializeField]
		List<DeckEditDeck> EditDeckList;

		/// <summary>デッキカード数</summary>
		readonly int DeckCardNum = 18;

		/// <summary>応援デッキカード数</summary>
		public readonly int SupportDeckCardNum = 7;

		/// <summary>攻めポインタ</summary>
		Vector2 StartVertex = new Vector2 (0, 0);

		/// <summary>守りポインタ</summary>
		Vector2 EndVertex = new Vector2 (6, 3);

		/// <summary>以前のデッキ編集パラメータ</summary>
		DeckParams oldParams;

		/// <summary>以前の能力コスト</summary>
		int oldAbilityCost = 0;


		/// <summary>
		/// デッキ編集デッキパラメータ
		/// </summary>
		public struct DeckParams {
			/// <summary>総攻撃</summary>
			public int Atk;

			/// <summary>総守備</summary>
			public int Def;

			/// <summary>総コスト</summary>
			public int Cost;

			/// <summary>スタック総数</summary>
			public int StackNum;

			/// <summary>
			/// デッキ編集デッキパラメータ生成
			/// </summary>
			/// <param name="atk">総攻撃</param>
			/// <param name="def">総守備</param>
			/// <param name="cost">総コスト</param>
			/// <param name="stackNum">スタック総数</param>
			public DeckParams (int atk = 0, int def = 0, int cost = 0, int stackNum = 0) {
				Atk = atk;
				Def = def;
				Cost = cost;
				StackNum = stackNum;
			}
		}


		/// <summary>
		/// デッキ編集能力パラメータ
		/// </summary>
		[Serializable]
		public struct AbilityParams {
			/// <summary>カード</summary>
			public DeckEditCard Card;

			/// <summary>条件Lv</summary>
			public int	Lv;

			/// <summary>勢力の値</summary>
			public float[] RaceSumValue;

			/// <summary>必要カードリスト</summary>
			public List<DeckEditCard> NeedCards;

			/// <summary>MAX演出フラグ</summary>
			public bool IsLvMaxAnimation;


			/// <summary>
			/// デッキ編集能力パラメータ生成
			/// </summary>
			/// <param name="card">カード</param>
			/// <param name="lv">条件レベル</param>
			/// <param name="raceSumValue">勢力の値</param>
			/// <param name="needCards">必要カードリスト</param>
			public AbilityParams (DeckEditCard card, int lv, float[] raceSumValue, List<DeckEditCard> needCards) {
				// RaceSumValue keeps the array reference it is given, so in CalcRaceStrength every
				// entry shares one array with Params.RaceSumValue. The max-level animation flag
				// always starts false.
				Card = card;
				Lv = lv;
				RaceSumValue = raceSumValue;
				NeedCards = needCards;
				IsLvMaxAnimation = false;
			}
		}


		/// <summary>
		/// ParamsName indexes its name array by this enum's integer value, so Auto through Temp6
		/// map by position to the template names sent to the server; reordering members changes the
		/// request.
		/// </summary>
		public enum LoadPattern : int {
			Auto,	/// <summary>AUTO</summary>
			Temp1,	/// <summary>デッキ一時記憶１</summary>
			Temp2,	/// <summary>デッキ一時記憶２</summary>
			Temp3,	/// <summary>デッキ一時記憶３</summary>
			Temp4,	/// <summary>デッキ一時記憶４</summary>
			Temp5,	/// <summary>デッキ一時記憶５</summary>
			Temp6,	/// <summary>デッキ一時記憶６</summary>
			Copy,	/// <summary>デッキ編集</summary>
			Clear,	/// <summary>クリア</summary>
		}


		/// <summary>
		/// Treats the scene's VariableDic as a non-copy load, so all card flags are reset and any
		/// support and restrict entries in that dictionary are applied.
		/// </summary>
		public void Initialize () {
			LoadProcess (DeckEditManager.Instance.Params.VariableDic, false);

		}

		/// <summary>
		/// Each placed card's image is taken from the block chosen by the card's size and the
		/// slot's SrcBlockIndex; empty slots are skipped.
		/// </summary>
		void LoadImage () {
			int index = 0;
			foreach (DeckEditDeck pair in EditDeckList) {
				DeckEditCard card = pair.EditCard;
				index++;
				if (card == null) {
					continue;
				}

				card.LoadImage (DeckEditManager.Instance.BlockManager.GetBlock (card.Size, pair.SrcBlockIndex));
			}
		}

		/// <summary>
		/// カードが配置されているかチェック
		/// </summary>
		/// <returns>The application bool.</returns>
		/// <param name="card">Card.</param>
		public bool IsCardPlaced (DeckEditCard card) {

			// Matches by reference, so this is true only if some slot holds this exact card
			// instance.
			DeckEditDeck pair = EditDeckList.Find(c => c.EditCard == card);
			return pair != null ? true : false;
		}

		/// <summary>
		/// カードが配置されているかチェック
		/// </summary>
		public void CheckCardPlaced () {
			// The index is incremented before use, so inside the loop it equals the 1-based slot
			// number used by GetDeckBlock and GetBlock.
			int index = 0;
			foreach (DeckEditDeck pair in EditDeckList) {

				DeckEditCard card = pair.EditCard;
				index++;

				if (card == null) {
					continue;
				}

				// Non-stack cards are marked with their first placed block; stack cards are also
				// marked once the number on the field reaches the number owned.
				if (card.CardTypeData != DeckEditCardManager.CardType.Stack) {
					card.SetPlacedCard (DeckEditManager.Instance.BlockManager.GetPlacedBlock (card)[0]);
				}

				if (card.StackInFieldNum >= card.StackHaveNum) {
					card.SetPlacedCard (DeckEditManager.Instance.BlockManager.GetBlock (card.Size, index));
				}

			}
		}

		/// <summary>
		/// デッキブロックを返す
		/// </summary>
		public DeckEditDeck GetDeckBlock (int index) {
			// The index is 1-based: slot 1 is EditDeckList[0]. Index 0 or an index above the list
			// count throws ArgumentOutOfRangeException.
			return EditDeckList [index - 1];
		}

		/// <summary>
		/// カードのセット
		/// </summary>
		public void SetSrcBlockIndex (DeckEditCard card, DeckEditBlock block, int index) {
			// A card can cover several slots. The offsets for its size are added to the anchor
			// block's index, and every covered slot records the same source index. For example,
			// offsets {0, 1} with block.Index 3 would update slots 3 and 4.
			int[] incrementalRows = DeckEditManager.Instance.BlockManager.VehicleBlockIncrementalDic [card.Size];
			for (int i = 0; i < incrementalRows.Length; i++) {
				GetDeckBlock (block.Index + incrementalRows [i]).SrcBlockIndex = index;
			}
			
		}

		/// <summary>
		/// デッキバイナリ―読み込み
		/// </summary>
		public void Load (LoadPattern pattern, bool isCopy, int toDeckNo) {

			// The first callback retries with the same arguments. The second callback passes the
			// reply and the copy flag to LoadProcess.
			Dictionary<string, string> dict = GetLoadPostParams (pattern, toDeckNo, isCopy);

			DeckEditManager.Instance.NetworkManager.Request (
				"load_deck",
				DeckEditManager.Instance.NetworkManager.GetUrl ("deck_field_load_template"),
				() => {
					Load (pattern, isCopy, toDeckNo);
				},
				wwwDic => {
					DeckEditManager.Instance.DeckManager.LoadProcess (wwwDic, isCopy);
				},
				dict
			);
		}

		/// <summary>
		/// デッキバイナリ―保存
		/// </summary>
		public void Save () {

			// Building the parameters also stores the edit string in SystemData before the request
			// is sent.
			Dictionary<string, string> dict = GetSavePostParams ();

			DeckEditManager.Instance.NetworkManager.Request (
				"save_deck",
				DeckEditManager.Instance.NetworkManager.GetUrl ("deck_field_save_template"),
				() => { Save (); },
				wwwDic => {
					DeckEditManager.Instance.DeckManager.SaveProcess (wwwDic);
				},
				dict
			);
		}

		/// <summary>
		/// 応援デッキバイナリ―読み込み
		/// </summary>
		public void LoadSupportDeck (LoadPattern pattern, bool isCopy, int toDeckNo) {

			// Same flow as Load, but it uses the support template and the reply goes to
			// LoadSupportDeckProcess.
			Dictionary<string, string> dict = GetLoadPostParams (pattern, toDeckNo, isCopy);

			DeckEditManager.Instance.NetworkManager.Request (
				"load_support_deck",
				DeckEditManager.Instance.NetworkManager.GetUrl ("deck_field_load_support_template"),
				() => { LoadSupportDeck (pattern, isCopy, toDeckNo); },
				wwwDic => {
					DeckEditManager.Instance.DeckManager.LoadSupportDeckProcess (wwwDic, isCopy);
				},
				dict
			);
		}

		/// <summary>
		/// 応援デッキバイナリ―保存
		/// </summary>
		public void SaveSupport () {

			Dictionary<string, string> dict = GetSaveSupportDeckPostParams ();

			DeckEditManager.Instance.NetworkManager.Request (
				"save_support_deck",
				DeckEditManager.Instance.NetworkManager.GetUrl ("deck_field_save_support_template"),
				() => { SaveSupport (); },
				wwwDic => {
					// Passing true makes SaveProcess skip the assignment-info refresh after a
					// support-deck save.
					DeckEditManager.Instance.DeckManager.SaveProcess (wwwDic, true);
				},
				dict
			);
		}


		/// <summary>
		/// デッキバイナリ―加工
		/// </summary>
		/// <param name="dictionary">バイナリー情報</param>
		public void LoadProcess (IDictionary dictionary, bool isCopy) {

			// ブロックリセット
			DeckEditManager.Instance.BlockManager.Clear ();

			// Server keys take the form "deck{slot}_{type}", for example "deck3_stack". For each
			// slot, all three type names are checked.
			string[] cardTypeString = new string[] {"card", "stack", "vehicle"};

			/// デッキ
			for (int index = 1; index <= DeckCardNum; index ++) {
				for (int k = 0; k < cardTypeString.Length; k ++) {
					if (!dictionary.Contains ("deck" + index + "_" + cardTypeString [k])) continue;

					string serial = dictionary ["deck" + index + "_" + cardTypeString [k]].ToString ();	// シリアル取得
					// The indexer throws KeyNotFoundException for an unknown serial, unlike the
					// TryGetValue lookups used below for support and restrict entries.
					DeckEditCard card = DeckEditManager.Instance.CardManager.CardSerialDic [serial];	// デッキエディットカード取得
					DeckEditDeck editDeck = GetDeckBlock (index);	// デッキブロック取得
					DeckEditBlock block = DeckEditManager.Instance.BlockManager.GetBlock (card.Size, index);	// ブロック取得

					if (dictionary.Contains ("deck" + index + "_stack_num")) {
						// スタック数
						int stackNum = Convert.ToInt32 (dictionary ["deck" + index + "_stack_num"].ToString ());
						DeckEditUiCard uiCard = DeckEditManager.Instance.UiManager.GetDeckEditUiCard (card.CardTypeData);
						uiCard.StackIntValue = stackNum;
					}

					block.SetCardProcess (card);
					editDeck.SetCard (card);

					if (block != null) {
						card.LoadImage (block);
					}
				}
			}

			// Only a non-copy load resets every card's placed, support and restrict state and then
			// re-applies the support and restrict entries from the reply. A copy keeps the current
			// flags.
			if (!isCopy) {
				foreach (KeyValuePair<string, DeckEditCard> pair in DeckEditManager.Instance.CardManager.CardSerialDic) {
					pair.Value.SetPlacedCard (false);
					pair.Value.SetSupportCard (false);
					pair.Value.SetPlacementRestrict (false);
					pair.Value.SetBitFlag (DeckEditCard.BitFlag.InDeck, false);
					pair.Value.SetBitFlag (DeckEditCard.BitFlag.Support, false);
					pair.Value.SetBitFlag (DeckEditCard.BitFlag.PlacementRestrict, false);

					/// パイロットカード化を戻す
					if (pair.Value.CheckBitFlag (DeckEditCard.BitFlag.Pilot) && pair.Value.CardTypeData != DeckEditCardManager.CardType.Vehicle) {
						pair.Value.SetPilotCard ();
					}
				}

				// Support keys are 1-based, "support1" to "support{SupportDeckSlotNum}". Missing
				// keys and unknown serials are skipped.
				for (int index = 0; index < DeckEditManager.Instance.Params.SupportDeckSlotNum; index ++) {
					if (!dictionary.Contains ("support" + (index + 1))) continue;

					string serial = dictionary ["support" + (index + 1)].ToString ();

					DeckEditCard card = null;
					if (DeckEditManager.Instance.CardManager.CardSerialDic.TryGetValue (serial, out card)) {
						Debug.LogError ("SUPPORT cARD" + card);
						card.SetSupportCard (true);
						card.SetBitFlag (DeckEditCard.BitFlag.Support, true);
					}
				}

				// Restrict keys are read from "restrict1" up to the number of known cards. Gaps
				// are allowed because each key is checked separately.
				for (int index = 0; index < DeckEditManager.Instance.CardManager.CardSerialDic.Count; index ++) {
					if (!dictionary.Contains ("restrict" + (index + 1))) continue;

					string serial = dictionary ["restrict" + (index + 1)].ToString ();

					DeckEditCard card = null;
					if (DeckEditManager.Instance.CardManager.CardSerialDic.TryGetValue (serial, out card)) {
						card.SetPlacementRestrict (true);
						card.SetBitFlag (DeckEditCard.BitFlag.PlacementRestrict, true);
					}
				}
			}


			// Resetting the race and filter toggles and re-running classification makes the card
			// list reflect the flags just set.
			DeckEditManager.Instance.ClassifyManager.SetRaceTypeToggle (0xffffff, true);
			DeckEditManager.Instance.ClassifyManager.SetFilterTypeToggle (DeckEditClassifyManager.FilterType.All);
			DeckEditManager.Instance.ClassifyManager.Execute ();

			// デッキステータス算出
			Calc ();
		}

		/// <summary>
		/// 応援デッキバイナリ―加工
		/// </summary>
		/// <param name="dictionary">バイナリー情報</param>
		public void LoadSupportDeckProcess (IDictionary dictionary, bool isCopy) {

			// ブロックリセット
			DeckEditManager.Instance.BlockManager.Clear ();

			/// デッキ
			for (int index = 1; index <= SupportDeckCardNum; index ++) {
				// The support deck reuses the same slot list, limited to slots 1 to
				// SupportDeckCardNum, with blocks of the support size.
				if (!dictionary.Contains ("support" + index)) continue;
					
				string serial = dictionary ["support" + index].ToString ();	// シリアル取得
				DeckEditCard card = DeckEditManager.Instance.CardManager.CardSerialDic [serial];	// デッキエディットカード取得
				DeckEditDeck editDeck = GetDeckBlock (index);	// デッキブロック取得
				DeckEditBlock block = DeckEditManager.Instance.BlockManager.GetBlock (DeckEditCard.CardSize._Support, index);	// ブロック取得

				block.SetCardProcess (card);
				editDeck.SetCard (card);

				if (block != null) {
					card.LoadImage (block);
				}

			}

			if (!isCopy) {
				foreach (KeyValuePair<string, DeckEditCard> pair in DeckEditManager.Instance.CardManager.CardSerialDic) {
					pair.Value.SetPlacedCard (false);
					pair.Value.SetSupportCard (false);
					pair.Value.SetPlacementRestrict (false);
					pair.Value.SetBitFlag (DeckEditCard.BitFlag.InDeck, false);
					pair.Value.SetBitFlag (DeckEditCard.BitFlag.Support, false);
					pair.Value.SetBitFlag (DeckEditCard.BitFlag.PlacementRestrict, false);

					/// パイロットカード化を戻す
					if (pair.Value.CheckBitFlag (DeckEditCard.BitFlag.Pilot) && pair.Value.CardTypeData != DeckEditCardManager.CardType.Vehicle) {
						pair.Value.SetPilotCard ();
					}
				}

				string[] cardTypeString = new string[] {"card", "stack", "vehicle"};

				// On this screen, main-deck entries only mark cards as in the deck; no blocks are
				// placed for them.
				for (int index = 1; index <= DeckCardNum; index ++) {
					for (int k = 0; k < cardTypeString.Length; k ++) {
						if (!dictionary.Contains ("deck" + index + "_" + cardTypeString [k])) continue;

						string serial = dictionary ["deck" + index + "_" + cardTypeString [k]].ToString ();

						DeckEditCard card = null;
						if (DeckEditManager.Instance.CardManager.CardSerialDic.TryGetValue (serial, out card)) {
							Debug.LogError ("DECK cARD" + card);
							card.SetDeckCard (true);
							card.SetBitFlag (DeckEditCard.BitFlag.InDeck, true);
						}
					}
				}

				for (int index = 0; index < DeckEditManager.Instance.CardManager.CardSerialDic.Count; index ++) {
					if (!dictionary.Contains ("restrict" + (index + 1))) continue;

					string serial = dictionary ["restrict" + (index + 1)].ToString ();

					DeckEditCard card = null;
					if (DeckEditManager.Instance.CardManager.CardSerialDic.TryGetValue (serial, out card)) {
						card.SetPlacementRestrict (true);
						card.SetBitFlag (DeckEditCard.BitFlag.PlacementRestrict, true);
					}
				}
			}


			// The card-type toggle is switched to Character before filtering. Support totals then
			// come from CalcRaceStrength instead of Calc.
			DeckEditManager.Instance.ClassifyManager.SetCardTypeToggle (DeckEditCardManager.CardType.Character);
			DeckEditManager.Instance.ClassifyManager.SetRaceTypeToggle (0xffffff, true);
			DeckEditManager.Instance.ClassifyManager.SetFilterTypeToggle (DeckEditClassifyManager.FilterType.All);
			DeckEditManager.Instance.ClassifyManager.Execute ();

			CalcRaceStrength ();
		}

		/// <summary>
		/// 保存完了
		/// </summary>
		/// <param name="dictionary">Dictionary.</param>
		public void SaveProcess (Dictionary<string, string> dictionary, bool isSupportDeck = false) {

			Debug.Log ("SAVE PROCESS");
			string error = string.Empty;
			// A reply without "error_message" counts as success, and the error stays empty.
			if (dictionary.ContainsKey ("error_message")) {
				error = dictionary ["error_message"];
			}

			// When "reload_flag" is "1", an error dialog is shown whose callback loads the Opening
			// scene. The method returns without showing the save-complete message.
			if (dictionary.ContainsKey ("reload_flag") && dictionary ["reload_flag"].Equals ("1")) {

				IDictionary eventStringsDic = DeckEditManager.Instance.Params.VariableDic;

				DeckEditManager.Instance.UiManager.Error (() => Controller.LoadScene("Opening"),
					DeckEditUtil.CheckKey("ui_ok") ? eventStringsDic ["ui_ok"].ToString() : LocalizationManager.Instance.GetValue ("UNITY_CLIENT_TITLE", false, "Undefined"),
					LocalizationManager.Instance.GetValue ("UNITY_CLIENT_ERROR", false, "Undefined"),
					dictionary.ContainsKey ("reload_text") ? dictionary ["reload_text"] : LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_UNKNOWN", false, "Undefined"));

				return;
			}

			// Assignment info is refreshed only after an error-free main-deck save.
			if (error.Equals (string.Empty) && !isSupportDeck) {
				DeckEditManager.Instance.Params.UpdateAssignmentInfo ();
				DeckEditManager.Instance.UiManager.UpdateAssignmentInfo ();
				DeckEditManager.Instance.UiManager.UpdateAssignmentDialog ();
				DeckEditManager.Instance.UiManager.UpdateAssimentToggleInfo ();
			}
			// The error text is URL-unescaped before display; on success it is empty.
			DeckEditManager.Instance.UiManager.ShowSaveComplete (Uri.UnescapeDataString (error));
		}

		/// <summary>
		/// デッキ読み込み用Postパラメータ取得
		/// </summary>
		/// <param name="index">Index.</param>
		public Dictionary<string, string> GetLoadPostParams (LoadPattern pattern, int deckNo, bool isCopy) {

			Dictionary<string, string> postParams = new Dictionary<string, string> ();
			postParams.Add ("load_deck_template", pattern.ParamsName ());
			postParams.Add ("from_deck_no", DeckEditManager.Instance.Params.DeckNo.ToString()); 
			postParams.Add ("to_deck_no", deckNo.ToString()); 
			// "1" is sent only when copying from a non-Auto pattern. For example, Temp2 with
			// isCopy true sends "1", while Auto with isCopy true sends "0".
			postParams.Add ("is_copy", isCopy && pattern != LoadPattern.Auto ? "1" : "0");

			Debug.Log ("LOAD DECK " + pattern.ParamsName());

			return postParams;
		}

		/// <summary>
		/// デッキ保存用Postパラメータ取得
		/// </summary>
		/// <returns>The save post.</returns>
		public Dictionary<string, string> GetSavePostParams () {

			Dictionary<string, string> postParams = new Dictionary<string, string> ();

			string editJsonString = string.Empty;
			postParams.Add ("deck_no", DeckEditManager.Instance.Params.DeckNo.ToString());
			 
			// Each of the three assignment toggles sends its stored value when on and "0" when
			// off.
			if (DeckEditManager.Instance.UiManager.AssimentToggles [0]) {
				postParams.Add ("offence", DeckEditManager.Instance.Params.AssignmentInfoTemp [0].ToString ()); 
			} else {
				postParams.Add ("offence", "0");
			}

			if (DeckEditManager.Instance.UiManager.AssimentToggles [1]) {
				postParams.Add ("defense", DeckEditManager.Instance.Params.AssignmentInfoTemp [1].ToString ()); 
			} else {
				postParams.Add ("defense", "0");
			}

			if (DeckEditManager.Instance.UiManager.AssimentToggles [2]) {
				postParams.Add ("training", DeckEditManager.Instance.Params.AssignmentInfoTemp [2].ToString ()); 
			} else {
				postParams.Add ("training", "0");
			}

			// Only occupied slots produce keys, so the Contains checks in LoadProcess skip empty
			// slots on reload.
			for (int index = 1; index <= DeckCardNum; index ++) {
				DeckEditDeck pair = GetDeckBlock (index);
				if (pair.EditCard == null) continue;

				string typeName = pair.EditCard.CardTypeData.ParamsName ();

				// The type name comes from the card-type enum's position. A stack card in slot 4
				// produces "deck4_stack" plus "deck4_stack_num".
				postParams.Add ("deck" + index + "_" + typeName, pair.EditCard.Serial);
				// The string is built as key=value pairs joined by "&", for example
				// "deck4_stack=S&deck4_stack_num=12&reload_flag=1".
				editJsonString += "deck" + index + "_" + typeName + "=" + pair.EditCard.Serial + "&";

				if (pair.EditCard.CardTypeData == DeckEditCardManager.CardType.Stack) {
					string stackNum = DeckEditManager.Instance.BlockManager.GetBlock (pair.EditCard.Size, index).StackNum.ToString ();
					postParams.Add ("deck" + index + "_stack_num", stackNum);
					editJsonString += "deck" + index + "_stack_num=" + stackNum + "&";
				}
			}

			editJsonString += "reload_flag=1";

			SystemData.SetDeckEdit (editJsonString);

			return postParams;
		}

		/// <summary>
		/// 応援デッキ保存用Postパラメータ取得
		/// </summary>
		/// <returns>The save post.</returns>
		public Dictionary<string, string> GetSaveSupportDeckPostParams () {

			// Sends the same deck number and assignment fields as GetSavePostParams, but the cards
			// go out as "support{slot}" for slots 1 to SupportDeckCardNum, and nothing is stored
			// in SystemData.
			Dictionary<string, string> postParams = new Dictionary<string, string> ();

			string editJsonString = string.Empty;

			postParams.Add ("deck_no", DeckEditManager.Instance.Params.DeckNo.ToString());

			if (DeckEditManager.Instance.UiManager.AssimentToggles [0]) {
				postParams.Add ("offence", DeckEditManager.Instance.Params.AssignmentInfoTemp [0].ToString ()); 
			} else {
				postParams.Add ("offence", "0");
			}

			if (DeckEditManager.Instance.UiManager.AssimentToggles [1]) {
				postParams.Add ("defense", DeckEditManager.Instance.Params.AssignmentInfoTemp [1].ToString ()); 
			} else {
				postParams.Add ("defense", "0");
			}

			if (DeckEditManager.Instance.UiManager.AssimentToggles [2]) {
				postParams.Add ("training", DeckEditManager.Instance.Params.AssignmentInfoTemp [2].ToString ()); 
			} else {
				postParams.Add ("training", "0");
			}

			for (int index = 1; index <= SupportDeckCardNum; index ++) {
				DeckEditDeck pair = GetDeckBlock (index);
				if (pair.EditCard == null) continue;

				postParams.Add ("support" + index, pair.EditCard.Serial);
			}


			return postParams;
		}

		/// <summary>
		/// デッキ編集値の算出
		/// </summary>
		public void Calc () {

			Debug.Log ("<color=lime>CALC DECK</color>");

			// Totals are rebuilt from zero on each call.
			DeckParams params_ = new DeckParams ();
			int stackNum = 0;	// デッキ内のスタック数

			for (int index = 1; index <= DeckCardNum; index ++) {
				
				// カードがあるかチェック
				DeckEditCard card = GetDeckBlock (index).EditCard;
				if (card == null)
					continue;

				
				// Non-stack cards count once at their own Cost. Stack cards multiply Atk and Def
				// by the block's StackNum and take their cost from CalcStackCost. For example, Atk
				// 5 stacked 12 adds 60 attack and a cost of 3.
				int num = 1;	// スタック数
				if (card.CardTypeData == DeckEditCardManager.CardType.Stack) {
					num = DeckEditManager.Instance.BlockManager.GetBlock (card.Size, index).StackNum;
					stackNum += num;
					params_.Cost += CalcStackCost (num);
				} else {
					params_.Cost += card.Cost;
				}

				params_.Atk += card.Atk * num;
				params_.Def += card.Def * num;
			}

			params_.StackNum = stackNum;

			// UI反映
			DeckEditManager.Instance.UiManager.UpdateDeckParams (params_, oldParams);

			oldParams = params_;
		}

		/// <summary>
		/// スタックコスト計算
		/// </summary>
		/// <returns>The stack cost.</returns>
		/// <param name="stackNum">Stack number.</param>
		public int CalcStackCost (int stackNum) {
			// Any count up to 10, including zero or negative, costs 1. Each unit above 10 adds the
			// current step, and the step grows by one after each multiple of 5. So 11 to 15 add 1
			// each (15 costs 6), 16 to 20 add 2 each (20 costs 16), and 12 costs 3.
			int cost = 1;

			if (stackNum <= 10) {
				return cost;
			}

			int num = 1;
			for (int i = 10 + 1; i <= stackNum; i ++) {
				cost += num;

				if (i % 5 == 0) {
					num ++;
				}
			}

			return cost;
		}

		/// <summary>
		/// スタックカード能力値計算
		/// </summary>
		/// <returns>The stack acc.</returns>
		/// <param name="baseAcc">Base acc.</param>
		/// <param name="stackNum">Stack number.</param>
		public int CalcStackAcc (int baseAcc, int stackNum) {
			// Adds 2 per unit above 10 and subtracts 2 per unit below it. For example, base 30
			// gives 34 at 12 and 26 at 8.
			int acc = baseAcc + 2 * (stackNum - 10);
			return acc;
		}


		/// <summary>
		/// 勢力の値計算
		/// </summary>
		public void CalcRaceStrength () {

			Debug.Log ("<color=lime>CALC RACE STRENGTH</color>");

			// Sums the Cost of every card in the support slots.
			int revaluationCost = 0;	// 再評価コスト

			// Indexed by race bit number. A race number at or beyond maxRaceBit is logged and
			// ignored.
			float[] raceSumValue = new float[DeckEditManager.Instance.Params.maxRaceBit];	// 各勢力の値

			// 再評価用サポートカードリスト
			List<DeckEditCard> supportList = new List<DeckEditCard> ();

			for (int index = 1; index <= SupportDeckCardNum; index ++) {

				// カードがあるかチェック
				DeckEditCard card = GetDeckBlock (index).EditCard;
				if (card == null) {
					continue;
				}

				List<int> raceBits = DeckEditUtil.GetRaceBitNum(card.RaceData);

				foreach (int race in raceBits) {
					if (raceSumValue.Length <= race) {
						Debug.LogWarning ("race is invalid! race : " + race);
						continue;
					} else {
						// A card in several races adds its KindValue to each of them.
						raceSumValue[race] += card.KindValue;
					}
				}

				// 再評価コスト算出
				revaluationCost += card.Cost;

				// 能力カードならリストに保存
				if (card.IsAbilityCard ()) {
					supportList.Add (card);
				}

			}

			// 能力の値取得
			Dictionary<int, AbilityParams> dict = new Dictionary<int, AbilityParams> ();

			foreach (DeckEditCard card in supportList) {
				int level = 0;

				List<int> raceBits = DeckEditUtil.GetRaceBitNum (card.AbilityRaceData);

				// Maps each valid ability race to i + 1 for the last threshold i that its race sum
				// reaches, or 0 if it reaches none. For example, thresholds {10, 20, 30} with a
				// sum of 25 give 2.
				Dictionary<int, int> loop = new Dictionary <int, int>();
				foreach (int race in raceBits) {
					for (int i = 0; i < card.AbilityThresholds.Length; i ++) {
						if (raceSumValue.Length <= race) {
							Debug.LogWarning ("race is invalid! race : " + race);
							continue;
						} else {
							if (!loop.ContainsKey (race)) {
								loop.Add (race, 0);
							}


							// 閾値を超えていればlevel を 格納する
							if (card.AbilityThresholds [i] <= raceSumValue [race]) {

								// Lv　を取得したら ループの値に格納する
								loop [race] = i + 1;
							
							} else {
								
								Debug.Log ("racesumvalue is not enough thresholds : " + card.AbilityThresholds [i] + ", race : " + raceSumValue [race]);
								continue;
							}


						}
					}
				}
				// アビリティの活性の最大値を取得できる容量に
				level = card.AbilityThresholds.Length;

				// 格納できていなければ アビリティLv ０ にする
				if (loop.Count == 0) {
					// With no valid race, or no thresholds, no race is recorded and the level is
					// 0.
					level = 0;
				}

				foreach (KeyValuePair<int, int> pair in loop) {

					// 複数の勢力閾値を満たしている場合、
					// 最小値を採用する
					if (pair.Value < level) {
						level = pair.Value;
					}
				}

				// サポートカードなら進化レベルを採用する
				if (card.CheckBitFlag (DeckEditCard.BitFlag.SupportCard)) {
					// Support-flagged cards ignore thresholds and use EvoLvl + 1; for example,
					// EvoLvl 2 gives level 3.
					level = card.EvoLvl + 1;
				}

				// アビリティID入れる前から入っていたらスルー
				bool isInIt = false;
				bool isInUpdate = false;

				// Cards sharing an AbilityId keep the first entry unless a later card has a
				// strictly higher level. On a tie, the earlier card stays.
				if (dict.ContainsKey (card.AbilityId)) {
					isInIt = true;

					// 現状の能力Lvよりも高い場合は上書き
					if (dict [card.AbilityId].Lv < level) {
						isInUpdate = true;
					}
				}

				if (isInIt == false) {
					AbilityParams abilityParams = new AbilityParams (card, level, raceSumValue, GetAbilityUseCardList (card));
					dict.Add (card.AbilityId, abilityParams);

					
				}

				if (isInUpdate) {
					AbilityParams abilityParams = new AbilityParams (card, level, raceSumValue, GetAbilityUseCardList (card));
					dict [card.AbilityId] = abilityParams;
					
				}

			}

			DeckEditManager.Instance.Params.RaceSumValue = raceSumValue;

			// The per-ability levels and needed-card lists go to the ability manager, and race
			// sums and cost go to the UI with the previous cost for comparison.
			DeckEditManager.Instance.AbilityManager.UpdateList (dict);

			DeckEditManager.Instance.UiManager.UpdateSupportDeckParams (raceSumValue,revaluationCost,oldAbilityCost);


			oldAbilityCost = revaluationCost;
		}

		/// <summary>
		/// 指定能力カードの必要カードリスト取得
		/// </summary>
		/// <returns>The ability use card list.</returns>
		/// <param name="abilityCard">Ability card.</param>
		public List<DeckEditCard> GetAbilityUseCardList (DeckEditCard abilityCard) {
			// The ability card itself is always first. A support-flagged card returns only itself.
			List<DeckEditCard> list = new List<DeckEditCard> ();
			list.Add (abilityCard);

			// サポートカードなら除外
			if (abilityCard.CheckBitFlag (DeckEditCard.BitFlag.SupportCard)) {
				return list;
			}

			for (int index = 1; index <= SupportDeckCardNum; index ++) {

				// カードがあるかチェック
				DeckEditCard card = GetDeckBlock (index).EditCard;
				if (card == null) {
					continue;
				}
					
				// 自分は除外
				if (abilityCard.Serial == card.Serial) {
					continue;
				}

				// 勢力に含まれるかリストに追加
				if (!DeckEditUtil.IsContainRace (abilityCard.AbilityRaceData, card.RaceData)) {
					continue;
				}

				list.Add (card);
			}

			return list;
		}

		/// <summary>
		/// デッキ内に配置されているカードの枚数取得
		/// </summary>
		/// <returns>The card count.</returns>
		public int GetCardCount () {
			// Counts every occupied slot in EditDeckList, not just the first DeckCardNum.
			int cnt = 0;

			foreach (DeckEditDeck pair in EditDeckList) {

				if (pair.EditCard == null) {
					continue;
				}
				cnt ++;

			}

			return cnt;
		}


		/// <summary>
		/// デッキ内に同一カードが存在しているかチェック
		/// </summary>
		/// <returns><c>true</c>, if same card was existed, <c>false</c> otherwise.</returns>
		public bool IsExistSameCard () {
			// Compares CardId, not Serial, so two cards with different serials but the same CardId
			// count as duplicates. It returns on the first repeat.
			List<long> list = new List<long> ();

			foreach (DeckEditDeck pair in EditDeckList) {

				if (pair.EditCard == null) {
					continue;
				}

				if (list.Contains(pair.EditCard.CardId)) {
					return true;
				}

				list.Add (pair.EditCard.CardId);
			}
			
			return false;
		}
		/// <summary>
		/// デッキ内に同一キャラクターが存在しているかチェック
		/// </summary>
		/// <returns><c>true</c>, if same card was existed, <c>false</c> otherwise.</returns>
		public bool IsExistSameCharacter () {
			// Same scan as IsExistSameCard, keyed on CharacterId.
			List<int> list = new List<int> ();

			foreach (DeckEditDeck pair in EditDeckList) {

				if (pair.EditCard == null) {
					continue;
				}

				if (list.Contains(pair.EditCard.CharacterId)) {
					return true;
				}

				list.Add (pair.EditCard.CharacterId);
			}

			return false;
		}



	}
}
