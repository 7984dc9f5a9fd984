namespace Jalvabex.DeckEdit {
	public static class DeckEditExtend {
		/// <summary>
		/// デッキ読み込みパターン名に変換
		/// </summary>
		/// <returns>The parameter name.</returns>
		/// <param name="pattern">Pattern.</param>
		public static string ParamsName (this DeckEditDeckManager.LoadPattern pattern) {
			// Only the Auto and Temp patterns have names here; Copy or Clear would index past the
			// end of the array and throw.
			string[] type = new string[] {"auto_all", "temp1", "temp2", "temp3", "temp4", "temp5", "temp6"};
			return type [(int)pattern];
		}

		/// <summary>
		/// カード種別をバイナリー用の名前に変換
		/// </summary>
		/// <returns>The parameter name.</returns>
		/// <param name="type">Type.</param>
		public static string ParamsName (this DeckEditCardManager.CardType type) {
			// The order must match the CardType enum values and the key suffixes used when
			// loading.
			string[] typeString = new string[] {"card", "stack", "vehicle"};
			return typeString [(int)type];
		}
	}
}
