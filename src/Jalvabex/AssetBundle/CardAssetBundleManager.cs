/*
 * Builds the download URLs of card image resources. Each method composes a relative image path
 * from card data, turns it into a bundle file name and back into a bundle path with
 * AssetBundleManager, and prefixes AssetBundleManager.BaseUrl.
 */
using UnityEngine;
using JALVABEX.Battle;


/// <summary>
/// カードAssetBundle管理クラス
/// </summary>
namespace JALVABEX.AssetBundle
{
	/// <summary>
	/// カードAssetBundle管理
	/// </summary>
	public static class CardAssetBundleManager
	{
		/// <summary>
		/// バトル用カード画像リソースURIを取得する
		/// </summary>
		/// <param name="thumb">thumb</param>
		/// <param name="size">サイズ</param>
		/// <param name="sizeX">サイズX</param>
		/// <param name="sizeY">サイズY</param>
		/// <param name="isBattle">バトル画面か</param>
		/// <returns>URL</returns>
		public static string GetBattleCardImgUrl (ulong cardId, int cardType, string thumb, string size, int sizeX = 1, int sizeY = 1, bool isBattle = false)
		{
			// cardType goes through BattleDefine.ToInt before the cast; only a vehicle shown in
			// battle gets the '_b' part.
			BattleDefine.CARD_TYPE cardTypeLocal = (BattleDefine.CARD_TYPE)BattleDefine.ToInt(cardType);
			string cardImgPath = "img/" + thumb;
			if (isBattle && cardTypeLocal == BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
			{
				// The suffix puts sizeY before sizeX: in battle, a vehicle with thumb 'x', sizeX
				// 2, sizeY 1 and size 'm' gives 'img/x_b12_m.png'.
				cardImgPath = cardImgPath + "_b" + sizeY + sizeX;
			}
			cardImgPath = cardImgPath + "_" + size + ".png";
			
			string fileName = AssetBundleManager.GetFilenameByPath (cardImgPath);
			string imgUrl = AssetBundleManager.BaseUrl + AssetBundleManager.GetPathByFilename (fileName);
			
			return imgUrl;
		}


		/// <summary>
		/// カード画像リソースURIを取得する
		/// </summary>
		/// <param name="cardId">テンプレートID</param>
		/// <param name="type">カードタイプ <para>1:キャラクター／2:ヴィークル</para></param>
		/// <param name="subType">カードサブタイプ <para>1:パーツ／2:エキスパンション／3:フィールド</para></param>
		/// <param name="size">画像サイズ</param>
		/// <returns>URI</returns>
		public static string GetCardImgUrl (ulong cardId, int type = 1, int subType = 0, string size = "m")
		{
			//"img/card/chara/{iD/10}/{ID}_{size}png"
			string cardImagPath = "img/card/";
			string strType = string.Empty;
			// Type 1 maps to chara; type 2 maps to parts when subType is 1 and to vehicle
			// otherwise; type 3 maps to stack. Any other type leaves the string empty.
			switch (type)
			{
			case 1:
				strType = "chara";
				break;
			case 2:
				strType = subType == 1 ? "parts" : "vehicle";
				break;
			case 3:
				strType = "stack";
				break;
			}
			
			// An unknown type logs the card ID and returns an empty string instead of a URL.
			if (strType.Equals (string.Empty))
			{
				Debug.LogWarning ("Invalid card ID. cardId:" + cardId);
				return string.Empty;
			}
			
			// The folder is the card ID divided by 10 with integer division: card 20070 of type 1
			// with size 'm' gives 'img/card/chara/2007/20070_m.png'.
			cardImagPath += strType + "/" + (cardId / 10) + "/" + cardId + "_" + size + ".png";
			
			string fileName = AssetBundleManager.GetFilenameByPath (cardImagPath);
			string imgUrl = AssetBundleManager.BaseUrl + AssetBundleManager.GetPathByFilename (fileName);
			
			return imgUrl;
		}
		
		/// <summary>
		/// カード画像リソースURIを取得する
		/// </summary>
		/// <param name="image">リソースのパス <para>例）"img/card/parts/2/20070/20070_m.png"</para></param>
		/// <returns>URI</returns>
		public static string GetCardImgUrl (string path)
		{
			string fileName = AssetBundleManager.GetFilenameByPath (path);
			string imgUrl = AssetBundleManager.BaseUrl + AssetBundleManager.GetPathByFilename (fileName);

			return imgUrl;
		}
	}
}
