/*
 * Gimmick unit: when Construct gets UNKNOWN, as it does from Initialize during Awake, the type
 * becomes GIMICK.
 */
using UnityEngine;

namespace Contra {
	/// <summary>
	/// 仕掛けゲームオブジェクトスクリプトクラス
	/// </summary>
	public class Gimick : GameUnit {
		protected override void Construct(ContraType.UNIT_TYPE type=ContraType.UNIT_TYPE.UNKNOWN){
			if(type == ContraType.UNIT_TYPE.UNKNOWN){
				type = ContraType.UNIT_TYPE.GIMICK;
			}
			base.Construct(type);
		}
	}
}
