/*
 * Holds a URL that can be set from outside and hands it to a Buy_History_Parser when Parse runs.
 */
namespace JALVABEX.Shop
{
using UnityEngine;

/// <summary>
/// SWFC.SHOPの代替購入後処理
/// </summary>
public class AlternativeAddListener : MonoBehaviour {

	//url
	public string m_Url;

	//BuyHistoryParser
	public Buy_History_Parser m_BHP;
	
	private void Parse()
	{
		this.m_BHP.Parse( this.m_Url );
	}

	public void SetUrl( string text )
	{
		this.m_Url = text;
	}
}
}
