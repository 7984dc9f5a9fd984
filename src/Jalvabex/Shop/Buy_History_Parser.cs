/*
 * Builds the purchase-history screen from a JSON resource: Start loads "json/buy_history" through
 * ReadTextData, and Parse deserializes it with MiniJSON and writes its string values into fixed
 * Canvas paths. Parse then clones one m_Record row per history entry, grows the background panel
 * and moves the footer objects to fit the row count. When there is more than one page, it clones
 * m_PageButton into a pager with page numbers and next and previous arrows. All numeric fields
 * arrive as JSON strings and are read with int.Parse.
 */
using UnityEngine;
using System.Collections;
using MiniJSON;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Jalvabex.Shop
{
	public class Buy_History_Parser : MonoBehaviour {

		/// <summary>
		/// Filled by ReadTextData, which appends to it rather than replacing it.
		/// </summary>
		private string m_JsonCode = string.Empty;
		private TextAsset m_TextAsset;

		private int m_PageNum;
		public int m_PageElementNum;

		/// <summary>
		/// Pager layout: at most m_MaxButton numbered buttons, spaced m_ButtonInterval apart in
		/// pivot units, with separate centering offsets for even and odd button counts.
		/// </summary>
		private int m_MaxButton = 5;
		private float m_ButtonInterval = 1.2f;
		private float  m_ButtonCenterEven = 1.1f;
		private float  m_ButtonCenterOdd = 0.5f;

		public GameObject m_Record;
		public GameObject m_PageButton;
		public float m_PivotHeightRate = 4.6f;
		public float m_PivotPosY = 1.0f;
		public float m_InitHeight = 300.0f;
		public float m_Interval = 115.0f;
		public float m_OptionHeight = 20.0f;
		public float m_OptionHeight2 = 40.0f;
		/// <summary>
		/// Footer objects placed below the rows; the first m_Separator entries get the extra
		/// m_OptionHeight2 offset when a pager is shown.
		/// </summary>
		private string[] m_MoveObject = 
			{ 
				"/Canvas/Text/Text_GMT", 
				"/Canvas/Title/Sub/Password",
				"/Canvas/Button/Back",
				"/Canvas/BG/BG_Bottom",
				"/Canvas/Text/Text_Num_Of_Items",
				"/Canvas/Button/Page"
			};
		private int m_Separator = 4;

		void Start(){
			Parse ("json/buy_history");
		}
		void Update(){
		}
		private void ReadTextData(string filepath)
		{
			// Loads from a Resources folder by path without extension.
			TextAsset ms_filedata = Resources.Load (filepath, typeof(TextAsset)) as TextAsset;
			m_JsonCode += ms_filedata.text;
		}
		public void Parse(string url){
			GameObject canvas;

			string filepath = url;
			ReadTextData (filepath);

			// Every field read below is cast to string, so the JSON must hold its values, numbers
			// included, as quoted strings.
			var dict = Json.Deserialize (m_JsonCode) as IDictionary;
			GameObject record = GameObject.Find ("/Canvas/Title/Sub/Record");	
		
			//----------------------------
			// レコード用 初期処理
			//----------------------------
			m_PageNum = int.Parse((string)dict ["All_Page_Count"]);	
			// Page_Count is the number of rows on this page and drives the row loop, the panel
			// height and the footer offsets.
			m_PageElementNum = int.Parse((string)dict ["Page_Count"]);
			int maxPageNum = int.Parse((string)dict ["All_Page_Count"]);
			int nowPageNum = int.Parse ((string)dict ["Current_Page"]);
		
			//----------------------------
			// テキスト変更箇所 設置
			//----------------------------
			GameObject.Find ("/Canvas/Title/Shop/Label").GetComponent<Text> ().text = (string)dict ["Shop"];
			GameObject.Find ("/Canvas/Panel/Panel_Title/Label").GetComponent<Text> ().text = (string)dict ["Purchase_History"];
			GameObject.Find ("/Canvas/Text/Text_Date").GetComponent<Text> ().text = (string)dict ["Current_Month"];
			GameObject.Find ("/Canvas/Text/Text_Crystal_Num").GetComponent<Text> ().text = 
				(string)dict ["Point"] + " " + (string)dict ["Unit"];
			GameObject.Find ("/Canvas/Text/Text_Earn_More_Crystals").GetComponent<Text> ().text =
				(string)dict ["Details"] + "\n(" + 
				(string)dict ["Purchased"] + " " + (string)dict ["Record_point"] + " / " + 
				(string)dict ["Purchased"] + " " + (string)dict ["Free_point"] +")";
			GameObject.Find ("/Canvas/Text/Text_GMT").GetComponent<Text> ().text = (string)dict ["Notice_GMT"];

			//----------------------------
			// ボタンの有効／無効切り替え
			//----------------------------
			if( (string)dict ["Next_Date"] == string.Empty ){
				// An empty Next_Date hides the left pager arrow, and an empty Prev_Date hides the
				// right one.
				GameObject.Find ("Button/Pager_Left").SetActive (false);
			}
			if( (string)dict ["Prev_Date"] == string.Empty ){
				GameObject.Find ("Button/Pager_Right").SetActive (false);
			}

			//----------------------------
			// Jsonファイルの読み込み
			//----------------------------
			IList pagedata = (IList)dict["histories"];


		//----------------------------
		// レコードの表示
		//----------------------------
		if( m_PageElementNum <= 0 ){
			// With no rows, the item count and pager are hidden, and Parse returns before the
			// panel resize, the pager build and the password texts.
			GameObject.Find ("/Canvas/Text/Text_Num_Of_Items").SetActive (false);
			GameObject.Find ("/Canvas/Button/Page").SetActive (false);
			return;
		}
		for (int i = 0; i < m_PageElementNum; i++) {
			
			// クローンの作成
			GameObject obj = Instantiate (m_Record) as GameObject;
			RectTransform rt = obj.GetComponent<RectTransform> ();
			// Each row is anchored at (0,0) and offset only through its pivot: with the defaults
			// 1.0 and 4.6, rows 0, 1 and 2 get pivot y 1.0, 5.6 and 10.2, which stacks them
			// downward.
			rt.pivot = new Vector2 (rt.pivot.x, m_PivotPosY + (m_PivotHeightRate * i));
			obj.transform.parent = record.transform;
			rt.anchoredPosition = new Vector2 (0, 0);
				
			// Requires histories to hold at least Page_Count entries.
			IDictionary pagedataRecord = (IDictionary)pagedata [i];
			obj.transform.FindChild ("Text_Title").GetComponent<Text> ().text = (string)pagedataRecord ["Order_Date"];
			obj.transform.FindChild ("Text_Added").GetComponent<Text> ().text = (string)dict ["Added"];
			obj.transform.FindChild ("Text_Purchased_Added").GetComponent<Text> ().text = (string)dict ["Purchased"];
			obj.transform.FindChild ("Text_Purchased_Added_Value").GetComponent<Text> ().text = (string)pagedataRecord ["Order_Add_Record_Point"];
			obj.transform.FindChild ("Text_Earned_Added").GetComponent<Text> ().text = (string)dict ["Earned"];
			obj.transform.FindChild ("Text_Earned_Added_Value").GetComponent<Text> ().text = (string)pagedataRecord ["Order_Add_Free_Point"];
				
			obj.transform.FindChild ("Text_Current_Amount").GetComponent<Text> ().text = (string)dict ["Current_Amount"];
			obj.transform.FindChild ("Text_Purchased_Current").GetComponent<Text> ().text = (string)dict ["Purchased"];
			obj.transform.FindChild ("Text_Purchased_Current_Value").GetComponent<Text> ().text = (string)pagedataRecord ["Order_Record_Point"];
			obj.transform.FindChild ("Text_Earned_Current").GetComponent<Text> ().text = (string)dict ["Earned"];
			obj.transform.FindChild ("Text_Earned_Current_Value").GetComponent<Text> ().text = (string)pagedataRecord ["Order_Record_Free_Point"];

			// Only the last row shows End_Bar and fills in the item-count text.
			if ( i + 1 == m_PageElementNum ) {
				obj.transform.FindChild ("End_Bar").gameObject.SetActive (true);
				GameObject.Find ("/Canvas/Text/Text_Num_Of_Items").GetComponent<Text> ().text = (string)dict ["Number_Of_Items"];
			}
		}
			
		//----------------------------
		// 戻るボタンの表示
		//----------------------------
		canvas = GameObject.Find("/Canvas/Panel/Panel");

		Vector2 buttonPosition;

		Vector2 backgroundArea = canvas.GetComponent<RectTransform>().sizeDelta;
		// Height = rows * m_Interval + m_InitHeight + m_OptionHeight; 3 rows with the defaults
		// give 3*115+300+20 = 665, or 705 when more than one page adds m_OptionHeight2.
		canvas.GetComponent<RectTransform>().sizeDelta = new Vector2( backgroundArea.x , (m_PageElementNum) * m_Interval + m_InitHeight + m_OptionHeight );
		if( maxPageNum > 1 ){
			canvas.GetComponent<RectTransform>().sizeDelta = new Vector2( backgroundArea.x , (m_PageElementNum) * m_Interval + m_InitHeight + m_OptionHeight + m_OptionHeight2 );
		}

		for( int i=0; i<m_MoveObject.Length; i++ ){

			canvas = GameObject.Find(m_MoveObject[i]);

			buttonPosition = canvas.GetComponent<RectTransform> ().anchoredPosition;
			// With 3 rows and several pages, the first four paths move to y = -345-20-40 = -405,
			// while the item count and pager sit at -365; with one page, all of them go to -365.
			if (i < m_Separator && maxPageNum > 1 ) {
				canvas.GetComponent<RectTransform>().anchoredPosition = new Vector2 ( buttonPosition.x, m_PageElementNum * -m_Interval - m_OptionHeight - m_OptionHeight2 );
			}
			else {
				canvas.GetComponent<RectTransform>().anchoredPosition = new Vector2 ( buttonPosition.x, m_PageElementNum * -m_Interval - m_OptionHeight );
			}
		}
			
		//----------------------------
		// ページ遷移ボタンの表示
		//----------------------------
		if( maxPageNum == 1 ){
			GameObject.Find("/Canvas/Button/Page").SetActive(false);
		}else{
			// One arrow plus one button per page, capped at 6; a middle page adds the second
			// arrow. For example, 3 pages with current page 2 give 4, then 5.
			int buttonNum = maxPageNum + 1;
			if( buttonNum > m_MaxButton + 1 ){
				buttonNum = m_MaxButton + 1;
			}
			//最初のページでもなく、最後のページでもないなら
			if( nowPageNum != 1 && nowPageNum != maxPageNum){
				buttonNum ++;
			}

			GameObject original = GameObject.Find ("/Canvas/Button/Page/Page_Original");

			for (int i = 0; i < buttonNum; i++) {
				
				// クローンの作成
				canvas = Instantiate (m_PageButton) as GameObject;
				RectTransform rt = canvas.GetComponent<RectTransform> ();

				// buttonNum / 2 is integer division. For 5 buttons, pivot x runs -1.9, -0.7, 0.5,
				// 1.7, 2.9, and since a larger pivot x shifts a button left, index 0 is the
				// rightmost.
				if (buttonNum % 2 == 0) {
					rt.pivot = new Vector2 (m_ButtonCenterEven - ( m_ButtonInterval * (buttonNum / 2) ) + (i * m_ButtonInterval), rt.pivot.y);
				} else {
					rt.pivot = new Vector2 (m_ButtonCenterOdd - ( m_ButtonInterval * (buttonNum / 2) ) + (i * m_ButtonInterval), rt.pivot.y);
				}
				
				//「次」「前」の表示
				if (i == 0 && nowPageNum != maxPageNum) {
					canvas.GetComponentInChildren<Text> ().text = "≫";
					canvas.GetComponent<AlternativeAddListener> ().SetUrl ( string.Empty );
				} else if (i == buttonNum - 1 && nowPageNum != 1) {
					canvas.GetComponentInChildren<Text> ().text = "≪";
				} else {
					canvas.GetComponentInChildren<Text> ().text = ( buttonNum - i - ( nowPageNum != 1 ? 1 : 0 ) ).ToString();
				}
				record = GameObject.Find ("/Canvas/Button/Page");
				canvas.transform.parent = record.transform;
				rt.anchoredPosition = new Vector2 (0, 0);
				rt.FindChild ("Label").GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 0);
			}
				
			// The template button under Page is removed once the clones exist.
			Destroy (original);
		}
		
		GameObject.Find ("Sub/Password/Text_Register_Password").GetComponent<Text>().text = (string)dict["Register_Password"];
		GameObject.Find ("Sub/Password/Text_Info1").GetComponent<Text>().text = (string)dict["Info_Create_Password1"];
		GameObject.Find ("Sub/Password/Text_Info2").GetComponent<Text>().text = (string)dict["Info_Create_Password2"];

		// Any Has_Password value other than "0" counts as a created password.
		bool extended = ((string)dict ["Has_Password"] == "0" ? false : true);
			
		if ( extended == true )
		{
			GameObject.Find ("Sub/Password/Text_Create_Password").GetComponent<Text>().text = (string)dict["Password_Txt_Created"];
		}
		else
		{
			GameObject.Find ("Sub/Password/Text_Create_Password").GetComponent<Text>().text = (string)dict["Password_Txt_Not_Created"];
		}
		GameObject.Find ("Sub/Password/Password_Register/Label").GetComponent<Text>().text = (string)dict["Register_Button_Label"];
		}
	}
}
