using UnityEngine;

namespace Jalvabex.Apps
{
	/// <summary>
	/// DialogManager が登録・表示・閉じるを伝えるダイアログ (its only caller, DialogManager, names the type and no member)
	/// </summary>
	public class Dialog2 : MonoBehaviour
	{
	}
}
