/*
 * When the event finishes, saves the player's life, weapon and weapon power into the shared play
 * data, then switches to the result sequence marked as a stage clear.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Contra {
/*
##
## ステージクリア
##
*/
public class StageClear : UnitEventAttribute
{
    public override void OnEventFinish()
    {
        var player = ContraGameEngine.GetCommonWork().Player;
        // A dead player cancels the clear. A missing player still clears, only without carry-over
        // data.
        if (null != player && player.IsDead()) return;

        
        // 次のステージに持ち越しデータを記録しておく
        
		var playData = ContraGameEngine.GetCommonWork().PlayData;
        if (null != player) {
            var status = player.GetPlayerStatus();
            playData.lastLife   = player.GetMainBody().GetHitPoint();
            playData.weapon     = status.weaponType;
            playData.weaponPow  = status.weaponPow;
        }


        // ステージクリアシーケンスに変更
        
        var engine = ContraGameEngine.GetCommonWork().GameEngine;

        var levelPlayer     = ContraGameEngine.GetInstance().GetGameLevelFlow().GetLevelPlayer();
        // Both bonuses default to 0 when the level player has no such integer value.
        int timeBonusBase   = levelPlayer.GetInteger("TimeBonusBase", 0);
        int clearBonus      = levelPlayer.GetInteger("ClearBonus", 0);
        
        var param = new ResultSequence.Param();
        param.stageNumber       = engine.GetGameLevelFlow().GetStageNumber();
        param.timeBonusBase     = timeBonusBase;
        param.clearBonus        = clearBonus;
        param.isStageClear      = true;
        var sequence = new ResultSequence(param);
       
        engine.GetSequenceManager().Change( sequence );
    }

}
} // namespace Contra
