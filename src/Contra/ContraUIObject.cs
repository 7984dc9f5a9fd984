/*
 * Extends UIObject for this game's screens. On start it scales canvases to a fixed base width,
 * swaps in a sprite for the current language, and turns "lang:" labels into translated text. In
 * event dispatch it translates "lang:" text when set and plays the configured pointer sounds. It
 * also offers BGM start/stop helpers. Language and sound come from the ContraGameEngine instance;
 * the language step is skipped when no instance exists.
 */
using UnityEngine;
using LORBERIA;
using static Contra.ContraType;
using LabelAttribute = Contra.SoundSelector.LabelAttribute;

namespace Contra
{
// UI拡張
public class ContraUIObject : UIObject
{
	// 言語ごとの画像設定
	[System.Serializable]
	public class LanguageImageInfo
	{
		public Sprite image;				// 表示画像
		public SystemLanguage language = SystemLanguage.English;	// 言語
	}

	private static readonly string		LangPrefix = "lang:";			// 言語設定文字列は指定[lang:]。
	/// <summary>
	/// Base width passed to SetCanvasScale both at start and when OnAdjustCamera rescales every
	/// canvas.
	/// </summary>
	private static readonly int ContraUIBaseWidth = 1136; //AspectRatioFitter管理用UIの基本横幅

	public bool							nonInteractable = false;		// [true]Interactableを強制的に外す

	[Label]
	public string						pressedSound = SoundDefine.LabelString.NON;		// ポインターダウン時のサウンド
	[Label]
	public string						clickedSound = SoundDefine.LabelString.NON;		// ポインタークリック時のサウンド
	public LanguageImageInfo[]			languageImages = new LanguageImageInfo[0];	// 言語ごとの画像設定

	// UIカメラ変更イベント
	public static void					OnAdjustCamera()
	{
		// Only canvases whose GameObject also carries a UIObject are rescaled.
		Canvas[] objs = FindObjectsOfType(typeof(Canvas)) as Canvas[];
		if(objs == null || objs.Length <= 0)
			return;
		foreach(Canvas obj in objs)
		{
			var uiObj = obj.gameObject.GetComponent<UIObject>();
			if(uiObj == null)
				continue;
			uiObj.SetCanvasScale(ContraUIBaseWidth);
		}
	}

	// 開始処理
	protected override void				OnStart()
	{
		if(IsCanvas())
		{
			SetCanvasScale(ContraUIBaseWidth);
		}

		//-------------------
		// 言語別画像

		if(languageImages != null && languageImages.Length > 0)
		{
			var langMgr = GetLanguageManager();
			if(langMgr != null)
			{
				var lang = langMgr.GetCurrentLanguage();

				Sprite sprite = null;
				// The loop does not break, so the last entry matching the language wins.
				foreach(var info in languageImages)
				{
					if(lang == info.language)
						sprite = info.image;
				}
				if(sprite != null)
				{
					var image = GetComponent<UnityEngine.UI.Image>();
					if(image != null)
						image.sprite = sprite;
				}
			}
		}

		//---------------------

		if(GetLabel().StartsWith(LangPrefix))
		{
			// 文字列を言語用文字列で上書き
			string langKey = m_label.Substring(LangPrefix.Length);
			string lang = GetLanguageString(langKey);
			if(lang != null)
				SetText(lang);
		}

		//------------------

		if(nonInteractable)
			enabled = false;
	}

	// イベント処理
	protected override void				OnDispatch(UIEventData data)
	{
		if(data.ev == UIEvent.OnSetText)
		{
			// 文字列セットの際に言語用文字列だったら翻訳して入れる

			var text = data.sender.GetText();
			// Text that starts with "lang:" is swapped for its translation. A "lang:" label on the
			// sender is also cleared.
			if(text.StartsWith(LangPrefix))
			{
				// 言語設定
				string langKey = text.Substring(LangPrefix.Length);
				string langText = GetLanguageString(langKey);
				if(langText != null)
				{
					data.sender.SetText(langText);
				}

				var label = data.sender.GetLabel();
				if(label.StartsWith(LangPrefix))
					data.sender.SetLabel(string.Empty);
			}
		}
		else if(!pressedSound.Equals(SoundDefine.LabelString.NON) && data.ev == UIEvent.OnPointerDown)
		{
			// ポインターダウン
			SoundEngine se = GetSoundEngine();
			se.Play(pressedSound);
		}
		else if(!clickedSound.Equals(SoundDefine.LabelString.NON) && data.ev == UIEvent.OnPointerClick)
		{
			// ポインタークリック
			SoundEngine se = GetSoundEngine();
			se.Play(clickedSound);
		}
	}

	// BGM開始。
	public void							StartBGM()
	{
		var bgmPlayer = GetComponent<BgmPlayer>();
		if(bgmPlayer != null)
			bgmPlayer.StartBGM();
	}
	public void							StartBGM(string name)
	{
		// Acts only when the named object is a ContraUIObject; it then starts that object's own
		// BgmPlayer, if it has one.
		var contraObj = GetUIObject(name) as ContraUIObject;
		if(contraObj != null)
			contraObj.StartBGM();
	}

	// BGM停止。
	public void							StopBGM()
	{
		var bgmPlayer = GetComponent<BgmPlayer>();
		if(bgmPlayer != null)
			bgmPlayer.StopBGM();
	}
	public void							StopBGM(string name)
	{
		var contraObj = GetUIObject(name) as ContraUIObject;
		if(contraObj != null)
			contraObj.StopBGM();
	}

	//---------------------------
	// 言語

	// 現言語での文字列を取得
	private string						GetLanguageString(string key)
	{
		LanguageManager langMgr = GetLanguageManager();
		if(langMgr == null)
			return null;
		return langMgr.GetString(key);
	}
	// 言語マネージャー取得。
	private LanguageManager				GetLanguageManager()
	{
		// Returns null when no engine instance exists; GetLanguageString then returns null too.
		var instance = ContraGameEngine.GetInstance();
		return (instance != null)?(instance.GetLanguageManager()):(null);
	}

	//---------------------------
	// サウンド

	// サウンドエンジン取得
	private SoundEngine					GetSoundEngine()
	{
		var instance = ContraGameEngine.GetInstance();
		return (instance != null)?(instance.GetSoundEngine()):(null);
	}
}

}	// namespace
