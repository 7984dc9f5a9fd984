/*
 * An Area that sets its base Z position to 1 in Awake, then marks its initialisation finished.
 */
using UnityEngine;
using LORBERIA;

namespace Contra
{
    public class BackgroundWall3DArea : Area
    {
        protected override void Awake()
        {
            base.Awake();

            // 3D壁は後ろに隠す
            m_basePositionZ = 1f;

            // 初期化終了
            InitializeFinished();
        }
    }
}
