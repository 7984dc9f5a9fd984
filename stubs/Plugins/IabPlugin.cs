// Stand-in for the native in-app billing plugin (IabPlugin): the store answers unpaid; results go as JSON to the CallBack method of the GameObject given to IabInit, as the real plugin sends them.
using System.Collections.Generic;
using UnityEngine;

public class IabPlugin
{
	static IabPlugin instance;

	public static IabPlugin Instance {
		get {
			if (instance == null) {
				instance = new IabPlugin();
			}
			return instance;
		}
	}

	// Return codes the program reads (Jalvabex.Core.PurchaseManager.CallBack).
	const long RESULT_OK = 0;
	const long RESULT_BILLING_ERROR = 1001;
	const long RESULT_OK_NO_PURCHASE = 2;

	static GameObject callbackObject;
	static string nextPurchaseResult;

	public void Init()
	{
	}

	/// <summary>Sets up billing and names the GameObject that receives CallBack(json).</summary>
	public static void IabInit(string publicKey, GameObject baseObject)
	{
		callbackObject = baseObject;
		Reply("SetupBilling", RESULT_OK, string.Empty);
	}

	public static void DebugMode(bool mode)
	{
	}

	public static void SetItemList(string jsonString)
	{
	}

	public static void SetPayload(string payload)
	{
	}

	public static void GetCurrency(string productId)
	{
		Reply("GetCurrency", RESULT_OK, "USD");
	}

	/// <summary>No item is owned and no purchase is pending.</summary>
	public static void GetList()
	{
		Reply("GetList", RESULT_OK, "{}");
	}

	/// <summary>The store lists no price.</summary>
	public static string GetPrice(string productId)
	{
		return string.Empty;
	}

	/// <summary>No earlier purchase is pending: the code goes on to the server's check, then BuyItem.</summary>
	public static void Purchase(string itemCode)
	{
		Reply("Purchase", RESULT_OK_NO_PURCHASE, string.Empty);
	}

	/// <summary>Reports the purchase as not paid (a billing error), unless a test set a result.</summary>
	public static void BuyItem(string itemCode)
	{
		string result = nextPurchaseResult;
		nextPurchaseResult = null;
		if (result != null) {
			Reply("BuyItem", RESULT_OK, result);
		} else {
			Reply("BuyItem", RESULT_BILLING_ERROR, string.Empty);
		}
	}

	public static void Consume(string itemCode)
	{
	}

	public static void Destroy()
	{
		callbackObject = null;
	}

	/// <summary>
	/// FOR TESTS ONLY: nothing in the program or the start calls this. Makes the NEXT BuyItem call
	/// (one call only) report a completed purchase whose result is <paramref name="resultJson"/>
	/// (the store's fields: article_id, price, encode, signature, productId), with return code 0.
	/// After that call, or when given null, purchases answer unpaid again.
	/// </summary>
	public static void SetNextPurchaseResultForTest(string resultJson)
	{
		nextPurchaseResult = resultJson;
	}

	//-----------------------------------

	static void Reply(string function, long code, string result)
	{
		if (callbackObject == null) {
			return;
		}
		string json = MiniJSON.Json.Serialize(new Dictionary<string, object> {
			{ "function", function },
			{ "return", code },
			{ "result", result },
		});
		callbackObject.SendMessage("CallBack", json, SendMessageOptions.DontRequireReceiver);
	}
}
