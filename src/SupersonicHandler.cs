/*
 * Opens ad offerwalls and rewarded videos from one static entry point, optionally behind a
 * confirmation dialog. OpenAdvertise stores its parameters in the static retryParams, then either
 * calls openOfferwall or openRewardedVideo directly or builds an AlertDialog whose buttons call
 * them. Each of those checks an availability flag on AdManager that the event listener components
 * maintain, and when the flag is false, showErrorDialog builds an error dialog from the stored
 * retryParams. All state is static, so the latest OpenAdvertise call decides what the error dialog
 * shows.
 */
using System;
using UnityEngine;
using Jalvabex.Apps;
using Jalvabex.Controllers;
using Jalvabex.Localizations;

public class SupersonicHandler {
	/// <summary>
	/// 広告表示パラメータ
	/// </summary>
	public class AdvertiseOpenParams {
		/// <summary>
		/// Every string starts empty rather than null, because the code reading these parameters
		/// checks Length without a null test.
		/// </summary>
		public AdvertiseOpenParams() {
			this.IsDialog = false;
			this.TitleText = "";
			this.CautionText = "";
			this.IsOw = false;
			this.OwButtonText = "";
			this.IsRv = false;
			this.RvButtonText = "";
			this.IsNGDialog = false;
			this.NGTitleText = "";
			this.NGCautionText = "";
		}

		/// <summary>
		/// ダイアログ表示有無
		/// </summary>
		public bool IsDialog { get; set; }

		/// <summary>
		/// ダイアログ上のタイトル
		/// </summary>
		public string TitleText { get; set; }

		/// <summary>
		/// ダイアログ上のキャプション
		/// </summary>
		public string CautionText { get; set; }

		/// <summary>
		/// オファーウォール表示許可
		/// </summary>
		public bool IsOw { get; set; }

		/// <summary>
		/// ダイアログ上のボタン名(オファーウォール)
		/// </summary>
		public string OwButtonText { get; set; }

		/// <summary>
		/// リワードビデオ表示許可
		/// </summary>
		public bool IsRv { get; set; }

		/// <summary>
		/// ダイアログ上のボタン名(リワードビデオ)
		/// </summary>
		public string RvButtonText { get; set; }


		/// <summary>
		/// エラーダイアログの表示許可
		/// </summary>
		public bool IsNGDialog { get; set; }
		/// <summary>
		/// エラーダイアログ上のタイトル
		/// </summary>
		public string NGTitleText { get; set; }
		/// <summary>
		/// エラーダイアログ上のキャプション
		/// </summary>
		public string NGCautionText { get; set; }


		/// <summary>
		/// ログ出力
		/// </summary>
		public void Log() {
			Debug.Log("IsDialog:" + this.IsDialog);
			Debug.Log("TitleText:" + this.TitleText);
			Debug.Log("CautionText:" + this.CautionText);
			Debug.Log("IsOw:" + this.IsOw);
			Debug.Log("OwButtonText:" + this.OwButtonText);
			Debug.Log("IsRv:" + this.IsRv);
			Debug.Log("RvButtonText:" + this.RvButtonText);
			Debug.Log("IsNGDialog:" + this.IsNGDialog);
			Debug.Log("NGTitleText:" + this.NGTitleText);
			Debug.Log("NGCautionText:" + this.NGCautionText);
		}
	}



	/// <summary>
	/// Holds the parameters of the latest OpenAdvertise call; showErrorDialog reads its title,
	/// caption and IsNGDialog switch from here, not from its own arguments.
	/// </summary>
	private static AdvertiseOpenParams retryParams = new AdvertiseOpenParams(); //リトライのためのパラメータ


	/// <summary>
	/// SupersonicAPIクラスです
	/// このクラスは、オファーウォールと動画リワード広告を表示する処理です。SupersonicAPIの仕様を参考にAdManagerクラスを構成すると良いでしょう。
	/// </summary>

	#region Constructors
	public SupersonicHandler()
	{
	}
			
	#endregion

	/// <summary>
	/// リトライのため全てのパラメータはここに放り込む
	/// </summary>
	/// <param name="ad_params"></param>
	public static void OpenAdvertise(AdvertiseOpenParams ad_params) {

		Debug.Log("AdManager OpenAdvertise.");
		retryParams = ad_params;

		// Without a dialog the offerwall wins when both IsOw and IsRv are set, and nothing happens
		// when neither is set.
		if (!ad_params.IsDialog) {

			//エラーやオフラインなどのダイアログ表示無しの場合、
			//オファーウォールか動画リワード広告のいずれかを直接表示する
			Debug.Log("AdManager OpenAdvertise Direct.");
			if (ad_params.IsOw) {

				Debug.Log("AdManager OpenAdvertise Offerwall Direct.");
				SupersonicHandler.openOfferwall();
						
			} else if (ad_params.IsRv) {

				Debug.Log("AdManager OpenAdvertise RewardedVideo Direct.");
				SupersonicHandler.openRewardedVideo();
			}

		} else {

			//それ以外はダイアログ表示有り
			Debug.Log("AdManager OpenAdvertise create dialog.");
			// Show is called only inside the three mode branches below, so with IsDialog set but
			// neither IsOw nor IsRv the dialog is built and not shown.
			AlertDialog Dialog = AlertDialog.Create();
			Dialog.ButtonsOrientation = AlertDialog.ButtonsOrientationType.Vertical;

			// An empty title or caption leaves the dialog's own default in place instead of
			// assigning an empty string.
			if (ad_params.TitleText.Length >= 1) {
				Dialog.Title = ad_params.TitleText;
			}
			if (ad_params.CautionText.Length >= 1) {
				Dialog.Detail = ad_params.CautionText;
			}


			//オファーウォールとビデオリワードの表示モードに応じて、ボタンの表示を制御する
			if (ad_params.IsOw && ad_params.IsRv) {

				Debug.Log("AdManager OpenAdvertise Offerwall & RewardedVideo Dialog.");

				// With both modes allowed, the dialog has three buttons: the positive slot is
				// Cancel, the neutral slot opens the offerwall and the negative slot opens the
				// video, with "Offer" and "Video" as fallback labels.
				string OwButtonStr = "Offer";
				if (ad_params.OwButtonText.Length >= 1) {
					OwButtonStr = ad_params.OwButtonText;
				}
				string RvButtonStr = "Video";
				if (ad_params.RvButtonText.Length >= 1) {
					RvButtonStr = ad_params.RvButtonText;
				}

				Dialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(
				                      true,
				                      Localization.StringConsts.Cancel
				);

				Dialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(
				                      true,
				                      OwButtonStr,
				                      () => SupersonicHandler.openOfferwall()
				);

				Dialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(
				                        true,             
				                        RvButtonStr,
				                        () => SupersonicHandler.openRewardedVideo()
				);

				Dialog.Show();

			} else if (ad_params.IsOw && !ad_params.IsRv) {

				Debug.Log("AdManager OpenAdvertise Offerwall Dialog.");

				// With a single mode the neutral button is hidden and the negative slot carries
				// the action, labelled with the localized OK text unless a custom label is given.
				string OwButtonStr = Localization.StringConsts.OK;
				if (ad_params.OwButtonText.Length >= 1) {
					OwButtonStr = ad_params.OwButtonText;
				}

				Dialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(
				                      true,
				                      Localization.StringConsts.Cancel
				);

				Dialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(
				                      false,
				                      string.Empty
				);
				Dialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(
				                      true,
				                      OwButtonStr,
				                      () => SupersonicHandler.openOfferwall()
				);

				Dialog.Show();

			} else if (!ad_params.IsOw && ad_params.IsRv) {

				Debug.Log("AdManager OpenAdvertise RewardedVideo Dialog.");

				string RvButtonStr = Localization.StringConsts.OK;
				if (ad_params.RvButtonText.Length >= 1) {
					RvButtonStr = ad_params.RvButtonText;
				}

				Dialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(
				                      true,
				                      Localization.StringConsts.Cancel
				);
                       
				Dialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(
				                      false,
				                      string.Empty
				);

				Dialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(
				                        true,      
				                        RvButtonStr,
				                        () => SupersonicHandler.openRewardedVideo()
				);

				Dialog.Show();

			}

		}
	}

	private static void gotoTitle() {
		Controller.LoadScene("Opening");
	}

	private static void openOfferwall() {

		// showOfferwall returns false only when the availability flag is off; the error dialog
		// then uses the localized UNITY_CLIENT_TITLE value, or "Undefined" as the lookup fallback,
		// as its extra button label, and that button loads the Opening scene.
		if (!SupersonicHandler.showOfferwall()) {

			//ダイアログ
			SupersonicHandler.showErrorDialog(LocalizationManager.Instance.GetValue("UNITY_CLIENT_TITLE", false, "Undefined"),
				()=>SupersonicHandler.gotoTitle() );
						
		}
	}

	private static void openRewardedVideo() {

		// Same failure path as openOfferwall, driven by the rewarded-video availability flag.
		if (!SupersonicHandler.showRewardedVideo()) {

			//ダイアログ
			SupersonicHandler.showErrorDialog(LocalizationManager.Instance.GetValue("UNITY_CLIENT_TITLE", false, "Undefined"),
				()=>SupersonicHandler.gotoTitle() );

		}
	}

	/// <summary>
	/// ここは関数の判断要素が多くなると、重複して表示される場合があるので、
	/// 一度だけ処理が行われるように、上位で終了処理をしておくようにする。
	/// </summary>
	private static void showErrorDialog(string button_str = "", System.Action onClick = null) {

		// Nothing is shown unless the stored parameters allow an error dialog, so a failed show
		// stays silent when IsNGDialog is false.
		if (retryParams.IsNGDialog) {

			AlertDialog Dialog = AlertDialog.Create();
			Dialog.ButtonsOrientation = AlertDialog.ButtonsOrientationType.Vertical;

			// The title falls back from NGTitleText to TitleText and stays unset when both are
			// empty; the detail always gets text, either NGCautionText or the localized Error
			// string.
			if (retryParams.NGTitleText.Length >= 1) {
				Dialog.Title = retryParams.NGTitleText;
			} else if (retryParams.TitleText.Length >= 1) {
				Dialog.Title = retryParams.TitleText;
			}

			if (retryParams.NGCautionText.Length >= 1) {
				Dialog.Detail = retryParams.NGCautionText;
			} else {
				Dialog.Detail = Localization.StringConsts.Error;
			}
						
			Dialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(
				true,
				Localization.StringConsts.Cancel
				);

			Dialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(
				false,
				string.Empty
				);

			// The action button appears only with both a non-empty label and a callback; the
			// default empty label and null callback leave a Cancel-only dialog.
			if (button_str != string.Empty && onClick != null) {
				Dialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(
					true,             
					button_str,
					onClick
					);					
			} else {
				Dialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(
					false,             
					string.Empty
				);
			}
						
			Dialog.Show();
		}

	}

	private static bool showOfferwall() {

		// True is returned as soon as the SDK call is made, so it reports that the flag allowed
		// the attempt, not that the offerwall opened.
		if (isEnableOfferwall()) {
			Debug.Log("Supersonic.Agent.showOfferwall()");
			Supersonic.Agent.showOfferwall();
			return true;
		}

		return false;

	}

	private static bool isEnableOfferwall() {

		// Availability comes from AdManager.IsOfferwallInitSuccess, which the offerwall listener
		// sets on init success and clears on init failure.
		bool ret = false;

		//今のところ、SSPが提供するisOfferwallAvailable()は使わず、独自判断としている
		ret = AdManager.IsOfferwallInitSuccess;

		Debug.Log("[Supersonic]AdManager IsEnableOfferwall:" + ret);
		return ret;
	}

	private static bool showRewardedVideo() {

		if (isEnableRewardedVideo()) {
			Debug.Log("Supersonic.Agent.showRewardedVideo()");
			Supersonic.Agent.showRewardedVideo();
			return true;
		}

		return false;
				
	}

	private static bool isEnableRewardedVideo() {

		// AdManager.IsRewardedVideoInitSuccess is set from the video availability callback in the
		// rewarded-video listener, so this reflects the latest availability report rather than
		// initialization alone.
		bool ret = false;

		//今のところ、SSPが提供するisRewardedVideoAvailable()は使わず、独自判断としている
		ret = AdManager.IsRewardedVideoInitSuccess;

		Debug.Log("[Supersonic]AdManager IsEnableRewardedVideo:" + ret);
		return ret;
	}
}
