using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// スプラッシュ画像表示
/// 
/// 黒 → 白 へ変化
///   ↓
/// 白 → Konamiロゴ へ変化
///   ↓
/// Konamiロゴ 表示
///   ↓
/// Konamiロゴ → 白 へ変化
///   ↓
/// 白 → Lucasロゴ へ変化
///   ↓
/// MeldaraLogo 表示
///   ↓
/// Lucasロゴ → 白 へ変化
///   ↓
/// 白 → 黒 (次の処理へ移行)
/// </summary>
public class Splash : MonoBehaviour
{
	public Image	ImagePanel;
	public Image	ImageGarvetraLogo;
	public Image	ImageMeldaraLogo;
	public Camera	MainCamera;

	public float	ViewingTime = 1.0f;
	public float	ChangingTime = 0.2f;
	public float	FadeDuration = 0.333f;

	// Stateの種類
	enum State
	{
		BlackToWhite,			// 黒 → 白 へ変化
		WhiteToGarvetra,			// 白 → Konamiロゴ へ変化
		GarvetraToWhite,			// Konamiロゴ → 白 へ変化
		WhiteToMeldara,			// 白 → Lucasロゴ へ変化
		MeldaraToWhite,			// Lucasロゴ → 白 へ変化
		WhiteToBlack,			// 白 → 黒 (次の処理へ移行)
	}
	State	state;				// 実行中のState
	bool	isFinishedSplash;	// スプラッシュの実行後かどうかのフラグ

	Dialog progressDialog;
	AsyncOperation baseScene;

	//***************************************************************
	// Unityイベント
	//***************************************************************
	// 開始
	float timeStart;
	void Awake()
	{
		timeStart = Time.realtimeSinceStartup;

		ImagePanel.gameObject.SetActive (true);
		ImageGarvetraLogo.gameObject.SetActive(false);
		ImageMeldaraLogo.gameObject.SetActive(false);
		progressDialog = SpinnerDialog.Create();
		progressDialog.OutsideTouchable = progressDialog.CloseButtonEnabled = false;
	}

	void Start()
	{
		LogFile.AddLog (LogFile.LOG_TYPE.SPLASH, "Splash");
		DebugEx.Log ("SPLASH " + LogFile.GetLogFileString (LogFile.LOG_TYPE.SPLASH));

		// シーンのプリロード
		baseScene = Application.LoadLevelAsync("Base");
		// Holding activation back keeps the Base scene from replacing the splash before the fade
		// to black has finished.
		baseScene.allowSceneActivation = false;
		MainCamera.backgroundColor = Color.black;
		// A zero duration sets the panel to black at once, so the first fade starts from black.
		ImagePanel.CrossFadeColor(Color.black, 0, true, false);

		// 演出開始
		Invoke("execute", Time.realtimeSinceStartup - timeStart);
	}

	// 実行
	void execute()
	{
		switch (state)
		{
		case State.BlackToWhite:
			MainCamera.backgroundColor = Color.white;
			ImagePanel.CrossFadeColor(Color.white, FadeDuration, true, false);
			state = State.WhiteToGarvetra;
			// The fade is set to ignore time scale, while Invoke follows scaled time, so a
			// Time.timeScale other than 1 puts the next step out of step with the fade.
			Invoke("execute", FadeDuration);	// FadeDuration秒 後に実行
			break;
		case State.WhiteToGarvetra:
			ImageGarvetraLogo.gameObject.SetActive(true);	// ロゴ画像を画面に追加する
			// 白背景 を透明に変化させる
			ImagePanel.CrossFadeAlpha(0, FadeDuration, true);
			state = State.GarvetraToWhite;
			// 白 で隠す時間と白くなるまでの時間を見越して実行
			Invoke("execute", ViewingTime + FadeDuration);
			break;
		case State.GarvetraToWhite:
			// 白 で隠す
			ImagePanel.CrossFadeAlpha(1, FadeDuration, true);
			state = State.WhiteToMeldara;
			// 白が消えてから変化し始めるまでの時間と白くなるまでの時間を見越して実行
			Invoke("execute", FadeDuration + ChangingTime);
			break;
		case State.WhiteToMeldara:
			ImageGarvetraLogo.gameObject.SetActive(false);		// Konamiロゴ画像を画面から外す
			ImageMeldaraLogo.gameObject.SetActive(true);		// Lucasロゴ画像を画面に追加する
			// 白背景 を透明に変化させる
			ImagePanel.CrossFadeAlpha(0, FadeDuration, true);
			state = State.MeldaraToWhite;
			// 白 で隠す時間と白くなるまでの時間を見越して実行
			Invoke("execute", ViewingTime + FadeDuration);
			break;
		case State.MeldaraToWhite:
			// 白 で隠す
			ImagePanel.CrossFadeAlpha(1, FadeDuration, true);
			state = State.WhiteToBlack;
			// 白で隠れてから実行する
			Invoke("execute", FadeDuration);
			break;
		case State.WhiteToBlack:
			MainCamera.backgroundColor = Color.black;
			ImageMeldaraLogo.gameObject.SetActive(false);		// ロゴ画像を画面から外す
			// 白 を黒に変化させる
			ImagePanel.CrossFadeColor(Color.black, FadeDuration, true, false);
			// 白が黒になってから、フラグを有効にする
			Invoke("activateFinishedSplash", FadeDuration);
			break;
		}
	}

	// スプラッシュ実行後のフラグを有効にする
	void activateFinishedSplash()
	{
		isFinishedSplash = true;
	}

	// プリロード完了したら、自動でタイトルシーンへ移行する
	void Update()
	{
		// Until the last fade ends, the spinner is never shown and the scene is never switched,
		// even if loading has already finished.
		if (isFinishedSplash == false) return;		// スプラッシュの実行後でないなら、シーンをロードしない

		// ロード完了の90%を超えている場合
		if (baseScene.progress >= 0.9f)
		{
			if(progressDialog.State != Dialog.StateType.Idle)
			{
				progressDialog.Dismiss();
			}
			// シーン切り替え
			baseScene.allowSceneActivation = true;
		}
		else
		{
			// Checking for Idle keeps Show from being called again on every frame while loading is
			// still going on.
			if(progressDialog.State == Dialog.StateType.Idle)
			{
				progressDialog.Show();
			}
		}
	}
}
