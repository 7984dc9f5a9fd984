/*
 * Drives the in-game HUD through animator triggers. It covers control hints, a running score, a
 * "+score" detail popup, a rotating pool of bonus popups, and a combo counter that fades out on a
 * task timer. Every number display is a list of digit slots gathered by GetNumberUI and redrawn by
 * UpdateNumberUI. UpdateNumberUI keeps the last text drawn for each display and touches only the
 * slots whose character changed. The combo effect only moves forward while UpdateComboEffect is
 * called each frame, since that call runs the tasks queued by StartComboEffect.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LORBERIA;
using static Contra.ContraType;

namespace Contra
{
// コントロール説明UIふくめたUI制御
public class ContraUIController : LORBERIA.UIController
{
	/// <summary>
	/// Compared with the detail popup's current animation tag to tell whether it is entering,
	/// holding or leaving the screen.
	/// </summary>
	private static readonly int		m_startEffectTagHash = Animator.StringToHash("startEffect");
	private static readonly int		m_scoreDetailTagHash = Animator.StringToHash("scoreDetail");
	private static readonly int		m_endEffectTagHash = Animator.StringToHash("endEffect");

	// 操作UIリスト
	private List<UIObject>			m_controlUI = new List<UIObject>();

	// スコア
	private int						m_scoreNumber;							// 最新スコア
	private string					m_scoreNumberText;						// 最新スコア文字列
	private List<NumberInfo>		m_scoreChars;							// スコア用文字

	//詳細スコア表示エフェクト
	private UIObject				m_scoreEffectUI;						// 詳細スコアUI
	private int						m_scoreEffectNumber;					// 詳細スコア表示
	private string					m_scoreEffectNumberText;				// 詳細スコア文字
	private List<NumberInfo>		m_scoreEffectChars;						// 詳細スコア用文字

	// スコアボーナス表示リスト
	private List<ScoreBonusUIInfo>	m_scoreBonusUIList
		= new List<ScoreBonusUIInfo>();
	private int						m_scoreBonusUIIndex;
	private int						m_scoreBonusUICount;

	// コンボエフェクト
	private UIObject				m_comboEffectUI;						// コンボエフェクト
	/// <summary>
	/// Only category 0 is used here, holding either the combo hold task or the fade task that
	/// follows it.
	/// </summary>
	private TaskManager				m_taskManager = new TaskManager(10, 50);	// タスク
	private Image[]					m_images;								// コンボエフェクト用イメージ
	private string					m_comboEffectNumberText;				// コンボ文字
	private List<NumberInfo>		m_comboEffectChars;						// コンボ用文字
	private bool					m_startCombo;							// コンボ開始フラグ
	private float					m_comboMaxTime;							// コンボ最大時間


	//------------------------------
	// 制御UI関係

	// 制御UI情報リストクリア
	public void						ClearControlUI()
	{
		m_controlUI.Clear();
	}
	// 制御UI情報追加
	public void						AddControlUI(UIObject uiObj)
	{
		m_controlUI.Add(uiObj);
	}
	// 制御UI有効化
	public void						EnableControlUI()
	{
		foreach(UIObject uiObj in m_controlUI)
		{
			// Triggers go only to objects that are active in the hierarchy.
			if(uiObj != null && !uiObj.gameObject.activeInHierarchy)
				continue;
			uiObj.SetTrigger("Enabled");
		}
	}
	// 制御UI無効化
	public void						DisableControlUI()
	{
		foreach(UIObject uiObj in m_controlUI)
		{
			if(uiObj != null && !uiObj.gameObject.activeInHierarchy)
				continue;
			uiObj.SetTrigger("Disabled");
		}
	}


	//------------------------------
	// スコア表示系

	// スコアUI設定。
	public void						SetScoreUI(UIObject uiObject, string charPrefix)
	{
		// The reset leaves the last text null, so the "0" draw below sets every slot: the
		// rightmost shows 0 and the rest are hidden.
		m_scoreNumber = 0;
		m_scoreNumberText = null;
		m_scoreChars = GetNumberUI(uiObject, charPrefix);
		UpdateNumberUI(m_scoreChars, "0", ref m_scoreNumberText);
	}
	// スコアを設定。
	public void						SetScore(int score)
	{
		// Redraws only when the score differs from the one shown last.
		if(score != m_scoreNumber)
		{
			// The score starts at 0, so SetScore(0) right after SetScoreUI leaves the drawn "0" as
			// it is.
			m_scoreNumber = score;
			// Groups thousands, e.g. 12345 becomes "12,345"; any separator missing from
			// SCORE_CHARMAP leaves its slot hidden.
			string scoreText = string.Format("{0:#,0}", score);
			UpdateNumberUI(m_scoreChars, scoreText, ref m_scoreNumberText);
		}
	}

	// 詳細スコアUI設定。
	public void						SetScoreEffectUI(UIObject uiObject, string charPrefix)
	{
		m_scoreEffectUI = uiObject;
		m_scoreEffectNumber = 0;
		m_scoreEffectNumberText = null;
		m_scoreEffectChars = GetNumberUI(m_scoreEffectUI, charPrefix);
		// A null text hides every digit slot until the first SetScoreEffect.
		UpdateNumberUI(m_scoreEffectChars, null, ref m_scoreEffectNumberText);
	}
	// 詳細スコアを設定。
	public void						SetScoreEffect(int score)
	{
		if(m_scoreEffectUI == null || m_scoreEffectChars == null)
			return;

		// The shown number is replaced, not added to. During the entering phase only the digits
		// change; during the end phase the popup is triggered back in; otherwise it starts from
		// scratch.
		int tagHash = m_scoreEffectUI.GetAnimationTagHash();
		if(tagHash == m_startEffectTagHash || tagHash == m_scoreDetailTagHash || tagHash == m_endEffectTagHash)
		{
			// 表示中はスコア更新するのみ
			m_scoreEffectNumber = score;

			if(tagHash == m_scoreDetailTagHash)
			{
				// 0秒にしてアニメーション更新を１フレーム通すことで文字だけ更新
				m_scoreEffectUI.SetAnimationState(0);
			}
			else if(tagHash == m_endEffectTagHash)
			{
				// 再表示する
				m_scoreEffectUI.SetTrigger("scoreDetail");
			}
		}
		else
		{
			// 表示開始
			m_scoreEffectNumber = score;
			m_scoreEffectUI.SetTrigger("scoreDetail");
		}

		// For example 1500 becomes "+1,500"; the plus sign shows only if SCORE_CHARMAP has it.
		string scoreText = string.Format("+{0:#,0}", m_scoreEffectNumber);

		UpdateNumberUI(m_scoreEffectChars, scoreText, ref m_scoreEffectNumberText);
	}


	//------------------------------
	// クリスティカル関係

	// ボーナススコアUI情報クリア
	public void						ClearScoreBonusUI()
	{
		m_scoreBonusUIList.Clear();
		m_scoreBonusUIIndex = 0;
		m_scoreBonusUICount = 0;
	}
	// ボーナススコアUI情報追加
	public void						AddScoreBonusUI(UIObject uiObject, string charPrefix)
	{
		// Each popup gets its own digit slots and last-text record, so several can show different
		// numbers at once.
		ScoreBonusUIInfo info = new ScoreBonusUIInfo();

		info.uiObject = uiObject;
		info.numberText = null;
		info.chars = GetNumberUI(uiObject, charPrefix);
		UpdateNumberUI(info.chars, null, ref info.numberText);

		m_scoreBonusUIList.Add(info);

		// 終了処理
		uiObject.AddEventListener((data)=>
		{
			if(data.ev == UIEvent.OnMessage && data.message == "end")
			{
				m_scoreBonusUICount++;
				if(m_scoreBonusUICount >= m_scoreBonusUIList.Count)	// 直接代入より安全に使えるかと・・・
				{
					m_scoreBonusUIIndex = 0;
				}

			}
		});

		m_scoreBonusUICount++;
	}

	// クリティカル時のエフェクト表示
	public void						SetCriticalEffect(int score = 0)
	{
		if(m_scoreBonusUIList.Count <= 0)
			return;
		// The count stops at 0; when every popup is busy, the next one in rotation is restarted
		// anyway.
		if(m_scoreBonusUICount > 0)
			m_scoreBonusUICount--;
		ScoreBonusUIInfo info = m_scoreBonusUIList[m_scoreBonusUIIndex];
		// A score of 0 or less gives an empty text, which hides all digits so only the animation
		// plays.
		string scoreText = (score <= 0)?(string.Empty):("+" + score.ToString());
		info.uiObject.SetTrigger("scoreBonus");
		UpdateNumberUI(info.chars, scoreText, ref info.numberText);
		m_scoreBonusUIIndex = (m_scoreBonusUIIndex + 1) % m_scoreBonusUIList.Count;
	}


	//------------------------------
	// コンボ

	// コンボエフェクトUI設定。
	public void						SetComboEffectUI(UIObject uiObject, string charPrefix)
	{
		m_comboEffectUI = uiObject;
		m_comboEffectNumberText = null;
		m_comboEffectChars = GetNumberUI(m_comboEffectUI, charPrefix);
		// Images are gathered once here, including the digit images; stopping and fading act on
		// all of them.
		m_images = m_comboEffectUI.GetComponentsInChildren<Image>();
		m_startCombo = false;
		m_comboMaxTime = 0;
		UpdateNumberUI(m_comboEffectChars, null, ref m_comboEffectNumberText);
	}
	// コンボエフェクトを開始。(コンボ数、最大時間)
	public void						StartComboEffect(int combo = 0, float comboMaxTime = 0)
	{
		if(m_comboEffectUI == null)
			return;

		// Kept for Task_Fade, which fades over whatever part of this time remains after the hold
		// animation.
		m_comboMaxTime = comboMaxTime;
		// "comboStart" fires only on the first call after setup or StopComboEffect; later calls
		// just update the number.
		if(!m_startCombo)
		{
			m_startCombo = true;
			m_comboEffectUI.SetTrigger("comboStart");
		}
		// Each call with a positive time drops any running hold or fade task and starts the hold
		// again. With 0 or less no task is queued, so nothing fades.
		if(0 < comboMaxTime)
		{
			m_taskManager.RemoveAll();
			m_taskManager.Add(0, Task_ComboStart, combo.ToString());
		}
		UpdateNumberUI(m_comboEffectChars, combo.ToString(), ref m_comboEffectNumberText);
	}
	// コンボゲージを開始。(最大時間)
	public void						StartComboGauge(float time = 0)
	{
	}
	// コンボエフェクト更新
	public void						UpdateComboEffect()
	{
		// Must be called every frame; without it the queued hold and fade tasks never advance.
		m_taskManager.Execute(0);
	}
	// コンボエフェクトを停止。
	public void						StopComboEffect()
	{
		if(m_comboEffectUI == null)
			return;

		// Cancels any pending fade so it cannot turn the images back on after they are hidden
		// below.
		m_taskManager.RemoveAll();

		m_startCombo = false;

		m_comboEffectUI.SetTrigger("comboEnd");
		m_comboEffectUI.SetAnimatorEnable(true);
		foreach(Image image in m_images)
		{
			image.color = new Color(
				image.color.r, image.color.g, image.color.b, 0);
			
			image.enabled = false;
		}
	}

	//----------------------

	// コンボ持続終了。
	private bool					Task_ComboStart(TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam)
	{
		// On the first run this turns the animator and images back on, since a stop or an earlier
		// fade may have turned them off. It also hides the slots to the left of the number; "12"
		// over 4 slots hides list indices 2 and 3.
		if(nExecNum == 1)
		{
			m_comboEffectUI.SetAnimatorEnable(true);
			foreach(Image image in m_images)
			{
				image.enabled = true;
			}

			// スコアの文字の長さに合わせてUIを消す
			string comboText = (string)tParam;
			int textLen = comboText.Length;
			for(int i = textLen, ni = m_comboEffectChars.Count; i < ni; i++)
			{
				m_comboEffectChars[i].uiImage.enabled = false;
			}
		}

		// Polled every frame until "end" plays. Then the animator is switched off so it stops
		// driving the image colours, and the fade gets the time left. With a 3 s maximum and the
		// end reached at 1.2 s, the fade runs 1.8 s.
		if(m_comboEffectUI.IsPlaingAnimation("end"))
		{
			m_comboEffectUI.SetAnimatorEnable(false);
			// フェードアウト
			m_taskManager.Add(0, Task_Fade, m_comboMaxTime - fExecSec);
			return true;
		}
		return false;
	}
	// フェードアウト
	private bool					Task_Fade(TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam)
	{
		float time = (float)tParam;
		// Alpha falls linearly as 1 - rate; with time 2 at 0.5 s, alpha is 0.75. At rate 1 the
		// images are hidden and the task ends.
		float rate = fExecSec / time;
		if(rate >= 1)
		{
			foreach(Image image in m_images)
			{
				image.color = new Color(
					image.color.r, image.color.g, image.color.b, 0);
				
				image.enabled = false;
			}
			return true;
		}

		float alpha = 1.0f - (rate - 0.4f);
		if(alpha > 1)
			alpha = 1;

		foreach(Image image in m_images)
		{
			image.color = new Color(
				image.color.r, image.color.g, image.color.b, (1.0f - rate));
		}

		return false;
	}


	//------------------------------
	// スコア表示系

	// 文字UIの取得。(mainUI:UIObject、prefix:孫のUIObject名開始文字)
	private List<NumberInfo>		GetNumberUI(UIObject mainUI, string prefix, int nChars = 16)
	{
		// Looks up children named prefix+"1" upward, at most 15 for the default 16, and stops at
		// the first missing name or Image. Because UpdateNumberUI fills from the right, prefix+"1"
		// is the rightmost digit.
		List<NumberInfo> numChars = new List<NumberInfo>();

		// キャラ（表示文字）
		for(int i = 1; i < nChars; i++)
		{
			UIObject charObj = mainUI.GetUIObject((prefix+i).ToString(), false);
			if (charObj == null)
				break;

			Image image = charObj.GetComponentInChildren<Image>();
			if (image == null)
				break;

			NumberInfo kv = new NumberInfo(){uiObject = charObj, uiImage = image};
			numChars.Add(kv);
		}

		return numChars;
	}
	// UIの文字列更新。(文字UIリスト、数字文字、最後の数字文字)
	private void					UpdateNumberUI(List<NumberInfo> list, string numberText, ref string lastNumberText)
	{
		// Text is right-aligned: slot i takes the i-th character from the end, and text longer
		// than the list loses its leftmost characters. Going from "1,200" to "1,250", only slot 2
		// changes, from 0 to 5.
		int nNum = list.Count;
		int nNumberText = (numberText != null)?(numberText.Length):(0);
		int nLastText = (lastNumberText != null)?(lastNumberText.Length):(0);

		var scoreCharMap = UI_NAME.GAME_UI.SCORE_CHARMAP;
		string setUiName = "num";

		for(int i = 1; i <= nNum; i++)
		{
			string chara = null;
			if(numberText != null)
				chara = (i > nNumberText)?(null):(numberText[nNumberText - i].ToString());
			string lastChara = null;
			if(lastNumberText != null)
			{
				lastChara = (i > nLastText)?(null):(lastNumberText[nLastText - i].ToString());
				if(lastChara == chara)
					continue;
			}

			// Characters missing from SCORE_CHARMAP are treated as blanks and hide their slot.
			if(chara != null && !scoreCharMap.ContainsKey(chara))
				chara = null;

			if(chara == null)
			{
				list[i-1].uiImage.enabled = false;
				continue;
			}

			// An image is re-enabled only where the last text had no character, because other
			// slots are still showing.
			if(lastChara == null)
				list[i-1].uiImage.enabled = true;
			// The animator integer "num" selects the glyph from the value SCORE_CHARMAP gives.
			list[i-1].uiObject.SetInteger(setUiName, scoreCharMap[chara]);
		}

		// Stored so the next call can skip unchanged slots; null forces a full redraw next time.
		lastNumberText = numberText;
	}

	//------------------------------
	// クラス：数字UI

	// クリスティカル用文字UI情報
	public class ScoreBonusUIInfo
	{
		public UIObject uiObject;			// 数字UIオブジェクト
		public string numberText;			// 最後の数字文字列
		public List<NumberInfo> chars;		// 文字UI情報リスト
	}

	// 文字UI情報
	public class NumberInfo
	{
		public UIObject uiObject;			// 文字UIオブジェクト
		public Image uiImage;				// 文字UI
	};


}	// Contra


}	// namespace
