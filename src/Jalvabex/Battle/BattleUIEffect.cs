using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Jalvabex.Battle
{
	/// <summary>
	/// The battle's screen effects on the HUD: fades, the strength display, the message panel and the cut-ins.
	/// BattleManager adds it and starts its coroutines.
	/// </summary>
	public class BattleUIEffect : MonoBehaviour
	{
		public Image Black { get; private set; }
		public Image BlackScaleform { get; private set; }
		public Image[] Gray { get; private set; }
		public GameObject BattlePanel { get; private set; }
		public GameObject BattleStrength { get; private set; }
		public Text BattleStrengthText { get; private set; }

		/// <summary>
		/// Effects still running. Update waits for 0 before a preparation step; Reset forgets effects a stop cut off.
		/// </summary>
		public int CoroutineCount { get { return running.Count; } }

		private readonly HashSet<object> running = new HashSet<object>();
		private BattleManager bMgr;
		private BattleNetworkManager bNetworkMgr;

		private GameObject cutinObj;
		private GameObject supportCardObj;

		public void Initialize(IDictionary variableDic, IDictionary baseDic, BattleEffectManager beMgr, BattleNetworkManager bNetworkMgr, IDictionary imageDic)
		{
			this.bNetworkMgr = bNetworkMgr;
			bMgr = GetComponent<BattleManager>();

			Black = GameObject.Find(BattleDefine.BG_BLACK).GetComponent<Image>();
			BlackScaleform = GameObject.Find(BattleDefine.BG_BLACK_SCALEFORM).GetComponent<Image>();
			Gray = new Image[] {
				GameObject.Find(BattleDefine.BG_GRAY_UP_SCALEFORM).GetComponent<Image>(),
				GameObject.Find(BattleDefine.BG_GRAY_DOWN_SCALEFORM).GetComponent<Image>() };
			BattlePanel = GameObject.Find(BattleDefine.IMAGE_PANEL);
			BattleStrength = GameObject.Find(BattleDefine.IMAGE_BATTLE_STRENGTH);
			BattleStrengthText = BattleStrength.transform.FindChild("Text").GetComponent<Text>();
			cutinObj = GameObject.Find(BattleDefine.IMAGE_CUTIN);
			supportCardObj = GameObject.Find(BattleDefine.SUPPORT_CARD_OBJ_PATH);

			// The screen starts black (Prepare fades it out); the Scaleform layers, panels and cut-ins start hidden.
			Black.gameObject.SetActive(true);
			BlackScaleform.gameObject.SetActive(false);
			Gray[0].transform.parent.gameObject.SetActive(false);
			cutinObj.SetActive(false);
			supportCardObj.SetActive(false);
			Reset();
		}

		/// <summary>For a replay: hides the panels and forgets the effects that were stopped.</summary>
		public void Reset()
		{
			running.Clear();
			BattlePanel.SetActive(false);
			BattleStrength.SetActive(false);
		}

		/// <summary>
		/// Fades the image in (alpha 0 to 1) or out (1 to 0) over frameNum frames after waiting delay seconds; at the
		/// end the image stays active only if isActive.
		/// </summary>
		public IEnumerator Fade(Graphic image, bool isFadeIn, int frameNum, bool isActive, float delay = 0f)
		{
			object token = new object();
			running.Add(token);
			if (delay > 0f)
			{
				yield return new WaitForSeconds(delay);
			}
			image.gameObject.SetActive(true);
			for (int frame = 0; frame <= frameNum; frame++)
			{
				float alpha = frameNum == 0 ? 1f : (float)frame / frameNum;
				Color color = image.color;
				color.a = isFadeIn ? alpha : 1f - alpha;
				image.color = color;
				yield return null;
			}
			image.gameObject.SetActive(isActive);
			running.Remove(token);
		}

		/// <summary>Shows (or hides after) an object with its animation state.</summary>
		public IEnumerator RiseAnim(GameObject obj, bool isShow, string animName)
		{
			object token = new object();
			running.Add(token);
			obj.SetActive(true);
			Animator anim = obj.GetComponent<Animator>();
			if (anim != null)
			{
				anim.Play(animName);
			}
			for (int frame = 0; frame < BattleDefine.EF_RISE_FRAME_NUM; frame++)
			{
				yield return null;
			}
			obj.SetActive(isShow);
			running.Remove(token);
		}

		/// <summary>The message panel for a strength bonus or a skill. Hands the panel queue on when done.</summary>
		public IEnumerator RisePanel(string title, string text, string[] kind, IList unitList, IDictionary bsElementDic, IDictionary scenarioDic, IDictionary skillInfoDic, BattleManager.BuffType buffType)
		{
			yield return StartCoroutine(ShowPanel(title, text));
			bMgr.UpdatePanelCoroutineList();
		}

		/// <summary>The message panel for a support ability: the same panel as RisePanel.</summary>
		public IEnumerator SupportAbilityProc(string title, string text, string[] kind, IList unitList, IDictionary bsElementDic, IDictionary scenarioDic, IDictionary skillInfoDic, BattleManager.BuffType buffType)
		{
			return RisePanel(title, text, kind, unitList, bsElementDic, scenarioDic, skillInfoDic, buffType);
		}

		/// <summary>A support card's message panel with its card image (loaded by the network manager).</summary>
		public IEnumerator SupportCardProc(string title, string text, string[] kind, IList unitList, IDictionary bsElementDic, IDictionary scenarioDic, IDictionary skillInfoDic, BattleManager.BuffType buffType)
		{
			supportCardObj.SetActive(true);
			if (skillInfoDic != null && skillInfoDic.Contains("card_id"))
			{
				Texture2D tex = bNetworkMgr.GetTexture("support_skill_" + skillInfoDic["card_id"]);
				if (tex != null)
				{
					supportCardObj.GetComponent<RawImage>().texture = tex;
				}
			}
			yield return StartCoroutine(ShowPanel(title, text));
			supportCardObj.SetActive(false);
			bMgr.UpdatePanelCoroutineList();
		}

		private IEnumerator ShowPanel(string title, string text)
		{
			BattlePanel.SetActive(true);
			BattlePanel.transform.FindChild("Text").GetComponent<Text>().text = title + "\n" + text;
			for (int frame = 0; frame < BattleDefine.TEXT_TITLE_TO_TEXT_FRAME_NUM + BattleDefine.TEXT_END_TEXT_FRAME_NUM; frame++)
			{
				yield return null;
			}
			BattlePanel.SetActive(false);
		}

		/// <summary>The enemy's cut-in before the battle; sets the manager's CutinEndFlag when done.</summary>
		public IEnumerator Cutin(IDictionary cutinDic, string bgm)
		{
			yield return StartCoroutine(PlayCutin(bgm));
		}

		/// <summary>The player's own cut-in before the battle: the same cut-in as Cutin.</summary>
		public IEnumerator CutinAlly(IDictionary cutinDic, string bgm)
		{
			return Cutin(cutinDic, bgm);
		}

		private IEnumerator PlayCutin(string bgm)
		{
			object token = new object();
			running.Add(token);
			BattleUtil.PlaySound(bgm, BattleUtil.SOUND_TYPE.OTHER, false);
			cutinObj.SetActive(true);
			for (int frame = 0; frame < BattleDefine.EF_CUTIN_FRAME_NUM; frame++)
			{
				yield return null;
			}
			cutinObj.SetActive(false);
			running.Remove(token);
			bMgr.CutinEndFlag = true;
		}
	}
}
