using UnityEngine;


namespace Jalvabex.Utils {
	/// <summary>
	/// テキストグラディエント用データの保存先クラス
	/// </summary>
	// ------------------------------------------------------------
	public class TextGradientSaveData : ScriptableObject {
	} // class
} // namespace
