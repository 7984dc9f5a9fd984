using System.Collections;
using System.Collections.Generic;
using Jalvabex.Apps;
using Jalvabex.AssetBundles;
using Jalvabex.Chats;
using Jalvabex.Core;
using Jalvabex.Localizations;
using UnityEngine;
using UnityEngine.UI;
#if UNITY_5_5_OR_NEWER
using UnityEngine.Profiling;
#endif

namespace Jalvabex.Controllers
{
	public class FixedPhrasesDialog : Dialog
	{
        private const string jsonPath = "Json/Guild/FixedPhrases/{0}/List.json";

		#region Inspectors

		[SerializeField]
		private GameObject tags;

		[SerializeField]
		private GameObject content;

		[SerializeField]
		private GameObject spinner;

		[SerializeField]
		private Button buttonSubmit;

        [SerializeField]
        private Toggle toggleTabBase;
        [SerializeField]
        private Toggle toggleMessageBase;

		#endregion

		private static FixedPhrasesDialog instance = null;
        private string lastTab = string.Empty;
		private string currentPhrase = string.Empty;

		private IEnumerator getFixedPhrasesJson()
		{
			var url = AssetBundleManager.GetUrlByFilename(AssetBundleManager.GetFilenameByUrl(string.Format(jsonPath, SystemData.GetLanguage())));
			AssetBundleManager.Request( url, 300, string.Empty );

			while (true)
			{
				var assetBundleState = AssetBundleManager.GetStatus(url);
				if ( assetBundleState == AssetBundleManager.Status.Access )
				{
					yield return null;
				}
				else
                {
                    if (assetBundleState == AssetBundleManager.Status.Finished)
                    {
                        var assetBundle = AssetBundleManager.GetAssetBundle(url);
                        var uriScheme = assetBundle.LoadMainAsset<TextAsset>();
                        AssetBundleManager.Release(url);

                        var jsonText = uriScheme.text;
                        Dictionary<string, object> json = null;
                        if (string.IsNullOrEmpty(jsonText) == false)
                        {
                            json = MiniJSON.Json.Deserialize(jsonText) as Dictionary<string, object>;
                        }
                        if (string.IsNullOrEmpty(jsonText) || (json == null))
                        {
                            onFailToLoadJson();
                        }
                        else
                        {
                            onReceiveJson(json);
                        }
                        break;
                    }
                    AssetBundleManager.Release(url);
                    onFailToLoadJson();
                    break;
                }
            }
		}

        private void onFailToLoadJson()
        {
            var alert = AlertDialog.Create();
            alert.Title = Localization.StringConsts.Error;
            alert.Detail = LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_SIMPLE", false, "Undefined");
            alert.PositiveButtonSettings = new AlertDialog.ButtonSettings(isEnabled: true, text: Localization.StringConsts.OK, cueID: "se_sys_menu_entr");
            alert.NeutralButtonSettings = alert.NegativeButtonSettings = new AlertDialog.ButtonSettings(isEnabled: false, text: string.Empty, cueID: "se_sys_menu_entr");
            alert.Show();

            Dismiss();
        }

        private void onReceiveJson(Dictionary<string, object> json)
        {
            spinner.SetActive(false);
            content.SetActive(true);

			tags.SetActive(true);
			buttonSubmit.gameObject.SetActive(true);

            toggleTabBase.transform.SetParent(transform);
            toggleMessageBase.transform.SetParent(transform);
            toggleTabBase.gameObject.SetActive(false);
            toggleMessageBase.gameObject.SetActive(false);

            var isTopTab = true;
            foreach (var rawMessages in json)
            {
                Toggle toggleTab;
                Dictionary<string, object> rawMessages2;

                toggleTab = Instantiate(toggleTabBase);
                string tabName = rawMessages.Key;
                rawMessages2 = new Dictionary<string, object>(rawMessages.Value as Dictionary<string, object>);
                toggleTab.gameObject.SetActive(true);
                toggleTab.transform.SetParent(tags.transform);
                toggleTab.transform.SetAsLastSibling();
                toggleTab.transform.localScale = Vector3.one;
                toggleTab.GetComponentInChildren<Text>().text = tabName;
                toggleTab.onValueChanged.AddListener(delegate (bool isTabActive)
                {
                    if (isTabActive == false || tabName == lastTab)
                    {
                        return;
                    }
                    lastTab = tabName;

                    content.transform.DestroyChildren();
                    var isTopMessage = true;
                    foreach (var rawMessage in rawMessages2)
                    {
                        Toggle toggleMessage;
                        string phrase;

                        toggleMessage = Instantiate(toggleMessageBase);
                        toggleMessage.gameObject.SetActive(true);
                        toggleMessage.transform.SetParent(content.transform);
                        toggleMessage.transform.SetAsLastSibling();
                        toggleMessage.transform.localScale = Vector3.one;
                        toggleMessage.GetComponentInChildren<Text>().text = rawMessage.Value.ToString();
                        phrase = rawMessage.Key;
                        toggleMessage.onValueChanged.AddListener(delegate (bool isMessageActive)
                        {
                            if (isMessageActive == false || currentPhrase == phrase)
                            {
                                return;
                            }
                            currentPhrase = phrase;
                        });
                        if (isTopMessage)
                        {
                            toggleMessage.isOn = false;
                            toggleMessage.isOn = true;
                            isTopMessage = false;
                        }
                        else
                        {
                            toggleMessage.isOn = false;
                        }
                    }
                });
                if (isTopTab)
                {
                    toggleTab.isOn = false;
                    toggleTab.isOn = true;
                    isTopTab = false;
                }
                else
                {
                    toggleTab.isOn = false;
                }
            }
        }

		protected new void Awake()
		{
			base.Awake();

            if (instance != null || ChatManager.IsLegionMember == false)
			{
				Destroy(DialogOutsideGameObject);
				return;
			}
			instance = this;
		}

		private void Start()
		{
			spinner.SetActive(true);
			content.SetActive(false);

			tags.SetActive(false);
			buttonSubmit.gameObject.SetActive(false);
			buttonSubmit.onClick.AddListener(onSubmit);

			StartCoroutine(getFixedPhrasesJson());
		}

		private void Update()
		{
            if (ChatManager.IsLegionMember == false)
            {
                Dismiss();
            }
		}

		private void onSubmit()
		{
			ChatManager.Write(currentPhrase, SubmitType.Normal, InputType.FixedPhrase, delegate (bool succeeded, string error)
            {
                if (succeeded == false)
                {
                    var alert = AlertDialog.Create();
                    alert.Title = Localization.StringConsts.Error;
                    alert.Detail = string.IsNullOrEmpty(error) ? LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_SIMPLE", false, "Undefined") : error;
                    alert.PositiveButtonSettings = new AlertDialog.ButtonSettings(isEnabled: true, text: Localization.StringConsts.OK, cueID: "se_sys_menu_entr");
                    alert.NeutralButtonSettings = alert.NegativeButtonSettings = new AlertDialog.ButtonSettings(isEnabled: false, text: string.Empty, cueID: "se_sys_menu_entr");
                    alert.Show();
                }
                if (instance != null)
                {
                    instance.Dismiss();
                }
            });
			Hide();
		}

		protected void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
			base.OnDestroy();
		}

		public static FixedPhrasesDialog Create(FixedPhrasesDialog prefab)
		{
			return instance == null ? Instantiate(prefab) : instance;
		}
	}
}
