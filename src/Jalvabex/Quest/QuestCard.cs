using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using Jalvabex.Quest.Weapon;
using Jalvabex.AssetBundles;

namespace Jalvabex.Quest {
	/// <summary>
	/// カードクラス
	/// </summary>
	[RequireComponent(typeof(Collider))]
	[RequireComponent(typeof(Animator))]
	public class QuestCard : MonoBehaviour {

		#region SUB-CLASS
		/// <summary>
		/// エフェクト
		/// </summary>
		private class Effect {

			/// <summary>
			/// コンストラクタ
			/// </summary>
			private Effect() {
			}

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="parent">カードローカル位置アンカー</param>
			/// <param name="speed">再生速度</param>
			public Effect(Transform parent, float speed) {
				// Each Effect builds its own instance from the shared prefab. The card then reuses
				// it through the idle list instead of destroying it.
				GameObject = Instantiate ( Resources.Load<GameObject> (RESOURCE_EFFECT_CARD)) as GameObject;
				Transform = GameObject.transform;
				Animator = GameObject.GetComponent<Animator>();
				// The speed is passed in by the card. It is 1 / BattleIntervalTime, so an interval
				// of 0.5 plays effects at double speed.
				Animator.speed = speed;

				Transform.SetParent(parent);
				// The rotation is copied from the parent, and the local position is zeroed only
				// after SetParent. This keeps the effect on the anchor whatever the world pose of
				// the card.
				Transform.rotation = Transform.parent.rotation;
				Transform.localPosition = Vector3.zero;

				// The effect starts hidden. PlayEffectCardAnimation turns it on when it is used.
				GameObject.SetActive(false);
			}

			/// <summary>
			/// 本体
			/// </summary>
			public GameObject GameObject { get; private set; }

			/// <summary>
			/// Transform
			/// </summary>
			public Transform Transform { get; private set; }

			/// <summary>
			/// アニメータ
			/// </summary>
			public Animator Animator { get; private set; }
		}

		/// <summary>
		/// スキルパラメータクラス
		/// </summary>
		public class SkillData {
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public SkillData() {
				Name = null;
				Comment = null;
				Level = 0;
				Opportunity = 0;
				Priority = 0;
				Parameter = null;
				Targets = null;
				Probability = 0;
				Effect = 0;
			}
			/// <summary>
			/// コピーコンストラクタ
			/// </summary>
			/// <param name="value">コピー元</param>
			public SkillData(SkillData value) : this() {
				// A null source leaves the defaults from this(). In that case Targets stays null
				// rather than becoming an empty list.
				if ( value == null ) {
					return;
				}
				Name = value.Name;
				Comment = value.Comment;
				Level = value.Level;
				Opportunity = value.Opportunity;
				Priority = value.Priority;
				Parameter = value.Parameter;
				// Targets is the only member copied deeply. Without this copy, edits to the
				// running skill's targets would also change the stored default skill.
				Targets = value.Targets != null ? new List<int>(value.Targets) : new List<int>();
				Probability = value.Probability;
				Effect = value.Effect;
			}

			/// <summary>
			/// スキル名
			/// </summary>
			public string Name { get; set; }

			/// <summary>
			/// コメント
			/// </summary>
			public string Comment { get; set; }

			/// <summary>
			/// スキルレベル
			/// </summary>
			public int Level { get; set; }

			/// <summary>
			/// 発動機会
			/// </summary>
			public int Opportunity { get; set; }

			/// <summary>
			/// Opportunity の値
			/// </summary>
			public static class _Opportunity {
				/// <summary>
				/// 戦闘開始時(配置時)
				/// </summary>
				public const int battle_start = 0;
			}

			/// <summary>
			/// 発動優先度
			/// </summary>
			public int Priority { get; set; }

			/// <summary>
			/// 発動条件(文字列)
			/// </summary>
			public string Parameter { get; set; }

			/// <summary>
			/// スキル効果を受けるカード
			/// </summary>
			public List<int> Targets { get; set; }

			/// <summary>
			/// スキル発動確率
			/// </summary>
			public float Probability { get; set; }

			/// <summary>
			/// スキル効果
			/// </summary>
			public float Effect { get; set; }
		}
		#endregion

		#region CONSTANT
		/// <summary>
		///  体力ゲージhudプレハブリソースパス
		/// </summary>
		private const string RESOURCE_CARD_HP_HUD = "Prefab/Quest/UI/CardHPHud";
		/// <summary>
		/// スタックプレハブリソースパス
		/// </summary>
		private const string RESOURCE_STACK = "Prefab/Quest/Stack";
		/// <summary>
		/// エリアプレハブリソースパス
		/// </summary>
		private const string RESOURCE_AREA = "Prefab/Quest/Area";
		/// <summary>
		/// カードエフェクトプレハブリソースパス
		/// </summary>
		private const string RESOURCE_EFFECT_CARD = "Prefab/Quest/Effect/EffectCard";
		/// <summary>
		/// ラインエフェクトプレハブリソースパス
		/// </summary>
		private const string RESOURCE_EFFECT_LINE = "Prefab/Quest/Effect/EffectLine";
		/// <summary>
		/// テクスチャアトラスサイズ
		/// </summary>
		private const int SIZE_TEXTUTRE_ATLAS = 1024;
		#endregion

		#region INSPECTOR
		/// <summary>
		/// カードボディ描画クラス
		/// </summary>
		[SerializeField]
		private MeshFilter meshFilterBody;
		/// <summary>
		/// 効果範囲描画クラス
		/// </summary>
		[SerializeField]
		private Renderer rendererRange;
		/// <summary>
		/// コスト表示テキスト
		/// </summary>
		[SerializeField]
		private TextMesh textMeshCost;
		/// <summary>
		/// 体力ゲージアンカー
		/// </summary>
		[SerializeField]
		private GameObject gameObjectAnchorHud;
		/// <summary>
		/// エフェクト配置アンカー
		/// </summary>
		[SerializeField]
		private Transform transformAnchorEffectCard;
		/// <summary>
		/// スタックアンカー
		/// </summary>
		[SerializeField]
		private Transform transformAnchorStack;
		/// <summary>
		/// エフェクトアンカー(右上)
		/// </summary>
		[SerializeField]
		private Transform transformAnchorTopRight;
		/// <summary>
		/// エフェクトアンカー(左上)
		/// </summary>
		[SerializeField]
		private Transform transformAnchorTopLeft;
		/// <summary>
		/// ライトセーバーアンカー(敵用)
		/// </summary>
		[SerializeField]
		private Transform transformAnchorLightSaberEnemy;
		/// <summary>
		/// ライトセーバーアンカー(自機用)
		/// </summary>
		[SerializeField]
		private Transform transformAnchorLightSaberPlayer;
		/// <summary>
		/// 滑らか処理の早さ
		/// </summary>
		[SerializeField]
		private float scaleTimeAnimation = 10.0f;
		/// <summary>
		/// エフェクトラインの最小の高さ
		/// </summary>
		[SerializeField]
		private float effectLineMinHeight = 90.0f;
		/// <summary>
		/// エフェクトラインが出現するまでのカウント数
		/// </summary>
		[SerializeField]
		private int countNextEffectLineAppears = 2;
		#endregion

		#region PRIVATE/PROTECTED MENBER VARIABLE
		/// <summary>
		/// カードボディ描画クラス
		/// </summary>
		private Renderer rendererBody;
		/// <summary>
		/// カードボディ位置
		/// </summary>
		private Vector3 targetPosition = new Vector3();
		/// <summary>
		/// カードボディ回転
		/// </summary>
		private Quaternion targetRotation = new Quaternion();
		/// <summary>
		/// アニメータ
		/// </summary>
		private Animator animatorCard;
		/// <summary>
		/// 体力ゲージHUDゲームオブジェクト
		/// </summary>
		private GameObject gameObjectHPHudGauge;
		/// <summary>
		/// 体力ゲージHUD-Image
		/// </summary>
		private Image imageHPHudFill;
		/// <summary>
		/// 体力ゲージ
		/// </summary>
		private RectTransform rectTransfomrHPHudGauge;
		/// <summary>
		/// エリアゲームオブジェクト
		/// </summary>
		private GameObject gameObjectArea;
		/// <summary>
		/// スタックゲームオブジェクト
		/// </summary>
		private GameObject gameObjectStack;
		/// <summary>
		/// スタックTransform
		/// </summary>
		private Transform transformStack;
		/// <summary>
		/// スタック
		/// </summary>
		private QuestCardStack stack;
		/// <summary>
		/// UID(読出し時)
		/// </summary>
		private int defaultUid = -1;
		/// <summary>
		/// UID
		/// </summary>
		private int uid;
		/// <summary>
		/// カードシリアル(読出し時)
		/// </summary>
		private string defaultCardSerial = string.Empty;
		/// <summary>
		/// カードシリアル(動作中)
		/// </summary>
		private string cardSerial;
		/// <summary>
		/// カード名(読出し時)
		/// </summary>
		private string defaultCardName;
		/// <summary>
		/// カード名(動作中)
		/// </summary>
		private string cardName;
		/// <summary>
		/// レアリティ(読出し時)
		/// </summary>
		private int defaultRarity = -1;
		/// <summary>
		/// レアリティ(動作中)
		/// </summary>
		private int rarity;
		/// <summary>
		/// 属性(読出し時)
		/// </summary>
		private int defaultAttribute = -1;
		/// <summary>
		/// 属性(動作中)
		/// </summary>
		private int attribute;
		/// <summary>
		/// 攻撃力(読出し時)
		/// </summary>
		private float defaultAtk = -1;
		/// <summary>
		/// 攻撃力(動作中)
		/// </summary>
		private float atk;
		/// <summary>
		/// 体力(読出し時)
		/// </summary>
		private float defaultDef;
		/// <summary>
		/// 体力(動作中)
		/// </summary>
		private float def;
		/// <summary>
		/// 命中率(読出し時)
		/// </summary>
		private float defaultAcc = -1;
		/// <summary>
		/// 命中率(動作中)
		/// </summary>
		private float acc;
		/// <summary>
		/// 回避率(読出し時)
		/// </summary>
		private float defaultEva = -1;
		/// <summary>
		/// 回避率(動作中)
		/// </summary>
		private float eva;
		/// <summary>
		/// コスト(読出し時)
		/// </summary>
		private int defaultCost = -1;
		/// <summary>
		/// コスト(動作中)
		/// </summary>
		private int cost;
		/// <summary>
		/// レンジ(読出し時)
		/// </summary>
		private int defaultRange = -1;
		/// <summary>
		/// レンジ(動作中)
		/// </summary>
		private int range = 1;
		/// <summary>
		/// 種類(読出し時)
		/// </summary>
		private int defaultCardType = -1;
		/// <summary>
		/// 種類(動作中)
		/// </summary>
		private int cardType = 1;
		/// <summary>
		/// 進化(読出し時)
		/// </summary>
		private int defaultEvolution = -1;
		/// <summary>
		/// 進化(動作中)
		/// </summary>
		private int evolution;
		/// <summary>
		/// 攻撃間隔(読出し時)
		/// </summary>
		private float defaultAtkTime = -1;
		/// <summary>
		/// 攻撃間隔(動作中)
		/// </summary>
		private float atkTime;
		/// <summary>
		/// 攻撃効果範囲(読出し時)
		/// </summary>
		private int defaultAtkAreaType = -1;
		/// <summary>
		/// 攻撃効果範囲(動作中)
		/// </summary>
		private int atkAreaType;
		/// <summary>
		/// スタック数(読出し時)
		/// </summary>
		private int defaultStackNum = -1;
		/// <summary>
		/// スタック数(動作中)
		/// </summary>
		private int stackNum;
		/// <summary>
		/// 攻撃可能間隔(動作中)
		/// </summary>
		private int atkWait;
		/// <summary>
		/// 攻撃可能間隔カウンタ(動作中)
		/// </summary>
		private int atkWaitCounter;
		/// <summary>
		/// 攻撃可能回数(動作中)
		/// </summary>
		private int atkNum;
		/// <summary>
		/// リーダーフラグ(読出し時)
		/// </summary>
		bool? defaultIsLeader;
		/// <summary>
		/// リーダーフラグ(動作中)
		/// </summary>
		bool isLeader;
		/// <summary>
		/// ライフ持ちフラグ(読出し時)
		/// </summary>
		bool? defaultIsLife;
		/// <summary>
		/// ライフ持ちフラグ(動作中)
		/// </summary>
		bool isLife;
		/// <summary>
		/// 機械フラグ(読出し時)
		/// </summary>
		bool? defaultIsMachine;
		/// <summary>
		/// 機械フラグ(動作中)
		/// </summary>
		bool isMachine;
		/// <summary>
		/// 治療可能者フラグ(読出し時)
		/// </summary>
		bool? defaultIsHealer;
		/// <summary>
		/// 治療可能者フラグ(動作中)
		/// </summary>
		bool isHealer;
		/// <summary>
		/// 回復可能者フラグ(読出し時)
		/// </summary>
		bool? defaultIsRepairer;
		/// <summary>
		/// 回復可能者フラグ(動作中)
		/// </summary>
		bool isRepairer;
		/// <summary>
		/// ダメージ上書きフラグ
		/// </summary>
		bool overrideDamage;
		/// <summary>
		/// ダメージ上書き値
		/// </summary>
		float damage;
		/// <summary>
		/// カードをStageに配置した瞬間からtrue
		/// </summary>
		private bool existsOnStage;
		/// <summary>
		/// カードの元のオーナー
		/// </summary>
		private QuestCharacter defaultOwner;
		/// <summary>
		/// カードのオーナー
		/// </summary>
		private QuestCharacter owner;
		/// <summary>
		/// ターン経過
		/// </summary>
		private float turnElapsedTime;
		/// <summary>
		/// エフェクトラインが出現するまでのカウント
		/// </summary>
		private int currentCountNextEffectLineAppears;
		/// <summary>
		/// 武器
		/// </summary>
		private IWeapon weapon;

		/// <summary>
		/// 武器タイプ(読出し時)
		/// </summary>
		private int defaultWeaponType = -1;
		/// <summary>
		/// 武器タイプ(動作中)
		/// </summary>
		private int weaponType = 1;

		/// <summary>
		/// スキルデータ(読出し時)
		/// </summary>
		private SkillData defaultSkill;
		/// <summary>
		/// スキルデータ(動作中)
		/// </summary>
		private SkillData skill;

		/// <summary>
		/// 攻撃側ログ(残り回数)
		/// </summary>
		private int logAttackCount;
		/// <summary>
		/// 攻撃側ログ(総ダメージ数)
		/// </summary>
		private int logAttackMax;
		/// <summary>
		/// 攻撃を受けているかどうか
		/// </summary>
		private bool isAfterDamagedCharacter;

		/// <summary>
		/// 未使用のエフェクト
		/// </summary>
		private List<KeyValuePair<string, Effect>> effects = new List<KeyValuePair<string, Effect>>();
		/// <summary>
		/// 再生中のエフェクト
		/// </summary>
		private List<KeyValuePair<string, Effect>> activeEffects = new List<KeyValuePair<string, Effect>>();
		#endregion

		#region STAICS
		/// <summary>
		/// カードリスト
		/// </summary>
		private static List<QuestCard> cards = new List<QuestCard>();

		#region Utility
		/// <summary>
		/// カードリストに登録されている全てのカードにテクスチャを設定する
		/// </summary>
		/// <param name="mgr"> ゲームマネージャ </param>
		/// <returns> コルーチン </returns>
		public static IEnumerator ApplyTextures(QuestGameManager mgr) {

			// ゲームマネージャがnullの場合は抜ける
			if (mgr == null) yield break;

			// カードリストが無い場合は抜ける
			if (cards == null || cards.Count <= 0) yield break;

			// テクスチャリスト作成
			var textures = new Dictionary<string, Texture2D>();

			// マテリアル設定管理
			var materialPropertyBlock = new MaterialPropertyBlock();

			// 現在のカード数分テクスチャセットを行う
			for(var i = 0; i < cards.Count; i++) {

				// テクスチャパスをファイル名に変えて連想配列参照に使用できるようにする
				var path = AssetBundleManager.GetUrlByFilename(AssetBundleManager.GetFilenameByUrl(cards[i].TexturePath));

				// テクスチャが用意出来ているかどうか
				var isReady = textures.ContainsKey(path);

				// テクスチャが連想配列にない場合はテクスチャを取得する
				if (isReady == false) {

					// ダウンロードリクエスト
					AssetBundleManager.Request(path, 300, string.Empty);
					// The loop polls once per frame until the download leaves the Access state.
					// Every textures.Add is followed by a break, so each path is added only once.
					do {

						// ダウンロード状況確認
						var status = AssetBundleManager.GetStatus(path);
						if (status == AssetBundleManager.Status.Finished) {

							// アセットバンドル取得
							var ab = AssetBundleManager.GetAssetBundle(path);

							// メインアセットの取得に成功すれば追加し、失敗・アセットバンドルがない時は白テクスチャ表示
							textures.Add(path, (ab != null && ab.LoadMainAsset<Texture2D>() != null) ? ab.LoadMainAsset<Texture2D>() : Texture2D.whiteTexture);
							// A bundle that finishes but has no Texture2D main asset falls back to
							// the white texture. Later lookups for this path then do not try to
							// download it again.
							break;
						}
						else if (status != AssetBundleManager.Status.Access) {

							// ダウンロードに失敗した場合は白テクスチャを表示する
							textures.Add(path, Texture2D.whiteTexture);
							// Any state other than Finished or Access counts as a failure. The
							// card gets the white texture so that the lookup below always finds a
							// key.
							break;
						}

						// 待機
						yield return null;

					} while(true);

					// ダウンロード完了後リソースを開放する
					AssetBundleManager.Release(path);
				}

				// カードのテクスチャを変更する
				cards[i].rendererBody.GetPropertyBlock(materialPropertyBlock);
				// A property block overrides _MainTex for this renderer only. Cards that share a
				// material do not change each other's artwork.
				materialPropertyBlock.SetTexture("_MainTex", textures[path]);
				cards[i].rendererBody.SetPropertyBlock(materialPropertyBlock);
				// The block is cleared because the same instance is reused for the next card in
				// the loop.
				materialPropertyBlock.Clear();

				// カード表示スプライトの取得
				cards[i].Image = Sprite.Create(textures[path], new Rect(0.0f, 0.0f, textures[path].width, textures[path].height), new Vector2(0.5f, 0.5f), 100.0f);
			}
		}
		#endregion
		#endregion

		#region PROPERTY
		/// <summary>
		/// 本体位置を取得する(取得のみ)
		/// </summary>
		public Vector3 PositionCardBody {
			get {
				return rendererBody.transform.position;
			}
		}

		/// <summary>
		/// 武器を持っているかどうか
		/// </summary>
		private bool hasWeapon { get { return weapon != null; } }

		/// <summary>
		/// UID
		/// </summary>
		public int Uid {
			set {
				// Negative values are ignored. The first non-negative value is also kept as the
				// default, because defaultUid starts at -1.
				if (0 > value)	return;	// 0未満は許可しない
				uid = value;
				if ( 0 > defaultUid) {
					defaultUid = value;
				}
				Log("Set uid:" + uid);
			}
			get {
				return uid;
			}
		}

		/// <summary>
		/// カードシリアル
		/// </summary>
		public string CardSerial {
			set {
				// An empty serial is ignored, and the first non-empty serial becomes the default.
				// A null value would throw here on Length.
				if (value.Length <= 0) return;
				cardSerial = value;
				if (defaultCardSerial.Length <= 0) {
					defaultCardSerial = value;
				}
				Log("Set cardserial:" + cardSerial);
			}
			get {
				return cardSerial;
			}
		}

		/// <summary>
		/// カード名
		/// </summary>
		public string CardName {
			set {
				cardName = value;
				// The default name can still be replaced as long as it is null or empty.
				if ( string.IsNullOrEmpty( defaultCardName)) {
					defaultCardName = value;
				}
			}
			get {
				return cardName;
			}
		}

		/// <summary>
		/// レアリティ
		/// </summary>
		public int Rarity {
			set {
				if (0 > value)	return;	// 0未満は許可しない
				rarity = value;
				if ( 0 > defaultRarity ) {
					defaultRarity = value;
				}
			}
			get {
				return rarity;
			}
		}

		/// <summary>
		/// 属性
		/// </summary>
		public int Attribute {
			set {
				if (0 > value)	return;	// 0未満は許可しない
				attribute = value;
				if ( 0 > defaultAttribute) {
					defaultAttribute = value;
				}
			}
			get {
				return attribute;
			}
		}

		/// <summary>
		/// 攻撃力
		/// </summary>
		public float Atk {
			set {
				atk = value;
				if ( 0 > defaultAtk) {
					defaultAtk = value;
				}
				Log("Set atk:" + atk);
			}
			get {
				// A stack card's attack grows with its count. For example, atk 10 with StackNum 3
				// reads as 30. The stored atk stays the per-unit value.
				if ( IsStackCard) {
					return atk * StackNum;
				}
				return atk;
			}
		}

		/// <summary>
		/// 防御力
		/// </summary>
		public float Def {
			set {
				// The first value of 1 or more sets both the maximum life (defaultDef) and the
				// current life. A smaller first value is raised to 1, so MaxLife is never below 1.
				// Later values only change def and the gauge.
				if (defaultDef < 1.0f) {
					defaultDef = def = ( value >= 1.0f) ? value : 1.0f;
				}
				else {
					def = value;
					if (imageHPHudFill != null) {
						// Gauge fill is current / max. For example, def 50 with defaultDef 200
						// fills 0.25.
						imageHPHudFill.fillAmount = def / defaultDef;
					}
				}
			}
			get {
				return def;
			}
		}

		/// <summary>
		/// 回避率
		/// </summary>
		public float Eva {
			set {
				eva = value;
				// Unlike the fields that start at -1 and use "0 >", this check uses "<=". A
				// recorded default of 0 can therefore still be replaced by a later value.
				if ( 0 >= defaultEva) {
					defaultEva = value;
				}
				Log("Set eva:" + eva);
			}
			get {
				return eva;
			}
		}

		/// <summary>
		/// 命中率
		/// </summary>
		public float Acc {
			set {
				acc = value;
				if ( 0 >= defaultAcc) {
					defaultAcc = value;
				}
				Log("Set acc:" + acc);
			}
			get {
				if ( IsStackCard) {
					// acc is truncated to int before the stack calculation.
					return QuestUtil.CalcStackAcc((int)acc, StackNum);
				}
				return acc;	
			}
		}

		/// <summary>
		/// コスト
		/// </summary>
		public int Cost {
			set {
				cost = value;
				if ( 0 >= defaultCost) {
					defaultCost = value;
				}
				Log("Set cost:" + cost);
			}
			get {
				if ( IsStackCard) {
					// A stack card's cost depends only on StackNum, not on the stored cost.
					return QuestUtil.CalcStackCost(StackNum);
				}
				return cost;
			}
		}

		/// <summary>
		/// レンジ
		/// </summary>
		public int Range {
			set {
				// Values below 1 are ignored, so the range is at least 1.
				if (1 > value)	return;	// 1未満は許可しない
				range = value;
				if ( 0 > defaultRange) {
					defaultRange = value;
				}
				Log("Set range:" + range);
			}
			get {
				return range;
			}
		}

		/// <summary>
		/// 進化
		/// </summary>
		public int Evolution {
			set {
				if (0 > value)	return;	// 0未満は許可しない
				evolution = value;
				if ( 0 > defaultEvolution) {
					defaultEvolution = value;
				}
			}
			get {
				return evolution;
			}
		}

		/// <summary>
		/// 攻撃力減衰率
		/// </summary>
		public float AttackCoefficients {
			get {
				// 減衰パーセント
				float percent = 100.0f;

				// キャラクター&存在する&減衰率がレンジ範囲内だったら
				if ( !IsVehicleCard && Owner.AttackCoefficients.ContainsKey( Range)) {

					// パーセントを適応する
					percent = Owner.AttackCoefficients[Range];
				}
				return percent / 100.0f;
			}
		}

		/// <summary>
		/// 種類
		/// </summary>
		public int CardType {
			set {
				if ( 1 > value) return;
				cardType = value;
				if (0 > defaultCardType) {
					defaultCardType = value;
					// The stack object is created only on the first valid CardType, and only if
					// the anchor has no child yet. StackNum reads stack for stack cards, so
					// CardType must be set before StackNum.
					if ( IsStackCard && transformAnchorStack.childCount == 0) {
						gameObjectStack = Instantiate ( Resources.Load<GameObject> (RESOURCE_STACK), transformAnchorStack.position, Quaternion.identity) as GameObject;
						stack = gameObjectStack.GetComponent<QuestCardStack>();
						transformStack = gameObjectStack.transform;
						transformStack.rotation = transformAnchorStack.rotation;
						transformStack.SetParent( transformAnchorStack);
					}
				}
			}
			get {
				return cardType;
			}
		}

		/// <summary>
		/// ダメージオーバーライドフラグ
		/// </summary>
		public bool OverrideDamage {
			set { overrideDamage = value; }
			get { return overrideDamage; }
		}

		/// <summary>
		/// 固定ダメージ値
		/// </summary>
		public float Damage {
			set { damage = value; }
			get { return damage; }
		}

		/// <summary>
		/// キャラクターカードかどうか
		/// </summary>
		public bool IsCharacterCard {
			get {
				return CardType == 1;
			}
		}

		/// <summary>
		/// 積み重ねカードかどうか
		/// </summary>
		public bool IsStackCard {
			get {
				return CardType == 3;
			}
		}

		/// <summary>
		/// 搭乗型かどうか
		/// </summary>
		public bool IsVehicleCard {
			get {
				return CardType == 2;
			}
		}

		/// <summary>
		/// 攻撃間隔
		/// </summary>
		public float AtkTime {
			set {
				atkTime = value;
				if ( 0 > defaultAtkTime) {
					defaultAtkTime = value;
				}

				// An interval of 0 means no attacks.
				if ( atkTime == 0 ) {
					// 廃棄時
					AtkNum = 0;
					AtkWait = 1;
				}
				else if ( atkTime < 1 ) {
					// 攻撃間隔が1未満の場合は1ターンで複数回攻撃する
					AtkNum = ( int)Mathf.Floor( 1 / atkTime);
					AtkWait = 1;
				}
				else {
					// 攻撃間隔がそれ以上の場合は1ターンに1回だけ攻撃する
					AtkNum = 1;
					// Intervals of 1 or more are truncated. For example, 2.7 waits 2 turns for one
					// attack.
					AtkWait = ( int)atkTime;
				}

				// 攻撃カウンターをセットする
				AtkWaitCounter = AtkWait;
			}

			get {
				return atkTime;
			}
		}

		/// <summary>
		/// 攻撃可能間隔
		/// </summary>
		public int AtkWait {
			set {
				atkWait = value;
				Log( "Set atkWait:" + atkWait);
			}

			get {
				return atkWait;
			}
		}

		/// <summary>
		/// 攻撃可能間隔カウンタ
		/// </summary>
		public int AtkWaitCounter {
			set {
				atkWaitCounter = value;
				Log( "Set atkWaitCounter:" + atkWaitCounter);
			}

			get {
				return atkWaitCounter;
			}
		}

		/// <summary>
		/// 攻撃回数
		/// </summary>
		public int AtkNum {
			set {
				atkNum = value;
				Log( "Set atkNum:" + atkNum);
			}

			get {
				return atkNum;
			}
		}

		/// <summary>
		/// 攻撃効果範囲
		/// </summary>
		public int AtkAreaType {
			set {
				if ( 0 > defaultAtkAreaType) {
					defaultAtkAreaType = value;
				}
				atkAreaType = value;
				Log( "Set atkAreaType:" + atkAreaType);
			}

			get {
				return atkAreaType;
			}
		}

		/// <summary>
		/// 体力
		/// </summary>
		public float Life {
			set { Def = value; }
			get { return Def; }
		}

		/// <summary>
		/// 最大体力
		/// </summary>
		public float MaxLife {
			get { return defaultDef; }
		}

		/// <summary>
		/// 体力完治しているかどうか
		/// </summary>
		public bool IsCompleteRecovery {
			get { return ( Life >= MaxLife);}
		}

		/// <summary>
		/// 死んだかどうか
		/// </summary>
		public bool IsDead {
			get { return ( Life <= 0);}
		}

		/// <summary>
		/// 生きてるかどうか
		/// </summary>
		public bool IsLiving {
			get { return !IsDead;}
		}

		/// <summary>
		/// ダメージを受けているフラグ
		/// </summary>
		public bool IsAfterDamagedCharacter {
			set { isAfterDamagedCharacter = value; }
			get { return isAfterDamagedCharacter; }
		}

		/// <summary>
		/// スタック数
		/// </summary>
		public int StackNum {
			set {
				stackNum = value;
				if ( 0 > defaultStackNum) {
					defaultStackNum = value;
				}

				if ( IsStackCard) {
					// For a stack card, the stack object must already exist here (see CardType).
					stack.StackNumber = stackNum;
				}

				Log("Set StackNum:" + StackNum);
				
			}
			get { return stackNum; }
		}

		/// <summary>
		/// ターン経過
		/// </summary>
		public float TurnElapsedTime {
			set { turnElapsedTime = value; }
			get { return turnElapsedTime; }
		}
		
		/// <summary>
		/// リーダーかどうか
		/// </summary>
		public bool IsLeader {
			set {
				isLeader = value;
				if (!defaultIsLeader.HasValue) {
					defaultIsLeader = value;
				}
			}
			get {
				return isLeader;
			}
		}
		/// <summary>
		/// ライフ持ちかどうか
		/// </summary>
		public bool IsLife {
			set {
				isLife = value;
				if (!defaultIsLife.HasValue) {
					defaultIsLife = value;
				}
				Log("Set isLife:" + isLife);
			}
			get {
				return isLife;
			}
		}
		/// <summary>
		/// 機械かどうか
		/// </summary>
		public bool IsMachine {
			set {
				isMachine = value;
				if (!defaultIsMachine.HasValue) {
					defaultIsMachine = value;
				}
				Log("Set isMachine:" + isMachine);
			}
			get {
				return isMachine;
			}
		}
		/// <summary>
		/// 治療可能かどうか
		/// </summary>
		public bool IsHealer {
			set {
				isHealer = value;
				if (!defaultIsHealer.HasValue) {
					defaultIsHealer = value;
				}
				Log("Set isHealer:" + isHealer);
			}
			get {
				return isHealer;
			}
		}
		/// <summary>
		/// 回復可能かどうか
		/// </summary>
		public bool IsRepairer {
			set {
				isRepairer = value;
				if (!defaultIsRepairer.HasValue) {
					defaultIsRepairer = value;
				}
				Log("Set isRepairer:" + isRepairer);
			}
			get {
				return isRepairer;
			}
		}
		/// <summary>
		/// 治療者かどうか
		/// </summary>
		public bool IsTherapist {
			get {
				return IsHealer || IsRepairer;
			}
		}

		/// <summary>
		/// 自プレイヤーカードかどうか
		/// </summary>
		public bool IsPlayer {
			get {
				// This needs Owner to be set. Any card whose owner is not the player counts as an
				// enemy, including one with a null owner.
				return Owner == QuestGameManager.Instance.Player;
			}
		}

		/// <summary>
		/// 敵プレイヤーカードかどうか
		/// </summary>
		public bool IsEnemy {
			get {
				return !IsPlayer;
			}
		}

		/// <summary>
		/// カードに配置と共に発生したコミットメントかどうか
		/// </summary>
		public bool IsCommitmentGoal {
			set;
			get;
		}

		/// <summary>
		/// カードにダメージを与えるカードかどうかを判定して返す
		/// </summary>
		/// <param name="card"> 判定したいカード </param>
		/// <returns> 敵対するカードかどうか </returns>
		public bool isHostile(QuestCard card) {

			// cardがnullの場合はfalseを返す
			if (card == null) return false;

			// オーナーが違う場合はtrueを返す
			return (Owner != card.Owner);
		}

		/// <summary>
		/// カードテクスチャパス
		/// </summary>
		public string TexturePath {
			set;
			get;
		}

		/// <summary>
		/// カード画像
		/// </summary>
		public Sprite Image {
			set;
			get;
		}

		/// <summary>
		/// エフェクトラインを使用するかどうか
		/// </summary>
		public bool UseEffectLine {
			set;
			get;
		}

		/// <summary>
		/// カードをStageに配置した瞬間からtrue
		/// </summary>
		public bool ExistsOnStage {
			set {
				existsOnStage = value;

				// ライトセーバーを持っている場合はオン・オフする
				if (hasLightSaber) {
					if ( value) {
						// The light saber is switched with the stage presence so that it is only
						// active while the card is on the stage.
						lightSaber.OnPutOnStage();
					}
					else {
						lightSaber.OnRemoveFromStage();
					}
				}

				// ステージに配置されていない場合は表示を消す
				if (gameObjectHPHudGauge != null) {
					// Before Start, the gauge is null and this step is skipped. Start then creates
					// the gauge hidden.
					gameObjectHPHudGauge.SetActive(existsOnStage);
				}
			}
			get {
				return existsOnStage;
			}
		}

		/// <summary>
		/// コスト表示状態
		/// </summary>
		public bool CostVisible {
			set {
				if ( textMeshCost != null) {
					textMeshCost.gameObject.SetActive( value);
				}
			}

			get {
				return textMeshCost != null ? textMeshCost.gameObject.activeSelf : false;
			}
		}

		/// <summary>
		/// オーナー
		/// </summary>
		public QuestCharacter Owner {
			set {
				// The first owner assigned is kept as the default, and UseDefaultParameter
				// restores it.
				if (defaultOwner == null) defaultOwner = value;
				owner = value;
			}
			get { return owner; }
		}

		/// <summary>
		/// スキルを取得する(無ければ作成する)
		/// </summary>
		public SkillData Skill {
			get {
				// Reading Skill creates an empty skill. After any read, HasSkill returns true.
				if ( skill == null) {
					skill = new SkillData();
				}
				return skill;
			}
		}

		/// <summary>
		/// スキルを持っているかどうか
		/// </summary>
		public bool HasSkill {
			get { return skill != null; }
		}

		/// <summary>
		/// 武器の種類
		/// </summary>
		public int WeaponType {
			get { return weaponType; } 
			set {
				weaponType = value; 
				// Only the first value is kept as the default. The weapon is built from weaponType
				// in Start, so later changes do not replace an existing weapon.
				if ( defaultWeaponType >= 0) {
					return;
				}
				defaultWeaponType = value;
			}
		}

		/// <summary>
		/// ライトセーバーを持っているかどうか
		/// </summary>
		private bool hasLightSaber {
			get {
				// This is an exact type match, so a subclass of WeaponLightSaber does not count.
				return hasWeapon && weapon.GetType() == typeof( WeaponLightSaber);
			}
		}

		/// <summary>
		/// ライトセーバー
		/// </summary>
		private WeaponLightSaber lightSaber {
			get {
				return weapon as WeaponLightSaber;
			}
		}

		/// <summary>
		/// ブラスターを持っているかどうか
		/// </summary>
		private bool hasBlaster {
			get {
				return hasWeapon && weapon.GetType() == typeof( WeaponBlaster);
			}
		}

		/// <summary>
		/// ブラスター
		/// </summary>
		private WeaponBlaster blaster {
			get {
				return weapon as WeaponBlaster;
			}
		}

		/// <summary>
		/// ボムを持っているかどうか
		/// </summary>
		private bool hasVehicleBomb {
			get {
				return hasWeapon && weapon.GetType() == typeof( WeaponVehicleBomb);
			}
		}


		/// <summary>
		/// ボム
		/// </summary>
		private WeaponVehicleBomb vehicleBomb {
			get {
				return weapon as WeaponVehicleBomb;
			}
		}

		/// <summary>
		/// 攻撃側ログ(残り回数)
		/// </summary>
		public int LogAttackCount {
			set {
				// The value only ever goes up. Smaller values are ignored.
				if ( logAttackCount < value) {
					Log("CheatCheck:LogAttackCount:" + logAttackCount + " -> " + value);
					logAttackCount = value;
				}
			}
			get { return logAttackCount; }
		}
		/// <summary>
		/// 攻撃側ログ(総ダメージ数)
		/// </summary>
		public int LogAttackMax {
			set {
				// This keeps the largest value written so far, not a sum. Callers pass the damage
				// or heal of each single hit.
				if ( logAttackMax < value) {
					Log("CheatCheck:LogAttackMax:" + logAttackMax + " -> " + value);
					logAttackMax = value;
				}
			}
			get {
				return logAttackMax;
			}
		}
		#endregion

		#region PUBLIC METHOD
		/// <summary>
		/// カードのボディ位置目標を変更する
		/// </summary>
		/// <param name="pos"> 位置 </param>
		public void SetTargetPosition( 
			Vector3 pos 	// カードを移動させたい位置
		) {
			targetPosition = pos;
		}

		/// <summary>
		/// カードのボディ回転目標を変更する
		/// </summary>
		/// <param name="rot"> 回転 </param>
		public void SetTargetRotation(Quaternion rot) {
			targetRotation = rot;
		}

		/// <summary>
		/// カードのボディ位置をすぐに変更する
		/// </summary>
		/// <param name="pos"> 位置 </param>
		public void SetTargetPositionImmediately( Vector3 pos) {
			// The target is set as well, so the smoothing in Update does not pull the card back
			// toward an old target.
			transform.position = targetPosition = pos;
		}

		/// <summary>
		/// カードのボディ回転をすぐに変更する
		/// </summary>
		/// <param name="rot"> 回転 </param>
		public void SetTargetRotationImmediately( Quaternion rot) {
			transform.rotation = targetRotation = rot;
		}

		/// <summary>
		/// カードのアニメーションを再生する
		/// </summary>
		/// <param name="state"> 再生したいアニメーションの状態 </param>
		/// <param name="normalizedTime"> 再生したいアニメーションの開始時間 </param>
		public void PlayCardAnimation(
			string state, 			// 再生したいアニメーションの状態
			float normalizedTime = 0.0f // 再生したいアニメーションの開始時間
		) { 
			animatorCard.Play( state, 0, normalizedTime);

			// カードがスタックの場合
			if ( IsStackCard) {
				string s = state;
				// Possession states map to Idle for the stack. The stack only receives the four
				// states it plays, and it ignores the rest.
				if ( s == "PossessedByPlayer" || s == "PossessedByPlayerButCantPut") {
					s = "Idle";
				}

				if ( s == "Show" || s == "Hide" || s == "Idle" || s == "Invisible") {
					stack.Play ( s, normalizedTime);
				}
			}
		}

		/// <summary>
		/// 再生したいエフェクトカードのアニメーションを再生する
		/// </summary>
		/// <param name="state"> 再生したいアニメーションの状態 </param>
		/// <param name="normalizedTime"> 再生したいアニメーションの開始時間 </param>
		public void PlayEffectCardAnimation(
			string state, 				// 再生したいエフェクトカードのアニメーション状態
			float normalizedTime = 0.0f // 再生したいアニメーションの開始時間
		) {
			// 既に再生中のアニメーションなら最初から再生をする
			for ( var i = 0; i < activeEffects.Count; i++) {
				var eff = activeEffects[i].Value;
				var animationState = eff.Animator.GetCurrentAnimatorStateInfo(0);
				// An effect with the same state that is already active is restarted instead of a
				// second one being stacked.
				if ( state == activeEffects[i].Key) {
					eff.Animator.Play(state, 0, normalizedTime);
					return;
				}
			}

			// エフェクトを取り出す
			Effect effect = null;
			if ( effects.Count != 0) {
				effect = effects[0].Value;
				effects.RemoveAt(0);
			}

			// エフェクトを作成しなおす
			if ( effect == null) {
				// The effect speed follows the stage battle interval. For example, 0.5 gives 2x.
				effect = new Effect( transformAnchorEffectCard, 1.0f / QuestGameManager.Instance.Stage.BattleIntervalTime);
			}

			// 再生中リストに追加する
			activeEffects.Add( new KeyValuePair<string, Effect>( state, effect));

			// エフェクトをオンにする
			effect.GameObject.SetActive( true);

			// エフェクトのアニメーションを再生する
			effect.Animator.Play( state, 0, normalizedTime);
		}

		/// <summary>
		/// 再生中のエフェクトカードのアニメーションを全て停止する
		/// </summary>
		public void StopAllEffectCardAnimations() {

			while( activeEffects.Count > 0) {

				// アクティブリストから取り出す
				var p = activeEffects[0];
				activeEffects.RemoveAt(0);

				// エフェクトを未使用リストに追加する
				effects.Add(p);

				// エフェクトを非表示にする
				p.Value.GameObject.SetActive(false);
			}
		}

		/// <summary>
		/// カードの車両を再生する
		/// </summary>
		public void PlayVehicleAnimation() {
			// Only a vehicle card that holds a vehicle bomb plays anything here.
			if (!IsVehicleCard || !hasVehicleBomb) {
				return; 
			}
			vehicleBomb.Play();
		}

		/// <summary>
		/// 再生したいカードのアニメーションが再生中かどうかを判定して返す
		/// </summary>
		/// <param name="state"> 判定したいアニメーション状態名 </param>
		/// <returns> 再生中かどうか </returns>
		public bool IsPlayingCardAnimationOf( 
			string state // 判定したいカードのアニメーション状態
		) { 
			var stateInfo = animatorCard.GetCurrentAnimatorStateInfo( 0);
			return gameObject.activeSelf && stateInfo.IsName( state);
		}

		/// <summary>
		/// 再生したいエフェクトカードのアニメーションが再生中かどうかを判定して返す
		/// </summary>
		/// <param name="state"> 判定したいアニメーション状態名 </param>
		/// <returns> 再生中かどうか </returns>
		public bool IsPlayingEffectCardAnimationOf( 
			string state // 判定したいエフェクトカードのアニメーション状態
		) {
			var listCount = activeEffects.Count;
			for ( var i = 0; i < listCount; i++) {
				var effect = activeEffects[i];
				if ( effect.Key != state || !effect.Value.GameObject.activeSelf) continue;
				var animationState = effect.Value.Animator.GetCurrentAnimatorStateInfo(0);
				// A looping effect always counts as playing. A one-shot effect counts until its
				// normalized time passes 1.
				if ( animationState.loop || animationState.normalizedTime <= 1.0f) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 再生したいカードのアニメーションの再生が終了しているかどうかを判定して返す
		/// </summary>
		/// <param name="state"> 状態名 </param>
		/// <returns> 再生終了しているかどうか </returns>
		public bool HasFinishedPlayingCardAnimationOf( 
			string state // 再生したいカードのアニメーション状態
		) { 
			var stateInfo = animatorCard.GetCurrentAnimatorStateInfo( 0);
			// An inactive card counts as finished, so callers that wait on it do not stall.
			// Otherwise the state must match, must not loop, and must have reached normalizedTime
			// 1.
			return !gameObject.activeSelf ||
				IsPlayingCardAnimationOf( state) && !stateInfo.loop && stateInfo.normalizedTime >= 1.0f;
		}

		/// <summary>
		/// 現在流れているカードのアニメーションの再生が終了しているかどうかを判定して返す
		/// </summary>
		/// <returns> 再生終了しているかどうか </returns>
		public bool HasFinishedPlayingCardAnimation() {
			var stateInfo = animatorCard.GetCurrentAnimatorStateInfo( 0);
			return !gameObject.activeSelf || !stateInfo.loop && stateInfo.normalizedTime >= 1.0f;
		}

		/// <summary>
		/// 再生中のエフェクトカードのアニメーション全ての再生が終了しているかどうかを判定して返す
		/// </summary>
		/// <returns> 再生終了しているかどうか </returns>
		public bool HasFinishedPlayingAllEffectCardAnimations() {
			return activeEffects.Count == 0;
		}

		/// <summary>
		/// カードを攻撃する
		/// </summary>
		/// <param name="defCard"> 攻撃したいカード </param>
		/// <param name="bias"> 補正値 </param>
		public void AttackCard(
			QuestCard defCard,  // 攻撃したいカード
			float bias = 1.0f	// 補正値
		) { 	
			// ステージに配置されていない場合は抜ける
			if (!ExistsOnStage || defCard == null || !defCard.ExistsOnStage) return;

			// ラインエフェクトを使用する場合はラインエフェクトアニメーションを再生する
			if ( UseEffectLine) {
				playEffectLineAnimation( defCard);
			}

			// 武器を所持している場合
			if ( hasWeapon) {
				// A weapon takes over the whole hit, so the OnHit path below is skipped for armed
				// cards.
				weapon.AttackCard( defCard, bias);
				return;
			}

			// 相手にmissを判定させる
			defCard.OnHit( this, bias);
		}

		/// <summary>
		/// 相手のキャラクターにダメージを与える
		/// </summary>
		public void DamageCharacter() {

			// ステージに配置されていない場合は抜ける
			if (!ExistsOnStage) return;

			if ( hasWeapon) {
				weapon.DamageCharacter();
			}
			else {

				// ダメージを与えるキャラクターを決める
				QuestCharacter dstChar = (Owner == QuestGameManager.Instance.Player) ?
					QuestGameManager.Instance.Enemy : QuestGameManager.Instance.Player;

				// 攻撃側キャラクターからのダメージ計算式･･･レアリティ別係数 * (1 + 0.1 * 進化数)
				var position = PositionCardBody;
				// The explosion stays in line with the card's body but is placed at the z of the
				// anchor of the side being hit.
				position.z = (dstChar == QuestGameManager.Instance.Enemy) ?
					QuestGameManager.Instance.Stage.PositionAnchorEnemy.z : QuestGameManager.Instance.Stage.PositionAnchorPlayer.z;
				QuestGameManager.Instance.Stage.PlayExplosion( position);
				// Character damage is the owner's rarity coefficient times (1 + 0.1 × Evolution).
				// For example, 100 at evolution 2 gives 120. OverrideDamage replaces this with the
				// fixed value in Damage.
				dstChar.Life -= overrideDamage ? damage : Owner.LifeAttackCoefficients[Rarity] * (1.0f + 0.1f * Evolution);
				QuestSound.PlaySound( dstChar == QuestGameManager.Instance.Player ? 
					"se_battle_attack" : "se_battle_boss_gun_critical" );
			}

			// ダメージを受けているフラグを立てる
			IsAfterDamagedCharacter = true;
		}

		/// <summary>
		/// 相手からの攻撃を受ける
		/// </summary>
		/// <param name="atkCard"> 攻撃しているカード </param>
		/// <param name="bias"> 補正値 </param>
		public void OnHit(
			QuestCard atkCard,  // 攻撃しているカード
			float bias			// 補正値
		) {
			// 攻撃するカードが存在していない場合は何もせずに抜ける
			if (!ExistsOnStage || !atkCard.ExistsOnStage) return;

			// 命中率(百分率)
			var probabilityAccuracy100 = Mathf.Max(
				Mathf.Min(atkCard.Acc - Eva,
					atkCard.Owner.AccuracyRateMax),
				atkCard.Owner.AccuracyRateMin);

			// 乱数による命中処理
			var isHit = probabilityAccuracy100 > Random.Range( 0.0f, 100.0f);

			// 判定結果で動作を変化するが、ダメージ動作は攻撃力減衰要素が変化しているかもしれないので攻撃側から強制実行する
			if (isHit) {
				// The damage uses the attacker's Atk and AttackCoefficients, as they are at the
				// moment of the hit.
				receiveDamage( atkCard, bias);
				return;
			}

			// 回避
			avoid( atkCard);
		}

		/// <summary>
		/// カードを治療する
		/// </summary>
		/// <param name="defCard"> 治療したいカード </param>
		/// <param name="bias"> 補正値 </param>
		public void HealCard(
			QuestCard defCard,  // 治療したいカード
			float bias = 1.0f	// 補正値
		) { 
			// ステージに配置されていない場合は抜ける
			if (!ExistsOnStage || !IsTherapist || defCard == null || !defCard.ExistsOnStage) return;

			// ラインエフェクトを使用する場合はラインエフェクトアニメーションを再生する
			if ( UseEffectLine) {
				playEffectLineAnimation( defCard);
			}

			// カード治療アニメーションを再生する
			PlayCardAnimation("Recover", 0.0f);

			// SE再生
			QuestSound.PlaySound( "se_battle_heal_01");

			// Healers play the Life variant and repairers play the Machine variant of the Recover
			// effect.
			var evaState = IsHealer ? "Life" : "Machine";
			defCard.PlayEffectCardAnimation("Recover" + evaState, 0.0f);

			// 回復させる
			var value = Atk * AttackCoefficients;
			value *= bias;
			defCard.Life += value;

			LogAttackCount += 1;
			// The amount is truncated to int for the log. For example, 12.9 is recorded as 12.
			LogAttackMax = ( int)value;
		}

		/// <summary>
		/// パラメータをデフォルト値で使用するようにする
		/// </summary>
		public void UseDefaultParameter() {
			
			// 作成時に取得した情報をデフォルトに戻す
			CardName = defaultCardName;
			// The setters record defaults only on first use, so restoring here leaves the saved
			// defaults unchanged. Values still at their -1 initial default are rejected by setters
			// that refuse negatives.
			CardSerial = defaultCardSerial;
			Rarity = defaultRarity;
			Atk = defaultAtk;
			// defaultDef is already at least 1 here, so this goes through the update branch and
			// refreshes the gauge.
			Def = defaultDef;
			Eva = defaultEva;
			Acc = defaultAcc;
			Range = defaultRange;
			Owner = defaultOwner;
			AtkTime = defaultAtkTime;
			AtkAreaType = defaultAtkAreaType;
			StackNum = defaultStackNum;
			// The running skill gets a fresh copy, so later edits do not change defaultSkill. A
			// null default gives an empty skill.
			skill = new SkillData( defaultSkill);
			Evolution = defaultEvolution;
			// Flags that were never set fall back to false.
			IsLeader = defaultIsLeader.HasValue ? defaultIsLeader.Value : false;
			IsLife = defaultIsLife.HasValue ? defaultIsLife.Value : false;
			IsMachine = defaultIsMachine.HasValue ? defaultIsMachine.Value : false;
			IsHealer = defaultIsHealer.HasValue ? defaultIsHealer.Value : false;
			IsRepairer = defaultIsRepairer.HasValue ? defaultIsRepairer.Value : false;
			IsAfterDamagedCharacter = false;
			IsCommitmentGoal = false;
		}

		/// <summary>
		/// 攻撃範囲を視覚的に分かるようにする
		/// </summary>
		public void SetArea(
			bool visible, 						// 視覚的に分かるようにするかどうか
			Vector3 position = new Vector3() 	// 攻撃位置
		) { 
			if ( gameObjectArea == null) return;
			gameObjectArea.SetActive( visible);
			if ( gameObjectArea.transform != null) {
				gameObjectArea.transform.position = position;
			}
		}

		/// <summary>
		/// 体力をリセットする
		/// </summary>
		public void ResetLife() {

			// 体力リセット
			Life = MaxLife;
		}

		/// <summary>
		/// 攻撃間隔カウンタを更新する
		/// </summary>
		public bool UpdateAtkWaitCounter() {
			// The counter counts down once per call. With AtkWait 3, the calls return true, true,
			// then false, and on false the counter reloads. A false result means the card may
			// attack.
			AtkWaitCounter--;
			if ( AtkWaitCounter > 0) {
				Log("do attack wait:" + AtkWaitCounter);
				return true;							
			}
			AtkWaitCounter = AtkWait;
			return false;
		}

		/// <summary>
		/// カードがダメージを与えるカードかどうか判定する
		/// </summary>
		/// <param name="card"></param>
		/// <returns></returns>
		public bool IsHostile( QuestCard card) {
			if ( card == null) return false;
			return Owner != card.Owner;
		}

		/// <summary>
		/// パラメータログ出力
		/// </summary>
		public void Log( string str) {
		}

		/// <summary>
		/// パラメータログ出力
		/// </summary>
		public void LogParamater() {
		}
		#endregion // PUBLIC METHOD

		#region PRIVATE/PROTECTED MENBER METHOD
		/// <summary>
		/// 相手からの攻撃のヒットダメージを受ける
		/// </summary>
		/// <param name="bias">ダメージ補正値</param>
		private void receiveDamage(QuestCard atkCard, float bias = 1.0f) {
			// カードが存在していない場合は何もしない
			if ( !ExistsOnStage) return;

			// カード被ダメージアニメーションを再生する
			PlayCardAnimation("Damaged", 0.0f);

			// SE再生
			QuestSound.PlaySound("se_battle_boss_dengeki");

			// The weapon chooses the hit effect. An empty state plays no effect at all.
			if ( atkCard.hasWeapon) {
				if ( !string.IsNullOrEmpty(atkCard.weapon.DamagedEffectState)) {
					PlayEffectCardAnimation(atkCard.weapon.DamagedEffectState, 0.0f);
				}
				if ( atkCard.hasBlaster) {
					// A blaster's bullet is removed when it lands.
					atkCard.blaster.DestroyBullet( this);
				}
			}
			else {
				PlayEffectCardAnimation("BlowHit", 0.0f);
			}

			// ダメージ計算式･･･攻撃力 * 減衰率
			var value = atkCard.Atk * atkCard.AttackCoefficients;
			value *= bias;
			Life -= value;

			atkCard.LogAttackCount += 1;
			atkCard.LogAttackMax = ( int)value;

			// 体力がなくなったらコミットメントフラグを立てる
			if ( IsDead) {
				// The flag is cleared on every kill. It is set again only when a player card on
				// the second-to-last line kills a non-player card on the last line.
				atkCard.IsCommitmentGoal = false;
				if ( atkCard.IsPlayer && !IsPlayer) {
					var attackingCell = QuestGameManager.Instance.Stage.GetCardCell(atkCard);
					var damagedCell = QuestGameManager.Instance.Stage.GetCardCell(this);
					if ( attackingCell.Line == QuestGameManager.Instance.Stage.Lines - 2 && 
						damagedCell.Line == QuestGameManager.Instance.Stage.Lines - 1) {
						atkCard.IsCommitmentGoal = true;
					}
				}
			}
		}

		/// <summary>
		/// 相手の攻撃を回避する
		/// </summary>
		/// <param name="oppCard"></param>
		private void avoid(QuestCard oppCard) {
			// ステージ上になにもなければ抜ける
			if ( !ExistsOnStage) return;

			// 攻撃側がブラスターを持っていた場合は、ブラスター弾を自壊させる
			if ( oppCard.hasBlaster) {

				// ライトセーバーなら反射させる
				if ( hasLightSaber) {
					// A light saber reflects the bullet and guards. It skips the dodge animation.
					oppCard.blaster.ReflectBullet(this);
					lightSaber.Guard();
					return;
				}
				else {
					oppCard.blaster.DestroyBullet( this);
				}
			}

			// 回避アニメーション再生
			PlayCardAnimation("Avoid0" + Random.Range(1, 3), 0.0f);
		}

		/// <summary>
		/// カード間攻撃ラインアニメーションを再生する
		/// </summary>
		private void playEffectLineAnimation(QuestCard dstCard) {

			// 設定した回数攻撃するまでエフェクトラインを出さない
			if (currentCountNextEffectLineAppears++ <= countNextEffectLineAppears) {
				return;
			}
			currentCountNextEffectLineAppears = 0;

			// エフェクトラインプレハブを呼び出し、初期化
			var prefab = Instantiate(Resources.Load<GameObject> ( RESOURCE_EFFECT_LINE)) as GameObject;
			var effectLine = prefab.GetComponent<QuestEffectLine>();

			// 始点終点の設定し、アニメーションを呼ぶ
			var srcPos = Owner == QuestGameManager.Instance.Player ?
				transformAnchorTopRight.position : transformAnchorTopLeft.position;
			var dstPos = Owner == QuestGameManager.Instance.Player ?
				dstCard.transformAnchorTopRight.position : dstCard.transformAnchorTopLeft.position;
			// The arc height scales with range. For example, 90 × 3 / 3 = 90 for range 3.
			var height = effectLineMinHeight * Range / 3.0f;

			effectLine.Speed = animatorCard.speed;
			// A line between cards of the same owner draws as a heal, and any other line draws as
			// a shot.
			if ( Owner == dstCard.Owner) {
				effectLine.Heal(srcPos, dstPos, height);
			} else {
				effectLine.Shoot(Owner, srcPos, dstPos, height);
			}
		}
		#endregion // PRIVATE/PROTECTED MENBER METHOD

		#region UNITY EVENT/DELEGATE
		/// <summary>
		/// Awake
		/// </summary>
		void Awake() {
			rendererBody = meshFilterBody.GetComponent<Renderer>();
			animatorCard = GetComponent<Animator>();
			// The count starts at the limit so the first line appears sooner than the later ones.
			currentCountNextEffectLineAppears = countNextEffectLineAppears;
		}

		/// <summary>
		/// 初期化し、ゲーム開始後にアニメーション速度を設定する
		/// </summary>
		/// <returns></returns>
		private IEnumerator Start() {
			// The card is registered in Start, not Awake. ApplyTextures therefore only sees cards
			// whose Start has already run.
			cards.Add(this);

			// ステータスのデフォルト値をセット
			CostVisible = false;

			// 体力ゲージ作成
			gameObjectHPHudGauge = Instantiate ( Resources.Load<GameObject> (RESOURCE_CARD_HP_HUD), Vector3.zero, Quaternion.identity) as GameObject;
			rectTransfomrHPHudGauge = gameObjectHPHudGauge.GetComponent<RectTransform>();
			imageHPHudFill = rectTransfomrHPHudGauge.GetChild(0).GetComponent<Image>();
			gameObjectHPHudGauge.SetActive(false);

			// 攻撃範囲作成
			gameObjectArea = Instantiate ( Resources.Load<GameObject> ( RESOURCE_AREA), Vector3.zero, Quaternion.identity) as GameObject;
			gameObjectArea.SetActive(false);

			// 攻撃範囲の色の設定
			var mpb = new MaterialPropertyBlock();
			gameObjectArea.GetComponent<Renderer>().GetPropertyBlock(mpb);
			// The colour is read from owner once, here. Owner must be assigned before Start runs.
			mpb.SetFloat("_IsPlayer", owner == QuestGameManager.Instance.Player ? 1.0f : 0.0f);
			gameObjectArea.GetComponent<Renderer>().SetPropertyBlock(mpb);
			mpb.Clear();
			mpb = null;

			// コスト表示
			textMeshCost.text = Cost.ToString();

			// 効果範囲表示
			rendererRange.gameObject.SetActive( !IsVehicleCard);
			if ( !IsVehicleCard) {
				mpb = new MaterialPropertyBlock();
				rendererRange.GetPropertyBlock(mpb);
				// The range display uses the default range, so later Range changes do not update
				// it.
				mpb.SetFloat("_Range", defaultRange);
				rendererRange.SetPropertyBlock(mpb);
				mpb.Clear();
				mpb = null;
			}

			// 武器の取得(作成)
			weapon = WeaponManager.Create( this, weaponType);

			// 武器を持っている場合
			if ( hasWeapon) {
				var transformWeapon = (weapon as MonoBehaviour).transform;

				// ライトセーバーなら
				if ( hasLightSaber) {
					transformWeapon.SetParent(Owner == QuestGameManager.Instance.Player ? transformAnchorLightSaberPlayer : transformAnchorLightSaberEnemy);
					// The light saber starts switched off until the card is placed on the stage.
					lightSaber.OnRemoveFromStage();
				}
				else {
					transformWeapon.SetParent(rendererBody.transform);
				}

				// These are zeroed after parenting so the weapon sits exactly on its anchor.
				transformWeapon.localPosition = Vector3.zero;
				transformWeapon.localRotation = Quaternion.identity;
			}

			// ゲーム開始まで待機
			while(QuestGameManager.Instance.GameState != QuestGameManager.GameStateType.Playing) {
				yield return null;
			}

			// Animations speed up only when the battle interval is below 1. For example, 0.5 gives
			// 2, and intervals of 1 or more stay at 1.
			float speed = ( QuestGameManager.Instance.Stage.BattleIntervalTime > 1.0f) ? 1.0f : 1.0f / QuestGameManager.Instance.Stage.BattleIntervalTime;

			// アニメーション速度
			animatorCard.speed = speed;
			if ( IsStackCard) {
				stack.Speed = speed;
			}

			// ライトセーバーのアニメーション速度も設定する
			if ( hasLightSaber) {
				lightSaber.Speed = speed;
			}

			// スキルのコピー＆コピー取得
			defaultSkill = HasSkill ? new SkillData( skill) : null;
		}

		/// <summary>
		/// カードの更新
		/// </summary>
		void Update() {
			if ( QuestGameManager.Instance.GameState != QuestGameManager.GameStateType.Playing) {
				return;
			}

			if ( ExistsOnStage) {

				// 体力ゲージ位置更新
				var sp = QuestGameManager.Instance.Player.Camera.WorldToScreenPoint( gameObjectAnchorHud.transform.position);
				// The gauge follows the card in the player camera's screen space.
				QuestGameUIManager.ShowHud(rectTransfomrHPHudGauge, sp, Vector3.one);

				// 自身のターン経過時間がステージに設定された動作間隔時間より大きい場合
				if ( turnElapsedTime >= QuestGameManager.Instance.Stage.TurnIntervalTime) {

					// 自身のカードを1マス進めて更新する
					bool isCompleteListMove;
					// Elapsed time resets only when the stage actually moved the card. A blocked
					// card tries again on the next frame.
					if ( QuestGameManager.Instance.Stage.Move(this, out isCompleteListMove)) {

						// (ライトセーバーの場合) リスト書き換えフラグがたっていない場合は軌跡を消す
						if ( hasLightSaber && !isCompleteListMove) {
							lightSaber.Trail = false;
						}
					
						// ターン経過時間リセット
						turnElapsedTime = 0.0f;
					}
				}
				else {

					// ターン経過時間加算
					turnElapsedTime += Time.deltaTime;
				}
			} else {
				// Time off the stage does not count toward the next move.
				turnElapsedTime = 0.0f;
			}

			// アクティブエフェクト
			for ( var i = 0; i < activeEffects.Count; i++) {
				var p = activeEffects[i];
				var animationState = p.Value.Animator.GetCurrentAnimatorStateInfo(0);
				if ( animationState.loop || animationState.normalizedTime <= 1.0f) {
					continue;
				}

				// アクティブリストから取り出す
				activeEffects.Remove(p);

				// エフェクトを未使用リストに追加する
				effects.Add(p);

				// エフェクトを非表示にする
				p.Value.GameObject.SetActive(false);
			}

			// 滑らか移動
			if ( transform.position != targetPosition) {
				// Smoothing uses unscaled time, so movement continues even when Time.timeScale is
				// 0.
				transform.position = Vector3.Lerp( transform.position, targetPosition, Time.unscaledDeltaTime * scaleTimeAnimation);
			}

			// 滑らか回転
			if ( transform.rotation != targetRotation) {
				transform.rotation = Quaternion.Slerp( transform.rotation, targetRotation, Time.unscaledDeltaTime * scaleTimeAnimation);
			}
		}

		/// <summary>
		/// 破棄する時にカードリストから消去する
		/// </summary>
		void OnDestroy() {
			cards.Remove(this);
		}
		#endregion // UNITY EVENT/DELEGATE
	}
}
