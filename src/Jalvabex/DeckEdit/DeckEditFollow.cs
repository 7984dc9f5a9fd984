/*
 * Shows a floating copy of a card that follows the pointer. Initialize hides it and sets the drag
 * ratio and stat labels, SetCard fills or hides it for a given card, and UpdatePosition moves it
 * to the current pointer position.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Jalvabex.Core;

namespace Jalvabex.DeckEdit {
	public class DeckEditFollow : MonoBehaviour {

		/// <summary>追従カードのRectTransform</summary>
		[SerializeField]
		RectTransform FollowRectTr;

		/// <summary>追従カードのImage</summary>
		[SerializeField]
		Image FollowImage;

		/// <summary>追従カードのAtkText</summary>
		[SerializeField]
		Text AtkText;

		/// <summary>追従カードのDefText</summary>
		[SerializeField]
		Text DefText;

		/// <summary>attackの文字列</summary>
		string AtkString;

		/// <summary>defenseの文字列</summary>
		string DefString;

		/// <summary>ドラッグ時補正率</summary>
		public float DragRatio = -1f;

		/// <summary>
		/// 追従カードを初期化する
		/// </summary>
		public void Initialize () {
			FollowImage.enabled = false;
			AtkText.enabled = false;
			DefText.enabled = false;

			// Pointer pixels are divided by this ratio. On a 960-pixel-wide screen the ratio is 3,
			// so pointer x 480 becomes 160.
			DragRatio = (float)Screen.width / 320f;

			IDictionary strDic = DeckEditManager.Instance.Params.VariableDic;
			if (DeckEditUtil.CheckKey("atk_text")) {
				AtkString = strDic ["atk_text"].ToString();
			}
			if (DeckEditUtil.CheckKey("def_text")) {
				DefString = strDic ["def_text"].ToString();
			}
		}

		/// <summary>
		/// 追従カードをセットする
		/// </summary>
		/// <param name="card">カード</param>
		public void SetCard (DeckEditCard card = null, int stackNum = 1) {
			// A null card hides the image and both texts and shows the empty-card sprite.
			bool isEmpty = card == null;
			FollowImage.enabled = isEmpty == false;
			AtkText.enabled = isEmpty == false;
			DefText.enabled = isEmpty == false;

			FollowImage.sprite = isEmpty == false ? card.CardSprite : DeckEditManager.Instance.Params.EmptyCardSprite;

			if (isEmpty) {
				return;
			}

			// Stack cards show stats multiplied by the stack count; for example, Atk 5 with
			// stackNum 12 shows ":60" after the label.
			if (card.CardTypeData == DeckEditCardManager.CardType.Stack) {
				AtkText.text = AtkString + ":" + card.Atk * stackNum;
				DefText.text = DefString + ":" + card.Def * stackNum;
			} else {
				AtkText.text = AtkString + ":" + card.Atk;
				DefText.text = DefString + ":" + card.Def;
			}
		}

		/// <summary>
		/// 追従カードを移動させる
		/// </summary>
		public void UpdatePosition () {
			// If Initialize has not run, DragRatio is still -1 and the position comes out negated.
			Vector3 screenPos = Input.mousePosition;
			FollowRectTr.anchoredPosition = new Vector2(screenPos.x / DragRatio, screenPos.y / DragRatio);
		}
	}
}
