/*
 * Builds one deck-edit card from the flat key/value dictionary
 * DeckEditManager.Instance.Params.VariableDic. Each key is the card type's params name, then the
 * card's Index and an underscore, then a field name. Initialize must run first: it stores the type
 * and index and calls Parse, which fills the public fields, ORs feature bits into BitFlagData and
 * turns on icons and cover overlays. LoadImage then fetches the thumbnail through the shared
 * network manager, falls back to waiting on its TextureDic in ApplyImage, and uses the empty card
 * sprite when nothing arrives. The other methods set cover text for placement, show or hide card
 * info, and test or change flag bits.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

namespace Jalvabex.DeckEdit
{
    /// <summary>
    /// The public fields hold both card data filled by Parse and UI references that must be
    /// assigned on the prefab, because Parse and the image loaders use CoverObject, PilotIconObj,
    /// EventPowerIconObj, StackIconObj and CardImage without null checks.
    /// </summary>
    public class DeckEditCard : MonoBehaviour
    {
        #region field

        /// <summary>
        /// Resources path of the leader badge prefab that Parse creates under this card when the
        /// Leader bit is set.
        /// </summary>
        private static readonly string LeaderObjectPath = "Prefab/Formation/Leader";

        /// <summary>
        /// Position of this card in the parameter dictionary, and part of every key: if ParamsName
        /// returns P for the card type, Index 3 gives keys such as P3_name and P3_thumb.
        /// </summary>
        public int Index = 0;
        [Header("Params")]
        [Space(20)]
        public string Serial;
        public string Name;
        public string EvolveText;
        /// <summary>
        /// Filled from the side key with Convert.ToInt32 and a cast, and the cast does not check
        /// the number, so an integer outside the declared members is kept as it is.
        /// </summary>
        public Side SideData = Side.None;
        public DeckEditCardManager.CardType CardTypeData;
        public long CardId = 0;
        public int CharacterId = 0;
        public int Lvl = 0;
        public int EvoLvl = 0;
        public int Atk = 0;
        public int Def = 0;
        public int Acc = 0;
        public int Eva = 0;
        public int Cost = 0;
        public int Hp = 0;
        public string Action;
        public string AtkPtn;
        /// <summary>
        /// Derived from the same range string that fills RangeFull. Only Short, Medium and Long map
        /// to a member; any other string leaves None.
        /// </summary>
        public RangeType Range = RangeType.None;
        public string RangeShort;
        public string RangeFull;
        public int Rarity = 0;
        public float KindValue = 0f;
        public string ExAtkText;
        public string ExAtkPtnText;

        [Header("Params Other")]
        [Space(20)]
        public int Durability = 0;
        /// <summary>
        /// Starts at one by one and is replaced in Parse by GetCardSize from the x_size and y_size
        /// keys.
        /// </summary>
        public CardSize Size = CardSize._1_1;
        /// <summary>
        /// Parse reads StackNumMax and StackHaveNum, but not StackInFieldNum, which stays 0 unless
        /// it is assigned from outside before SetStackInfo runs.
        /// </summary>
        public int StackNumMax = 0;
        public int StackHaveNum = 0;
        public int StackInFieldNum = 0;

        [Header("Skill")]
        [Space(20)]
        public string SkillName;
        public string SkillText;
        public int SkillLvl = 0;

        public int AbilityId = 0;
        public string AbilityName;
        public string AbilityText;
        public string AbilityDefaultText;
        /// <summary>
        /// Parallel arrays whose length is read from ability_thresholds_num. Both stay null when
        /// AbilityName is empty, because Parse allocates them only in that branch.
        /// </summary>
        public float[] AbilityThresholds;
        public float[] AbilityEffects;
        /// <summary>
        /// Read with Convert.ToInt64 only when the ability_race key is present and not empty; a
        /// non-numeric string there throws FormatException.
        /// </summary>
        public long AbilityRaceData = 0;
        public int AbilityEffectStartTurn = 0;
        public int AbilityEffectContinueTurn = 0;
        /// <summary>
        /// Parse only ORs bits into this value and never clears it, so bits already present when
        /// Initialize runs are kept. SetBitFlag is the way to clear a bit.
        /// </summary>
        public long BitFlagData = (int)BitFlag.None;
        public long RaceData = 0;

        [Header("Card")]
        [Space(20)]
        public Sprite CardSprite;
        public Image CardImage;
        public Texture2D CardTex;
        /// <summary>
        /// isLoadImageStart blocks a second download while one is in flight, and
        /// isLoadImageComplete stops all later loads once a texture has been applied. The failure
        /// paths reset the start flag so that LoadImage can try again.
        /// </summary>
        public bool isLoadImageComplete = false;
        public bool isLoadImageStart = false;

        [Header("Icon")]
        [Space(20)]
        public GameObject EventPowerIconObj;
        public GameObject PilotIconObj;
        public GameObject StackIconObj;
        public Text StackNumText;

        [Header("Cover")]
        [Space(20)]
        public GameObject CoverObject;
        public Text CoverText;

        [Header("Info")]
        [Space(20)]
        public GameObject InfoObject;
        public GameObject InfoSupportObject;
        public RectTransform InfoBackgroundRT;
        public RectTransform InfoSupportBackgroundRT;
        public Text InfoLabelText;
        public Text InfoValueText;
        public Image[] InfoSupportIcon;
        public Text InfoSupportAbilityText;
        public Text InfoSupportCostLabelText;
        public Text InfoSupportCostValueText;
        public Text InfoSupportTypeLabelText;
        public Text InfoSupportTypeValueText;

        /// <summary>
        /// Set to Idle by Initialize. Every load attempt that reaches the network manager ends by
        /// setting it to Success, even when the empty sprite is used, so it marks a finished
        /// attempt rather than a loaded texture.
        /// </summary>
        public Jalvabex.Network.NetworkManagerSecured.StatusType LoadStatus;
		#endregion

        #region method

        private void Destroy()
        {
        }

        #region initialize

        /// <summary>
        /// Must run before LoadImage, because both build the same key prefix from CardTypeData and
        /// Index. It resets only the complete flag, not isLoadImageStart, then parses the data,
        /// renames the GameObject to the card name, and resets local rotation to identity and scale
        /// to one.
        /// </summary>
        public void Initialize(DeckEditCardManager.CardType cardType, int index)
        {
            Index = index;
            isLoadImageComplete = false;
            CardTypeData = cardType;

            LoadStatus = Jalvabex.Network.NetworkManagerSecured.StatusType.Idle;
            Parse();
            this.name = Name;

            transform.localRotation = new Quaternion(0, 0, 0, 1);
            transform.localScale = new Vector3(1, 1, 1);
        }

        #region image

        /// <summary>
        /// Starts the thumbnail download at most once: it returns at once if an image was already
        /// applied or a request is in flight. The URL comes from the prefix plus thumb entry. When
        /// that key is missing or empty, it returns with isLoadImageStart already set, so later
        /// calls also return without trying. block and uiCard are optional receivers that get the
        /// sprite on success.
        /// </summary>
        public void LoadImage(DeckEditBlock block = null, DeckEditUiCard uiCard = null)
        {
            if (isLoadImageComplete)
            {
                return;
            }
            if (isLoadImageStart)
            {
                return;
            }

            isLoadImageStart = true;
            string prefix = DeckEditExtend.ParamsName(CardTypeData) + Index + "_";
            
			string key = prefix + "thumb";
			if (DeckEditUtil.CheckKeyNotEmpty(key) == false)
			{
				return;
			}
            // VariableDic is indexed directly after the key check, and ToString turns the stored
            // object into the URL.
            var variableHash = DeckEditManager.Instance.Params.VariableDic;
            string thumbUrl = variableHash[key].ToString();

            // The coroutine runs on this MonoBehaviour, so deactivating or destroying the card's
            // GameObject stops it. The first lambda handles the returned texture, and the second
            // applies the empty card sprite when the request fails.
            StartCoroutine(
                DeckEditManager.Instance.NetworkManager.LoadImage(thumbUrl,
                tex =>
                {
                    CardTex = tex;
                    if (tex != null)
                    {
                        LoadStatus = Jalvabex.Network.NetworkManagerSecured.StatusType.Success;

                        isLoadImageComplete = true;
                        // The rect covers the whole texture, so a 256 by 256 thumbnail gives
                        // Rect(0, 0, 256, 256), and the pivot Vector2.zero puts the pivot at the
                        // bottom-left corner.
                        CardSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
                        CardImage.sprite = CardSprite;
                        // ブロックにスプライトを渡す
                        if (block != null)
                        {
                            block.SetCardImage(CardSprite);
                        }

                        if (uiCard != null)
                        {
                            uiCard.SetCardImage(this);
                        }
                    }
                    else
                    {
                        Debug.Log("TEXTURE LOAD FAILED REQUEST key: " + thumbUrl);
                        // A null texture does not count as failure here. ApplyImage looks the URL
                        // up in the network manager's TextureDic and waits on that entry instead.
                        StartCoroutine(ApplyImage(thumbUrl, block, uiCard));
                    }
                },
                tex =>
                {
                    // 取れなければ空のカードスプライトを使う
                    LoadStatus = Jalvabex.Network.NetworkManagerSecured.StatusType.Success;
                    // Clearing the start flag lets a later LoadImage call retry.
                    // isLoadImageComplete stays false and CardImage is not changed; only the block
                    // receives the empty sprite.
                    isLoadImageStart = false;
                    CardSprite = DeckEditManager.Instance.Params.EmptyCardSprite;
                    // ブロックにスプライトを渡す
                    if (block != null)
                    {
                        block.SetCardImage(CardSprite);
                    }
                    Debug.LogError("TEXTURE LOAD FAILED key: " + thumbUrl);
                }
                ));
        }

        /// <summary>
        /// Waits one frame. Then, if TextureDic has an entry for the URL, it polls that entry once
        /// per frame while the entry exists, no texture has been taken yet, and its status is
        /// Access or Success. A texture found is applied as on a direct success; otherwise
        /// CardImage shows the empty sprite.
        /// </summary>
        protected IEnumerator ApplyImage(string thumb, DeckEditBlock block = null, DeckEditUiCard uiCard = null)
        {
            yield return 0;

            Texture2D texTemp = null;

            if (DeckEditManager.Instance.NetworkManager.TextureDic.ContainsKey(thumb))
            {
                // For example, while the status is Access and Texture is still null, the loop runs
                // every frame. Once Texture is set, the next check sees texTemp as non-null and
                // exits. Removing the entry or any other status also ends the loop.
                while (
                    DeckEditManager.Instance.NetworkManager.TextureDic.ContainsKey(thumb) &&
                    texTemp == null &&
                    (
                    DeckEditManager.Instance.NetworkManager.TextureDic[thumb].StatusParam == DeckEditNetworkManager.TextureContainer.Status.Access ||
                    DeckEditManager.Instance.NetworkManager.TextureDic[thumb].StatusParam == DeckEditNetworkManager.TextureContainer.Status.Success
                    )
                    )
                {
                    texTemp = DeckEditManager.Instance.NetworkManager.TextureDic[thumb].Texture;
                    yield return 0;
                }
            }
            else
            {
                Debug.LogError("cannnot fount key : " + thumb);
            }

            LoadStatus = Jalvabex.Network.NetworkManagerSecured.StatusType.Success;

            // On this path CardSprite itself is not replaced, so the block gets whatever
            // CardSprite held before while CardImage shows the empty sprite, and uiCard is not
            // called.
            if (texTemp == null)
            {
                isLoadImageStart = false;
                Debug.LogWarning("texture is null key : " + thumb);
                CardImage.sprite = DeckEditManager.Instance.Params.EmptyCardSprite;
                if (block != null)
                {
                    block.SetCardImage(CardSprite);
                }
                yield break;
            }

            isLoadImageComplete = true;
            CardSprite = Sprite.Create(texTemp, new Rect(0, 0, texTemp.width, texTemp.height), Vector2.zero);
            CardImage.sprite = CardSprite;
            CardTex = texTemp;
            // ブロックにスプライトを渡す
            if (block != null)
            {
                block.SetCardImage(CardSprite);
            }
            if (uiCard != null)
            {
                uiCard.SetCardImage(this);
            }

            yield break;
        }

        #endregion

        /// <summary>
        /// Reads each card field from VariableDic with keys made of the prefix and a field name,
        /// using the same prefix that LoadImage builds. The DeckEditUtil setters take the field by
        /// ref and the full key. After the plain values come the flag bits, the ability data when a
        /// name exists, the skill markup rewrite, and the size and race. Last, icons and cover
        /// overlays are switched on from the collected bits and the card type.
        /// </summary>
        private void Parse()
        {
            // 持っているデータディクショナリから値を取り出してセットする
            var variableDic = DeckEditManager.Instance.Params.VariableDic;
            string prefix = DeckEditExtend.ParamsName(CardTypeData) + Index + "_";

			DeckEditUtil.SetStringParams(ref Serial, prefix + "serial");
			DeckEditUtil.SetStringParams(ref Name, prefix + "name");
            DeckEditUtil.SetStringParams(ref EvolveText, prefix + "evo_text");
            DeckEditUtil.SetLongParams(ref CardId, prefix + "card_id");
            DeckEditUtil.SetIntParams(ref CharacterId, prefix + "character_id");
            DeckEditUtil.SetIntParams(ref Lvl, prefix + "lvl");
            DeckEditUtil.SetIntParams(ref EvoLvl, prefix + "evo_lvl");
            DeckEditUtil.SetIntParams(ref Hp, prefix + "hp");
            DeckEditUtil.SetIntParams(ref Cost, prefix + "cost");
            DeckEditUtil.SetIntParams(ref Atk, prefix + "atk");
            DeckEditUtil.SetIntParams(ref Def, prefix + "def");
            DeckEditUtil.SetIntParams(ref Acc, prefix + "acc");
            DeckEditUtil.SetIntParams(ref Eva, prefix + "eva");
            DeckEditUtil.SetIntParams(ref Rarity, prefix + "rare");
            DeckEditUtil.SetFloatParams(ref KindValue, prefix + "kindvalue");
            DeckEditUtil.SetStringParams(ref Action, prefix + "action");
            DeckEditUtil.SetStringParams(ref AtkPtn, prefix + "atk_ptn");
			DeckEditUtil.SetStringParams(ref RangeFull, prefix + "range");
			DeckEditUtil.SetStringParams(ref RangeShort, prefix + "range_short");

			// Range is parsed from the same key that RangeFull was copied from, so the two always
			// describe one value.
			if (DeckEditUtil.CheckKey(prefix + "range") == true)
			{
				Range = GetRangeType(variableDic[prefix + "range"].ToString());
			}

            if (DeckEditUtil.CheckKey(prefix + "side") == true)
            {
                SideData = (Side)System.Convert.ToInt32(variableDic[prefix + "side"]);
            }
            DeckEditUtil.SetStringParams(ref ExAtkText, prefix + "ex_atk_text");
            DeckEditUtil.SetStringParams(ref ExAtkPtnText, prefix + "ex_atk_ptn_text");

            // Each call returns one bit when its key is set and None otherwise, so the ORs just
            // collect bits. The mapping lives in GetBitFlagByKey: is_sp_rare sets Special and
            // is_special sets Event.
            BitFlagData |= GetBitFlagByKey(prefix, "is_sp_rare");
            BitFlagData |= GetBitFlagByKey(prefix, "is_in_support_deck");
            BitFlagData |= GetBitFlagByKey(prefix, "is_pilot");
            BitFlagData |= GetBitFlagByKey(prefix, "is_special");
            BitFlagData |= GetBitFlagByKey(prefix, "is_leader");
            BitFlagData |= GetBitFlagByKey(prefix, "evo_is_perfect");

            BitFlagData |= GetBitFlagByKey(prefix, "place_restrict");
            BitFlagData |= GetBitFlagByKey(prefix, "is_support_card");
            BitFlagData |= GetBitFlagByKey(prefix, "is_support_turn");

            DeckEditUtil.SetStringParams(ref SkillName, prefix + "skill");
            DeckEditUtil.SetIntParams(ref SkillLvl, prefix + "skill_lvl");
            DeckEditUtil.SetStringParams(ref SkillText, prefix + "skill_text");

            DeckEditUtil.SetIntParams(ref AbilityId, prefix + "ability_id");
            DeckEditUtil.SetStringParams(ref AbilityName, prefix + "ability_name");
            // An ability name sets SupportAbility and turns on the ability fields. Cards without
            // one skip the ability arrays, race and turn keys.
            if (!string.IsNullOrEmpty(AbilityName))
            {
                BitFlagData |= (int)BitFlag.SupportAbility;

                var temp = 0;
                DeckEditUtil.SetIntParams(ref temp, prefix + "ability_thresholds_num");

                DeckEditUtil.SetStringParams(ref AbilityText, prefix + "ability_comment");
                DeckEditUtil.SetStringParams(ref AbilityDefaultText, prefix + "ability_comment_default");
                // Both arrays share the count, and their keys are numbered from 1. For example, a
                // count of 2 reads ability_effects1 and ability_effects2 into indexes 0 and 1, and
                // the same for thresholds. A count of 0 gives empty arrays; a negative count
                // throws OverflowException.
                AbilityEffects = new float[temp];
                AbilityThresholds = new float[temp];

                for (int i = 0; i < temp; i += 1)
                {
                    DeckEditUtil.SetFloatParams(ref AbilityEffects[i], prefix + "ability_effects" + (i + 1));
                    DeckEditUtil.SetFloatParams(ref AbilityThresholds[i], prefix + "ability_thresholds" + (i + 1));
                }

                if (DeckEditUtil.CheckKeyNotEmpty(prefix + "ability_race"))
                {
                    AbilityRaceData = System.Convert.ToInt64(variableDic[prefix + "ability_race"].ToString());
                }

				DeckEditUtil.SetIntParams(ref AbilityEffectStartTurn, prefix + "ability_start_turn");
				DeckEditUtil.SetIntParams(ref AbilityEffectContinueTurn, prefix + "ability_continue_turn");
            }

            // デッキ編集で表示するスキルテキスト用
            if (SkillText != null && !SkillText.Equals(string.Empty))
            {
                // Turns the source markup into Unity rich text: the emphasis opening sequence
                // becomes a lime color tag, its closing sequence becomes a color end tag, and
                // &quot; becomes a double quote. Only these exact strings match.
                SkillText = SkillText
                    .Replace("</flashnodisp><span class='colorEmphasis'></flashnodisp>", "<color=lime>")
                    .Replace("</flashnodisp></span></flashnodisp>", "</color>")
                    .Replace("&quot;", "\"")
                    ;
            }

			// 耐久値
			DeckEditUtil.SetIntParams(ref Durability, prefix + "durability");
			// 所持枚数
			DeckEditUtil.SetIntParams(ref StackHaveNum, prefix + "have_num");

			// 作成可能数
			DeckEditUtil.SetIntParams(ref StackNumMax, prefix + "num_max");

			Size = GetCardSize(prefix);

			if (DeckEditUtil.CheckKeyNotEmpty(prefix + "race"))
			{
				// Race is a bit set parsed as a 64-bit integer; as with ability_race, a
				// non-numeric value throws FormatException.
				RaceData = System.Convert.ToInt64(variableDic[prefix + "race"].ToString());
			}
			// 分別処理 -----------------------------------------------

			//サポートカードのデッキ編集時　追加分
			//バトルマップカードの場合、ベースとなるデータは別カードからコピーしているためここで追加
			if (CheckBitFlag(BitFlag.Support))
			{
				// SetSupportCard(true) shows the cover whatever the placement, so every Support
				// card starts covered with the support-deck text.
				SetSupportCard(true);
			}
            if (CheckBitFlag(BitFlag.PlacementRestrict))
            {
                SetPlacementRestrict(true);
            }

            // パイロットアイコン
            if (CheckBitFlag(BitFlag.Pilot))
			{
				// Pilot cards of any type other than Vehicle get the pilot cover, and the icon is
				// shown either way. Because this runs after the support and placement covers, its
				// text replaces theirs when several bits are set.
				if (CardTypeData != DeckEditCardManager.CardType.Vehicle)
				{
					SetPilotCard();
				}
				PilotIconObj.SetActive(true);
			}

            // イベントパワー
            if (CheckBitFlag(BitFlag.Event))
			{
                EventPowerIconObj.SetActive(true);
                if(CardTypeData == DeckEditCardManager.CardType.Stack)
                {
                    // スタックカードの場合は枠外に表示
                    var anchoredPosition = new Vector2(35, -6);
                    EventPowerIconObj.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
                }
			}

			// リーダーアイコン
			if (CheckBitFlag(BitFlag.Leader))
			{
				// The prefab must exist at LeaderObjectPath: Resources.Load returns null for a
				// missing path, and Instantiate then throws.
				GameObject leaderObject = Instantiate(Resources.Load(LeaderObjectPath)) as GameObject;
				// SetParent keeps the world transform by default, which is why the local scale is
				// reset to one afterwards.
				leaderObject.transform.SetParent(this.transform);
				var rt = leaderObject.GetComponent<RectTransform>();
				// As the first sibling, the badge is drawn behind the card's other UI children.
				rt.SetAsFirstSibling();
				rt.anchoredPosition = new Vector2(-6.6f, 8);
				rt.localScale = new Vector3(1, 1, 1);
			}

            if (CardTypeData == DeckEditCardManager.CardType.Stack)
            {
                // スタックカードの場合は、スタックアイコン表示
                StackIconObj.SetActive(true);
                // Replaces any Inspector value with the child named Text under StackIconObj.
                // FindChild returns null when that child is absent, and calling GetComponent on it
                // then throws.
                StackNumText = StackIconObj.transform.FindChild("Text").GetComponent<Text>();
                SetStackInfo();
            }
		}

		#endregion

		//BitFlagの値に応じて、状態を検査するコール

		public bool CheckBitFlag(BitFlag bitFlag)
		{
			// True only when every bit of bitFlag is set, so CheckBitFlag(BitFlag.None) is always
			// true. For example, BitFlagData 0x05 passes Leader (0x01) and Support (0x04) but not
			// Pilot (0x02).
			if ((BitFlagData & (int)bitFlag) == (int)bitFlag)
            {
                return true;
            }
            return false;
        }

        // スキルカードか
        // json内でブランクが設定されている場合、substring等ができないためnullかemptyかの判定
        public bool IsAbilityCard()
        {
            // This is the same test Parse uses to decide whether to set SupportAbility.
            return !string.IsNullOrEmpty(AbilityName) ? true : false;
        }

        // デッキ内にセットされた
        public void SetDeckCard(bool flag)
        {
            // The cover follows flag, but it is forced on while the deck manager reports the card
            // as placed, so false cannot hide a placed card. The text changes only when flag is
            // true; with false and a placed card, the cover keeps its earlier text.
            CoverObject.SetActive(flag);
            if (DeckEditManager.Instance.DeckManager.IsCardPlaced(this) == true)
            {
                CoverObject.SetActive(true);
            }
			if (flag == true)
			{
				CoverText.text = DeckEditManager.Instance.Params.InDeckText;
			}
        }

        //サポートデッキ内にセットされた
        public void SetSupportCard(bool flag)
        {
            // Works like SetDeckCard, but writes the support-deck text.
            CoverObject.SetActive(flag);
            if (DeckEditManager.Instance.DeckManager.IsCardPlaced(this) == true)
            {
                CoverObject.SetActive(true);
            }
            if (flag == true)
            {
                CoverText.text = DeckEditManager.Instance.Params.InSupportDeckText;
            }
        }

        /// <summary>
        /// Works like SetDeckCard, but writes the placement-restriction text.
        /// </summary>
        public void SetPlacementRestrict(bool flag)
        {
            CoverObject.SetActive(flag);
            if (DeckEditManager.Instance.DeckManager.IsCardPlaced(this) == true)
            {
                CoverObject.SetActive(true);
            }
            if (flag == true)
            {
                CoverText.text = DeckEditManager.Instance.Params.PlacementRestrictText;
            }
        }

        /// <summary>
        /// Takes no flag and always shows the cover, so it can only turn the pilot cover on.
        /// </summary>
        public void SetPilotCard()
		{
            CoverObject.gameObject.SetActive(true);
			CoverText.text = DeckEditManager.Instance.Params.PilotText;
		}

        /// <summary>
        /// Shows the remaining copies as StackHaveNum minus StackInFieldNum: 5 owned with 2 on the
        /// field shows 3. There is no clamping, so more on the field than owned shows a negative
        /// number. Nothing happens for non-stack cards or before Parse has found the text.
        /// </summary>
        public void SetStackInfo()
        {
            if (CardTypeData != DeckEditCardManager.CardType.Stack)
            {
                return;
            }
            if (StackNumText == null)
            {
                return;
            }
            StackNumText.text =
                (StackHaveNum - StackInFieldNum).ToString();
        }

		// カード情報を表示--------------

		// 一覧からカード情報を閲覧
		public void ShowInfo()
		{
			// The edit pattern is set before ShowCardInfo runs, so the UI manager already sees
			// FromCardList when it builds the info view.
			DeckEditManager.Instance.Params.EditPatternData = DeckEditParams.EditPattern.FromCardList;
			
            DeckEditManager.Instance.UiManager.ShowCardInfo(this, null);
		}

		// 情報を隠す
		public void HideInfo()
		{
			// In support-deck edit mode, the focus block is updated with the _Support size instead
			// of the card's own Size. The edit pattern and the selected card are then cleared.
			var cardSize = Size;
			if (DeckEditManager.Instance.Params.SupportDeckEditMode == true)
			{
				cardSize = CardSize._Support;
			}
			DeckEditManager.Instance.BlockManager.UpdateFocusBlock(cardSize, false, string.Empty);
			DeckEditManager.Instance.Params.EditPatternData = DeckEditParams.EditPattern.None;
			DeckEditManager.Instance.CardManager.SelectedCard = null;
		}

        //--------------

        #region 編集時

        // カードを外す
        public void RemoveCard()
        {
            Debug.Log("REMOVE CARD ", this);
            // Casting null to DeckEditBlock picks the block overload rather than the bool one, and
            // a null block turns the cover off.
            SetPlacedCard((DeckEditBlock)null);
        }

        // カードのセット処理
        public void SetPlacedCard(DeckEditBlock block)
        {
            // The cover shows only for a non-null block. The text is set either way: the
            // support-deck text in support-deck edit mode, the deck text otherwise. Placement is
            // not checked here, unlike SetDeckCard.
            bool flag = block != null ? true : false;

            CoverObject.SetActive(flag);
            string cardText = DeckEditManager.Instance.Params.InDeckText;
            if (DeckEditManager.Instance.Params.SupportDeckEditMode == true)
            {
                cardText = DeckEditManager.Instance.Params.InSupportDeckText;
            }

            CoverText.text = cardText;
        }

		public void SetPlacedCard(bool flag)
        {
            // Same text rule as the block overload, driven directly by flag.
            CoverObject.SetActive(flag);

            if (DeckEditManager.Instance.Params.SupportDeckEditMode == true)
            {
                CoverText.text = DeckEditManager.Instance.Params.InSupportDeckText;
            }
            else
            {
            CoverText.text = DeckEditManager.Instance.Params.InDeckText;
        }

        }

		//-------------
		#endregion

		#region private method

		#region init_func

		private CardSize GetCardSize(string prefix)
        {
            // Both x_size and y_size must be present and not empty, or the size is one by one.
            // Values go through Convert.ToInt32, so non-numeric text throws. Only 1x1, 1x2, 2x1,
            // 2x2, 2x3 and 3x2 are recognized: x 3 and y 2 gives _3_2, while x 3 and y 3 falls
            // back to _1_1.
            var variableHash = DeckEditManager.Instance.Params.VariableDic;

            Vector2 tempCardSize;
            if (DeckEditUtil.CheckKeyNotEmpty(prefix + "x_size") &&
                DeckEditUtil.CheckKeyNotEmpty(prefix + "y_size"))
            {
                tempCardSize = new Vector2(
                        System.Convert.ToInt32(variableHash[prefix + "x_size"].ToString()),
                        System.Convert.ToInt32(variableHash[prefix + "y_size"].ToString()));
            }
            else
            {
                tempCardSize = new Vector2(1f, 1f);
            }

            if (tempCardSize.x == 1 &&
                tempCardSize.y == 1)
            {
                return CardSize._1_1;
            }
            else if (tempCardSize.x == 1 &&
                     tempCardSize.y == 2)
            {
                return CardSize._1_2;
            }
            else if (tempCardSize.x == 2 &&
                    tempCardSize.y == 1)
            {
                return CardSize._2_1;
            }
            else if (
                tempCardSize.x == 2 &&
                tempCardSize.y == 2
            )
            {
                return CardSize._2_2;
            }
            else if (tempCardSize.x == 2 && tempCardSize.y == 3)
            {
                return CardSize._2_3;
            }
            else if (tempCardSize.x == 3 && tempCardSize.y == 2)
            {
                return CardSize._3_2;
            }
            else
            {
                return CardSize._1_1;
            }
        }

        public Vector2 GetCardSizeXY()
        {
            // The reverse of GetCardSize for grid sizes. _Support has no case and gives
            // Vector2.zero.
            var ret = Vector2.zero;
            switch (Size)
            {
                case CardSize._1_1:
                    ret = new Vector2(1, 1);
                    break;
                case CardSize._1_2:
                    ret = new Vector2(1, 2);
                    break;
                case CardSize._2_1:
                    ret = new Vector2(2, 1);
                    break;
                case CardSize._2_2:
                    ret = new Vector2(2, 2);
                    break;
                case CardSize._2_3:
                    ret = new Vector2(2, 3);
                    break;
                case CardSize._3_2:
                    ret = new Vector2(3, 2);
					break;
            }
            return ret;
        }

		private RangeType GetRangeType(string rangeTypeStr)
		{
			var ret = RangeType.None;

			// Matching is exact and case-sensitive, so short or an empty string returns None and
			// logs an error.
			switch (rangeTypeStr)
			{
				case "Short": ret = RangeType.Short; break;
				case "Medium": ret = RangeType.Medium; break;
				case "Long": ret = RangeType.Long; break;
				default:
					Debug.LogError("rangeTypeTemp is invalid value. cardType : " + ret);
					break;
			}

			return ret;
		}

        #endregion

        #region BitFlag

        /// <summary>
        /// Sets or clears the given bits. For example, clearing Event (0x10) from 0x13 leaves 0x03,
        /// and setting it again gives back 0x13.
        /// </summary>
        public void SetBitFlag(BitFlag bitFlag, bool isOn)
        {
            long bitFlagNum = (int)bitFlag;

            if (isOn)
            {
                BitFlagData |= bitFlagNum;
            }
            else
            {
                BitFlagData &= ~bitFlagNum;
            }
        }

        /// <summary>
        /// Returns the bit for a recognized key only when DeckEditUtil.GetKey returns true for the
        /// full key. Keys that are not set return 0, and unrecognized keys log an error and also
        /// return 0.
        /// </summary>
        private long GetBitFlagByKey(string prefix, string key)
        {
            var bitFlag = BitFlag.None;

            if (DeckEditUtil.GetKey(prefix + key))
            {
                switch (key)
                {
                    case "is_sp_rare":
                        bitFlag = BitFlag.Special;
                        break;
                    case "is_leader":
                        bitFlag = BitFlag.Leader;
                        break;
                    case "is_pilot":
                        bitFlag = BitFlag.Pilot;
                        break;
                    case "is_in_support_deck":
                        bitFlag = BitFlag.Support;
                        break;
                    case "is_special":
                        bitFlag = BitFlag.Event;
                        break;
                    case "is_healer":
                        bitFlag = BitFlag.Healer;
                        break;
                    case "is_mechanic":
                        bitFlag = BitFlag.Mechanic;
                        break;
                    case "evo_is_perfect":
                        bitFlag = BitFlag.PerfectEvolve;
                        break;

                    case "place_restrict":
                        bitFlag = BitFlag.PlacementRestrict;
                        break;

                    case "is_support_card":
                        bitFlag = BitFlag.SupportCard;
                        break;

                    case "is_support_turn":
                        bitFlag = BitFlag.SupportTurn;
                        break;

                    default:
                        Debug.LogError("key is invalid value. key : " + key);
                        break;
                }
            }

            return (int)bitFlag;
        }

        #endregion

        #endregion
        #endregion

        #region enum
        
        // サイズ
        public enum CardSize
        {
			/// <summary>
			/// Names give width and height in grid cells, matching GetCardSizeXY. _Support has no
			/// grid size and is used by HideInfo in support-deck mode.
			/// </summary>
			_1_1,
			_1_2,
			_2_1,
			_2_2,
			_2_3,
			_3_2,
			_Support,
			
		}
        
        // side
        public enum Side
        {
            /// <summary>
            /// None is 0 and is the value for cards without a side key; the others follow as 1, 2
            /// and 3, matching the integer stored under side.
            /// </summary>
            None = 0,
            Light, //光
            Dark, //闇
            Neutral, //中立
        }

        public enum RangeType
        {
            /// <summary>
            /// None marks a missing or unrecognized range string.
            /// </summary>
            None,
            Short,
            Medium,
            Long,
        }
        
        // レース
        public enum Race
        {
            /// <summary>
            /// Members are single bits, so RaceData and AbilityRaceData can combine several. All
            /// sets the low 24 bits, which leaves out the two highest members.
            /// </summary>
            Male = 0x00000001,
            Femal = 0x00000002,
            Droid = 0x00000004,
            Deracine = 0x00000010,
            Senator = 0x00000020,
            Jedi = 0x00000040,
            Sith = 0x00000080,
            PodRacer = 0x00000100,
            BountyHunter = 0x00000200,
            Beast = 0x00000400,
            Ewok = 0x00000800,
            CloneTrooper = 0x00001000,
            Gungan = 0x00002000,
            Nabooan = 0x00004000,
            RebelAlliance = 0x00008000,
            GalacticEmpire = 0x00010000,
            GalacticRepublic = 0x00020000,
            Separatist = 0x00040000,
            Wookiee = 0x00080000,
            Tatooinian = 0x00100000,
            Jabba = 0x00200000,
            Mandalorian = 0x00400000,
            Resistance = 0x00800000,
            FirstOrder = 0x1000000,
            SupportCard = 0x02000000,
            All = 0x00FFFFFF,
        }

        public enum BitFlag
        {
            /// <summary>
            /// Each member is one bit, so BitFlagData can combine them. Parse sets most of them
            /// from dictionary keys and sets SupportAbility from a non-empty ability name.
            /// </summary>
            None = 0x00,
            Leader = 0x01, //リーダー
            Pilot = 0x02, //パイロット
            Support = 0x04, //サポートカード
            Event = 0x10, //イベントカード
            Special = 0x20,//スペシャルカード
            Healer = 0x40,//ヒーラー
            Mechanic = 0x80,//メカニック
            PerfectEvolve = 0x00000100, // 完全進化
			PlacementRestrict = 0x00000200, // 配置制限

			// カード制作時にセットされるフラグ
			InDeck = 0x00000400,// デッキ内に設置されている
			SupportAbility = 0x00000800, // サポートアビリティ
            SupportCard = 0x00001000, // バトルマップサポートカード
            SupportTurn = 0x00002000, // バトルマップサポートカードの付与タイプ(0ターン、6ターン)
        }

		#endregion
	}
}
