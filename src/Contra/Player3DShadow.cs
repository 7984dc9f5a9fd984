using UnityEngine;

namespace Contra {
	/// <summary>
	/// 疑似3Dプレイヤーの影とグローバルタスク
	/// </summary>
	public partial class Player3D {
		/// <summary>
		/// グローバルタスクのカテゴリ
		/// </summary>
		private enum GlobalTask {
			CAMERA = LORBERIA.TaskManager.GLOBAL_TASK_TYPE.CAMERA_UPDATE,
		}

		/// <summary>
		/// 影の位置 (プレイヤーの真下の地面)
		/// </summary>
		protected bool GetShadowPos(ref Vector3 output) {
			return GetShadowGroundPosition(ref output);
		}
	}
}
