/*
 * Ground unit: when Construct gets UNKNOWN, as it does from Initialize during Awake, the type
 * becomes GROUND.
 */
using UnityEngine;

namespace Contra {
	/// <summary>
	/// 地面ゲームオブジェクトスクリプトクラス
	/// </summary>
	public class Ground : GameUnit {
		protected override void Construct(ContraType.UNIT_TYPE type=ContraType.UNIT_TYPE.UNKNOWN){
			if(type == ContraType.UNIT_TYPE.UNKNOWN){
				type = ContraType.UNIT_TYPE.GROUND;
			}
			base.Construct(type);
		}
	}
}
