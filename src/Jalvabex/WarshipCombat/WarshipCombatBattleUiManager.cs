/*
 * Drives the battle information panel for a two-side warship fight. It fills the header, title and
 * button texts and the first side's four gauges from the shared
 * WarshipCombatBattleParams.VariableDic. On each turn it swaps the ship name and effect text, and
 * for the side with index 1 only it tweens the gauges toward that turn's values with iTween. Gauge
 * values live in the private Num* fields: Initialize seeds them and the named tween callbacks keep
 * them current, so each new tween starts from the last value shown. A layout flag, persisted
 * through SystemData, picks between two sets of panel and gauge animation names.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Jalvabex.WarshipCombat{
    public class WarshipCombatBattleUiManager : MonoBehaviour {

        [SerializeField]
        Canvas canvas;

        //--
        public Text HeaderTitle;


        public GameObject GaugeGroup;       // ゲージ表示全体
        /// <summary>
        /// True while the gauge group is meant to be open; ShowUnderPanel replays the gauge
        /// animation only when this is set, so a closed group stays closed after a layout change.
        /// </summary>
        public bool isGaugeGroupDisplay;    // ゲージを開けたままかどうか

        // ゲージタイトル
        public Text TitleHp;
        public Text TitleShield;
        public Text TitleTurboLaser;       // メインエネルギー
        public Text TitleLaserCannon;      // サブエネルギー

        // ゲージ数値
        public Text NumHpText;
		public Text NumShieldText;
		public Text NumTurboLaserText;
		public Text NumLaserCannonText;

        // ゲージ現在値
        private int NumHp = 0;
        private int NumShield = 0;
		private int NumTurboLaser = 0;
		private int NumLaserCannon = 0;

        // ゲージ
        public Image GaugeHp;
        public Image GaugeShield;
		public Image GaugeTurboLaser;
		public Image GaugeLaserCannon;
		/// <summary>
		/// Loop images count whole hundreds in steps of 0.5 using (int)(value / 100.1) / 2, so 150
		/// gives 0.5 and 250 gives 1.0.
		/// </summary>
		public Image GaugeTurboLaserLoop;  // ターボレーザーを貯める回数
		public Image GaugeShieldLoop;      // シールドの耐久値　残シールド数

        // テキストエリア
        public Text UnderTitle;        // ターンタイトル
		public Text Description;       // 実行する効果名

        public Text SkipButtonText;    // SkipButton ボタンテキスト
        public Text SwitchToggleText;  // SwitchToggle ボタンテキスト

        // アニメーター
        public Animator PanelAnim;      // インフォメーションパネル全体
        public Animator UnderPanelAnim; // 説明文部分用

        public GameObject YouWinObj;
        public GameObject YouLoseObj;
        public GameObject DrawObj;      // 引き分け

        public bool isSwitchUnderPanel;         // アンダーパネルを切り替えているかどうか
        /// <summary>
        /// ExecuteTurn replays this name every turn, so the turn text appears in whichever layout
        /// ShowUnderPanel last chose.
        /// </summary>
        public string UnderPanelAnimationName;  // イベントアニメ終了後のアナウンス用アニメーション名

        public Animator Spinner;

        /// <summary>
        /// Indexed by player.index: slot 0 stays empty, and slots 1 and 2 hold the two ship names;
        /// an index above 2 throws in ExecuteTurn.
        /// </summary>
        private string[] warshipHeaderText;
        /// <summary>
        /// Seconds each gauge tween takes; when shield and HP change together, the HP tween starts
        /// only after the shield tween ends, so the pair takes about twice this.
        /// </summary>
        private readonly float gaugeFillTime = 1.0f;

        public Canvas Canvas {
            get {
                return canvas;
            }
        }

        /// <summary>
        /// Every key is optional; a missing key leaves that widget's scene-set text or value as it
        /// was.
        /// </summary>
        public void Initialize(){
            IDictionary variableDic = WarshipCombatBattleParams.VariableDic;

			warshipHeaderText = new string[]{ string.Empty, string.Empty, string.Empty };
            UnderPanelAnimationName = "Show";

            isGaugeGroupDisplay = true;
            
            // Layout value 1 selects the under-panel layout; any other value selects the default
            // one.
            isSwitchUnderPanel = Jalvabex.Core.SystemData.GetWarshipCombatLayout() == 1 ? true : false;

            // In the default layout UnderPanelAnimationName already holds "Show", so only the
            // other layout calls ShowUnderPanel here to switch names and replay the animations.
            if( isSwitchUnderPanel )
                ShowUnderPanel();


            // The header title comes from the key except when SumTurnNum is 1, in which case the
            // scene's own text stays.
            if( variableDic.Contains("title_text") && WarshipCombatBattleManager.Instance.wcTurnAction.SumTurnNum != 1){
                HeaderTitle.text = variableDic["title_text"].ToString();
            }

            // 戦艦名 と 味方に適用される効果名
            if( variableDic.Contains("p1_warship_name_header_text") ){
                // Side 1's ship name also becomes the initial under title.
                warshipHeaderText[ 1 ] = UnderTitle.text = variableDic["p1_warship_name_header_text"].ToString();
            }

			if( variableDic.Contains("p2_warship_name_header_text") ){
				warshipHeaderText[ 2 ] = variableDic[ "p2_warship_name_header_text" ].ToString();
			}

			if( variableDic.Contains("param_text_main") ){
				TitleTurboLaser.text = variableDic["param_text_main"].ToString();
			}

			if( variableDic.Contains("param_text_sub") ){
				TitleLaserCannon.text = variableDic["param_text_sub"].ToString();
			}

			if( variableDic.Contains("param_text_shield") ){
				TitleShield.text = variableDic["param_text_shield"].ToString();
			}

			if( variableDic.Contains("param_text_hp") ){
				TitleHp.text = variableDic["param_text_hp"].ToString();
			}

            if( variableDic.Contains("ui_skip_text") ){
                SkipButtonText.text = variableDic["ui_skip_text"].ToString();
            }

            if( variableDic.Contains("ui_switch_text") ){
                SwitchToggleText.text = variableDic["ui_switch_text"].ToString();
            }

            // Accepts an integer or the word "fire". On failure TryParse leaves v_i at 0, so the
            // bar is drawn empty; NumTurboLaser changes only on a number or on "fire", which
            // resets it to 0. The bar shows the part above whole hundreds: 150 / 100.1 = 1.4985,
            // so the fill is 0.4985. Dividing by 100.1 keeps exactly 100 at 0.999 instead of
            // wrapping to empty.
            if( variableDic.Contains("p1_param_main") ){
				var str = variableDic[ "p1_param_main" ].ToString();

				int v_i = 0;
				bool parsed = int.TryParse( str, out v_i );
				GaugeTurboLaser.fillAmount = v_i / 100.1f % 1;
				// The numeric label is cleared here, and none of the tween callbacks write to it.
				NumTurboLaserText.text = string.Empty;
				if( parsed )
					NumTurboLaser = v_i;

                Debug.Log("param_main "+str);

				if( str == "fire" )
					NumTurboLaser = 0;
				
				// The loop is drawn from NumTurboLaser, so for example 150 gives (int)1.4985 = 1,
				// halved to 0.5.
				GaugeTurboLaserLoop.fillAmount = ( int )( NumTurboLaser / 100.1f / 1 ) / 2f;

			}

			// Same parsing as the main gauge, but there is no loop image for this one.
			if( variableDic.Contains("p1_param_sub") ){
                var str = variableDic[ "p1_param_sub" ].ToString();
                
				int v_i = 0;
				bool parsed = int.TryParse( str, out v_i );
                GaugeLaserCannon.fillAmount = v_i / 100.1f % 1;
                NumLaserCannonText.text = string.Empty;
				if( parsed )
					NumLaserCannon = v_i;
                
                Debug.Log("param_sub "+str);
                
                if( str == "fire" )
					NumLaserCannon = 0;
            }

			// Works like the main gauge, with "shield_break" as the reset word and its own loop
			// image.
			if( variableDic.Contains("p1_param_shield") ){
				var str = variableDic[ "p1_param_shield" ].ToString();
				int v_i = 0;
				bool parsed = int.TryParse( str, out v_i );
				GaugeShield.fillAmount = v_i / 100.1f % 1;
				NumShieldText.text = string.Empty;
				if( parsed )
					NumShield = v_i;

                Debug.Log("param_shield "+str);

                if( str == "shield_break" )
					NumShield = 0;

				GaugeShieldLoop.fillAmount = ( int )( NumShield/ 100.1f / 1 ) / 2f;
			}

			// Resets to 0 on "ship_break" and, like the sub gauge, has no loop image.
			if( variableDic.Contains("p1_param_hp") ){
				var str = variableDic[ "p1_param_hp" ].ToString();
				int v_i = 0;
				bool parsed = int.TryParse( str, out v_i );
				GaugeHp.fillAmount = v_i / 100.1f % 1;
				NumHpText.text = string.Empty;
				if( parsed )
					NumHp = v_i;

                Debug.Log("param_hp "+str);

                if( str == "ship_break" )
					NumHp = 0;
			}

            // The effect text stays empty until ExecuteTurn finds a turn text key.
            Description.text = string.Empty;
        }

		// バトルシーン開始
        public void GameStart(){
            PanelAnim.Play("Show");
        }

        // バトルシーン終了
        public IEnumerator GameEnd(){
            PanelAnim.Play("Hide");
            
            // パネルの非表示アニメーションを待つ
            yield return StartCoroutine( WarshipCombatBattleUtil.WaitAnimation( PanelAnim, "Hide", 1f, () => {} ) );
        }

        public void Load(){
            Spinner.gameObject.SetActive( true );
        }

        /// <summary>
        /// Plays "ShowUnder"/"HideUnder" in the under layout and "Show"/"Hide" otherwise, so the
        /// open or close animation matches the current layout.
        /// </summary>
        public void SwitchGaugeGroup( bool flag ){
            Debug.Log("<color=cyan>SWITCH GAUGE GROUP</color>");

            isGaugeGroupDisplay = flag;
            if( isSwitchUnderPanel )
                GaugeGroup.GetComponent<Animator>().Play( flag ? "ShowUnder" : "HideUnder" );
            else
                GaugeGroup.GetComponent<Animator>().Play( flag ? "Show" : "Hide" );
        }

        public void SwitchUnderPanel(){
            bool toggle = true;
            // XOR with true flips the flag, and the new layout is saved as 1 or 0 before the
            // animations replay.
            isSwitchUnderPanel ^= toggle;

            Jalvabex.Core.SystemData.SetWarshipCombatLayout( isSwitchUnderPanel ? 1 : 0 );

            ShowUnderPanel();
        }

        /// <summary>
        /// Stores the layout's panel animation name for later ExecuteTurn calls; Rebind resets the
        /// Animator before Play so the animation restarts from its first frame.
        /// </summary>
        private void ShowUnderPanel(){
            if( isSwitchUnderPanel )
                UnderPanelAnimationName = "ShowHeader";
            else
                UnderPanelAnimationName = "Show";

            UnderPanelAnim.Rebind();
            UnderPanelAnim.Play( UnderPanelAnimationName );


            // The gauges reopen in the new layout only if they were open, and setAnimation delays
            // this until the group's object is active.
            if( isGaugeGroupDisplay )
                StartCoroutine( setAnimation( GaugeGroup.GetComponent<Animator>(), isSwitchUnderPanel ? "ShowUnder" : "Show" ) );
        }

        /// <summary>
        /// Polls once per frame until the Animator's object is active in the hierarchy, then resets
        /// and plays the named state; it keeps waiting for as long as the object stays inactive.
        /// </summary>
        IEnumerator setAnimation( Animator animator, string animationName ){
            // get a reference to the animator state info
            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo( 0 );
            
            // wait till the parent is shown, otherwise blending fails
            while( !animator.gameObject.activeInHierarchy ) {
                yield return 0;
            }
            animator.Rebind();
            animator.Play( animationName );
        }

        /// <summary>
        /// ターンの戦闘を行います。
        /// </summary>
        /// <param name="player">行動を行うプレイヤー.</param>
        /// <param name="turn">実行するターン.</param>
        public void ExecuteTurn( WarshipCombatPlayer player, int turn ){
            IDictionary variableDic = WarshipCombatBattleParams.VariableDic;
            // Keys are "turn" + turn + "_" + name, so turn 3 reads "turn3_text",
            // "turn3_param_main" and so on.
            string prefixKey = "turn" + turn + "_";

            // 戦艦名
            UnderTitle.text = warshipHeaderText[ player.index ];

            // 効果名
            if( variableDic.Contains( prefixKey + "text" ) ){
                Description.text = variableDic[ prefixKey + "text" ].ToString();
            }

            // Runs for both sides; when the text key is missing, the previous turn's description
            // stays.
            UnderPanelAnim.Rebind();
            UnderPanelAnim.Play( UnderPanelAnimationName );


            // Only the side with index 1 has gauges; the other side's turns change texts alone.
            if( player.index != 1 )
                return;

            UpdateGauge( turn );
        }

        /// <summary>
        /// For each key present, a tween runs from the stored Num* value to the target, and iTween
        /// calls the named Update*Num method on this object with each step. A numeric string sets
        /// the target, the break word ("fire", "shield_break" or "ship_break") targets 0, and any
        /// other string leaves that gauge unchanged.
        /// </summary>
        private void UpdateGauge( int turn ){
            IDictionary variableDic = WarshipCombatBattleParams.VariableDic;
            string prefixKey = "turn" + turn + "_";

			// param main
			if( variableDic.Contains( prefixKey + "param_main" ) ){
				var str = variableDic[ prefixKey + "param_main" ].ToString();
				int v_i = 0;
				if( int.TryParse( str, out v_i ) ){
					iTween.ValueTo(gameObject, iTween.Hash("from", NumTurboLaser, "to", v_i, "time", gaugeFillTime, "onUpdate", "UpdateTurboLaserNum", "onupdatetarget", gameObject ));
				}else if( variableDic.Contains( "turn" + turn + "_param_main" ) && variableDic[ "turn" + turn + "_param_main" ].ToString().Equals( "fire" ) ){
					iTween.ValueTo( gameObject, iTween.Hash( "from", NumTurboLaser, "to", 0, "time", gaugeFillTime, "onUpdate", "UpdateTurboLaserNum", "onupdatetarget", gameObject ) );
				}
			}

			// param sub
			if( variableDic.Contains( prefixKey + "param_sub" ) ){
				var str = variableDic[ prefixKey + "param_sub" ].ToString();
				int v_i = 0;
				if( int.TryParse( str, out v_i ) ){
					iTween.ValueTo( gameObject, iTween.Hash( "from", NumLaserCannon, "to", v_i, "time", gaugeFillTime, "onUpdate", "UpdateLaserCannonNum", "onupdatetarget", gameObject ) );
				}else if( variableDic.Contains( "turn" + turn + "_param_sub" ) && variableDic[ "turn" + turn + "_param_sub" ].ToString().Equals( "fire" ) ){
					iTween.ValueTo( gameObject, iTween.Hash( "from", NumLaserCannon, "to", 0, "time", gaugeFillTime, "onUpdate", "UpdateLaserCannonNum", "onupdatetarget", gameObject ) );
				}
			}

			// param shield
			if( variableDic.Contains( prefixKey + "param_shield" ) && variableDic.Contains( prefixKey + "param_hp" ) ){
				// With both keys present only the shield tweens here; its oncomplete hands
				// prefixKey to CompleteShieldNum, which then tweens HP. If the shield value is
				// neither a number nor "shield_break", no tween starts and this turn's HP is not
				// shown.
				var str = variableDic[ prefixKey + "param_shield" ].ToString();
				int v_i = 0;

				if( int.TryParse( str, out v_i ) ){
					iTween.ValueTo( gameObject, iTween.Hash( "from", NumShield, "to", v_i, "time", gaugeFillTime, "onUpdate", "UpdateShieldNum", "onupdatetarget", gameObject, "oncomplete", "CompleteShieldNum", "oncompleteparams", prefixKey, "oncompletetarget", gameObject ) );
				}else if( variableDic.Contains( "turn" + turn + "_param_shield" ) && variableDic[ "turn" + turn + "_param_shield" ].ToString().Equals( "shield_break" ) ){
					iTween.ValueTo( gameObject, iTween.Hash( "from", NumShield, "to", 0, "time", gaugeFillTime, "onUpdate", "UpdateShieldNum", "onupdatetarget", gameObject, "oncomplete", "CompleteShieldNum", "oncompleteparams", prefixKey, "oncompletetarget", gameObject ) );
				}
			}else{
                // With only one of the two keys present, that gauge tweens on its own with no
                // chaining.
                if( variableDic.Contains( prefixKey + "param_shield" ) ){
                    var str = variableDic[ prefixKey + "param_shield" ].ToString();
                    int v_i = 0;

                    if( int.TryParse( str, out v_i ) ){
						iTween.ValueTo( gameObject, iTween.Hash( "from", NumShield, "to", v_i, "time", gaugeFillTime, "onUpdate", "UpdateShieldNum", "onupdatetarget", gameObject ) );
                    }else if( variableDic.Contains( "turn" + turn + "_param_shield" ) && variableDic[ "turn" + turn + "_param_shield" ].ToString().Equals( "shield_break" ) ){
						iTween.ValueTo( gameObject, iTween.Hash( "from", NumShield, "to", 0, "time", gaugeFillTime, "onUpdate", "UpdateShieldNum", "onupdatetarget", gameObject ) );
                    }
                }

				// param hp
				if( variableDic.Contains( prefixKey + "param_hp" ) ){
					var str = variableDic[ prefixKey + "param_hp" ].ToString();
					int v_i = 0;
					if( int.TryParse( str, out v_i ) ){
						iTween.ValueTo( gameObject, iTween.Hash( "from", NumHp, "to", v_i, "time", gaugeFillTime, "onUpdate", "UpdateHpNum", "onupdatetarget", gameObject ) );
					}else if( variableDic.Contains( "turn" + turn + "_param_hp" ) && variableDic[ "turn" + turn + "_param_hp" ].ToString().Equals( "ship_break" ) ){
						iTween.ValueTo( gameObject, iTween.Hash( "from", NumHp, "to", 0, "time", gaugeFillTime, "onUpdate", "UpdateHpNum", "onupdatetarget", gameObject ) );
                    }
				}
            }
        }

		/// <summary>
		/// プレイヤーを倒した時のアニメーションを行います。
		/// </summary>
		/// <param name="player">倒されるプレイヤー.</param>
		public IEnumerator Kill( WarshipCombatPlayer player ){
            // Rebind makes "Kill" restart from its beginning; the coroutine returns after one
            // frame without waiting for the animation.
            PanelAnim.Rebind();
            PanelAnim.Play( "Kill" );
            
            yield return (0);
        }

        public IEnumerator Result(WarshipCombatBattleTurnAction.GameResult gameResult){
            // Waits two seconds, then starts the matching result coroutine without waiting on it;
            // any other result value shows nothing.
            yield return new WaitForSeconds(2f);
            switch( gameResult ){
                case WarshipCombatBattleTurnAction.GameResult.Win:
                    StartCoroutine( Win() );
                    break;
                case WarshipCombatBattleTurnAction.GameResult.Draw:
                    StartCoroutine( Draw() );
                    break;
                case WarshipCombatBattleTurnAction.GameResult.Lose:
                    StartCoroutine( Lose() );
                    break;
            }
        }

        private IEnumerator Win(){
            // Shows the banner and starts the music at once; the two effects follow at 0.5 s and
            // 1.5 s through separate WaitMethod coroutines on this object.
            YouWinObj.SetActive( true );
            WarshipCombatBattleSound.Play("bg_new_hope_2");
            StartCoroutine(WarshipCombatBattleUtil.WaitMethod(0.5f,()=>{
                WarshipCombatBattleSound.Play("se_battle_win");
            }));
            StartCoroutine(WarshipCombatBattleUtil.WaitMethod(1.5f,()=>{
                WarshipCombatBattleSound.Play("se_battle_win_kiran");
            }));
            yield return(0);
        }

        private IEnumerator Lose(){
            // Lose and Draw play the same music and effect and differ only in the banner they
            // show.
            YouLoseObj.SetActive( true );
            WarshipCombatBattleSound.Play("bg_carbon_freeze_2");
            StartCoroutine(WarshipCombatBattleUtil.WaitMethod(1.0f,()=>{
                WarshipCombatBattleSound.Play("se_battle_lose_letter");
            }));
            yield return(0);
        }

        private IEnumerator Draw(){
            DrawObj.SetActive( true );
            WarshipCombatBattleSound.Play("bg_carbon_freeze_2");
            StartCoroutine(WarshipCombatBattleUtil.WaitMethod(1.0f,()=>{
                WarshipCombatBattleSound.Play("se_battle_lose_letter");
            }));
            yield return(0);
        }

		// アニメーションコールバック
		private void UpdateTurboLaserNum( int value ){
			// Tween callback: storing the value keeps the next tween's start in step with the bar,
			// and the bar and loop use the same formulas as Initialize.
			NumTurboLaser = value;
			GaugeTurboLaser.fillAmount = value / 100.1f % 1; 
			GaugeTurboLaserLoop.fillAmount = ( int )( value / 100.1f / 1 ) / 2f;
		}

		// アニメーションコールバック
		private void UpdateLaserCannonNum( int value ){
			// Sub-gauge callback: the bar only, with no loop.
			NumLaserCannon = value;
			GaugeLaserCannon.fillAmount = value / 100.1f % 1;
		}

		private void UpdateShieldNum( int value ){
			// Shield callback: the bar and loop, like the main gauge.
			NumShield = value;
			GaugeShield.fillAmount = value / 100.1f % 1;
			GaugeShieldLoop.fillAmount = ( int )( value / 100.1f / 1 ) / 2f;
		}

		private void UpdateHpNum( int value ){
			// HP callback: the bar only.
			NumHp = value;
			GaugeHp.fillAmount = value / 100.1f % 1;
		}

		// バリアブレイクした時 HPの更新も行う
		private void CompleteShieldNum( string key ){
			// Runs when a chained shield tween ends, receiving the turn prefix such as "turn3_".
			// It tweens HP from NumHp in the same way UpdateGauge does.
			IDictionary variableDic = WarshipCombatBattleParams.VariableDic;

			if( variableDic.Contains( key + "param_hp" ) ){
				var str = variableDic[ key + "param_hp" ].ToString();
				int v_i = 0;
				if( int.TryParse( str, out v_i ) ){
					iTween.ValueTo( gameObject, iTween.Hash( "from", NumHp, "to", v_i, "time", gaugeFillTime, "onUpdate", "UpdateHpNum", "onupdatetarget", gameObject ) );
				}else if( variableDic.Contains( key + "param_hp" ) && variableDic[ key + "param_hp" ].ToString().Equals( "ship_break" ) ){
					iTween.ValueTo( gameObject, iTween.Hash( "from", NumHp, "to", 0, "time", gaugeFillTime, "onUpdate", "UpdateHpNum", "onupdatetarget", gameObject ) );
				}
			}
		}
    }
}
