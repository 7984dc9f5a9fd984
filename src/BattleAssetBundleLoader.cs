// バトルアセットバンドル管理
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using MiniJSON;

/// <summary>
/// Card textures are fetched in two phases: LoadCardImg queues one asset bundle request per new
/// card ID, then Update polls IsFinishLoading each frame until every queued request has finished or
/// failed. At that point the state becomes LOADED, which is what IsFinishDownload reports before
/// the battle screen is shown.
/// </summary>
public class BattleAssetBundleLoader : SingletonBase<BattleAssetBundleLoader>
{
	/// <summary>
	/// 状態
	/// </summary>
	enum State
	{
		ERROR = -1,
		WAIT = 0,
		LOADING,
		LOADED,
	}

	/// <summary>
	/// Starts at WAIT, the enum's zero value, so IsFinishDownload returns false before any load has
	/// run.
	/// </summary>
	private State currentState;
	/// <summary>
	/// Seconds accumulated toward the next dump of still-pending requests to the log.
	/// </summary>
	private float intervalTime;

	//バトルカード情報
	private Dictionary<ulong, string> cardLoadingList = new Dictionary<ulong, string>();
	private Dictionary<ulong, Texture2D> cardTextureList = new Dictionary<ulong, Texture2D> ();

	public Texture2D GetTexture( ulong cardId )
	{
		// A missing ID is logged and yields null; this also happens for cards whose download
		// failed.
		if (null == cardTextureList || !cardTextureList.ContainsKey (cardId)) {
			DebugEx.LogError ("BattleAssetBundleLoader:Failed to get card texture. card ID:" + cardId);
			return null;
		}
		return cardTextureList[cardId];
	}

	public void SetTexture(ulong cardId, Texture2D texture)
	{
		DebugEx.Log("BattleAssetBundleLoader:SetTexture:" + cardId);
		// Setting an ID again replaces its earlier texture.
		cardTextureList[cardId] = texture;
	}

	/// <summary>
	/// 読み 込み終わったかどうか（Battle画面を表示する前にチェック）
	/// </summary>
	/// <returns><c>true</c>, if finish download was ised, <c>false</c> otherwise.</returns>
	public bool IsFinishDownload()
	{
		// ERROR and LOADED both count as finished.
		if( State.WAIT == currentState || State.LOADING == currentState )
		{
			return false;
		}
		return true;
	}
	/// <summary>
	/// カード画像読み込み
	/// </summary>
	/// <returns>The card image.</returns>
	/// <param name="cardList">Card list.</param>
	public IEnumerator LoadCardImg(IList cardList)
	{
		DebugEx.Log("Start LoadCardImg cardList:" + cardList);
		// While requests are still being queued the state is WAIT, so IsFinishLoading cannot
		// report completion from a half-built pending list.
		currentState = State.WAIT;
		foreach( IDictionary card in cardList )
		{
			string json = Json.Serialize(card);
			DebugEx.Log("card json:" + json);

			// The card ID arrives as a string, and a non-numeric value throws here; the numeric
			// fields below must be boxed longs, as MiniJSON produces for integers.
			ulong cardId = ulong.Parse( (string)card["card_id"] );

			// IDs that are already pending are skipped, which keeps Add below from throwing on a
			// duplicate key.
			if( null != cardLoadingList && cardLoadingList.ContainsKey( cardId ) )
			{
				continue;
			}

			int    cardType = (int)((long)card["type"]);
			string thumb    = (string)card["thumb"];
			int    sizeX    = (int)((long)card["size_x"]);
			int    sizeY    = (int)((long)card["size_y"]);

			string url = CardAssetBundleManager.GetBattleCardImgUrl( cardId, cardType, thumb, "m", sizeX, sizeY, true );
			cardLoadingList.Add( cardId, url );
			// Each request is awaited before the next card is handled, so the requests are issued
			// one after another.
			yield return StartCoroutine( AssetBundleManager.Request(url, 300, 0, string.Empty) );
		}
		DebugEx.Log("LoadCardImg currentState = State.LOADING");
		// Polling in Update starts only from here; an empty or fully skipped list reaches LOADED
		// on the next frame.
		currentState = State.LOADING;
	}

	/// <summary>
	/// カード画像の読み込み終わったか
	/// </summary>
	/// <returns><c>true</c>, if finish card image loading, <c>false</c> otherwise.</returns>
	bool IsFinishLoading()
	{
		if ( State.LOADING != currentState ) {
			return false;
		}

		intervalTime += Time.deltaTime;
		// At 60 frames per second this dumps the pending list about every 300 frames.
		if( 5.0f <= intervalTime )
		{
			foreach (KeyValuePair<ulong, string> loadingItem in cardLoadingList) {
				ulong cardId = loadingItem.Key;
				string uri = loadingItem.Value;
				DebugEx.Log("Loading:" + cardId + ", " + uri);
			}
			intervalTime = 0.0f;
		}

		// Finished IDs are removed after the loop, because changing the dictionary while
		// enumerating it throws.
		List<ulong> removeList = new List<ulong>();

		//読み終わったものはデータを書き出す
		foreach (KeyValuePair<ulong, string> keyvalue in cardLoadingList) {
			ulong cardId = keyvalue.Key;
			string uri = keyvalue.Value;
			
			if (AssetBundleManager.CheckWwwAccessMode (uri) == AssetBundleConst.Status.Finished) {
				AssetBundle ab = AssetBundleManager.GetAssetBundle (uri);
				Texture2D cardTex = ab.mainAsset as Texture2D;
				SetTexture(cardId, cardTex);
				// Unload(false) frees the bundle but keeps the loaded texture usable.
				ab.Unload (false);

				AssetBundleManager.ResetRequest (uri);
				removeList.Add (cardId);
			} else if (AssetBundleManager.CheckWwwAccessMode (uri) != AssetBundleConst.Status.Access) {
				DebugEx.LogError ("failed to load battle card image. url:" + uri + ", mode:" + AssetBundleManager.CheckWwwAccessMode (uri));
				removeList.Add (cardId);
				AssetBundleManager.ResetRequest (uri);
			}
		}
		if( 0 < removeList.Count )
		{
			foreach( ulong cardId in removeList )
			{
				DebugEx.Log("cardLoadingList.Remove:" + cardId);
				cardLoadingList.Remove( cardId );
			}
		}
		return 0 == cardLoadingList.Count;
	}

	void Start ()
	{
	}
	void Update ()
	{
		// Once the state is LOADED, IsFinishLoading returns false, so the state stays LOADED until
		// LoadCardImg runs again.
		if( IsFinishLoading() ){
			currentState = State.LOADED;
		}
	}
}
