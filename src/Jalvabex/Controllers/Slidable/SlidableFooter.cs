/*
 * Runs the chat input footer: a button opens a native text input, and the text it submits is sent
 * through ChatManager.Write. A pending-send flag and the membership and executive flags are read
 * again every frame in Update to enable the controls and pick which label to show. inputBuffer
 * carries the draft text between input sessions and is emptied only after a successful send. The
 * open and close overrides first call the base, then switch the footer's own controls on or off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using Jalvabex.Localizations;
using Jalvabex.Chats;
using Jalvabex.Apps;

namespace Jalvabex.Controllers.Slidable
{
	public class SlidableFooter : SlidableHeaderAndFooter
	{
		[SerializeField, FormerlySerializedAs("inputButtonInputAndSubmit")]
		private InputField inputAndSubmit;
		[SerializeField, Tooltip("Android のみ有効"), FormerlySerializedAs("buttonButtonInputAndSubmit")]
		private Button inputAndSubmitForAndroid;
		[SerializeField]
		private Button buttonShowFixedPhrasesDialog; 
		[SerializeField]
		private Toggle toggleAsImportant;
		[SerializeField]
		private Text textNormal;
		[SerializeField]
		private Text textImportant;
		[SerializeField]
		private Text textNonMember;
		[SerializeField]
		private FixedPhrasesDialog prefabFixedPhrasesDialog;

		/// <summary>
		/// Set when a write starts and cleared in its callback. Update disables the buttons while
		/// it is true, so a second message cannot be sent before the first one gets an answer.
		/// </summary>
		private bool isSendingMessage = false;
		/// <summary>
		/// Starts true, so if ShouldStopCheck is false on the first frame for a member, the values
		/// differ and the warning is written once as false. After that it is written only when the
		/// value changes.
		/// </summary>
		private bool prevChatState = true;

		/// <summary>
		/// Draft text given to each new input session. It is replaced on submit and on cancel and
		/// emptied only after a successful write, so after a failed send the text comes back for a
		/// retry.
		/// </summary>
		private string inputBuffer = string.Empty;

		private void submit(string text)
		{
			isSendingMessage = true;
			// The toggle is read when the message is sent, not when the input opened.
			SubmitType submitType = toggleAsImportant.isOn ? SubmitType.Important : SubmitType.Normal;
			ChatManager.Write(text, submitType, InputType.Normal, 
				(succeeded, error) => 
				{
					if (!succeeded)
					{
						AlertDialog dialog = AlertDialog.Create();
						dialog.Title = Localization.StringConsts.Error;
						// A failure with no error text shows a localized generic network message
						// instead of an empty detail.
						dialog.Detail = string.IsNullOrEmpty(error) ? LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_SIMPLE", false, "Undefined") : error;
						dialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, Localization.StringConsts.OK, null, "se_sys_menu_entr", null);
						dialog.NegativeButtonSettings = dialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(false, string.Empty, null, "se_sys_menu_entr", null);
						dialog.Show();
					}
					else
					{
						inputBuffer = string.Empty;
					}
					// Cleared on both success and failure, so Update enables the buttons again
					// after an error too.
					isSendingMessage = false;
				}
			);
		}

		public override void Open()
		{
			base.Open();
			// Open and OpenImmediately enable the same four controls, and Close and
			// CloseImmediately disable them, so a new control must be added to all four.
			inputAndSubmit.enabled = true;
			inputAndSubmitForAndroid.enabled = true;
			toggleAsImportant.enabled = true;
			buttonShowFixedPhrasesDialog.enabled = true;
		}

		public override void OpenImmediately()
		{
			base.OpenImmediately();
			inputAndSubmit.enabled = true;
			inputAndSubmitForAndroid.enabled = true;
			toggleAsImportant.enabled = true;
			buttonShowFixedPhrasesDialog.enabled = true;
		}

		public override void Close()
		{
			base.Close();
			inputAndSubmit.enabled = false;
			inputAndSubmitForAndroid.enabled = false;
			toggleAsImportant.enabled = false;
			buttonShowFixedPhrasesDialog.enabled = false;
		}

		public override void CloseImmediately()
		{
			base.CloseImmediately();
			inputAndSubmit.enabled = false;
			inputAndSubmitForAndroid.enabled = false;
			toggleAsImportant.enabled = false;
			buttonShowFixedPhrasesDialog.enabled = false;
		}

		protected override void Awake()
		{
			base.Awake();

			// The InputField object is hidden from the start. Text entry goes only through the
			// button and InputPlugin below.
			inputAndSubmit.gameObject.SetActive(false);
			inputAndSubmitForAndroid.onClick.AddListener(
				() =>
				{
					// Each click creates a new GameObject with its own InputPlugin, filled with
					// the current draft.
					GameObject go = new GameObject();
					InputPlugin inputPlugin = go.AddComponent<InputPlugin>();
					inputPlugin.Create(inputBuffer, 0, true, false, false, string.Empty);
					inputPlugin.OnSubmit += (text) =>
					{
						inputBuffer = text;
						// Submitting empty text stores the empty draft but sends nothing.
						if (!string.IsNullOrEmpty(text))
						{
							submit(text);
						}
					};
					inputPlugin.OnCancelled += (text) =>
					{
						inputBuffer = text;
					};
				}
			);
			buttonShowFixedPhrasesDialog.onClick.AddListener(
				() =>
				{
					FixedPhrasesDialog dialog = FixedPhrasesDialog.Create(prefabFixedPhrasesDialog);
					dialog.Show();
				}
			);

			toggleAsImportant.isOn = false;
		}

		protected override void Update()
		{
			base.Update();

			bool isLegionMember = ChatManager.IsLegionMember;

			if (isLegionMember && prevChatState != ChatManager.ShouldStopCheck)
			{
				// ButtonSettings returns a new array that holds the same objects, so setting
				// Warning on element 3 changes the controller's footer button itself.
				Controller.Footer.ButtonSettings[3].Warning = ChatManager.ShouldStopCheck;
			}

			bool interactable = isLegionMember && !isSendingMessage;
			this.inputAndSubmitForAndroid.interactable = this.buttonShowFixedPhrasesDialog.interactable = interactable;
			toggleAsImportant.gameObject.SetActive(isLegionMember && ChatManager.IsExecutiveUser);
			// Non-executives are forced back to Normal every frame, so a toggle left on from an
			// earlier executive state cannot send an Important message.
			if (!ChatManager.IsExecutiveUser)
			{// 執行部ではないので
				toggleAsImportant.isOn = false;// OFFの状態に
			}
			// These three conditions exclude one another, so exactly one label shows: normal or
			// important for members, or the non-member text.
			this.textNormal.gameObject.SetActive(isLegionMember && !toggleAsImportant.isOn);
			this.textImportant.gameObject.SetActive(isLegionMember && toggleAsImportant.isOn);
			this.textNonMember.gameObject.SetActive(!isLegionMember);

			prevChatState = ChatManager.ShouldStopCheck;
		}
	
	}
}
