/*
 * Runs the card sell screen: it restores the saved type, attribute filter and sort codes, requests
 * the matching card list, and fills the list view when the response arrives. Start reads or writes
 * the saved codes and calls getCardList, which registers a request under the key cardsell and sets
 * isAccess; Update then polls that key each frame and builds the rows. Type and filter taps save
 * new codes and request again, while the two wrap toggles swap the list for the filter or sort
 * window. Each card's thumbnail is downloaded as an asset bundle by its own coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

using Jalvabex.Core;
using Jalvabex.AssetBundles;

namespace Jalvabex.Card
{
		/// <summary>
		/// 売却画面
		/// </summary>
		public class CardSell : MonoBehaviour
		{
				/**
				 * @brief type GameObject
				 */
				[Header("タイプタブGameObject")]
				public GameObject GameObjectTypeTab;
				/**
				 * @brief filter GameObject
				 */
				[Header("カード絞込GameObject")]
				public GameObject GameObjectFilterWrap;
				/**
				 * @brief filter GameObject
				 */
				[Header("カード絞込リストGameObject")]
				public GameObject GameObjectFilterWindow;
				/**
				 * @brief sort GameObject
				 */
				[Header("カードソートGameObject")]
				public GameObject GameObjectSortWrap;
				/**
				 * @brief sort GameObject
				 */
				[Header("カードソートリストGameObject")]
				public GameObject GameObjectSortWindow;

				/// <summary>
				/// True while a cardsell request is pending; Update polls the network only then.
				/// </summary>
				private bool isAccess;
				/// <summary>
				/// Stays true from Start until the first response ends in success, error or
				/// timeout, and makes tapFilter and tapType ignore taps until then; nothing sets it
				/// true again.
				/// </summary>
				private bool isInitialize;
				private int typeCode;
				private int sortCode;
				private int filterCode;

				public Dictionary<string,object> responseData;
				public IDictionary responseDataI;
				public RectTransform rectCanvas;
				/**
				 * 一時的に一覧を出すスクロールビューを移動   
				 */
				public GameObject canvas;

				/// <summary>
				/// データ保存の区切り文字
				/// </summary>
				private string dataDelimiter = ",";

		
				// Use this for initialization
				void Awake () {
						// Rows are parented to this object, and it is hidden while a filter or
						// sort window is open.
						canvas = GameObject.Find ("CardListSmallContent");
				}
		
				// Use this for initialization
				void Start ()
				{
						typeCode = 1;
						filterCode = 1;
						sortCode = 7;
						isInitialize = true;
					
					// データ取り出し
					string saveString =SystemData.GetCardSellList();
					string[] saveData = null;
					
					// The saved format is "type,filter,sort", e.g. "3,1,7"; a non-empty string
					// that does not split into exactly three parts is neither used nor
					// overwritten.
					if (saveString != string.Empty) {
                saveData = saveString.Split(new string[] { dataDelimiter }, StringSplitOptions.None);
					
							if (saveData.Length == 3) {
									Debug.Log("セーブデータ使用");
									
									try {
										
											// Parsing stops at the first bad part, so for "2,x,7"
											// typeCode becomes 2 while filterCode and sortCode
											// keep their defaults 1 and 7, and the catch saves
											// "2,1,7".
											typeCode = int.Parse(saveData[0]);
											filterCode = int.Parse(saveData[1]);
											sortCode = int.Parse(saveData[2]);
										
											Debug.Log("GameObjectTypeTab num:" + GameObjectTypeTab.transform.childCount);

											//タイプタブがONならチェックをONに
											for (int i = 0; i < GameObjectTypeTab.transform.childCount; i++) {
													// Only type codes 3 and 2 switch on a tab, children
													// 1 and 2 respectively; any other code leaves every
													// toggle as it is.
													if ( (typeCode == 3 && i == 1 )
													  || (typeCode == 2 && i == 2 )) {
															GameObjectTypeTab.transform.GetChild(i).GetComponent<Toggle>().isOn=true;
													}
											}							


									} catch (Exception) {
											//型が合わなければデータ保存
											SystemData.SetCardSellList(
													typeCode +	dataDelimiter+
													filterCode	+ dataDelimiter +
													sortCode
											);
									}							
					
					
							}
					} else {
							/**
							 * データ保存
							 */
							SystemData.SetCardSellList(
									typeCode +	dataDelimiter+
									filterCode	+ dataDelimiter +
									sortCode
							);
					Debug.Log("セーブデータ保存");
					}
					getCardList();
				
				}

		
				// Update is called once per frame
				void Update ()
				{

			

						if (isAccess) {
								//通信完了確認
								if (NetworkManager.IsWwwFinished ("cardsell")) {
							try {
									Debug.Log("NetworkManager.IsWwwFinished");
										responseData =(Dictionary<string,object>	) NetworkManager.GetWwwJsonObject ("cardsell");
										// The request is reset before the null check, so the
										// cardsell key is freed even when the response is
										// rejected.
										isAccess = false;
										NetworkManager.ResetRequest ("cardsell");

										if (responseData == null || !(responseData is Dictionary<string,object>)) {
												throw new NetworkException ("Nothing responseData");
										}
						

										Debug.Log ("Child num:" + canvas.transform.childCount);
										/*
										 * 子要素を一度削除
										 */
										for (int i = 0; i < canvas.transform.childCount; i++) {
												Destroy (canvas.transform.GetChild (i).gameObject);
					
										}
					
					
					
										// Keys route the data: player goes to setPlayer, card_list
										// to one setCardData call per element, and any other
										// dictionary value produces one row per inner key,
										// labelled with that key.
										foreach (KeyValuePair<string,object> childData in responseData) {
												if (childData.Value != null) {
							
														if (childData.Key.Equals ("player")) {
								//playerデータ
								setPlayer (childData.Value);
							} else if (childData.Key.Equals ("card_list")) {
								//カードリスト
								if (childData.Value is List<object>) {

									((List<object>)childData.Value).ForEach (setCardData);

								}

							} else if (childData.Value is Dictionary<string,object>) {
								foreach (KeyValuePair<string,object> sellDataValue in (Dictionary<string,object>)childData.Value) {
									
									
									if (sellDataValue.Value != null) {
										Debug.Log (childData.Key + ":" + sellDataValue.Key + ":" + sellDataValue.Value.GetType ());
									}
									
									
									GameObject cardListParts2 = Instantiate (Resources.Load ("Prefab/Card/Card/CardListSmall")) as GameObject;
									cardListParts2.transform.SetParent (canvas.transform);
									cardListParts2.transform.localScale= new Vector3(1f,1f,1f);
									Text debugText2 = cardListParts2.transform.Find ("SortTargetNum").GetComponent<Text> ();
									debugText2.text = sellDataValue.Key;
									
									
														}
													}
												}
								
								
								
										}
					
								} catch (NetworkException ne) {
										Debug.Log ("NetworkException:" + ne.Message);
								}
										isInitialize = false;

								} else if (NetworkManager.CheckWwwAccessMode ("cardsell") == NetworkManager.Status.Error) {
										Debug.LogError ("Failed to download asset bundle file list.");
										isAccess = false;
										isInitialize = false;
										NetworkManager.ResetRequest ("cardsell");
								} else if (NetworkManager.CheckWwwAccessMode ("cardsell") == NetworkManager.Status.TimeOut) {
										Debug.LogError ("Connection timeout occurred while downloading asset bundle file list.");
										isAccess = false;
										isInitialize = false;
										NetworkManager.ResetRequest ("cardsell");
								} else if (NetworkManager.CheckWwwAccessMode ("cardsell") == NetworkManager.Status.Access) {
										Debug.Log ("Connecting...");
								}
						}

				}

				/// <summary>
				/// Gets the card list.
				/// </summary>
				public void getCardList () {
						// The three codes are appended as query values; type 1, filter 1 and sort
						// 7 give "...&type=1&attribute=1&sort=7".
						string apipath = "api/unity?act1=/card/multiple_selling/list&act2=/unity/card_list";
						apipath +=
								"&type=" + typeCode
								+ "&attribute=" + filterCode
								+ "&sort=" + sortCode; 
				
						Debug.Log (NetworkManager.GetUri (apipath));
						// The request is registered under cardsell, the key Update polls once
						// isAccess is set below.
						NetworkManager.RequestHttp ("cardsell", NetworkManager.GetUri (apipath), null, 60);
               
						isAccess = true;

				}


		/**
		 *　ソートトグルタップ時のメソッド 
		 * */
		public void tapSort(int type){
			// Only logs the tapped value; sortCode is not changed.
			Debug.Log ("tapSort:"+type);
		}

		/**
		 *　アトリビュートタップ時のメソッド 
		 * */
		public void tapFilter(int type){
			Debug.Log ("tapFilter:"+type);
			//　同じときは何もしない
			//　スクロールビュー表示中も何もしない
			if(filterCode == type || isInitialize){
				return;
			}
	
			// Both windows close and both wrap toggles are switched off before the new code is
			// saved and fetched, so the list view is visible when rows arrive.
			windowReset();

			GameObjectFilterWrap.GetComponent<Toggle>().isOn=false;
			GameObjectSortWrap.GetComponent<Toggle>().isOn=false;

			filterCode = type;
			
		
			/**
			 * データ保存
			 */
			SystemData.SetCardSellList(
				typeCode +	dataDelimiter+
				filterCode	+ dataDelimiter +
				sortCode
			);

			getCardList();
		
			
		
		}

		/**
		 *　タイプタップ時のメソッド 
		 * */
		public void tapType(int type){
			Debug.Log ("tapType:"+type);
			// Same guard as tapFilter; the new type is then saved together with the current filter
			// and sort codes and the list is requested again.
			if(typeCode == type || isInitialize){
				return;
			}
			windowReset();

			GameObjectFilterWrap.GetComponent<Toggle>().isOn=false;
			GameObjectSortWrap.GetComponent<Toggle>().isOn=false;

			typeCode = type;
			
			/**
			 * データ保存
			 */
			SystemData.SetCardSellList(
				typeCode+ dataDelimiter+
				filterCode + dataDelimiter+
				sortCode
			);

			getCardList();
		}

		/**
		 * カード絞込みトグルタップ inspector設定用
		 * */
		public void SetToggleFilterList(){
			// Turning the filter toggle on shows only the filter window and hides the sort window
			// and the list; turning it off brings the list back.
			Toggle toggleWrap = GameObjectFilterWrap.GetComponent<Toggle>();
			/**　スクロールビュー表示中にタップしてももどすだけ
			 * */
			if (toggleWrap.isOn ) {
				Debug.Log ("Toggle on");
				GameObjectFilterWindow.SetActive(true);
				GameObjectSortWindow.SetActive(false);
				
				canvas.SetActive(false);
	
			} else {
				windowReset();
			}
		}

		/**
		 * カードソートトグルタップ inspector設定用
		 * */
		public void SetToggleSortList(){
			Toggle toggleWrap = GameObjectSortWrap.GetComponent<Toggle>();
			/**　スクロールビュー表示中にタップしてももどすだけ
			 * */
			if (toggleWrap.isOn ) {
				Debug.Log ("Toggle on");
				GameObjectSortWindow.SetActive(true);
				GameObjectFilterWindow.SetActive(false);
				
				canvas.SetActive(false);
				
			} else {
				windowReset();
			}
		}

		/// <summary>
		/// Hides both windows and shows the list; used when a wrap toggle turns off and before each
		/// new request.
		/// </summary>
		private void windowReset () {
			GameObjectSortWindow.SetActive(false);
			GameObjectFilterWindow.SetActive(false);
			
			canvas.SetActive(true);
		}
		
		private void setPlayer (object playerData) {
			if(playerData is Dictionary<string,object>) {
				
				
			}
		}
		
		/// <summary>
		/// Expects a dictionary with name, level, thumb and serial entries; each call adds one row
		/// showing the name and level and starts a download of its thumbnail.
		/// </summary>
		private void setCardData (object cardData) {
			Debug.Log (cardData.GetType ());

			GameObject cardListParts = Instantiate (Resources.Load ("Prefab/Card/Card/CardListSmall")) as GameObject;

			cardListParts.transform.SetParent (canvas.transform);
			cardListParts.transform.localScale= new Vector3(1f,1f,1f);
			Text debugText = cardListParts.transform.Find ("SortTargetNum").GetComponent<Text> ();
			debugText.text = ((Dictionary<string,object>)cardData) ["name"].ToString ();
			Text debugLV = cardListParts.transform.Find ("Level/Num").GetComponent<Text> ();
			debugLV.text = ((Dictionary<string,object>)cardData) ["level"].ToString ();

			Image imgCard = cardListParts.transform.Find ("Card").GetComponent<Image> ();
			
			// A thumb of "c01" gives the path "img/c01_m.png", which AssetBundleManager turns into
			// a file name and then into a full URL under BaseUrl.
			string path = "img/" + ((Dictionary<string, object>)cardData)["thumb"].ToString () + "_m.png";
							string filename = AssetBundleManager.GetFilenameByUrl (path);
							string uri = AssetBundleManager.BaseUrl + AssetBundleManager.GetPathByFilename (filename);
			
									StartCoroutine (getAssetBundle (((Dictionary<string, object>)cardData) ["serial"].ToString (), uri, imgCard));
			
		}
		
		// カードの画像をDL
		private IEnumerator getAssetBundle (string serial, string url, Image img) {
				
				// The request runs as its own coroutine while this one waits a frame at a time
				// until the status leaves Access.
				StartCoroutine (AssetBundleManager.Request (serial, url));
				while (AssetBundleManager.GetStatus (serial) == AssetBundleManager.Status.Access) {
						yield return null;
				}
				if (AssetBundleManager.GetStatus (serial) == AssetBundleManager.Status.Finished) {
						UnityEngine.AssetBundle ab = AssetBundleManager.GetAssetBundle (serial);

						Texture2D tex = ab.mainAsset as Texture2D;
						Sprite sr = Sprite.Create(tex,new Rect(0,0,tex.width,tex.height),Vector2.zero);
						img.sprite = sr;
					
						Debug.Log ("画像DL完了!!!!:" + url + "");
			
				} else {
						Debug.LogWarning ("Failed to download. " + url + " mode:" + AssetBundleManager.GetStatus (url) + "");
			
				}
				// The bundle is released by serial on both success and failure, after any sprite
				// has been built from it.
				AssetBundleManager.Release (serial);
		
		}



		}
}
