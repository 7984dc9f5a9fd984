/*
 * Builds the battle result screen from JSON text: Start passes the attached TextAsset's text to
 * Initialize, which parses it with MiniJSON into a shared dictionary. Initialize then runs the
 * section setters in a fixed order. Each setter reads its own top-level key, writes into UI
 * objects wired in the Inspector, and returns after a log message when that key does not hold the
 * expected type. Initialize must run before any setter, because they all read paramsDic.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Jalvabex.Battle;

/// <summary>
/// バトル結果のController
/// </summary>
public class BattleResult : MonoBehaviour {
	public TextAsset JsonFile = null; //  演出用エクセルから出力したJsonファイルを格納する

	[Header("■コンテンツに関する設定項目")]
	[Tooltip("ヘッダテキスト")]
	public Text HeaderText;
	[Tooltip("相手名前GameObject")]
	public Transform OpponentNameTransform;
	[Tooltip("相手リーダーカード")]
	public Image OpponentLeaderCard;
	[Tooltip("相手パラメータ親Transform")]
	public Transform OpponentParameterTransform;
	[Tooltip("相手詳細ボタンテキスト")]
	public Text OpponentDetailButtonText;
	[Tooltip("次ページ遷移ボタンテキスト")]
	public Text NextPageButtonText;
	[Tooltip("勝敗親Transform")]
	public Transform WinLoseTransform;
	[Tooltip("バトルスコア表示ダイアログ")]
	public Jalvabex.Apps.Dialog scoreDialog;
	[Tooltip("中間バナー")]
	public Transform middleBanner;

	//
	// Json関係
	//
	/// <summary> Jsonのパラメータディクショナリー </summary>
	private IDictionary paramsDic = null;

	// 初期化
	void Start() {
		Initialize(JsonFile.text);
	}
	/// <summary>
	/// Jsonデータから生成したDictionaryを使って演出パートの初期化
	/// </summary>
	// バトル結果の初期化
	public void Initialize(string parameter) {
		Jalvabex.Controllers.Controller.SetContentArea(true, true);
		// The as-cast yields null both when parsing fails and when the root JSON value is not an
		// object, such as a top-level array.
		paramsDic = MiniJSON.Json.Deserialize(parameter) as IDictionary;

		if (paramsDic == null) {
			Debug.Log("deserialize failure");
			return;
		}
		Debug.Log(paramsDic.Contains("side_change_flg") + " " + paramsDic.Contains("player") + " " + paramsDic.Contains("opponent"));
		// ヘッダー部分
		setHeader();
		// プレイヤー部分
		setPlayer();
		// 相手部分
		setOpponent();
		// 勝敗部分
		setWinLose();
		// スイッチし替えた後のフォーメーション
		setFormation();
		// バナー
		setBanner();
	}

	// Jsonの内容からヘッダー部分を設置
	private void setHeader() {

		IDictionary multiLanguageDic = paramsDic["multi_language_config"] as IDictionary;
		if (multiLanguageDic == null) {
			Debug.Log("'multiLanguageDic' is not found.");
			return;
		}

		Debug.Log("result " + multiLanguageDic["CAPS_BATTLERESULT"].ToString());
		// The header shows the localized string stored under CAPS_BATTLERESULT inside
		// multi_language_config; a null value there throws on ToString.
		HeaderText.text = multiLanguageDic["CAPS_BATTLERESULT"].ToString();

	}
	// プレイヤー部分
	private void setPlayer() {
		//  jsonから落とすものなし
		IDictionary playerDic = paramsDic["player"] as IDictionary;
		if (playerDic == null) {
			Debug.Log("'player' is not found.");
			return;
		}
	}
	// 相手部分を設置
	private void setOpponent() {

		IDictionary opponentDic = paramsDic["opponent"] as IDictionary;
		if (opponentDic == null) {
			Debug.Log("'opponentDic' is not found.");
			return;
		}

		// Child paths are relative to the wired parents, so the prefab must keep children named
		// Name, Lv/Value, Cost/Value, Ally/Value and Card/Value. The JSON fields name, level, dmp,
		// friend_num and card_num feed them in that order.
		OpponentNameTransform.FindChild("Name").GetComponent<Text>().text = opponentDic["name"].ToString();
		OpponentParameterTransform.FindChild("Lv/Value").GetComponent<Text>().text = opponentDic["level"].ToString();
		OpponentParameterTransform.FindChild("Cost/Value").GetComponent<Text>().text = opponentDic["dmp"].ToString();
		OpponentParameterTransform.FindChild("Ally/Value").GetComponent<Text>().text = opponentDic["friend_num"].ToString();
		OpponentParameterTransform.FindChild("Card/Value").GetComponent<Text>().text = opponentDic["card_num"].ToString();

	}
	// スイッチし替えた後のフォーメーション
	private void setFormation() {
		IDictionary deckDic = paramsDic["deck"] as IDictionary;
		if (deckDic == null) {
			Debug.Log("'deckDic' is not found.");
			return;
		}
		IList cardDic = deckDic["card"] as IList;
		if (cardDic == null) {
			Debug.Log("'cardDic' is not found.");
			return;
		}
		// Walks the deck as DECK_Y rows of DECK_X cells. The card list must hold at least DECK_Y
		// lists, each with at least DECK_X entries, or the indexers throw. A serial of "0" marks a
		// cell that is skipped.
		for (int i = 0; i < BattleDefine.DECK_Y; i++) {
			IList card = cardDic[i] as IList;
			for (int j = 0; j < BattleDefine.DECK_X; j++) {
				IDictionary card2 = card[j] as IDictionary;
				// 0のカードではなかったら、判定出力
				if (!card2["serial"].ToString().Equals( "0" )) {
					Debug.Log("deck x:" + j + " y:" + i + " " + deckDic["serial"]);
				}
			}
		}
	}
	// 勝敗部分を設置
	private void setWinLose() {
		//  勝敗
		if (paramsDic.Contains("win_lose")) {
			// Convert.ToInt32 accepts the boxed number whatever numeric type the parser produced;
			// for example, a long 2 becomes 2 and activates the Draw child. Any value outside 0 to
			// 2 activates nothing.
			int win_lose = System.Convert.ToInt32(paramsDic["win_lose"]);
			switch (win_lose) {
			case 0: //  WIN
				WinLoseTransform.FindChild("YouWin").gameObject.SetActive(true);
				break;
			case 1: //  LOSE
				WinLoseTransform.FindChild("YouLose").gameObject.SetActive(true);
				break;
			case 2: //  Draw
				WinLoseTransform.FindChild("Draw").gameObject.SetActive(true);
				break;
			default:
				break;
			}
		} else {
			Debug.Log("'win_lose' is not found.");
			return;
		}
	}
	// バナー
	private void setBanner() {

	}
	private void setForce() {

	}


    /// <summary>
    /// Dicのindex生存確認
    /// </summary>
    /// <returns>存在:true 非存在:false </returns>
    private bool isExist(IDictionary dic, string key) {
		// Gives the same result as dic.Contains(key); a null dic throws.
		if (dic.Contains(key)) {
			return true;
		} else {
			return false;
		}
	}
	void Update() {
	}
}
