/*
 * Serializable groups of UI references (texts, images, buttons and GameObjects that can be
 * switched on and off) for the warship combat screens, filled in through the Unity Inspector. They
 * hold no logic of their own. Larger groups are built by nesting smaller ones: ShipChargeSettings,
 * for example, holds one ChargeSettings per ship system plus one for vehicles, and each
 * ChargeSettings in turn holds a NumSettings. Nested groups are created in field initializers, so
 * an instance made with new has no null sub-groups.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalvabex.Utils;

namespace Jalvabex.WarshipCombat
{
    #region Setting
    /// <summary>
    /// セッティングダイアログボタンクラス
    /// </summary>
    [System.Serializable]
    public class DialogButtonSettings
    {
        /// <summary>
        /// Kept apart from GameObjectButton, so the unusable-state object and the button object can
        /// be switched on and off independently.
        /// </summary>
        [Tooltip("不可用GameObj")]
        public GameObject GameObjectDisable;
        [Tooltip("ボタンGameObject")]
        public GameObject GameObjectButton;
        /// <summary>
        /// ButtonElement is the Button component and GameObjectButton a separate GameObject
        /// reference; nothing here requires them to point at the same object.
        /// </summary>
        [Tooltip("ボタン")]
        public Button ButtonElement;
        [Tooltip("ボタン文言")]
        public Text TextButton;
    }

    /// <summary>
    /// セッティングダイアログベースクラス
    /// </summary>
    [System.Serializable]
    public class DialogBaseSettings
    {
        /// <summary>
        /// The dialog root and the object used for closing are separate references, so each is
        /// assigned on its own in the Inspector.
        /// </summary>
        [Tooltip("ゲームオブジェクト")]
        public GameObject gameObjectElement;
        [Tooltip("閉じる用オブジェクト")]
        public GameObject gameObjectCloseElement;
        [Tooltip("タイトル")]
        public Text TextTitle;
        [Tooltip("説明文")]
        public Text TextDescription;
        /// <summary>
        /// Created inline so the nested button group exists even when this class is constructed in
        /// code rather than deserialized.
        /// </summary>
        [Tooltip("閉じるボタン")]
        public DialogButtonSettings ButtonCloseInfo = new DialogButtonSettings();
    }

    /// <summary>
    /// タイマーセッティングクラス
    /// </summary>
    [System.Serializable]
    public class TimerSettings
    {
        /// <summary>
        /// Seconds are split across two Text fields, one per digit, while minutes get a single
        /// field; a time of 1:05 corresponds to 1, 0 and 5 in the three fields.
        /// </summary>
        [Tooltip("分")]
        public Text TextMin;
        [Tooltip("秒(十の位)")]
        public Text TextSecTens;
        [Tooltip("秒(一の位)")]
        public Text TextSecOnes;
    }

    /// <summary>
    /// 数字セッティングクラス
    /// </summary>
    [System.Serializable]
    public class NumSettings
    {
        /// <summary>
        /// A current/maximum pair of labels, reused by the system, charge, scout, vehicle and power
        /// groups below.
        /// </summary>
        [Tooltip("現在値")]
        public Text TextNow;
        [Tooltip("最大値")]
        public Text TextMax;
    }

    /// <summary>
    /// ギルド情報クラス
    /// </summary>
    [System.Serializable]
    public class GuildSettings
    {
        [Tooltip("ギルド名")]
        public Text TextGuildName;
        [Tooltip("ギルドレベル")]
        public Text TextGuildLevel;
        /// <summary>
        /// The ship picture is a SpriteRenderer in the scene, unlike the symbol below, which is a
        /// UI Image.
        /// </summary>
        [Tooltip("戦艦画像")]
        public SpriteRenderer SpriteRendererShip;
        [Tooltip("戦艦煙0")]
        public GameObject GameObjectSmoke0;
        [Tooltip("戦艦煙1")]
        public GameObject GameObjectSmoke1;
        [Tooltip("戦艦煙2")]
        public GameObject GameObjectSmoke2;
        [Tooltip("シンボル画像")]
        public Image ImageSymbol;
        [Tooltip("シンボルカラー")]
        public GraphicColorMultiplier GraphicColorSymbol;
    }

    /// <summary>
    /// システムセッティングクラス
    /// </summary>
    [System.Serializable]
    public class ShipSystemSettings
    {
        /// <summary>
        /// One gauge image plus a current/maximum pair; ShipSettings holds four of these, one per
        /// ship system.
        /// </summary>
        [Tooltip("ゲージ")]
        public Image ImageGauge;
        [Tooltip("システム情報")]
        public NumSettings NumInfo = new NumSettings();
    }
    /// <summary>
    /// チャージセッティングクラス
    /// </summary>
    [System.Serializable]
    public class ChargeSettings
    {
        /// <summary>
        /// Four state GameObjects (unusable, system down, order, forbid) sit beside the button, so
        /// each state can be shown independently of the others.
        /// </summary>
        [Tooltip("不可用GameObj")]
        public GameObject GameObjectDisable;
        [Tooltip("システムダウン用GameObj")]
        public GameObject GameObjectSystemDown;
        [Tooltip("システムダウン用GameObj")]
        public Text TextSystemDown;
        [Tooltip("指示用GameObj")]
        public GameObject GameObjectOrder;
        [Tooltip("禁止用GameObj")]
        public GameObject GameObjectForbid;
        [Tooltip("ボタン")]
        public Button ButtonElement;
        /// <summary>
        /// The gauge is drawn from three separate Image layers: the main gauge, a background gauge
        /// and a stock-charge gauge.
        /// </summary>
        [Tooltip("ゲージ")]
        public Image ImageGauge;
        [Tooltip("背景ゲージ")]
        public Image ImageBackgroundGauge;
        [Tooltip("ストックチャージゲージ")]
        public Image ImageStockChargeGauge;
        /// <summary>
        /// Created inline like the other nested groups, so the numbers group is never null on a
        /// newly constructed instance.
        /// </summary>
        [Tooltip("チャージ情報")]
        public NumSettings ChargeNumInfo = new NumSettings();
    }
    /// <summary>
    /// チャージ状況セッティングクラス
    /// </summary>
    [System.Serializable]
    public class ChargeStateSettings
    {
        /// <summary>
        /// A reduced form of ChargeSettings with just the gauge and the numbers, embedded in the
        /// vehicle, power and main-cannon groups.
        /// </summary>
        [Tooltip("ゲージ")]
        public Image ImageGauge;
        [Tooltip("チャージ情報")]
        public NumSettings ChargeNumInfo = new NumSettings();
    }
    /// <summary>
    /// 偵察セッティングクラス
    /// </summary>
    [System.Serializable]
    public class ScoutSettings
    {
        /// <summary>
        /// The scout view of a system has its own gauge layers and system-down display but no
        /// button or order/forbid objects, unlike ChargeSettings.
        /// </summary>
        [Tooltip("システムダウン用GameObj")]
        public GameObject GameObjectSystemDown;
        [Tooltip("システムダウン用GameObj")]
        public Text TextSystemDown;
        [Tooltip("ゲージ")]
        public Image ImageGauge;
        [Tooltip("ゲージ背景")]
        public Image ImageGaugeBackground;
        [Tooltip("ゲージストック")]
        public Image ImageGaugeStock;
        [Tooltip("チャージ情報")]
        public NumSettings ChargeNumInfo = new NumSettings();
    }
    /// <summary>
    /// シップセットクラス
    /// </summary>
    [System.Serializable]
    public class ShipSettings
    {
        /// <summary>
        /// These four entries match the first four entries of ShipChargeSettings; the vehicle entry
        /// there has no counterpart here.
        /// </summary>
        [Tooltip("ターボレーザー")]
        public ShipSystemSettings MainCannonInfo = new ShipSystemSettings();
        [Tooltip("レーザー砲")]
        public ShipSystemSettings SubCannonInfo = new ShipSystemSettings();
        [Tooltip("シールド")]
        public ShipSystemSettings ShieldInfo = new ShipSystemSettings();
        [Tooltip("修復")]
        public ShipSystemSettings HpInfo = new ShipSystemSettings();
    }
    /// <summary>
    /// チャージ状況セットクラス
    /// </summary>
    [System.Serializable]
    public class ShipChargeSettings
    {
        [Tooltip("ターボレーザー")]
        public ChargeSettings MainCannonChargeInfo = new ChargeSettings();
        [Tooltip("レーザー砲")]
        public ChargeSettings SubCannonChargeInfo = new ChargeSettings();
        [Tooltip("シールド")]
        public ChargeSettings ShieldChargeInfo = new ChargeSettings();
        [Tooltip("修復")]
        public ChargeSettings HpChargeInfo = new ChargeSettings();
        /// <summary>
        /// Vehicles use the same ChargeSettings shape as the four ship systems, so they carry a
        /// button and state objects too.
        /// </summary>
        [Tooltip("艦載機")]
        public ChargeSettings VehicleChargeInfo = new ChargeSettings();
    }

    /// <summary>
    /// チャージ状況偵察セットクラス
    /// </summary>
    [System.Serializable]
    public class ShipChargeScoutSettings
    {
        [Tooltip("偵察情報GameObject")]
        public GameObject GameObjectElement;
        [Tooltip("偵察情報タイトル")]
        public Text TextScoutTitle;
        /// <summary>
        /// ScoutDatetime is a Text, so an acquisition time must already be a formatted string when
        /// it is shown.
        /// </summary>
        [Tooltip("取得時間")]
        public Text ScoutDatetime;
        [Tooltip("ターボレーザー")]
        public ScoutSettings MainCannonChargeInfo = new ScoutSettings();
        [Tooltip("レーザー砲")]
        public ScoutSettings SubCannonChargeInfo = new ScoutSettings();
        [Tooltip("シールド")]
        public ScoutSettings ShieldChargeInfo = new ScoutSettings();
        [Tooltip("修復")]
        public ScoutSettings HpChargeInfo = new ScoutSettings();
        /// <summary>
        /// Unlike the four systems above, vehicles get only a current/maximum pair in the scout
        /// view, with no gauge or system-down display.
        /// </summary>
        [Tooltip("艦載機")]
        public NumSettings VehicleChargeNumInfo = new NumSettings();
    }

    /// <summary>
    /// 白兵セッティングクラス
    /// </summary>
    [System.Serializable]
    public class AbordageSettings
    {
        /// <summary>
        /// The abordage, vehicle, power and main-cannon groups each pair an unusable-state
        /// GameObject with a Button, the same pattern as DialogButtonSettings.
        /// </summary>
        [Tooltip("不可用GameObj")]
        public GameObject GameObjectDisable;
        [Tooltip("ボタン")]
        public Button ButtonElement;
        [Tooltip("白兵戦名")]
        public Text TextName;
        [Tooltip("コンボ名")]
        public Text TextCombo;
        [Tooltip("現在値")]
        public Text TextNowNum;
        /// <summary>
        /// The BP amount has both a gauge image and a numeric text, separate from TextNowNum.
        /// </summary>
        [Tooltip("Bpゲージ")]
        public Image ImageBpGauge;
        [Tooltip("BP")]
        public Text TextBpNum;
    }

    /// <summary>
    /// 艦載機セッティングクラス
    /// </summary>
    [System.Serializable]
    public class VehicleSettings
    {
        [Tooltip("不可用GameObj")]
        public GameObject GameObjectDisable;
        [Tooltip("ボタン")]
        public Button ButtonElement;
        [Tooltip("艦載機発進名")]
        public Text TextName;
        [Tooltip("出撃text")]
        public Text TextSally;
        [Tooltip("状況用Text")]
        public Text TextState;
        /// <summary>
        /// Two separate number groups: one for sally counts and one, inside ChargeState, for charge
        /// progress.
        /// </summary>
        [Tooltip("出撃情報")]
        public NumSettings VehicleSallyNumInfo = new NumSettings();
        [Tooltip("チャージ状況")]
        public ChargeStateSettings ChargeState = new ChargeStateSettings();
    }

    /// <summary>
    /// PSOパワーセッティングクラス
    /// </summary>
    [System.Serializable]
    public class PowerSettings
    {
        [Tooltip("不可用GameObj")]
        public GameObject GameObjectDisable;
        [Tooltip("ボタン")]
        public Button ButtonElement;
        [Tooltip("パワー名")]
        public Text TextName;
        [Tooltip("Epゲージ")]
        public Image ImageEpGauge;
        /// <summary>
        /// EP is shown through ImageEpGauge and the EpNumInfo pair, while charge progress has its
        /// own ChargeState gauge and numbers.
        /// </summary>
        [Tooltip("チャージ状況")]
        public ChargeStateSettings ChargeState = new ChargeStateSettings();
        [Tooltip("EP")]
        public NumSettings EpNumInfo = new NumSettings();
    }

    /// <summary>
    /// ターボレーザーセッティングクラス
    /// </summary>
    [System.Serializable]
    public class MainCannonFireSettings
    {
        [Tooltip("不可用GameObj")]
        public GameObject GameObjectDisable;
        [Tooltip("ボタン")]
        public Button ButtonElement;
        [Tooltip("状況用Text")]
        public Text TextState;
        /// <summary>
        /// Created inline so the charge display group is never null on a newly constructed
        /// instance.
        /// </summary>
        [Tooltip("チャージ状況")]
        public ChargeStateSettings ChargeState = new ChargeStateSettings();
    }
    #endregion
}
