/*
 * Runs one Contra play session inside the host app's Controller. On Start, beginGame shows the
 * loading state, validates the scene's JSON parameters and copies them, along with language and
 * sound settings, into a ContraGameParam. After a two-second wait it switches to landscape
 * fullscreen and starts the game. When the game reports it has finished, endGame stops it and
 * returns to portrait. After LoginAuthorize completes, it loads the callback URL with the stat
 * data and the game data passed through Goosefish.E. A game error or a bad parameter goes to
 * Controller.OnError instead. serializeParameters fills callbackUrl and contraGameParams, and it
 * must succeed before the rest of beginGame reads them.
 */
using UnityEngine;
using Jalvabex.Controllers;
using System.Collections;
using System.Collections.Generic;
using System;
using Contra;
using Jalvabex.Core;
using Jalvabex.Login;
using LORBERIA;

namespace Jalvabex.ContraMiniGame {
  public class ContraGameStart : MonoBehaviour {

    #region Variable
    /// <summary>
    /// Taken from the top-level "callback" value, then reassigned in endGame from
    /// AddOrUpdateSessionIDAndUserID before it is loaded.
    /// </summary>
    private string callbackUrl;
    /// <summary>
    /// The contra_game_params object from the JSON. serializeParameters checks every key that
    /// beginGame reads from it.
    /// </summary>
    private Dictionary<string, object> contraGameParams;
    #endregion

    #region Methods
    private IEnumerator beginGame() {
      Controller.StartProcessing();

      // パラメータをデシリアライズして変数に格納
      if (!this.serializeParameters(Controller.SceneParams)) {
        // Both failure paths end the loading state before calling OnError and stop the coroutine
        // without starting the game.
        Controller.EndProcessing();
        Controller.OnError(Controller.ErrorType.Unknown, "Contra initialization error (failed to deserialize json).");
        yield break;
      }

      bool canBeginGame = false;
      ContraGameParam param = new ContraGameParam();
      param.gameTitle = "ContraGame";
      param.gameCallback.callbackPaused = (isPaused) => {
        // ポーズ関連処理（不要なので記述しない）
      };
      // Finishing and erroring both go through endGame. Only the error path skips the server send
      // and reports the message instead.
      param.gameCallback.callbackFinished = () => {
        this.StartCoroutine(this.endGame());
      };
      param.gameCallback.callbackError = (error) => {
        this.StartCoroutine(this.endGame(true, "Contra internal error: " + error));
      };
      try {
        // 外部から与えられるパラメータを設定する
        param.externalParam.AddOrSetValue("EXTERNAL_APP_USER_ID", this.contraGameParams["EXTERNAL_APP_USER_ID"].ToString());
        param.externalParam.AddOrSetValue("EXTERNAL_APP_USER_NAME", this.contraGameParams["EXTERNAL_APP_USER_NAME"].ToString());
        param.externalParam.AddOrSetValue("EXTERNAL_APP_LOGO_CHANGE", this.contraGameParams["EXTERNAL_APP_LOGO_CHANGE"].ToString());
        param.externalParam.AddOrSetValue("EXTERNAL_APP_LANGUAGE", this.convertLanguage(SystemData.GetLanguage()));
        param.externalParam.AddOrSetValue("EXTERNAL_ASSETBUNDLE_URL", this.contraGameParams["EXTERNAL_ASSETBUNDLE_URL"].ToString());
        param.externalParam.AddOrSetValue("EXTERNAL_ASSETBUNDLE_VERSION", int.Parse(this.contraGameParams["EXTERNAL_ASSETBUNDLE_VERSION"].ToString()));
        // When sound is off, both volumes are sent as 0 whatever the stored levels are.
        param.externalParam.AddOrSetValue("EXTERNAL_SOUND_VOLUME_BGM", SystemData.GetSoundOff() ? 0.0f : SystemData.GetBgmVolume());
        param.externalParam.AddOrSetValue("EXTERNAL_SOUND_VOLUME_SE", SystemData.GetSoundOff() ? 0.0f : SystemData.GetSeVolume());
        param.externalParam.AddOrSetValue("EXTERNAL_SNS_TEXT_NORMAL", this.contraGameParams["EXTERNAL_SNS_TEXT_NORMAL"].ToString());
        param.externalParam.AddOrSetValue("EXTERNAL_SNS_TEXT_HARD", this.contraGameParams["EXTERNAL_SNS_TEXT_HARD"].ToString());
        param.externalParam.AddOrSetValue("EXTERNAL_SNS_LANDING_PAGE_NORMAL", this.contraGameParams["EXTERNAL_SNS_LANDING_PAGE_NORMAL"].ToString());
        param.externalParam.AddOrSetValue("EXTERNAL_SNS_LANDING_PAGE_HARD", this.contraGameParams["EXTERNAL_SNS_LANDING_PAGE_HARD"].ToString());
        canBeginGame = true;
      } catch (System.Exception e) {
        Debug.LogException(e);
      }
      if (!canBeginGame) {
        Controller.EndProcessing();
        Controller.OnError(Controller.ErrorType.Unknown, "Contra initialization error (failed to apply json data).");
        yield break;
      }

      Controller.OnBackPressed += () => {
      };

      Controller.SetContentArea(true, true);

      // Loading状態を終了する
      Controller.EndProcessing();

      // 2.0s後にゲームを開始する（2.0sはローディングアイコンアニメーションの時間）
      yield return new WaitForSeconds(2.0f);

      // Waits for the screen-mode coroutine, which yields once after setting fullscreen and
      // landscape, so StartGame runs on a later frame.
      yield return StartCoroutine(this.applyContraScreenMode());

      // ゲームを開始する
      ContraGame.StartGame(param);

    }

    private IEnumerator endGame(bool withError = false, string error = null) {

      string gameData = ContraGame.GetGameData();

      // ゲームを終了する
      ContraGame.EndGame();

      yield return StartCoroutine(applySwfcScreenMode());

      Controller.SetContentArea(false, true);

      if (!withError) {
        // Contraは１回のみプレイできるためサーバ送信が全て終わったら強制遷移する
        LoginAuthorize loginAuthorize = LoginBase.GetInstance<LoginAuthorize>();
        // The send runs inside the LoginAuthorize.Execute callback. Without a callback URL it
        // reports an error rather than loading anything.
        loginAuthorize.Execute("ct", () => {
          // 1プレイ分完了後のサーバ送信処理
          if (!string.IsNullOrEmpty(this.callbackUrl)) {
            var goose = new Utils.Goosefish();
            var args = new Dictionary<string, string> {
              { "stat_data", ContraGame.GetStatData() },
              { "game_data", goose.E(ContraGame.GetGameData(), SystemData.GetUserToken()) },
            };
            // Session and user IDs are added to the URL before it is loaded with the stat data and
            // the game data, which is passed through Goosefish.E with the user token.
            this.callbackUrl = Network.NetworkUtility.AddOrUpdateSessionIDAndUserID(this.callbackUrl);
            Controller.LoadUrl(this.callbackUrl, args, true);
          } else {
            Controller.OnError(Controller.ErrorType.Unknown, "Callback url is null or empty.");
          }
        }, true);
      } else {
        Controller.OnError(Controller.ErrorType.Unknown, error);
      }

    }
    #endregion

    #region Utilities
    /// <summary>
    /// Returns false at the first missing or wrongly typed value: the "json" scene param, a
    /// dictionary result, a "contra_game_params" dictionary, each required key inside it, then
    /// "callback" at the top level. contraGameParams is assigned before its keys are checked, so
    /// after a later failure it holds the rejected object.
    /// </summary>
    private bool serializeParameters(Dictionary<string, object> sceneParams) {
      // キー json がない場合は処理しない
      if (!sceneParams.ContainsKeyAndValueIsNotNull("json")) return false;

      // Jsonをデシリアライズしてマップを取得
      Dictionary<string, object> hashtable = MiniJSON.Json.Deserialize(sceneParams["json"].ToString()) as Dictionary<string, object>;
      if (hashtable == null) return false;

      // 必要なキーのチェック
      if (!hashtable.ContainsKeyAndValueIsNotNull("contra_game_params")
        || !(hashtable["contra_game_params"] is Dictionary<string, object>)
      ) return false;

      this.contraGameParams = hashtable["contra_game_params"] as Dictionary<string, object>;
      if (!this.contraGameParams.ContainsKeyAndValueIsNotNull("EXTERNAL_APP_USER_ID")) return false;
      if (!this.contraGameParams.ContainsKeyAndValueIsNotNull("EXTERNAL_APP_USER_NAME")) return false;
      if (!this.contraGameParams.ContainsKeyAndValueIsNotNull("EXTERNAL_APP_LOGO_CHANGE")) return false;
      if (!this.contraGameParams.ContainsKeyAndValueIsNotNull("EXTERNAL_ASSETBUNDLE_URL")) return false;
      if (!this.contraGameParams.ContainsKeyAndValueIsNotNull("EXTERNAL_ASSETBUNDLE_VERSION")) return false;
      if (!this.contraGameParams.ContainsKeyAndValueIsNotNull("EXTERNAL_SNS_TEXT_NORMAL")) return false;
      if (!this.contraGameParams.ContainsKeyAndValueIsNotNull("EXTERNAL_SNS_TEXT_HARD")) return false;
      if (!this.contraGameParams.ContainsKeyAndValueIsNotNull("EXTERNAL_SNS_LANDING_PAGE_NORMAL")) return false;
      if (!this.contraGameParams.ContainsKeyAndValueIsNotNull("EXTERNAL_SNS_LANDING_PAGE_HARD")) return false;
      if (!hashtable.ContainsKeyAndValueIsNotNull("callback")) return false;

      this.callbackUrl = hashtable["callback"].ToString();
      return true;
    }

    private IEnumerator applyContraScreenMode() {
      // フルスクリーン化する
      Screen.fullScreen = true;

      // 画面向きを横にロック
      Screen.orientation = ScreenOrientation.LandscapeLeft;

      // Yields once, so the caller resumes on the next frame.
      yield return null;
    }

    private IEnumerator applySwfcScreenMode() {
      // フルスクリーンを解除する
      Screen.fullScreen = false;

      // 画面をポートレイトロック
      Screen.orientation = ScreenOrientation.Portrait;

      yield return null;

    }

    private SystemLanguage convertLanguage(string lang) {
      // Only ja, de and fr map to their own languages. Any other code, including null, falls back
      // to English.
      SystemLanguage convert = SystemLanguage.English;
      switch (lang) {
        case "ja":
          convert = SystemLanguage.Japanese;
          break;
        case "de":
          convert = SystemLanguage.German;
          break;
        case "fr":
          convert = SystemLanguage.French;
          break;
        case "en":
        default:
          convert = SystemLanguage.English;
          break;
      }
      return convert;
    }

    #endregion

    #region OnHandlers
    private void Start() {
      // ゲームを開始する
      this.StartCoroutine(this.beginGame());
    }

    /// <summary>
    /// Ends the game when the app quits, even if endGame has not run.
    /// </summary>
    private void OnApplicationQuit() {
      // ゲームを終了する
      ContraGame.EndGame();
    }
    #endregion

  }
}
