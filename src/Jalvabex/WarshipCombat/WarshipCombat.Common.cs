/*
 * Shared helpers for a warship combat MonoBehaviour: they fill the power result dialog from a
 * resource dictionary, show the newest legion chat line, wire the debug buttons, look up language
 * strings and check dictionary keys. Images for Image and SpriteRenderer targets are loaded
 * through AssetBundleManager into imageFileDict. Both loaders share this cache, and a null entry
 * in it marks a load in progress. Several coroutines wait on an Animator's current state and then
 * hide it or run a callback. Awake subscribes to ChatManager's new-message event and records its
 * interval, and OnDestroy must undo both.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using Jalvabex.Controllers;
using Jalvabex.Core;
using Jalvabex.WarshipCombat;
using Jalvabex.AssetBundles;
using Jalvabex.Utils;
using Jalvabex.Chats;
using USnd;


namespace Jalvabex.WarshipCombat
{
  /// <summary>
  /// Warship combat controller.
  /// 
  /// 戦艦戦向けのコントローラークラス
  /// ダイアログやバトルシーンの制御を行います。
  /// </summary>
  public partial class WarshipCombat: MonoBehaviour
  {
    /// <summary>
    /// パワー結果ダイアログを開く
    /// 
    /// パワー結果ダイアログは
    /// レベルアップ、パワー・EP・EPカプセル・経験値・クレジットの増減を一つのダイアログに表示します。
    /// </summary>
    /// <param name="resourceInfoDict">リソース情報</param>
    /// <returns>結果</returns>
    private bool openPowerResultDialog(IDictionary resourceInfoDict)
    {
      // If any listed reference is missing, this logs a warning and returns false before touching
      // the dialog. The before-value texts are optional and are checked only where they are used.
      if(DialogPowerResult.BaseInfo.gameObjectElement == null || DialogPowerResult.TextLevelUp == null
        || DialogPowerResult.TextPowerName == null || DialogPowerResult.PowerNumInfo.TextNow == null
        || DialogPowerResult.PowerNumInfo.TextMax == null || DialogPowerResult.TextAddPowerNum == null
        || DialogPowerResult.ImagePowerBeforeGauge == null || DialogPowerResult.ImagePowerAfterGauge == null
        || DialogPowerResult.TextEpName == null || DialogPowerResult.EpNumInfo.TextNow == null
        || DialogPowerResult.EpNumInfo.TextMax == null || DialogPowerResult.TextSubEpNum == null
        || DialogPowerResult.ImageEpBeforeGauge == null || DialogPowerResult.ImageEpAfterGauge == null
        || DialogPowerResult.GameObjectEpCapsule == null || DialogPowerResult.TextEpCapsuleName == null
        || DialogPowerResult.TextEpCapsuleNum == null || DialogPowerResult.TextSubEpCapsuleNum == null
        || DialogPowerResult.TextExpName == null || DialogPowerResult.ExpNumInfo.TextNow == null
        || DialogPowerResult.ExpNumInfo.TextNow == null || DialogPowerResult.TextAddExpNum == null
        || DialogPowerResult.ImageExpBeforeGauge == null || DialogPowerResult.ImageExpAfterGauge == null
        || DialogPowerResult.TextCreditName == null || DialogPowerResult.TextCreditNum == null
        || DialogPowerResult.TextAddCreditNum == null)
      {
        Debug.LogWarning("DialogPowerResult is not assigned.");
        return false;
      }
      // Level-up text appears only when the key exists and converts to true. Otherwise it is
      // cleared, so a reused dialog shows none.
      if(resourceInfoDict.Contains("is_level_up") && Convert.ToBoolean(resourceInfoDict["is_level_up"]) == true)
      {
        DialogPowerResult.TextLevelUp.text = getLang("GUILD_WARSHIP_BATTLE_TXT_LEVEL_UP");
      }
      else
      {
        DialogPowerResult.TextLevelUp.text = string.Empty;
      }
      DialogPowerResult.TextPowerName.text = getLang("GUILD_WARSHIP_BATTLE_CAMEL_POWER_CELLS");
      // nowPower already includes the gain, so the before value is nowPower minus add_resource.
      // Example: nowPower 80, add_resource 20 and maxPower 100 give a before value of 60 and
      // gauges of 0.6 and 0.8. A missing key logs a warning in checkConteins and leaves this row's
      // values as they were.
      if(checkConteins(resourceInfoDict, "add_resource") == true)
      {
        DialogPowerResult.PowerNumInfo.TextNow.text = nowPower.ToString();
        DialogPowerResult.PowerNumInfo.TextMax.text = "/" + maxPower;
        if(DialogPowerResult.TextBeforePowerNum != null)
        {
          DialogPowerResult.TextBeforePowerNum.text =(nowPower - Convert.ToInt32(resourceInfoDict["add_resource"])).ToString();
        }
        DialogPowerResult.TextAddPowerNum.text = "+" +Convert.ToString(resourceInfoDict["add_resource"]);
        DialogPowerResult.ImagePowerBeforeGauge.fillAmount =(float)(nowPower -Convert.ToInt32(resourceInfoDict["add_resource"])) / maxPower;
        DialogPowerResult.ImagePowerAfterGauge.fillAmount =(float)nowPower / maxPower;
      }

      DialogPowerResult.TextEpName.text = getLang("CAPS_EP");
      // EP goes the other way: nowEp is already reduced, so the before value is nowEp plus dec_hp.
      // Example: nowEp 30, dec_hp 10 and maxEp 50 give a text of 30, a before value of 40, and
      // gauges of 0.8 then 0.6.
      if(checkConteins(resourceInfoDict, "dec_hp") == true)
      {
        DialogPowerResult.EpNumInfo.TextNow.text = nowEp.ToString();
        DialogPowerResult.EpNumInfo.TextMax.text = "/" + maxEp;
        if(DialogPowerResult.TextBeforeEpNum != null)
        {
          DialogPowerResult.TextBeforeEpNum.text =(nowEp + Convert.ToInt32(resourceInfoDict["dec_hp"])).ToString();
        }
        DialogPowerResult.TextSubEpNum.text = "-" +Convert.ToString(resourceInfoDict["dec_hp"]);
        DialogPowerResult.ImageEpBeforeGauge.fillAmount =(float)(nowEp +Convert.ToInt32(resourceInfoDict["dec_hp"])) / maxEp;
        DialogPowerResult.ImageEpAfterGauge.fillAmount =(float)nowEp / maxEp;
      }
      DialogPowerResult.TextEpCapsuleName.text = getLang("GUILD_WARSHIP_BATTLE_CAMEL_EP_CAPSULE");
      if(checkConteins(resourceInfoDict, "dec_ep_capsule") == true)
      {
        // The capsule row is hidden only when none are left and none were used. If dec_ep_capsule
        // is absent, its visibility is left unchanged.
        if(nowEpCapsule > 0 || Convert.ToInt32(resourceInfoDict["dec_ep_capsule"]) > 0)
        {
          DialogPowerResult.GameObjectEpCapsule.SetActive(true);
          DialogPowerResult.TextEpCapsuleNum.text = nowEpCapsule.ToString();
          if(DialogPowerResult.TextBeforeEpCapsuleNum != null)
          {
            // This shows the count before use: for example, nowEpCapsule 2 and dec_ep_capsule 1
            // give "× 3" and "-1".
            DialogPowerResult.TextBeforeEpCapsuleNum.text = "× " +(nowEpCapsule + Convert.ToInt32(resourceInfoDict["dec_ep_capsule"])).ToString();
          }
          DialogPowerResult.TextSubEpCapsuleNum.text = "-" +Convert.ToString(resourceInfoDict["dec_ep_capsule"]);
        }
        else
        {
          DialogPowerResult.GameObjectEpCapsule.SetActive(false);
        }
      }


      DialogPowerResult.TextExpName.text = getLang("CAPS_EXP");
      if(checkConteins(resourceInfoDict, "add_exp") == true)
      {
        // Unlike power and EP, the number text shows the value before the gain. Example: nowExp
        // 500, add_exp 50 and maxExp 1000 show 450 and "+50", with gauges of 0.45 then 0.5.
        DialogPowerResult.ExpNumInfo.TextNow.text = (nowExp - Convert.ToInt32(resourceInfoDict["add_exp"])).ToString();
        DialogPowerResult.ExpNumInfo.TextMax.text = "/" + maxExp;
        DialogPowerResult.TextAddExpNum.text = "+" +Convert.ToString(resourceInfoDict["add_exp"]);
        DialogPowerResult.ImageExpBeforeGauge.fillAmount =(float)(nowExp - Convert.ToInt32(resourceInfoDict["add_exp"])) / maxExp;
        DialogPowerResult.ImageExpAfterGauge.fillAmount =(float)nowExp / maxExp;
      }

      DialogPowerResult.TextCreditName.text = getLang("CAMEL_CREDITS");
      if(checkConteins(resourceInfoDict, "add_money") == true)
      {
        // Credits also show the pre-gain amount: nowMoney 1200 with add_money 200 shows 1000 and
        // "+200".
        DialogPowerResult.TextCreditNum.text = (nowMoney - Convert.ToInt32(resourceInfoDict["add_money"])).ToString();
        DialogPowerResult.TextAddCreditNum.text = "+" +Convert.ToString(resourceInfoDict["add_money"]);
      }
      // The dialog is activated only after all rows are filled, and true tells the caller it was
      // opened.
      DialogPowerResult.BaseInfo.gameObjectElement.SetActive(true);
      return true;
    }

    /// <summary>
    /// 汎用確認ダイアログに生成したボタンの削除
    /// </summary>
    private void resetCommonDialogButton()
    {
      // Every button recorded in listResetCommonDialogButton is destroyed, then the list is
      // cleared so the next reset does not touch destroyed objects. The close button and loop
      // child are shown again for the next use.
      foreach(GameObject element in listResetCommonDialogButton)
      {
        UnityEngine.Object.Destroy(element);
      }
      listResetCommonDialogButton.Clear();
      DialogCommon.BaseInfo.ButtonCloseInfo.ButtonElement.gameObject.SetActive(true);
      DialogCommon.GameObjectLoopChild.SetActive(true);
    }

    private void onReceivedNewMessages(SortedList<ulong, Chat> chatList)
    {
      // This acts only when SystemData's last legion chat ID is higher than lastChatID, and that
      // ID is used as the key into chatList.
      ulong nowLegionChatID = SystemData.LastLegionChatID;
      if(lastChatID < nowLegionChatID)
      {
        if(TextChat != null)
        {
          string name = chatList[nowLegionChatID].Name.ToString();
          // Names over seven characters are cut: a ten-character name keeps its first seven
          // characters plus "…".
          if(name.Length > 7)
          {
            name = name.Substring(0, 7) + "…";
          }
          TextChat.text =  name + " :" + chatList[nowLegionChatID].Message.ToString();
        }
        Debug.Log(chatList[nowLegionChatID].Message.ToString());
      }
    }


    /// <summary>
    /// 起動時処理
    /// </summary>
    private void Awake()
    {
      // This handler is added here and removed in OnDestroy, where the chat interval is also put
      // back.
      ChatManager.OnReceivedNewMessages += this.onReceivedNewMessages;
      initialIntervalTime = ChatManager.IntervalTime;
    }

    /// <summary>
    /// デバッグ機能のボタンを有効化する
    /// </summary>
    /// <param name="dict">デバッガーURI</param>
    private void applyDebug(IDictionary dict)
    {
      // All four conditions must hold; otherwise the debug buttons keep whatever state they
      // already have.
      if(Debug.isDebugBuild == true &&
        ButtonDebugPage != null &&
        ButtonDebugNextTurn != null &&
        dict.Contains("debug_uri") && dict.Contains("debug_next_turn_uri"))
      {
        ButtonDebugPage.gameObject.SetActive(true);
        ButtonDebugNextTurn.gameObject.SetActive(true);
        // Clearing first means a repeat call replaces the page handler rather than adding another
        // one.
        ButtonDebugPage.onClick.RemoveAllListeners();
        ButtonDebugPage.onClick.AddListener(() =>
        {
          AudioManager.Play("se_sys_menu_entr");
          // The lambda captures dict and reads it when the button is clicked, not when the
          // listener is set up.
          Controller.LoadUrl(NetworkManager.GetUri(Convert.ToString(dict["debug_uri"])));
        });
        ButtonDebugNextTurn.onClick.AddListener(() =>
        {
          AudioManager.Play("se_sys_menu_entr");
          // nextTurnTime is read at click time and appended as a sec query parameter before
          // applyData is called.
          applyData(Convert.ToString(dict["debug_next_turn_uri"]) + "&sec=" + nextTurnTime);
        });
      }
    }

    /// <summary>
    /// 言語テーブルからキーを指定して言語を取得する
    /// </summary>
    /// <param name="key">キー</param>
    /// <returns>戻り値。キーがない場合はnulを返す。</returns>
    private string getLang(string key)
    {
      // A missing key logs a warning and returns null, which callers assign straight to text
      // fields.
      if(languageConf.Contains(key) == false)
      {
        Debug.LogWarning(key + " is not found.");
        return null;
      }
      return Convert.ToString(languageConf[key]);
    }


    /// <summary>
    /// 指定したディクショナリ－にキーが存在するかをチェックします。
    /// </summary>
    /// <param name="dict">ディクショナリ－</param>
    /// <param name="key">キー</param>
    /// <param name="isDict">値がディクショナリーであるかのチェック</param>
    /// <param name="isList">値がリストであるかのチェック</param>
    /// <returns>戻り値</returns>
    private bool checkConteins(IDictionary dict, string key, bool isDict = false, bool isList = false)
    {
      // Presence is checked first and returns at once if the key is absent. The two type checks
      // both run and each logs on failure, so one call can log twice.
      bool returnResult = true;
      if(dict.Contains(key) == false)
      {
        Debug.LogWarning(key + " is not exist.");
        return false;
      }

      // Example: isDict true with a list value logs "is not IDictionary" and returns false. With
      // both flags false, only presence matters, even for a null value.
      if(isDict == true && !(dict[key] is IDictionary))
      {
        Debug.LogWarning(key + " is not IDictionary.");
        returnResult = false;
      }

      if(isList == true && !(dict[key] is IList))
      {
        Debug.LogWarning(key + " is not IList.");
        returnResult = false;
      }

      return returnResult;
    }


    /// <summary>
    /// UI Imageパーツに画像を設定する
    /// </summary>
    /// <param name="ImageGameObj">画像を表示するイメージゲームオブジェクト</param>
    /// <param name="fileName">ファイル名（パス付き）</param>
    /// <returns></returns>
    private IEnumerator setImage(Image ImageGameObj, string fileName)
    {
      // The first caller for a file name inserts a null placeholder to mark the load as in
      // progress. Later callers take the else branch and wait on it.
      if(imageFileDict.ContainsKey(fileName) == false)
      {
        imageFileDict.Add(fileName, null);
        string imgFilePath = AssetBundleManager.GetFilenameByUrl(fileName);
        string url = AssetBundleManager.GetUrlByFilename(imgFilePath);
        AssetBundleManager.Request(url, 300, string.Empty);
        // The request status is polled once per frame until it leaves Access.
        while(AssetBundleManager.GetStatus(url) == AssetBundleManager.Status.Access)
        {
          yield return null;
        }
        // AssetBundleマネージャーのステータスをチェックして成功していればファイルを読み込む
        if(AssetBundleManager.GetStatus(url) == AssetBundleManager.Status.Finished)
        {
          AssetBundle ab = AssetBundleManager.GetAssetBundle(url);
          Texture2D tex = ab.LoadMainAsset<Texture2D>();
          // The loaded texture is cached under fileName, so later calls reuse it without another
          // request.
          imageFileDict[fileName] = tex;
          // Vector2.zero puts the sprite pivot at its bottom-left corner.
          ImageGameObj.sprite = Sprite.Create(tex,
             new Rect(0f, 0f,
               tex.width,
               tex.height),
             Vector2.zero);
        }
        // The bundle is released whether or not loading succeeded; the texture stays referenced in
        // the cache.
        AssetBundleManager.Release(url);
        // On failure the placeholder is removed. This ends the waiting loops in other callers and
        // lets a later call retry.
        if(imageFileDict[fileName] == null)
        {
          imageFileDict.Remove(fileName);
        }
      }
      else
      {
        // This waits while the entry is still a placeholder. It stops when a texture arrives or
        // when the entry is removed after a failed load.
        while(imageFileDict.ContainsKey(fileName) && imageFileDict[fileName] == null)
        {
          yield return null;
        }
        // Nothing is set if the load failed; otherwise a new Sprite is made from the cached
        // texture for this target.
        if(imageFileDict.ContainsKey(fileName) && imageFileDict[fileName] != null)
        {
          ImageGameObj.sprite = Sprite.Create(imageFileDict[fileName],
            new Rect(0f, 0f,
              imageFileDict[fileName].width,
              imageFileDict[fileName].height),
            Vector2.zero);
        }
      }
    }

    /// <summary>
    /// UI Spriteに画像を設定する
    /// </summary>
    /// <param name="spriteRendererTarget">画像を表示するイメージゲームオブジェクト</param>
    /// <param name="fileName">ファイル名（パス付き）</param>
    /// <returns></returns>
    private IEnumerator setTexture(SpriteRenderer spriteRendererTarget, string fileName)
    {
      // This follows the same flow as setImage and uses the same imageFileDict, so a file loaded
      // by either method is reused by the other.
      if(imageFileDict.ContainsKey(fileName) == false)
      {
        imageFileDict.Add(fileName, null);
        string imgFilePath = AssetBundleManager.GetFilenameByUrl(fileName);
        string url = AssetBundleManager.GetUrlByFilename(imgFilePath);
        AssetBundleManager.Request(url, 300, string.Empty);
        while(AssetBundleManager.GetStatus(url) == AssetBundleManager.Status.Access)
        {
          yield return null;
        }
        // AssetBundleマネージャーのステータスをチェックして成功していればファイルを読み込む
        if(AssetBundleManager.GetStatus(url) == AssetBundleManager.Status.Finished)
        {
          AssetBundle ab = AssetBundleManager.GetAssetBundle(url);
          Texture2D tex = ab.LoadMainAsset<Texture2D>();
          imageFileDict[fileName] = tex;
          // The pivot here is the sprite's center, unlike the bottom-left pivot in setImage.
          spriteRendererTarget.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }
        AssetBundleManager.Release(url);
        if(imageFileDict[fileName] == null)
        {
          imageFileDict.Remove(fileName);
        }
      }
      else
      {
        while(imageFileDict.ContainsKey(fileName) && imageFileDict[fileName] == null)
        {
          yield return null;
        }
        if(imageFileDict.ContainsKey(fileName) && imageFileDict[fileName] != null)
        {
          spriteRendererTarget.sprite = Sprite.Create(imageFileDict[fileName],
            new Rect(0f, 0f, imageFileDict[fileName].width, imageFileDict[fileName].height),
            new Vector2(0.5f, 0.5f));
        }
      }
    }

    /// <summary>
    /// 指定アニメーション対象のアニメーション終了を待って、非アクティブにする
    /// </summary>
    /// <param name="animatorElement"> 対象アニメーター </param>
    /// <param name="endAnimation"> 終了時に行うアニメーション </param>
    /// <returns></returns>
    private IEnumerator unsetActiveToAnimatorStart(Animator animatorElement, UnityEngine.Events.UnityAction endAnimation = null)
    {
      // Flooring normalizedTime gives the current loop count, and the target is the next whole
      // number: at 2.3 the wait runs until 3.0.
      float beforeNormalizedTime = (float)(System.Math.Floor(animatorElement.GetCurrentAnimatorStateInfo(0).normalizedTime));
      float endNormalizedTime = (float)(System.Math.Floor(beforeNormalizedTime + 1f));
      Debug.Log("animator check start." + beforeNormalizedTime);
      Debug.Log("animator check end time." + endNormalizedTime);
      float pass_time = 0f;
      // The wait also stops after 0.5 seconds summed from Time.deltaTime, so time scale affects
      // that limit.
      while(animatorElement.GetCurrentAnimatorStateInfo(0).normalizedTime < endNormalizedTime &&
        pass_time < 0.5f)
      {
        // If normalizedTime has not changed since the last sample, the animation counts as
        // stopped: the object is hidden and endAnimation is skipped. On the first pass the
        // comparison is against the floored value, so a state sitting exactly at 0 ends here at
        // once.
        if(animatorElement.GetCurrentAnimatorStateInfo(0).normalizedTime == beforeNormalizedTime)
        {
          Debug.Log("animator break End!");
          beforeNormalizedTime = endNormalizedTime;
          animatorElement.gameObject.SetActive(false);
          yield break;
        }
        else
        {
          beforeNormalizedTime = animatorElement.GetCurrentAnimatorStateInfo(0).normalizedTime;
          pass_time +=Time.deltaTime;
          yield return null;
        }
      }

      // After the first wait, endAnimation runs. A second wait of the same kind, with a fresh 0.5
      // second limit, is then measured from the state's time at that moment.
      if(endAnimation != null)
      {
        beforeNormalizedTime = (float)(System.Math.Floor(animatorElement.GetCurrentAnimatorStateInfo(0).normalizedTime));
        endNormalizedTime = (float)(System.Math.Floor(beforeNormalizedTime + 1f));
        endAnimation();
        Debug.Log("animator end check start." + beforeNormalizedTime);
        Debug.Log("animator end check end time." + endNormalizedTime);
        pass_time = 0f;
        while(animatorElement.GetCurrentAnimatorStateInfo(0).normalizedTime < endNormalizedTime &&
         pass_time < 0.5f)
        {
          if(animatorElement.GetCurrentAnimatorStateInfo(0).normalizedTime == beforeNormalizedTime)
          {
            Debug.Log("animator break End!");
            beforeNormalizedTime = endNormalizedTime;
            animatorElement.gameObject.SetActive(false);
            yield break;
          }
          else
          {
            beforeNormalizedTime = animatorElement.GetCurrentAnimatorStateInfo(0).normalizedTime;
            pass_time +=Time.deltaTime;
            yield return null;
          }
        }
      }
      // This is reached when a wait ends by hitting its target time or the time limit.
      Debug.Log("animator End!");
      animatorElement.gameObject.SetActive(false);
    }

    /// <summary>
    /// 指定アニメーションが終了後非アクティブにする
    /// </summary>
    /// <param name="animatorElement">対象アニメーター</param>
    /// <param name="action">終了時に行うアクション</param>
    /// <returns></returns>
    private IEnumerator unsetActiveToAnimatorEnd(Animator animatorElement, UnityEngine.Events.UnityAction action = null)
    {
      // This uses the same wait as unsetActiveToAnimatorStart, but the action runs afterwards
      // instead of before a second wait.
      float beforeNormalizedTime =(float)(System.Math.Floor(animatorElement.GetCurrentAnimatorStateInfo(0).normalizedTime));
      float endNormalizedTime =(float)(System.Math.Floor(beforeNormalizedTime + 1f));
      Debug.Log("animator check start." + beforeNormalizedTime);
      Debug.Log("animator check end time." + endNormalizedTime);
      float pass_time = 0f;
      while(animatorElement.GetCurrentAnimatorStateInfo(0).normalizedTime < endNormalizedTime &&
        pass_time < 0.5f)
      {
        // On this stalled path only the animator's object is hidden. GameObjectWindowEmpty stays
        // as it is, and the action is not run.
        if(animatorElement.GetCurrentAnimatorStateInfo(0).normalizedTime == beforeNormalizedTime)
        {
          Debug.Log("animator break End!");
          beforeNormalizedTime = endNormalizedTime;
          animatorElement.gameObject.SetActive(false);
          yield break;
        }
        else
        {
          beforeNormalizedTime = animatorElement.GetCurrentAnimatorStateInfo(0).normalizedTime;
          pass_time +=Time.deltaTime;
          yield return null;
        }
      }
      Debug.Log("animator End!");
      // GameObjectWindowEmpty is hidden together with the animator's object, and the action runs
      // after both are inactive.
      GameObjectWindowEmpty.SetActive(false);
      animatorElement.gameObject.SetActive(false);
      if(action != null)
      {
        action();
      }
    }

    /// <summary>
    /// 指定アニメーションが終了後に指定した処理を実行する
    /// </summary>
    /// <param name="animatorElement">対象アニメーター</param>
    /// <param name="addAction">実行処理</param>
    /// <returns></returns>
    private IEnumerator addActionToAnimatorEnd(Animator animatorElement, UnityEngine.Events.UnityAction addAction)
    {
      // This uses the same wait pattern, but nothing is deactivated. addAction must be non-null
      // because it is called without a check.
      float beforeNormalizedTime =(float)(System.Math.Floor(animatorElement.GetCurrentAnimatorStateInfo(0).normalizedTime));
      float endNormalizedTime =(float)(System.Math.Floor(beforeNormalizedTime + 1f));
      float pass_time = 0f;
      while(animatorElement.GetCurrentAnimatorStateInfo(0).normalizedTime < endNormalizedTime &&
        pass_time < 0.5f)
      {
        if(animatorElement.GetCurrentAnimatorStateInfo(0).normalizedTime == beforeNormalizedTime)
        {
          Debug.Log("animator break End!");
          beforeNormalizedTime = endNormalizedTime;
          // addAction is called once on either path, whether the animation stalls or reaches its
          // end.
          addAction();
          yield break;
        }
        else
        {
          beforeNormalizedTime = animatorElement.GetCurrentAnimatorStateInfo(0).normalizedTime;
          pass_time +=Time.deltaTime;
          yield return null;
        }
      }
      Debug.Log("animator End!");
      addAction();
    }

    /// <summary>
    /// 指定したミリ秒数後に指定処理を行う
    /// </summary>
    /// <param name="action">処理</param>
    /// <param name="waitMsec">待機時間(ミリ秒)</param>
    /// <returns></returns>
    private IEnumerator waitAction(UnityEngine.Events.UnityAction action, int waitMsec)
    {
      // Milliseconds become seconds by dividing by 1000f: 1500 waits 1.5 seconds, affected by time
      // scale as WaitForSeconds is.
      yield return new WaitForSeconds(waitMsec / 1000f);
      action();
    }

    private IEnumerator startBattle(GameObject obj)
    {
      // This polls the battle manager once per frame until it reports ready, repeating
      // GetComponent each frame.
      while(!obj.GetComponent<WarshipCombatBattleManager>().isReady())
      {
        yield return null;
      }
      Debug.Log("battle ready!");

      // Once ready, the battle starts, the next-turn dialog is hidden and both flags are cleared.
      // There is no yield between these steps, so they all happen in the same frame.
      obj.GetComponent<WarshipCombatBattleManager>().StartBattle();
      DialogNextTurn.BaseInfo.gameObjectElement.SetActive(false);
      isInitEnd = false;

      // Deactivating the parent also hides this object.
      transform.parent.gameObject.SetActive(false);
      isTransition = false;
    }

    private void OnDestroy()
    {
      // The event belongs to ChatManager itself, so without removal it would keep calling this
      // handler after the object is destroyed.
      ChatManager.IntervalTime = initialIntervalTime;
      ChatManager.OnReceivedNewMessages -= this.onReceivedNewMessages;
    }
  }
}
