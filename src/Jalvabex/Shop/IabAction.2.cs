/*
 * Exposes IabPlugin's in-app billing calls as public instance methods, so that scene objects and
 * UI events can reach them. Each method passes its arguments through unchanged and returns
 * nothing.
 */
using UnityEngine;

namespace JALVABEX.Shop
{
	/// <summary>
	/// Iab action.
	/// </summary>
	public class IabAction : MonoBehaviour
	{
	    // Use this for initialization
	    void Start ()
		{
			
	    }
	    
	    // Update is called once per frame
	    void Update ()
		{
			
	    }
	    
		/******************************
		* Init
		*****************************/
	    
		//得到したパブリックキー
		public void IabInit(string publicKey, GameObject baseObject)
		{
			IabPlugin.IabInit(publicKey, baseObject);
		}
		
		//デバッグモードにするかどうか
		public void DebugMode(bool mode)
		{
			IabPlugin.DebugMode(mode);
		}
		
		public void SetItemList(string jsonString)
		{
			IabPlugin.SetItemList(jsonString);
		}
		
		public void GetCurrency(string strItemCode)
		{
			IabPlugin.GetCurrency(strItemCode);
		}
		
		public void GetList()
		{
			IabPlugin.GetList();
		}
		
		public void SetPayload(string payload)
		{
			IabPlugin.SetPayload(payload);
		}


		/******************************
		 * Buy
		 *****************************/
	    
		//購入する
		public void Purchase(string itemCode)
		{
			IabPlugin.Purchase(itemCode);
		}
		
		//購入する
		public void BuyItem(string itemCode)
		{
			IabPlugin.BuyItem(itemCode);
		}


		// 消耗
		public void Consume(string itemCode)
		{
			IabPlugin.Consume(itemCode);
		}


		// 終了
		public void Destroy()
		{
			// Forwards only to IabPlugin.Destroy; it does not destroy this component or its
			// GameObject.
			IabPlugin.Destroy();
		}
	}
}
