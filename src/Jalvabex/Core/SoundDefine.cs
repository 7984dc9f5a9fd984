namespace JALVABEX.Core
{
/// <summary>
/// Sound define.
/// </summary>
public class SoundDefine {
	/// <summary>
	/// カテゴリ.
	/// </summary>
	public enum Category {
		/// <summary>
		/// Sound categories; Category_Max counts the entries, so new ones go before it.
		/// </summary>
		BGM = 0,

		SE,
		SE_G1,
		SE_G2,
		SE_G3,
		/// <summary>
		/// 最大値
		/// </summary>
		Category_Max
	}

	/// <summary>
	/// マスタ.
	/// 設定画面のスライダーを作成する際に必要
	/// </summary>
	public enum Master {
		/// <summary>
		/// Indices passed to DNSound.SetMasterVolume; Master_Max is the count, used for building
		/// settings sliders.
		/// </summary>
		BGM = 0,
		SE,
		/// <summary>
		/// 最大値
		/// </summary>
		Master_Max
	}

    /// <summary>
    /// ステージ.
    /// </summary>
    public enum Stage {
        /// <summary>
        /// 最大値
        /// </summary>
        Stage_Max
    }

    /// <summary>
    /// ボイスラベル.
    /// </summary>
    public enum Label {
        /// <summary>
        /// 最大値
        /// </summary>
        Label_Max
    }
}
}
