namespace JALVABEX.AssetBundle
{
	public static class CardDefine {
		// カード種別.
		public enum CARD_TYPE : int
		{
			/// <summary>
			/// Values 1 to 3 match CardListManager.CARD_TYPE_CHARA, CARD_TYPE_VEHICLE and
			/// CARD_TYPE_STACK.
			/// </summary>
			CHARA = 1,	// キャラクタ
			VEHICLE,	// メカ
			STACK		// 装備
		}

		// 車両系サブ種別.
		public enum VEHICLE_SUB_TYPE : int {
			VEHICLE = 0,	// 車両
			PARTS,			// パーツ
		}
	}
}
