/*
 * Builds the battle result record for the result page, stores it, and can open the page again with
 * a stored record. getResultDictionary collects the outcome, container pools, elapsed time, life
 * values, destroyed card count, the player's card check parameters and placement counts, passing
 * most values through Goosefish.E with the given hash. SetResultParamater caches that record and
 * writes it to SystemData. GetResultParamater returns the cache or a minimal lose record, and
 * ResendResultParamater reloads the stored record and opens the result page only when its hash
 * matches.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

using Jalvabex.Controllers;
using Jalvabex.Core;
using Jalvabex.Utils;

namespace Jalvabex.Quest {
  public class QuestSendResult {

    public QuestSendResult() {
    }

    #region private

    /// <summary>
    /// The hash under h stays plain so that ResendResultParamater can compare it; bs holds 1, 2 or
    /// 3 for win, draw or lose.
    /// </summary>
    private const string RESULT_HASH_KEY         = "h";
    private const string RESULT_BATTLESTATE_KEY  = "bs";
    private const string RESULT_BATTLESTATE_VAL_WIN  = "1";
    private const string RESULT_BATTLESTATE_VAL_DRAW = "2";
    private const string RESULT_BATTLESTATE_VAL_LOSE = "3";
    private const string RESULT_CONTAINER_GOLD_KEY    = "cg";
    private const string RESULT_CONTAINER_SILVER_KEY  = "cs";
    private const string RESULT_CONTAINER_BRONZE_KEY  = "cb";
    private const string RESULT_DESTROYCARD_KEY  = "dc";
    private const string RESULT_PUTCARD_KEY  = "pc";
    private const string RESULT_TIME_KEY     = "vr";
    private const string RESULT_LIFE_KEY     = "fp";
    private const string RESULT_MAXLIFE_KEY  = "pm";

    private Dictionary<string,string> resultParam = new Dictionary<string, string>();

    #endregion


    public Dictionary<string,string> getResultDictionary(string hash) {
      var dic = new Dictionary<string, string>();

      var g = new Goosefish();
      dic.Add(RESULT_HASH_KEY, (hash));
      // Lose is the default, and a win is checked before a draw, so a win takes priority.
      var val = RESULT_BATTLESTATE_VAL_LOSE;
      if (QuestGameManager.Util.IsWin) {
        val = RESULT_BATTLESTATE_VAL_WIN;
      } else if (QuestGameManager.Util.IsDraw) {
        val = RESULT_BATTLESTATE_VAL_DRAW;
      }
      dic.Add(RESULT_BATTLESTATE_KEY, (g.E(val, hash)));
      dic.Add(RESULT_CONTAINER_GOLD_KEY   , (g.E(QuestGameManager.Instance.Container.PoolGold.ToString(), hash)));
      dic.Add(RESULT_CONTAINER_SILVER_KEY , (g.E(QuestGameManager.Instance.Container.PoolSilver.ToString(), hash)));
      dic.Add(RESULT_CONTAINER_BRONZE_KEY , (g.E(QuestGameManager.Instance.Container.PoolBronze.ToString(), hash)));
      dic.Add(RESULT_TIME_KEY, (g.E(QuestGameManager.Instance.Stage.StageElapsedTime.ToString("f2"), hash)));
      // Life values are clamped at zero, so a life of -12.5 is reported as 0.00.
      var life = Mathf.Max(QuestGameManager.Instance.Player.Life, 0.0f);
      dic.Add(RESULT_LIFE_KEY, (g.E(life.ToString("f2"), hash)));
      var maxlife = Mathf.Max(QuestGameManager.Instance.Player.DefaultLife, 0.0f);
      dic.Add(RESULT_MAXLIFE_KEY, (g.E(maxlife.ToString("f2"), hash)));
      // The destroyed card count is stored without going through Goosefish.E.
      dic.Add(RESULT_DESTROYCARD_KEY, (QuestGameManager.Instance.Player.DestroyCardNum.ToString()));

      // The player's card parameters are merged by passing the dictionary in and keeping whatever
      // comes back.
      dic = QuestGameManager.Instance.Player.GetCheatCheckCardParamator(dic);
      
      // RESULT_PUTCARD_KEY
      string str = "";
      // Placement counts become letter-and-count pairs: keys 0 to 3 map to A to D and vehicle maps
      // to V, and other keys are dropped. For example, counts 0:2 and vehicle:1 give A2V1, in
      // enumeration order.
      foreach (KeyValuePair<string, int> t in QuestGameManager.Instance.Stage.PutCount)
      {
        switch(t.Key)
        {
          case "0" : str += "A" + t.Value.ToString();
            break;
          case "1" : str += "B" + t.Value.ToString();
            break;
          case "2" : str += "C" + t.Value.ToString();
            break;
          case "3" : str += "D" + t.Value.ToString();
            break;
          case "vehicle" : str += "V" + t.Value.ToString();
            break;
        }
      }
      dic.Add(RESULT_PUTCARD_KEY, (str));

      return dic;
    }
    
    public void SetResultParamater(string hash) {
      // The record is cached so that GetResultParamater can return it without rebuilding.
      this.resultParam = getResultDictionary(hash);
      
      string json_str = Json.Serialize(this.resultParam);
      SystemData.SetQuestResult(json_str);
    }
    public Dictionary<string,string> GetResultParamater(string hash) {
      // Before SetResultParamater has run, the fallback holds only the hash and an encoded lose
      // state.
      if(this.resultParam.Count > 0) {
        return this.resultParam;
      }

      var dic = new Dictionary<string, string>();

      var g = new Goosefish();
      dic.Add(RESULT_HASH_KEY, (hash));
      dic.Add(RESULT_BATTLESTATE_KEY, (g.E("3", hash)));

      return dic;
    }
    public bool ResendResultParamater(string hash) {
      var dic = QuestUtil.ConvertJson2Dictionary(SystemData.GetQuestResult());
      
      // A missing stored record, a missing h key or a hash from another battle returns false
      // without navigating.
      if (dic != null && dic.ContainsKey(RESULT_HASH_KEY) && hash == dic[RESULT_HASH_KEY]) {
        JumpResultPage(dic);
        return true;
      }
      return false;
    }
    public void JumpResultPage(Dictionary<string,string> result_dic = null) {
      string pageUrl = QuestGameManager.Instance.ResultUrl;

      // Opens the result URL with the given dictionary; a null dictionary is passed on as it is.
      Controller.LoadUrl(pageUrl, result_dic, true);
    }
  }
}
