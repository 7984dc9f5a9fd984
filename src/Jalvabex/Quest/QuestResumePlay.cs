/*
 * Saves a running quest battle to SystemData as a JSON dictionary with short keys, then reads it
 * back and pushes the values into QuestGameManager's stage, player, enemy, containers and enemy
 * AI. SaveResumeData gathers the state, passes most values through gete with Nuuska, and stores
 * the result. LoadResumeData reads the stored JSON, runs the same keys through getd and keeps the
 * result in resumeData. The Reflect methods then apply resumeData: ReflectResumeData handles
 * timers, modes, pools, life, cost and AI progress; ReflectPlayerResumeData handles the hand and
 * the player's stage cards; ReflectEnemyResumeData handles the enemy's stage cards. Each Reflect
 * method first checks Enable and ReflectEnable, and that the saved version and hash match the
 * current ones, and any failure clears ReflectEnable so the later Reflect calls do nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;
using MiniJSON;

using Jalvabex.Controllers;
using Jalvabex.Core;
using Jalvabex.Utils;


namespace Jalvabex.Quest {

  public class QuestResumePlay {
    /// <summary>
    /// Every switch starts off. Before LoadResumeData reads anything, the caller must set Enable
    /// true and set Nuuska to a non-empty string, and ReflectEnable must also be true before any
    /// data is applied.
    /// </summary>
    public QuestResumePlay() {
      Enable                = false;
      ReflectEnable         = false;
      SerialValidityEnable  = false;
      Ver                   = 0;
      SCVer                 = 0;
      Nuuska                = string.Empty;
    }

    /// <summary>
    /// Master switch: when false, saving returns at once, loading leaves resumeData empty and every
    /// Reflect method returns false.
    /// </summary>
    public bool Enable {
      get;
      set;
    }
    /// <summary>
    /// Cleared by any failed Reflect step or a failed deck serial check, and never set back to true
    /// inside this class, so one failure blocks all later Reflect calls until the caller sets it
    /// again.
    /// </summary>
    public bool ReflectEnable {
      get;
      set;
    }
    /// <summary>
    /// When false, CardSerialNumberMatchedDetermine skips the deck comparison and reports a match.
    /// </summary>
    public bool SerialValidityEnable {
      get;
      set;
    }
    /// <summary>
    /// Written under the v key on save; isEnableResumeData rejects resume data that carries any
    /// other version.
    /// </summary>
    public int Ver {
      get;
      set;
    }
    /// <summary>
    /// Selects the stage card layout. Only 1 is written; any other value leaves each stage card
    /// entry empty.
    /// </summary>
    public int SCVer {
      get;
      set;
    }
    /// <summary>
    /// Second argument to every gete and getd call; loading is skipped while it is null or empty.
    /// </summary>
    public string Nuuska {
      get;
      set;
    }
    /// <summary>
    /// Filled by LoadResumeData and used by the Reflect methods when they are given no dictionary.
    /// It is reset to empty on any load failure.
    /// </summary>
    private Dictionary<string,string> resumeData = new Dictionary<string, string>();

    #region private

    /// <summary>
    /// Field positions of an enemy AI entry, written as lane,timer,index. Num is the expected field
    /// count, 3.
    /// </summary>
    enum EnemyScenarioParamater {
      Lane,
      Timer,
      Index,
      Num
    };
    /// <summary>
    /// The first field of every stage card entry is its layout version, and it is read before the
    /// rest of the entry is interpreted.
    /// </summary>
    enum StageCardParamaterHeader {
      Ver
    };
    /// <summary>
    /// Field positions of a version 1 stage card entry. Num, 12, is the exact field count required.
    /// </summary>
    enum StageCardParamaterVer1 {
      Ver,
      Line,
      Row,
      Serial,
      IsPlayer,
      Life,
      Atk,
      Def,
      Wait,
      UpSkill,
      DownSkill,
      TurnTime,
      Num
    };

    /// <summary>
    /// Keys in the stored JSON. ph, es and sc get a two-digit index appended per item, for example
    /// sc00 and sc01, and are matched on load with StartsWith.
    /// </summary>
    private const string VersionKey           = "v";
    private const string HashKey              = "h";
    private const string ResttimeKey          = "t";
    private const string AutoKey              = "a";
    private const string FastKey              = "f";
    private const string ContainerGoldKey     = "cg";
    private const string ContainerSilverKey   = "cs";
    private const string ContainerBronzeKey   = "cb";
    private const string PlayerLifeKey        = "pl";
    private const string PlayerPowerKey       = "pp";
    private const string PlayerHandCardKey    = "ph";
    private const string EnemyLifeKey         = "el";
    private const string EnemyPowerKey        = "ep";
    private const string StageCardKey         = "sc";
    private const string EnemyScenarioKey     = "es";
    private const string PlayerDeckSerialsKey = "ds";
    private const string EffectNameUpSkill    = "EffectUp";
    private const string EffectNameDownSkill  = "EffectDown";
    
    /// <summary>
    /// Runs a value through Goosefish.E with h. An empty input is returned unchanged, while a null
    /// or empty result throws, so SaveResumeData abandons the whole save.
    /// </summary>
    private string gete(string s, string h) {
      if (s == string.Empty) {
        return string.Empty;
      }
      var g = new Goosefish();
      var ret = g.E(s, h);
      if (string.IsNullOrEmpty(ret)) {
        throw new System.Exception("e Exception");
      }
      return ret;
    }

    /// <summary>
    /// Counterpart of gete using Goosefish.D. An empty input stays empty, and a null or empty
    /// result throws, so LoadResumeData discards all the data.
    /// </summary>
    private string getd(string s, string h) {
      if (s == string.Empty) {
        return string.Empty;
      }
      var g = new Goosefish();
      var ret = g.D(s, h);
      if (string.IsNullOrEmpty(ret)) {
        throw new System.Exception("d Exception");
      }
      return ret;
    }

    /// <summary>
    /// Builds lane,timer,index with the timer fixed to two decimals in invariant culture; for
    /// example, lane 2, timer 3.456 and index 4 give 2,3.46,4. A null controller gives an empty
    /// string.
    /// </summary>
    private string getSaveEnemyScenarioValue(QuestEnemyScenario.LaneScenarioController scenario) {
      var val = string.Empty;

      if (scenario != null) {
        val += scenario.Lane.ToString();
        val += ",";
        val += scenario.Timer.ToString("f2", CultureInfo.InvariantCulture);
        val += ",";
        val += scenario.Index.ToString();
      }

      return val;
    }

    /// <summary>
    /// Fills lane, timer and index only when the split yields exactly three fields. Otherwise the
    /// result is empty and ReflectResumeData skips the entry.
    /// </summary>
    private Dictionary<string,string> parseLoadEnemyScenarioValue(string val) {
      var ret = new Dictionary<string, string>();

      var array = val.Split(',');
      if (array.Length == ((int)EnemyScenarioParamater.Num)) {
        ret["lane"]   = array[(int)EnemyScenarioParamater.Lane];
        ret["timer"]  = array[(int)EnemyScenarioParamater.Timer];
        ret["index"]  = array[(int)EnemyScenarioParamater.Index];
      }

      return ret;
    }

    /// <summary>
    /// Writes one stage card as twelve comma-separated fields in StageCardParamaterVer1 order, with
    /// floats at two decimals in invariant culture. Each skill is written as 1 or 0 depending on
    /// whether that effect animation is playing. A null card, or one flagged
    /// IsAfterDamagedCharacter, gives an empty string.
    /// </summary>
    private string getSaveStageCardValue(QuestCard card, QuestStage.Cell cell) {
      var val = string.Empty;

      if (card != null && card.IsAfterDamagedCharacter == false) {
        switch (SCVer) {
        case 1:
          val += SCVer;
          val += ",";
          val += cell.Line.ToString();
          val += ",";
          val += cell.Row.ToString();
          val += ",";
          val += card.CardSerial;
          val += ",";
          val += (card.IsPlayer? 1: 0);
          val += ",";
          val += card.Life.ToString("f2", CultureInfo.InvariantCulture);
          val += ",";
          val += card.Atk.ToString("f2", CultureInfo.InvariantCulture);
          val += ",";
          val += card.Def.ToString("f2", CultureInfo.InvariantCulture);
          val += ",";
          val += card.AtkWaitCounter;
          val += ",";
          val += (card.IsPlayingEffectCardAnimationOf(EffectNameUpSkill)? 1: 0);		  
          val += ",";
          val += (card.IsPlayingEffectCardAnimationOf(EffectNameDownSkill)? 1: 0);
          val += ",";
          val += card.TurnElapsedTime.ToString("f2", CultureInfo.InvariantCulture);
          break;
        default:
          break;
        }
      }

      return val;
    }

    /// <summary>
    /// Reads the version field first, then maps the twelve version 1 fields to named keys. A wrong
    /// field count or an unknown version gives an empty dictionary, which putStageCard ignores. A
    /// non-numeric version throws, is logged and is rethrown as a new exception.
    /// </summary>
    private Dictionary<string,string> parseLoadStageCardValue(string val) {
      var ret = new Dictionary<string, string>();

      try {
        var array = val.Split(',');
        if (array.Length > ((int)StageCardParamaterHeader.Ver)) {
          var iver = int.Parse(array[((int)StageCardParamaterHeader.Ver)]);
          switch (iver) {
          case 1:
            if (array.Length == ((int)StageCardParamaterVer1.Num)) {
              ret["ver"]		  = iver.ToString();
              ret["line"]		  = array[((int)StageCardParamaterVer1.Line)];
              ret["row"]		  = array[((int)StageCardParamaterVer1.Row)];
              ret["serial"]		= array[((int)StageCardParamaterVer1.Serial)];
              ret["isplayer"]	= array[((int)StageCardParamaterVer1.IsPlayer)];
              ret["life"]		  = array[((int)StageCardParamaterVer1.Life)];
              ret["atk"]		  = array[((int)StageCardParamaterVer1.Atk)];
              ret["def"]		  = array[((int)StageCardParamaterVer1.Def)];
              ret["wait"]		  = array[((int)StageCardParamaterVer1.Wait)];
              ret["upskill"]	= array[((int)StageCardParamaterVer1.UpSkill)];
              ret["downskill"]= array[((int)StageCardParamaterVer1.DownSkill)];
              ret["turntime"]	= array[((int)StageCardParamaterVer1.TurnTime)];
            }
            break;
          default:
            break;
          }
        }
      } catch (Exception ex) {
        Debug.Log(ex.ToString());
        Debug.Log(ex.Message);
        Debug.Log(ex.StackTrace);
        throw new System.Exception("parseLoadStageCardValue Exception");
      }
      return ret;
    }

    /// <summary>
    /// Keeps only the fields that parse as integers, rewritten through int.ToString, so 12,x,034
    /// becomes 12 and 34.
    /// </summary>
    private List<string> parsePlayerDeckSerialsValue(string val) {
      var ret = new List<string>();

      var array = val.Split(',');
      foreach (string s in array)
      {
        var x = 0;
        if (int.TryParse(s, out x)) {
          ret.Add(x.ToString());
        }
      }

      return ret;
    }
    #endregion

    /// <summary>
    /// セーブ
    /// </summary>
    public void SaveResumeData() {
      if (Enable == false) {
        return;
      }

      var idx = 0;

      var dic = new Dictionary<string, string>();
      // Entries are added with Add, so each key is written once. Any exception here, including an
      // empty result from gete, is logged and returns before anything is stored, which leaves the
      // previous save in place.
      try {
        // Version, hash, auto and fast are stored as plain text because LoadResumeData does not
        // run these four keys through getd.
        dic.Add(VersionKey  , Ver.ToString());
        dic.Add(HashKey     , (QuestGameManager.Instance.Hash));
        dic.Add(ResttimeKey , gete(QuestGameManager.Instance.Stage.Time.ToString("f2"),Nuuska));
        dic.Add(AutoKey     , ((QuestGameManager.Instance.Player.UseAutoMode)? "1" : "0"));
        dic.Add(FastKey     , ((QuestGameManager.Instance.FastForwarding)? "1" : "0"));
        dic.Add(ContainerGoldKey   , gete(QuestGameManager.Instance.Container.PoolGold.ToString()  ,Nuuska));
        dic.Add(ContainerSilverKey , gete(QuestGameManager.Instance.Container.PoolSilver.ToString(),Nuuska));
        dic.Add(ContainerBronzeKey , gete(QuestGameManager.Instance.Container.PoolBronze.ToString(),Nuuska));
        //敵AI
        if (QuestGameManager.Instance.EnemyScenario.Enable) {
          idx = 0;
          var scenarios = QuestGameManager.Instance.EnemyScenario.LaneScenarioControllerList;
          foreach (var scenario in scenarios) {
            // Writes one es entry per lane controller, in list order. A null controller yields an
            // empty value, which gete keeps empty.
            dic.Add(QuestResumePlay.EnemyScenarioKey+idx.ToString("d2"), gete(getSaveEnemyScenarioValue(scenario),Nuuska));
            idx++;
          }
        }
        //プレイヤー
        dic.Add(PlayerLifeKey      , gete(QuestGameManager.Instance.Player.Life.ToString("f2")         ,Nuuska));
        dic.Add(PlayerPowerKey     , gete(QuestGameManager.Instance.Player.CurrentCost.ToString("f2")  ,Nuuska));
        //手札
        idx = 0;
        var handsList = QuestGameManager.Instance.Player.HandsList;
        foreach (var card in handsList) {
          dic.Add(PlayerHandCardKey+idx.ToString("d2")     , gete((card.CardSerial),Nuuska));
          idx++;
        }
        //エネミー
        dic.Add(EnemyLifeKey       , gete(QuestGameManager.Instance.Enemy.Life.ToString("f2")          ,Nuuska));
        dic.Add(EnemyPowerKey      , gete(QuestGameManager.Instance.Enemy.CurrentCost.ToString("f2")   ,Nuuska));

        idx = 0;
        Dictionary<QuestCard, QuestStage.Cell> cards = QuestGameManager.Instance.Stage.GetCardsList();
        foreach (KeyValuePair<QuestCard, QuestStage.Cell> c in cards)
        {
          // Cards that produce no value still use up an index and are stored as empty entries, so
          // the numbering has no gaps.
          dic.Add(StageCardKey + idx.ToString("d2"), gete(getSaveStageCardValue(c.Key, c.Value),Nuuska));
          idx++;
        }

        // The full deck is stored so that CardSerialNumberMatchedDetermine can compare it with the
        // deck present on resume.
        dic.Add(PlayerDeckSerialsKey   , gete(getPlayerDeckSerials(),Nuuska));

      } catch (System.Exception ex) {
        Debug.Log(ex.ToString());
        Debug.Log(ex.Message);
        Debug.Log(ex.StackTrace);
        return;
      }

      //保存
      string json_str = Json.Serialize(dic);
      SystemData.SetQuestResume(json_str);
    }

    /// <summary>
    /// Joins the CardSerial of each card in CardsArray with commas, in array order.
    /// </summary>
    private string getPlayerDeckSerials() {
      QuestCard[] cards = QuestGameManager.Instance.Player.CardsArray;

      var list = new List<string>();
      foreach (QuestCard c in cards)
      {
        list.Add(c.CardSerial);
      }
      return String.Join(",", list.ToArray());
    }

    /// <summary>
    /// 保存したデータをロードする
    /// </summary>
    public void LoadResumeData() {
      // Without Enable or Nuuska nothing is read and resumeData becomes empty, so later Reflect
      // calls fail the version check.
      if (Enable == false || string.IsNullOrEmpty(Nuuska)) {
        resumeData = new Dictionary<string, string>();
        return;
      }
      
      //読み込み
      var dic = QuestUtil.ConvertJson2Dictionary(SystemData.GetQuestResume());

      // When the stored text does not convert to a dictionary, no resume data is kept.
      if (dic == null) {
        resumeData = new Dictionary<string, string>();
        return;
      }

      // The keys are copied into a list so that the loop does not enumerate the dictionary while
      // replacing its values.
      var keys = new List<string>(dic.Keys);
      foreach (string k in keys) {
        switch(k) {
        // These four keys were stored as plain text and are left as they are.
        case VersionKey: 
        case AutoKey:
        case FastKey:
        case HashKey:
          break;
        default:
          try {
            // Any single decode failure throws away the whole save rather than keeping part of it.
            dic[k] = getd(dic[k],Nuuska);
          } catch (System.Exception ex) {
            Debug.Log(ex.ToString());
            Debug.Log(ex.Message);
            Debug.Log(ex.StackTrace);

            resumeData = new Dictionary<string, string>();
            return;
          }
          break;
        }

      }
      resumeData = dic;
    }

    /// <summary>
    /// Accepts the data only when v parses as an integer equal to Ver and h equals the current
    /// QuestGameManager hash; for example, a save with v 1 is rejected once Ver is 2.
    /// </summary>
    private bool isEnableResumeData(Dictionary<string,string> dic) {
      if (dic == null) {
        return false;
      }
      if (!dic.ContainsKey(VersionKey)) {
        return false;
      }
      
      var i = 0;
      try {
        i = int.Parse(dic[VersionKey]);
      } catch (System.Exception ex) {
        Debug.Log(ex.ToString());
        Debug.Log(ex.Message);
        Debug.Log(ex.StackTrace);
        return false;
      }

      if (i != Ver) {
        return false;
      }
      if (!dic.ContainsKey(HashKey)) {
        return false;
      }
      var h = dic[HashKey];
      if (h != QuestGameManager.Instance.Hash) {
        return false;
      }

      return true;
    }

    /// <summary>
    /// 反映
    /// </summary>
    public bool ReflectResumeData(Dictionary<string,string> dic = null) {
      // The deck check runs before the Enable test and can only clear ReflectEnable. It also
      // returns false when Enable is false, so ReflectEnable is cleared in that case too.
      if (CardSerialNumberMatchedDetermine() == false) {
        ReflectEnable = false;
      }

      if (Enable == false) {
        return false;
      }

      if (ReflectEnable == false) {
        return false;
      }

      if (dic == null) {
        dic = this.resumeData;
      }

      if (isEnableResumeData(dic) == false) {
        return false;
      }

      try {
        //データになければ初期値になる
        foreach(KeyValuePair<string, string> item in dic) {
          switch (item.Key) {
          case ResttimeKey:
            QuestGameManager.Instance.Stage.Time = float.Parse(item.Value);
            break;
          case AutoKey:
            if (item.Value == "1") {
              // Sound is muted around the toggle so that restoring the mode plays no button sound.
              // Afterwards it is set to true, whatever it was before.
              QuestSound.EnablePlaySound = false;
              QuestGameManager.Instance.UIManager.OnToggleAuto();
              QuestSound.EnablePlaySound = true;
            }
            break;
          case FastKey:
            if (item.Value == "1") {
              QuestSound.EnablePlaySound = false;
              QuestGameManager.Instance.UIManager.OnToggleFast();
              QuestSound.EnablePlaySound = true;
            }
            break;
          case ContainerGoldKey:
            // Pool counts were saved as integer text, so int.Parse reads them back directly.
            QuestGameManager.Instance.Container.Set(QuestContainer.Rarity.Gold,int.Parse(item.Value));
            break;
          case ContainerSilverKey:
            QuestGameManager.Instance.Container.Set(QuestContainer.Rarity.Silver,int.Parse(item.Value));
            break;
          case ContainerBronzeKey:
            QuestGameManager.Instance.Container.Set(QuestContainer.Rarity.Bronze,int.Parse(item.Value));
            break;
          case PlayerLifeKey:
            QuestGameManager.Instance.Player.Life = float.Parse(item.Value);
            break;
          case PlayerPowerKey:
            QuestGameManager.Instance.Player.CurrentCost = float.Parse(item.Value);
            break;
          case EnemyLifeKey:
            QuestGameManager.Instance.Enemy.Life = float.Parse(item.Value);
            break;
          case EnemyPowerKey:
            QuestGameManager.Instance.Enemy.CurrentCost = float.Parse(item.Value);
            break;
          default:
            if (item.Key.StartsWith(QuestResumePlay.EnemyScenarioKey)) {
              var x = parseLoadEnemyScenarioValue(item.Value);
              if (x.ContainsKey("lane") && x.ContainsKey("timer") && x.ContainsKey("index")) {
                // Applied only when all three fields are present; the timer is parsed in invariant
                // culture to match how it was written.
                QuestGameManager.Instance.EnemyScenario.SetProgress(int.Parse(x["lane"]),float.Parse(x["timer"], CultureInfo.InvariantCulture),int.Parse(x["index"]));
              }
            }
            break;
          }
        }
      } catch (System.Exception ex) {
        Debug.Log(ex.ToString());
        Debug.Log(ex.Message);
        Debug.Log(ex.StackTrace);

        // A failed apply disables every later Reflect call, while values applied before the
        // failure stay in place.
        this.ReflectEnable = false;

        return false;
      }
      return true;
    }

    /// <summary>
    /// Places one parsed stage card for the side given by isPlayer. Entries belonging to the other
    /// side, or lacking serial, line, row or isplayer, are skipped. After placement it restores
    /// life, attack, defence, wait counter and turn time, and replays the up or down skill effect.
    /// Any parse failure is logged and rethrown as a new exception, which the calling Reflect
    /// method catches.
    /// </summary>
    private void putStageCard(bool isPlayer, Dictionary<string,string> dic) {
      QuestCard c = null;
      try {
        if (dic.ContainsKey("serial") && dic.ContainsKey("line") && dic.ContainsKey("row") && dic.ContainsKey("isplayer")) {
          if ((isPlayer && int.Parse(dic["isplayer"]) == 1)) {
            Debug.Log("putStageCard:Player");
            // The serial goes through int.Parse and back, so a saved 0123 is looked up as 123.
            c = QuestGameManager.Instance.Player.SetStageSerialCardInResumePlay(int.Parse(dic["serial"]).ToString(), int.Parse(dic["line"]), int.Parse(dic["row"]));
          }
          else if ((isPlayer == false && int.Parse(dic["isplayer"]) == 0)) {
            Debug.Log("putStageCard:Enemy");
            c = QuestGameManager.Instance.Enemy.SetStageSerialCardInResumePlay(int.Parse(dic["serial"]).ToString(), int.Parse(dic["line"]), int.Parse(dic["row"]));
          }
          if (c != null) {
            Debug.Log("putStageCard:set parameter:[atk]"+dic["atk"]+" [def]"+dic["def"]+" [wait]"+dic["wait"]+" [upskill]"+dic["upskill"]+" [downskill]"+dic["downskill"]);
            if (dic.ContainsKey("life")) {
              c.Life = float.Parse(dic["life"], CultureInfo.InvariantCulture);
            }
            if (dic.ContainsKey("atk")) {
              c.Atk = float.Parse(dic["atk"], CultureInfo.InvariantCulture);
            }
            if (dic.ContainsKey("def")) {
              c.Def = float.Parse(dic["def"], CultureInfo.InvariantCulture);
            }
            if (dic.ContainsKey("wait")) {
              c.AtkWaitCounter = int.Parse(dic["wait"]);
            }
            if (dic.ContainsKey("upskill") && int.Parse(dic["upskill"]) == 1) {
              c.PlayEffectCardAnimation(EffectNameUpSkill, 0.0f);
            }
            if (dic.ContainsKey("downskill") && int.Parse(dic["downskill"]) == 1) {
              c.PlayEffectCardAnimation(EffectNameDownSkill, 0.0f);
            }
            if (dic.ContainsKey("turntime")) {
              c.TurnElapsedTime = float.Parse(dic["turntime"], CultureInfo.InvariantCulture);
            }
          }
        }
      } catch (System.Exception ex) {
        Debug.Log(ex.ToString());
        Debug.Log(ex.Message);
        Debug.Log(ex.StackTrace);
        throw new System.Exception("putStageCard Exception");
      }
    }
    /// <summary>
    /// Draws each saved hand card by serial and places the player's stage cards. Entries are taken
    /// in dictionary enumeration order; nothing sorts them by the index in their key.
    /// </summary>
    public bool ReflectPlayerResumeData(Dictionary<string,string> dic = null) {
      if (Enable == false) {
        return false;
      }

      if (ReflectEnable == false) {
        return false;
      }

      if (dic == null) {
        dic = this.resumeData;
      }

      if (isEnableResumeData(dic) == false) {
        return false;
      }

      try {
        //データになければ初期値になる
        foreach(KeyValuePair<string, string> item in dic) {
          if (item.Key.StartsWith(QuestResumePlay.PlayerHandCardKey)) {
            // Hand serials must be integers; a non-numeric one stops the loop, clears
            // ReflectEnable and returns false.
            var x = int.Parse(item.Value);
            QuestGameManager.Instance.Player.DrawHandsSerialCardInResumePlay(x.ToString());
          }
          else if (item.Key.StartsWith(QuestResumePlay.StageCardKey)) {
            putStageCard(true,parseLoadStageCardValue(item.Value));
          }
        }
      } catch (System.Exception ex) {
        Debug.Log(ex.ToString());
        Debug.Log(ex.Message);
        Debug.Log(ex.StackTrace);

        this.ReflectEnable = false;

        return false;
      }
      return true;
    }

    /// <summary>
    /// Runs the same checks as ReflectPlayerResumeData but only places enemy stage cards, using the
    /// same sc entries filtered by their isplayer field.
    /// </summary>
    public bool ReflectEnemyResumeData(Dictionary<string,string> dic = null) {
      if (Enable == false) {
        return false;
      }

      if (ReflectEnable == false) {
        return false;
      }

      if (dic == null) {
        dic = this.resumeData;
      }

      if (isEnableResumeData(dic) == false) {
        return false;
      }

      try {
        //データになければ初期値になる
        foreach(KeyValuePair<string, string> item in dic) {
          if (item.Key.StartsWith(QuestResumePlay.StageCardKey)) {
            putStageCard(false,parseLoadStageCardValue(item.Value));
          }
        }
      } catch (System.Exception ex) {
        Debug.Log(ex.ToString());
        Debug.Log(ex.Message);
        Debug.Log(ex.StackTrace);

        this.ReflectEnable = false;

        return false;
      }
      return true;
    }

    /// <summary>
    /// 保存したデータを削除する
    /// </summary>
    public void DeleteData() {

      //保存
      var dic = new Dictionary<string, string>();
      // Overwrites the save with an empty JSON object, which then fails isEnableResumeData because
      // it has no v key.
      string json_str = Json.Serialize(dic);
      SystemData.SetQuestResume(json_str);
    }


    /// <summary>
    /// Returns false whenever Enable is false, and true when serial checking is off. Otherwise the
    /// ds entry must exist, its integer serials must equal the player's CardsNum in count, and each
    /// one must resolve through GetCardBySerial.
    /// </summary>
    private bool CardSerialNumberMatchedDetermine(Dictionary<string, string> dic = null) {
      if (Enable == false) {
        return false;
      }
      if (SerialValidityEnable == false) {
        return true;
      }

      if (dic == null) {
        dic = this.resumeData;
      }
      if (dic.ContainsKey(PlayerDeckSerialsKey) == false) {
        return false;
      }
      var check_list = parsePlayerDeckSerialsValue(dic[PlayerDeckSerialsKey]);


      if (check_list.Count != QuestGameManager.Instance.Player.CardsNum) {
        return false;
      }
      foreach (var item in check_list)
      {
        var card = QuestGameManager.Instance.Player.GetCardBySerial(item);
        if (card == null) {
          return false;
        }
      }

      return true;
    }
  }
}
