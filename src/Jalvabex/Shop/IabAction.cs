using UnityEngine;

namespace Jalvabex.Shop
{
	/// <summary>
	/// Thin component wrapper so UI events can reach the static IabPlugin calls; every method
	/// forwards its arguments unchanged.
	/// </summary>
	public class IabAction : MonoBehaviour {
		// Use this for initialization
		void Start () {
		}
		
		// Update is called once per frame
		void Update () {
		}


		/**
* 課金ライブラリ初期化処理を行います
* @param publicKey : ライセンスキー
* @param baseObject : コールバック元GameObject
*/
		public void IabInit(string publicKey, GameObject baseObject){
			// Results arrive as messages to baseObject, so it must stay alive while billing calls
			// are in flight.
			IabPlugin.IabInit(publicKey, baseObject);
		}
	
		/**
	* 課金ライブラリのデバッグモードを切り替えます
	* @param mode : 有効/無効のbool値
	*/
		public void DebugMode(bool mode){
			IabPlugin.DebugMode(mode);
		}
	
		/**アイテムの配列を作成します(Javaで必要のため)
	 * @param jsonString : アイテム一覧を書いたJSON文字列
	 */
		public void SetItemList(string jsonString){
			// Must be called before GetList, which returns only the items set here.
			IabPlugin.SetItemList(jsonString);
		}

		/**アイテムの通貨を取得します
@param strItemCode: アイテムコード
*/
		public void GetCurrency(string strItemCode){
			IabPlugin.GetCurrency(strItemCode);
		}


		/**アイテムの一覧を返却する
		 *  SetItemList()で指定したアイテムが返却される
		 */
		public void GetList(){
			IabPlugin.GetList();
		}	
	
		/**各自で指定した文字列を作成する
	 * @param id : 決済時同時に送信される任意の文字列
	 */
		public void SetPayload(string payload){
			IabPlugin.SetPayload(payload);
		}
	
		/**アイテムアイテムの購入開始命令
	 * @param id : 購入するアイテムID
	 */
		public void Purchase(string itemCode){
			IabPlugin.Purchase(itemCode);
		}
	
		/**
	 * アイテムを購入する
 	 * @param id : 購入するアイテムID
 	 */
		public void BuyItem(string itemCode){
			IabPlugin.BuyItem(itemCode);
		}	
	
		/**
	 * GooglePlay上のアイテムを消費状態にする
	 * @param id : 購入するアイテムID
	 */
		public void Consume(string itemCode){
			// A purchased item stays owned on Google Play until it is consumed here.
			IabPlugin.Consume(itemCode);
		}
	
		/**
	 * 何かエラーが起きた場合は破棄
	 */
		public void Destroy(){
			IabPlugin.Destroy();
		}
	}
}
