/*
 * Static settings held only in memory: an initialize parameter defaulting to "2", an account key,
 * and an ad-enable string queried per ad type.
 */
using UnityEngine;
namespace JALVABEX.Core
{
	public static class Settings
	{
		private static string INITIALIZE_PARAM = "2"; // 初期化パラメータ
		private static string ACCOUNT_KEY = string.Empty; // アカウントクリエイションキー
		
		public static string GetInitializeParam()
		{
			return INITIALIZE_PARAM;
		}
		
		public static void SetInitializeParam(string param)
		{
			INITIALIZE_PARAM = param;
		}
		
		public static string GetAccountKey()
		{
			return ACCOUNT_KEY;
		}
		
		public static void SetAccountKey(string value)
		{
			ACCOUNT_KEY = value;
		}
		
		private static string AD_ENABLE = string.Empty; // 広告の有効フラグ
		/// <summary>
		/// AD_ENABLE holds comma-separated type=value pairs. For "adx=2,fox=0", fox gives 0 and app
		/// gives 1, because an unset string and an absent type both return 1.
		/// </summary>
		public static int getAdEnable(string type)
		{
			if (AD_ENABLE == string.Empty) {
				return 1;
			}
			string[] env = AD_ENABLE.Split(',');
            string[] temp = null;
			foreach(string str in env){
				temp = str.Split('=');
				if(temp[0].Equals(type)){
					return int.Parse(temp[1]);
				}
			}
			return 1;
		}
		
		public static void setAdEnable(string value)
		{
			AD_ENABLE = value;
		}
	}
	
}
