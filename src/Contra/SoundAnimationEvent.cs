/*
 * Public methods with no arguments that animation clips can call as events. Each gets the engine's
 * SoundEngine and plays one fixed SoundDefine label, passing 0.0f as the second argument.
 */
using UnityEngine;
using LORBERIA;

namespace Contra
{
    /// <summary>
    /// アニメーションイベントから呼ばれるサウンドクラス
    /// </summary>
    public class SoundAnimationEvent : ObjectBase
    {
        public void PlayShutter()
        {
            SoundEngine engine = ContraGameEngine.GetInstance().GetSoundEngine();
            engine.Play(SoundDefine.LabelString.CT_SE_SHUTTER, 0.0f);
        }
        public void PlayBombSmall()
        {
            SoundEngine engine = ContraGameEngine.GetInstance().GetSoundEngine();
            engine.Play(SoundDefine.LabelString.CT_SE_BOMB_01, 0.0f);
        }
        public void PlayC3PO()
        {
            SoundEngine engine = ContraGameEngine.GetInstance().GetSoundEngine();
            engine.Play(SoundDefine.LabelString.CT_SE_3PO, 0.0f);
        }
    }
}
