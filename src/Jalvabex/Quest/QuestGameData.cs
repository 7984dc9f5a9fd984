/* GameData.cs
 * 
 * Revision History:
 *  2014/11/21 Ver.1.0.0
 */

using UnityEngine;

namespace Jalvabex.Quest
{
    /// <summary>
    /// Inspector settings for the quest scene: the card prefab and the frame rate applied at
    /// startup.
    /// </summary>
    public class QuestGameData : QuestDataBase
    {
        [SerializeField]
        private QuestCard prefabCard;

        [SerializeField]
        [Range(10, 60)]
        private int targetFps = 30;

        /// <summary>
        /// Restores the defaults: the load_deck API path, 30 FPS, and the card prefab from
        /// Resources.
        /// </summary>
        protected override void Reset()
        {
            base.Reset();
            api = "api/quest/line/load_deck";
            targetFps = 30;
            prefabCard = Resources.Load<QuestCard>("Prefab/Quest/Card");
        }

        public int TargetFps
        {
            get { return targetFps; }
        }
    }
}
