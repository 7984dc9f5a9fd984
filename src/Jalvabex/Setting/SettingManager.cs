/*
 * Builds one settings dialog with five panels (language, sound, graphics, push notifications and
 * data), each a serializable nested class wired to UI objects assigned in the Inspector. Awake
 * keeps the first SettingManager as a static instance. Open reuses that instance or creates one
 * from a Resources prefab, then shows its Dialog. Start initializes each panel once. The language,
 * sound and graphics panels read and write SystemData through UI listeners. The push notification
 * panel loads and saves through NetworkManager coroutines run on the manager, and returns resume
 * and destroy callbacks that OnApplicationPause and OnDestroy invoke. Update closes that panel
 * while the current scene is Opening.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalvabex.Apps;
using Jalvabex.Controllers;
using Jalvabex.Core;
using Jalvabex.Localizations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;
using MiniJSON;
using StringConsts = Jalvabex.Localizations.Localization.StringConsts;

namespace Jalvabex.Setting
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Dialog))]
    public class SettingManager : MonoBehaviour
    {
        /// <summary>
        /// Resources path that Open loads the prefab from when no instance exists yet.
        /// </summary>
        private const string RESOURCE_LOCATION_SETTING_MANAGER = "Prefab/Setting/SettingManager";

        [SerializeField]
        private Language language;

        [SerializeField]
        private Sound sound;

        [SerializeField]
        private Graphic graphic;

        [SerializeField]
        private PushNotification pushNotification;

        [SerializeField]
        private Data data;

        /// <summary>
        /// Set by the first SettingManager to wake, and cleared only by that same object in
        /// OnDestroy. Later copies destroy themselves in Awake.
        /// </summary>
        private static SettingManager instance = null;

        private Dialog dialog;

        /// <summary>
        /// Filled in Start through the out parameter of PushNotification.Initialize, and invoked
        /// from OnApplicationPause when the app resumes.
        /// </summary>
        private Action onApplicationResume;

        /// <summary>
        /// Filled the same way in Start and called from OnDestroy, so it holds nothing until Start
        /// has run.
        /// </summary>
        private Action onDestroy;

        /// <summary>
        /// Base for every panel, holding its main and back buttons. The constructor is protected so
        /// only subclasses build it. PushNotification uses ButtonMain to start loading and
        /// ButtonBack to stop and reset, and the base Initialize does nothing.
        /// </summary>
        public class Setting
        {
            [SerializeField]
            protected Button buttonMain;

            [SerializeField]
            protected Button buttonBack;

            protected Setting() {}

            public Button ButtonMain
            {
                get { return this.buttonMain; }
            }

            public Button ButtonBack
            {
                get { return this.buttonBack; }
            }

            public virtual void Initialize() {}
        }

        [Serializable]
        public class Graphic : Setting
        {
            [FormerlySerializedAs("toggleGpuRenderingEnable")]
            [SerializeField]
            private Toggle toggleGPU;

            [FormerlySerializedAs("toggleGpuRenderingDisable")]
            [SerializeField]
            private Toggle toggleCPU;

            /// <summary>
            /// The toggle matching the stored flag is switched on before any listener is added, so
            /// this initial assignment writes nothing back. Only the GPU toggle gets a listener,
            /// and the flag follows that toggle's on state.
            /// </summary>
            public override void Initialize()
            {
                if(SystemData.UseHardwareAccelerated)
                {
                    this.toggleGPU.isOn = true;
                }
                else
                {
                    this.toggleCPU.isOn = true;
                }

                this.toggleGPU.onValueChanged.AddListener((bool isOn) =>
                {
                    SystemData.UseHardwareAccelerated = isOn;
                });
            }
        }

        [Serializable]
        public class Language : Setting
        {
            /// <summary>
            /// Inspector pairing of one language type with the toggle that selects it. The private
            /// constructor leaves creation to serialization.
            /// </summary>
            [Serializable]
            public class LanguageTypeTogglePair
            {
                [SerializeField]
                private Consts.Language.LanguageType language;

                [SerializeField]
                private Toggle toggle;

                private LanguageTypeTogglePair() {}

                public Consts.Language.LanguageType Language
                {
                    get { return this.language; }
                }

                public Toggle Toggle
                {
                    get { return this.toggle; }
                }
            }

            [SerializeField]
            private List<LanguageTypeTogglePair> toggles;

            [SerializeField]
            private Dialog prefabDialogWaitingText;

            /// <summary>
            /// Each toggle starts on only when its language string equals the language currently
            /// stored in SystemData.
            /// </summary>
            public override void Initialize()
            {
                foreach(LanguageTypeTogglePair ltp in this.toggles)
                {
                    // languageString is declared inside the loop body, so each listener captures
                    // its own language rather than the last one.
                    string languageString = Consts.Language.GetLanguageFromLanguageType(ltp.Language);

                    ltp.Toggle.isOn = (SystemData.GetLanguage() == languageString);

                    // Turn-off events and reselecting the current language both return early, so
                    // only switching to a different language goes on to change settings and
                    // reload.
                    ltp.Toggle.onValueChanged.AddListener((bool isOn) =>
                    {
                        if(
                            (!isOn) ||
                            (SystemData.GetLanguage() == languageString)
                        ) {
                            return;
                        }

                        // The old locale is read before the language changes, because its tail is
                        // reused for the new locale.
                        string localeString = SystemData.GetLocale();

                        SystemData.SetDefaultLanguage(languageString);

                        // A five-character locale keeps everything from index 2 onward. For
                        // example, language "xy" with locale "ab-CD" gives "xy-CD". An empty
                        // locale or one of any other length, such as "ab", gives just "xy".
                        SystemData.SetDefaultLocale(
                            (
                                (!string.IsNullOrEmpty(localeString)) &&
                                (localeString.Length == 5)
                            ) ? (languageString + localeString.Remove(0, 2)) : (languageString)
                        );

                        // The waiting dialog cannot be cancelled. Once it is shown, localization
                        // is refreshed, the dialog is dismissed and the Opening scene is loaded,
                        // so the waiting text is on screen while the refresh runs.
                        Dialog dialogWaitingText = Instantiate(this.prefabDialogWaitingText, Vector3.zero, Quaternion.identity) as Dialog;

                        dialogWaitingText.Cancelable = false;
                        dialogWaitingText.OnShown += () =>
                        {
                            LocalizationManager.Instance.Refresh();

                            dialogWaitingText.Dismiss();

                            Controller.LoadScene("Opening", null);
                        };

                        dialogWaitingText.Show();
                    });
                }
            }
        }

        [Serializable]
        public class Sound : Setting
        {
            /// <summary>
            /// One volume row: the canvas group fades it, the slider holds the value and the text
            /// shows the percentage.
            /// </summary>
            [Serializable]
            public class Value
            {
                [SerializeField]
                private CanvasGroup canvasGroup;

                [SerializeField]
                private Slider slider;

                [SerializeField]
                private Text text;

                private Value() {}

                public Slider Slider
                {
                    get { return this.slider; }
                }

                /// <summary>
                /// When enabled, the row has alpha 1 and the slider is interactable. Otherwise it
                /// uses disabledAlpha (0.5 by default) and the slider is locked.
                /// </summary>
                public void SetEnable(bool val, float disabledAlpha)
                {
                    this.canvasGroup.alpha = (val) ? (1F) : (disabledAlpha);
                    this.Slider.interactable = (val);
                }

                /// <summary>
                /// The slider value times 100 is rounded up. For example, 0.333 gives
                /// CeilToInt(33.3) = 34, shown as "34 %" with the default format.
                /// </summary>
                public void ApplySliderValueToText(string stringValueFormat)
                {
                    this.text.text = string.Format(stringValueFormat, Mathf.CeilToInt(this.Slider.value * 100F).ToString());
                }
            }

            [FormerlySerializedAs("toggleEnable")]
            [SerializeField]
            private Toggle toggleOn;

            [FormerlySerializedAs("toggleDisable")]
            [SerializeField]
            private Toggle toggleOff;

            [SerializeField]
            private Value bgm;

            [FormerlySerializedAs("se")]
            [SerializeField]
            private Value sfx;

            [SerializeField]
            private string stringValueFormat = "{0} %";

            [SerializeField]
            [Range(0F, 1F)]
            private float disabledAlpha = 0.5F;

            public override void Initialize()
            {
                // Sound counts as on when the stored sound-off flag is false.
                bool isOn = !SystemData.GetSoundOff();

                // Toggles are set before the listener is added, so the initial state is not saved
                // back. Only toggleOn has a listener, and turning it off stores sound-off and dims
                // both rows.
                if(isOn)
                {
                    this.toggleOn.isOn = true;
                }
                else
                {
                    this.toggleOff.isOn = true;
                }

                this.toggleOn.onValueChanged.AddListener((bool isOn2) => //引数のisOnとややこしいので2にした、カッコもつけた
                {
                    SystemData.SetSoundOff(!isOn2);

                    this.bgm.SetEnable(isOn2, this.disabledAlpha);
                    this.sfx.SetEnable(isOn2, this.disabledAlpha);
                });

                // Both rows take their enabled look from the stored flag once here. After that,
                // only the toggleOn listener changes it.
                this.bgm.SetEnable(isOn, this.disabledAlpha);
                this.sfx.SetEnable(isOn, this.disabledAlpha);

                // The stored volume is assigned before the listener exists, so the assignment does
                // not write back. The label is therefore refreshed explicitly after the listener
                // is added.
                this.bgm.Slider.value = SystemData.GetBgmVolume();

                this.bgm.Slider.onValueChanged.AddListener((float volume) =>
                {
                    SystemData.SetBgmVolume(volume);

                    this.bgm.ApplySliderValueToText(this.stringValueFormat);
                });

                this.bgm.ApplySliderValueToText(this.stringValueFormat);

                // The sfx row reads and writes the SE volume values in SystemData.
                this.sfx.Slider.value = SystemData.GetSeVolume();

                this.sfx.Slider.onValueChanged.AddListener((float volume) =>
                {
                    SystemData.SetSeVolume(volume);

                    this.sfx.ApplySliderValueToText(this.stringValueFormat);
                });

                this.sfx.ApplySliderValueToText(this.stringValueFormat);
            }
        }

        [Serializable]
        public class PushNotification : Setting
        {
            /// <summary>
            /// One row of the receipt-time area. Any of its three parts may be missing: SetEnable
            /// skips null ones, and GameObject falls back from canvas group to button to text.
            /// </summary>
            [Serializable]
            public class Value
            {
                [SerializeField]
                private CanvasGroup canvasGroup;

                [SerializeField]
                private Button button;

                [SerializeField]
                private Text text;

                private Value() {}

                public GameObject GameObject
                {
                    // Uses the UnityEngine.Object null check, so a missing or destroyed reference
                    // falls through to the next one.
                    get { return (this.canvasGroup != null) ? (this.canvasGroup.gameObject) : ((this.button != null) ? (this.button.gameObject) : (this.text.gameObject)); }
                }

                public Button Button
                {
                    get { return this.button; }
                }

                public Text Text
                {
                    get { return this.text; }
                }

                public void SetEnable(bool val, float disabledAlpha)
                {
                    if(this.button != null)
                    {
                        this.button.interactable = val;
                    }

                    if(this.canvasGroup != null)
                    {
                        this.canvasGroup.alpha = (val) ? (1F) : (disabledAlpha);
                    }
                }
            }

            /// <summary>
            /// Each of these strings is both the request key for NetworkManager and the path passed
            /// to GetUri.
            /// </summary>
            private const string apiLoad = "api/setting/push_notification/info";
            private const string apiSave = "setting/update";

            [SerializeField]
            private Toggle toggleOn;

            [SerializeField]
            private Toggle toggleOff;

            [SerializeField]
            private Value receiptTimeTitle;

            [SerializeField]
            private Value receiptTimeStart;

            [SerializeField]
            private Value receiptTimeHyphen;

            [SerializeField]
            private Value receiptTimeEnd;

            [SerializeField]
            private GameObject gameObjectCurrentTimeTitle;

            [SerializeField]
            private GameObject gameObjectCurrentTimeColon;

            [SerializeField]
            private Text textCurrenTime;

            [SerializeField]
            private GameObject gameObjectSpinner;

            [SerializeField]
            private GameObject gameObjectTextErrorTurningOnDevice;

            [SerializeField]
            private SettingTimeSelector prefabTimeSelector;

            [SerializeField]
            private string timeFormat = "{0}:{1}";

            [SerializeField]
            [Range(0F, 1F)]
            private float disabledAlpha = 0.5F;

            /// <summary>
            /// isPushNotificationPhaseActive is true from the main button press until back.
            /// isLoadSucceeded gates the toggle and time-button handlers. isSaving blocks
            /// overlapping saves. The next five fields are filled from the load response, and
            /// enable, isDST and both times are sent by save.
            /// </summary>
            private bool isPushNotificationPhaseActive = false;
            private bool isLoadSucceeded = false;
            private bool isSaving = false;
            private bool enablable = false;
            private bool enable = false;
            private bool isDST = false;
            private int timeStart;
            private int timeEnd;

            /// <summary>
            /// The coroutine handles are kept so they can be stopped. manager runs them because
            /// this panel class is not a MonoBehaviour.
            /// </summary>
            private IEnumerator loadRoutineWorker = null;
            private IEnumerator saveRoutineWorker = null;
            private MonoBehaviour manager = null;

            public bool IsPushNotificationPhaseActive
            {
                get { return this.isPushNotificationPhaseActive; }
            }

            /// <summary>
            /// The Obsolete error flag turns any direct compile-time call into a build error. A
            /// call made through a Setting reference still reaches this override and throws, so the
            /// overload taking the manager must be used instead.
            /// </summary>
            [Obsolete("Call another Initialize method !!!", true)]
            public override void Initialize()
            {
                throw new Exception("Call another Initialize method !!!");
            }

            /// <summary>
            /// Hands its private onApplicationResume and onDestroy methods out as delegates, wires
            /// every listener, then puts the panel into its loading look: spinner shown, content
            /// hidden, times showing dashes.
            /// </summary>
            public void Initialize(SettingManager mgr, out Action onApplicationResume, out Action onDestroy)
            {
                this.manager = mgr;

                onApplicationResume = this.onApplicationResume;
                onDestroy = this.onDestroy;

                // load returns at once if data is already loaded, so pressing the main button
                // again does not refetch.
                this.buttonMain.onClick.AddListener(() =>
                {
                    this.isPushNotificationPhaseActive = true;

                    this.load();
                });

                // Stops any running load or save and clears both flags so the next open loads
                // again. Both requests are reset in NetworkManager.
                this.buttonBack.onClick.AddListener(() =>
                {
                    if(this.loadRoutineWorker != null)
                    {
                        this.manager.StopCoroutine(this.loadRoutineWorker);
                    }

                    if(this.saveRoutineWorker != null)
                    {
                        this.manager.StopCoroutine(this.saveRoutineWorker);
                    }

                    this.isPushNotificationPhaseActive = false;
                    this.isLoadSucceeded = false;

                    NetworkManager.ResetRequest(PushNotification.apiLoad);
                    NetworkManager.ResetRequest(PushNotification.apiSave);
                });

                // loadCoroutine sets toggleOn.isOn while isLoadSucceeded is still false, so that
                // programmatic change returns here instead of triggering a save. Only user changes
                // after a successful load save.
                this.toggleOn.onValueChanged.AddListener((bool isOn) =>
                {
                    if(!this.isLoadSucceeded)
                    {
                        return;
                    }

                    this.enable = isOn;

                    this.receiptTimeTitle.SetEnable(this.enable, this.disabledAlpha);
                    this.receiptTimeStart.SetEnable(this.enable, this.disabledAlpha);
                    this.receiptTimeHyphen.SetEnable(this.enable, this.disabledAlpha);
                    this.receiptTimeEnd.SetEnable(this.enable, this.disabledAlpha);

                    this.save();
                });

                this.receiptTimeStart.Button.onClick.AddListener(() =>
                {
                    this.onPressedButtonTime(true);
                });

                this.receiptTimeEnd.Button.onClick.AddListener(() =>
                {
                    this.onPressedButtonTime(false);
                });

                this.gameObjectSpinner.SetActive(true);
                this.toggleOn.gameObject.SetActive(false);
                this.toggleOff.gameObject.SetActive(false);
                this.receiptTimeTitle.GameObject.SetActive(false);
                this.receiptTimeStart.GameObject.SetActive(false);
                this.receiptTimeHyphen.GameObject.SetActive(false);
                this.receiptTimeEnd.GameObject.SetActive(false);
                
                this.textCurrenTime.gameObject.SetActive(false);
                this.gameObjectCurrentTimeTitle.SetActive(false);
                this.gameObjectCurrentTimeColon.SetActive(false);
                this.gameObjectTextErrorTurningOnDevice.SetActive(false);

                // With the default format, all three labels read "--:--" until a load fills them.
                string message = string.Format(this.timeFormat, "--", "--");

                this.receiptTimeEnd.Text.text = this.receiptTimeStart.Text.text = this.textCurrenTime.text = message;
            }

            /// <summary>
            /// Returns early until a load has succeeded. Otherwise it builds 24 entries for hours 0
            /// to 23: start entries end in ":00" and end entries in ":59", so hour 7 gives "7:00"
            /// or "7:59". Picking an entry updates the label and stored hour, then saves.
            /// </summary>
            private void onPressedButtonTime(bool isStart)
            {
                if(!this.isLoadSucceeded)
                {
                    return;
                }

                SettingTimeSelector timeSelector = Instantiate(this.prefabTimeSelector, Vector3.zero, Quaternion.identity) as SettingTimeSelector;

                Dialog dialog = timeSelector.Dialog;

                KeyValuePair<string, Action>[] elements = new KeyValuePair<string, Action>[24];

                for(int i = 0; i < 24; i++)
                {
                    // A for loop shares one i across all passes, so every lambda capturing i would
                    // see 24. Copying it into a local declared inside the loop gives each entry
                    // its own hour.
                    int? hour = i;

                    string time = string.Format(this.timeFormat, i.ToString(), (isStart) ? ("00") : ("59"));

                    Action func = () =>
                    {
                        if(isStart)
                        {
                            this.receiptTimeStart.Text.text = time;

                            this.timeStart = hour.Value;
                        }
                        else
                        {
                            this.receiptTimeEnd.Text.text = time;

                            this.timeEnd = hour.Value;
                        }

                        this.save();
                    };

                    elements[i] = new KeyValuePair<string, Action>(time, func);
                }

                timeSelector.SetElements(elements);

                // The user cannot cancel the selector; it closes only through its own flow.
                dialog.CancelMode = Dialog.CancelModeType.Dismiss;
                dialog.Cancelable = false;

                dialog.Show();
            }

            /// <summary>
            /// Returns false for a null WWW, null text, or text that does not deserialize to a JSON
            /// object, because the as cast yields null for any other result. On true, json holds
            /// the top-level dictionary.
            /// </summary>
            private bool isAppropriateData(WWW data, ref Dictionary<string, object> json)
            {
                if(data == null)
                {
                    return false;
                }

                string text = data.text;

                if(text == null)
                {
                    return false;
                }

                json = Json.Deserialize(text) as Dictionary<string, object>;

                if(json == null)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// A load is skipped once one has succeeded. Any load still running is stopped before a
            /// new coroutine starts in its place.
            /// </summary>
            private void load()
            {
                if(this.isLoadSucceeded)
                {
                    return;
                }

                if(this.loadRoutineWorker != null)
                {
                    this.manager.StopCoroutine(this.loadRoutineWorker);
                }

                this.loadRoutineWorker = this.loadCoroutine();

                this.manager.StartCoroutine(this.loadRoutineWorker);
            }

            private IEnumerator loadCoroutine()
            {
                // Every content object is hidden and the spinner shown while the request is in
                // flight.
                this.isLoadSucceeded = false;

                this.gameObjectSpinner.SetActive(true);
                this.toggleOn.gameObject.SetActive(false);
                this.toggleOff.gameObject.SetActive(false);
                this.receiptTimeTitle.GameObject.SetActive(false);
                this.receiptTimeStart.GameObject.SetActive(false);
                this.receiptTimeEnd.GameObject.SetActive(false);
                this.receiptTimeHyphen.GameObject.SetActive(false);
                this.textCurrenTime.gameObject.SetActive(false);
                this.gameObjectCurrentTimeTitle.SetActive(false);
                this.gameObjectCurrentTimeColon.SetActive(false);
                this.gameObjectTextErrorTurningOnDevice.SetActive(false);
                

                // Resetting first clears any earlier state kept under this key before the new
                // request is sent.
                NetworkManager.ResetRequest(PushNotification.apiLoad);

                NetworkManager.Status status = NetworkManager.Status.NoAccess;

                NetworkManager.RequestHttp(PushNotification.apiLoad, NetworkManager.GetUri(PushNotification.apiLoad), null);

                // Polls once per frame while the status is Access. Any other status leaves the
                // loop through the goto, which exits both the switch and the while.
                while(true)
                {
                    status = NetworkManager.CheckWwwAccessMode(PushNotification.apiLoad);

                    switch(status)
                    {
                        case NetworkManager.Status.Access:
                            yield return null;
                            break;

                        default:
                            goto jump;
                    }
                }

                // Finished with unparsable data shows the communication error. Every other status
                // shows the timeout message only when it is TimeOut, and the communication message
                // otherwise.
                jump:

                if(status == NetworkManager.Status.Finished)
                {
                    int timestampH = 0;
                    int timestampM = 0;

                    if(this.isAppropriateLoadData(NetworkManager.GetWwwData(PushNotification.apiLoad), ref timestampH, ref timestampM))
                    {
                        this.gameObjectSpinner.SetActive(false);

                        // When enablable is false, only the error text object is shown and the
                        // toggles and times stay hidden. The load still counts as succeeded.
                        if(this.enablable)
                        {
                            this.toggleOn.gameObject.SetActive(true);
                            this.toggleOff.gameObject.SetActive(true);
                            this.receiptTimeTitle.GameObject.SetActive(true);
                            this.receiptTimeStart.GameObject.SetActive(true);
                            this.receiptTimeHyphen.GameObject.SetActive(true);
                            this.receiptTimeEnd.GameObject.SetActive(true);
                            this.textCurrenTime.gameObject.SetActive(true);
                            this.gameObjectCurrentTimeTitle.SetActive(true);
                            this.gameObjectCurrentTimeColon.SetActive(true);

                            if(this.enable)
                            {
                                this.toggleOn.isOn = true;
                            }
                            else
                            {
                                this.toggleOff.isOn = true;
                            }

                            this.receiptTimeTitle.SetEnable(this.enable, this.disabledAlpha);
                            this.receiptTimeStart.SetEnable(this.enable, this.disabledAlpha);
                            this.receiptTimeHyphen.SetEnable(this.enable, this.disabledAlpha);
                            this.receiptTimeEnd.SetEnable(this.enable, this.disabledAlpha);


                            // For example, timeStart 9 and timeEnd 21 give "9:00" and "21:59". For
                            // the current time, only the minutes are zero-padded, so 8 and 5 give
                            // "8:05".
                            this.receiptTimeStart.Text.text = string.Format(this.timeFormat, this.timeStart.ToString(), "00");
                            this.receiptTimeEnd.Text.text = string.Format(this.timeFormat, this.timeEnd.ToString(), "59");

                            this.textCurrenTime.text = string.Format(this.timeFormat, timestampH.ToString(), timestampM.ToString("00"));
                        }
                        else
                        {
                            this.gameObjectTextErrorTurningOnDevice.SetActive(true);
                        }

                        // This is set only after the toggles were assigned above, so those
                        // assignments did not trigger a save.
                        this.isLoadSucceeded = true;
                    }
                    else
                    {
                        this.onError(false);
                    }
                }
                else
                {
                    this.onError(status == Core.NetworkManager.Status.TimeOut);
                }

                // The load request is reset on every path, so the next load starts from a clean
                // key.
                NetworkManager.ResetRequest(PushNotification.apiLoad);

                yield return null;
            }
           
            /// <summary>
            /// Every one of the seven keys must exist and parse from its ToString text. A JSON true
            /// becomes "True", which bool.TryParse accepts, while a number like 9.5 gives "9.5" and
            /// fails int.TryParse. The fields are written key by key as parsing proceeds, so a
            /// later failure still leaves earlier values changed.
            /// </summary>
            private bool isAppropriateLoadData(WWW data, ref int timestampH, ref int timestampM)
            {
                Dictionary<string, object> json = null;
                
                if(!this.isAppropriateData(data, ref json))
                {
                    return false;
                }

                bool tryParse_enablable = (json.ContainsKey("enablable") && bool.TryParse(json["enablable"].ToString(), out this.enablable));
                bool tryParse_enable = (json.ContainsKey("enable") && bool.TryParse(json["enable"].ToString(), out this.enable));
                bool tryParse_isDST = (json.ContainsKey("is_DST") && bool.TryParse(json["is_DST"].ToString(), out this.isDST));
                bool tryParse_timestampH = (json.ContainsKey("timestamp_h") && int.TryParse(json["timestamp_h"].ToString(), out timestampH));
                bool tryParse_timestampM = (json.ContainsKey("timestamp_m") && int.TryParse(json["timestamp_m"].ToString(), out timestampM));
                bool tryParse_timeStart = (json.ContainsKey("time_start") && int.TryParse(json["time_start"].ToString(), out this.timeStart));
                bool tryParse_timeEnd = (json.ContainsKey("time_end") && int.TryParse(json["time_end"].ToString(), out this.timeEnd));

                return (
                    (tryParse_enablable) &&
                    (tryParse_enable) &&
                    (tryParse_isDST) &&
                    (tryParse_timestampH) &&
                    (tryParse_timestampM) &&
                    (tryParse_timeStart) &&
                    (tryParse_timeEnd)
                );
            }

            /// <summary>
            /// While a save is running, further calls are dropped, not queued.
            /// </summary>
            private void save()
            {
                if(this.isSaving)
                {
                    return;
                }

                if(this.saveRoutineWorker != null)
                {
                    this.manager.StopCoroutine(this.saveRoutineWorker);
                }

                this.saveRoutineWorker = this.saveCoroutine();

                this.manager.StartCoroutine(this.saveRoutineWorker);
            }

            /// <summary>
            /// A non-cancellable spinner covers the screen during the request. On success, the data
            /// is reloaded so the panel shows what the server now holds.
            /// </summary>
            private IEnumerator saveCoroutine()
            {
                this.isSaving = true;

                SpinnerDialog spinner = SpinnerDialog.Create();

                spinner.Cancelable = false;

                spinner.Show();

                NetworkManager.ResetRequest(PushNotification.apiSave);

                NetworkManager.Status status = NetworkManager.Status.NoAccess;

                // For example, enable on, hours 9 and 21, isDST off sends ajax=1, enable=1,
                // start_time=9, end_time=21, is_dst=0. isDST is whatever the last load returned.
                Dictionary<string, string> query =
                        new Dictionary<string, string> () {
                            { "ajax", "1" },
                            { "enable", (this.enable) ? "1" : "0" },
                            { "start_time", this.timeStart.ToString() },
                            { "end_time", this.timeEnd.ToString() },
                            { "is_dst", (this.isDST) ? "1" : "0" }
                        };
                
                NetworkManager.RequestHttp(PushNotification.apiSave, NetworkManager.GetUri(PushNotification.apiSave, query), null);

                while(true)
                {
                    status = NetworkManager.CheckWwwAccessMode(PushNotification.apiSave);

                    switch(status)
                    {
                        case NetworkManager.Status.Access:
                            yield return null;
                            break;

                        default:
                            goto jump;
                    }
                }

                jump:

                if(status == NetworkManager.Status.Finished)
                {   
                    if(this.isAppropriateSaveData(NetworkManager.GetWwwData(PushNotification.apiSave)))
                    {
                        // Clearing the flag lets load run again. It starts its own coroutine while
                        // this one finishes.
                        this.isLoadSucceeded = false;
                        this.load();
                    }
                    else
                    {
                        this.onError(false);
                    }
                }
                else
                {
                    this.onError(status == Core.NetworkManager.Status.TimeOut);
                }

                // Every path reaches here, so the spinner is dismissed and isSaving cleared
                // whatever the result.
                spinner.Dismiss();

                this.isSaving = false;

                NetworkManager.ResetRequest(PushNotification.apiSave);

                yield return null;
            }

            /// <summary>
            /// Success needs a "result" key whose text parses as true. If it is missing, unparsable
            /// or false, the caller shows the communication error.
            /// </summary>
            private bool isAppropriateSaveData(WWW data)
            {
                Dictionary<string, object> json = null;
                
                if(!this.isAppropriateData(data, ref json))
                {
                    return false;
                }
                
                bool result = false;

                bool tryParse_result = (json.ContainsKey("result") && bool.TryParse(json["result"].ToString(), out result));

                return  (
                    (tryParse_result) &&
                    (result)
                );
            }

            /// <summary>
            /// Shows a non-cancellable error alert whose only visible button invokes the back
            /// button's handlers. Those stop both coroutines and clear the flags, leaving the panel
            /// to reload on its next open. The negative and neutral buttons share one settings
            /// object with a false first flag and an empty label.
            /// </summary>
            private void onError(bool isTimeOut)
            {
                AlertDialog alert = AlertDialog.Create();

                alert.Title = StringConsts.Error;
                alert.Detail = (isTimeOut) ? (LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_TIMEOUT")) : (LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_COMMUNICATION"));
                alert.CancelMode = Dialog.CancelModeType.Dismiss;

                AlertDialog.ButtonSettings buttonSettingsEmpty = new AlertDialog.ButtonSettings(
                    false,
                    string.Empty,
                    null,
                    "se_sys_menu_entr",
                    null
                );

                alert.PositiveButtonSettings = new AlertDialog.ButtonSettings(
                    true,
                    StringConsts.OK,
                    () =>
                    {
                        this.buttonBack.onClick.Invoke();
                    },
                    "se_sys_menu_entr",
                    null
                );

                alert.NegativeButtonSettings = alert.NeutralButtonSettings = buttonSettingsEmpty;
                
                alert.Cancelable = false;

                alert.Show();
            }

            /// <summary>
            /// Resuming always marks the data as stale. It reloads at once only while the panel is
            /// active and no save is running; otherwise the next main-button press reloads.
            /// </summary>
            private void onApplicationResume()
            {
                this.isLoadSucceeded = false;
                if(this.isPushNotificationPhaseActive && !this.isSaving)
                {
                    this.load();
                }
            }

            /// <summary>
            /// Clears both request keys in NetworkManager when the manager is destroyed.
            /// </summary>
            private void onDestroy()
            {
                NetworkManager.ResetRequest(PushNotification.apiLoad);
                NetworkManager.ResetRequest(PushNotification.apiSave);
            }
        }

        /// <summary>
        /// In the Opening scene, the push notification entry button is hidden. The activeSelf check
        /// keeps this from calling SetActive every frame.
        /// </summary>
        private void setButtons()
        {
            if(
                (Controller.SceneName == "Opening") &&
                (this.pushNotification.ButtonMain.gameObject.activeSelf)
            ) {
                this.pushNotification.ButtonMain.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// A second SettingManager destroys itself and returns before caching its Dialog. Because
        /// instance is not that object, its OnApplicationPause and OnDestroy also return early.
        /// </summary>
        private void Awake()
        {
            if(instance != null)
            {
                Destroy(this.gameObject);

                return;
            }

            instance = this;

            this.dialog = GetComponent<Dialog>();
        }

        /// <summary>
        /// If no instance exists, a new one is instantiated from the prefab. Its Awake runs during
        /// Instantiate when the prefab is active, which sets dialog before Show is called.
        /// </summary>
        public static void Open()
        {
            SettingManager settingManager = instance;

            if(settingManager == null)
            {
                settingManager = (Instantiate(Resources.Load<SettingManager>(SettingManager.RESOURCE_LOCATION_SETTING_MANAGER), Vector3.zero, Quaternion.identity) as SettingManager);
            }

            settingManager.dialog.Show();
        }

        /// <summary>
        /// PushNotification receives this manager to run its coroutines, and returns its resume and
        /// destroy callbacks into this object's fields.
        /// </summary>
        private void Start()
        {
            this.setButtons();

            // 言語
            this.language.Initialize();
            // サウンド
            this.sound.Initialize();
            // グラフィック
            this.graphic.Initialize();
            // プッシュ通知
            this.pushNotification.Initialize(this, out this.onApplicationResume, out this.onDestroy);
            // データ
            this.data.Initialize();
        }

        /// <summary>
        /// Each frame in the Opening scene, an active push notification panel is closed by invoking
        /// its back button.
        /// </summary>
        private void Update()
        {
            this.setButtons();

            if(
                (Controller.SceneName == "Opening") &&
                (this.pushNotification.IsPushNotificationPhaseActive)
            ) {
                this.pushNotification.ButtonBack.onClick.Invoke();
            }
        }

        /// <summary>
        /// Only the live instance reacts, and only on resume (pause false).
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if(instance != this)
            {
                return;
            }

			if(!pause)
            {
                if(this.onApplicationResume != null)
                {
                    this.onApplicationResume();
                }
			}
		}

        private void OnDestroy()
        {
            if(instance != this)
            {
                return;
            }

            this.onDestroy();

            instance = null;
        }

        /// <summary>
        /// Clear-cache confirmation: the positive button is labelled Cancel and does nothing else,
        /// the negative button labelled OK calls Controller.ClearCache(false), and the neutral
        /// button is built with a false flag and an empty label.
        /// </summary>
        [Serializable]
        public class Data : Setting
        {
            [SerializeField]
            private Button buttonClearCache;

            public override void Initialize()
            {
                this.buttonClearCache.onClick.AddListener(() =>
                {
                    AlertDialog alert = AlertDialog.Create();
                    alert.Title = LocalizationManager.Instance.GetValue("UNITY_CLIENT_CLEAR_CACHE");
                    alert.Detail = LocalizationManager.Instance.GetValue("UNITY_CLIENT_DIALOG_CONFIRMATION_DETAIL");

                    alert.PositiveButtonSettings = new AlertDialog.ButtonSettings(
                        true,
                        StringConsts.Cancel,
                        null,
                        "se_sys_menu_entr",
                        null
                    );
                    
                    alert.NeutralButtonSettings = new AlertDialog.ButtonSettings(
                        false,
                        string.Empty,
                        null,
                        "se_sys_menu_entr",
                        null
                    );

                    alert.NegativeButtonSettings = new AlertDialog.ButtonSettings(
                        true,
                        StringConsts.OK,
                        () =>
                        {
                            Controller.ClearCache(false);
                        },
                        "se_sys_menu_entr",
                        null
                    );

                    alert.CancelMode = Dialog.CancelModeType.Dismiss;

                    alert.Show();
                });
            }
        }
    }
}
