/*
 * Builds a purchase history screen from a JSON resource loaded at Start. The text is read into
 * m_JsonCode, deserialized with MiniJSON, and its strings are written into fixed Canvas paths
 * found with GameObject.Find. Parse then clones one m_Record per history entry under the Record
 * title, and resizes the panel and moves the footer objects to fit that count. When there is more
 * than one page it also clones m_PageButton into a pager row. Records and buttons are placed by
 * shifting their pivots while anchoredPosition stays at zero.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using MiniJSON;

namespace JALVABEX.Shop
{
	public class Buy_History_Parser : MonoBehaviour
	{
		TextAsset m_TextAsset;
		
		/// <summary>
		/// Starts empty, so the first append in ReadTextData leaves exactly the loaded resource
		/// text here.
		/// </summary>
		string m_JsonCode = string.Empty;
		
		int m_PageNum;
		/// <summary>
		/// Parse overwrites this with Page_Count, replacing any Inspector value; it sets how many
		/// records are cloned and scales every height and offset below.
		/// </summary>
		public int m_PageElementNum;
		
		public GameObject m_Record;
		public GameObject m_PageButton;
		
		/// <summary>
		/// Pager layout uses at most m_MaxButton + 1 base buttons, spaced 1.2 pivot units apart,
		/// with separate start centres for even and odd button counts.
		/// </summary>
		int m_MaxButton = 5;
		float m_ButtonInterval = 1.2f;
		float m_ButtonCenterEven = 1.1f;
		float m_ButtonCenterOdd = 0.5f;

		/// <summary>
		/// Record i gets pivot y = m_PivotPosY + m_PivotHeightRate * i, so with anchoredPosition at
		/// zero each record sits 4.6 of its own heights below the previous one.
		/// </summary>
		public float m_PivotHeightRate = 4.6f;
		public float m_PivotPosY = 1.0f;
		/// <summary>
		/// Panel height is count * m_Interval + m_InitHeight + m_OptionHeight, plus m_OptionHeight2
		/// when there are several pages; for 3 records that is 665, or 705.
		/// </summary>
		public float m_InitHeight = 300f;
		public float m_Interval = 115f;
		
		public float m_OptionHeight = 20f;
		public float m_OptionHeight2 = 40f;
		
		/// <summary>
		/// The first m_Separator (4) of these also drop by m_OptionHeight2 when a pager exists; the
		/// last two do not.
		/// </summary>
		string[] m_MoveObject = { "/Canvas/Text/Text_GMT", "/Canvas/Title/Sub/Password", "/Canvas/Button/Back", "/Canvas/BG/BG_Bottom", "/Canvas/Text/Text_Num_Of_Items", "/Canvas/Button/Page" };
		int m_Separator = 4;

		void Start()
		{
			// Resources.Load takes this as a path without extension under a Resources folder.
			Parse("json/buy_history");
		}


		// Update is called once per frame
		void Update()
		{

		}

		void ReadTextData(string filepath)
		{
			// Resources.Load returns null for a missing asset, and reading .text on the next line
			// then throws.
			TextAsset m_TextAsset = (TextAsset)Resources.Load(filepath, typeof(TextAsset));
			
			m_JsonCode += m_TextAsset.text;
		}

		public void Parse(string url)
		{
			string filepath = url;

			ReadTextData(filepath);
			
			GameObject resource;
			

			//deserialize
			IDictionary data = (IDictionary)Json.Deserialize(m_JsonCode);
			
			GameObject base_title = GameObject.Find("/Canvas/Title/Sub/Record");
			
			// These counts must be JSON strings holding integers, because they are cast to string
			// before int.Parse.
			m_PageNum = int.Parse((string)data["All_Page_Count"]);
			m_PageElementNum = int.Parse((string)data["Page_Count"]);
			
			int page = int.Parse((string)data["All_Page_Count"]);
			// Current_Page is 1-based; the values 1 and page mark the ends that suppress the ≪ and
			// ≫ buttons below.
			int current = int.Parse((string)data["Current_Page"]);
			
			//Shop
			GameObject.Find ("/Canvas/Title/Shop/Label").GetComponent<Text>().text = (string)data["Shop"];
			GameObject.Find ("/Canvas/Panel/Panel_Title/Label").GetComponent<Text>().text = (string)data["Purchase_History"];
			
			GameObject.Find ("/Canvas/Text/Text_Date").GetComponent<Text>().text = (string)data["Current_Month"];
			
			GameObject.Find ("/Canvas/Text/Text_Crystal_Num").GetComponent<Text>().text = (string)data["Point"] + " " + (string)data["Unit"];
			
			GameObject.Find ("/Canvas/Text/Text_Earn_More_Crystals").GetComponent<Text>().text = (string)data["Details"] + "\n(" + (string)data["Purchased"] + " " + (string)data["Record_point"] + " / " + (string)data["Purchased"] + " " + (string)data["Free_point"] + ")";
			
			GameObject.Find ("/Canvas/Text/Text_GMT").GetComponent<Text>().text = (string)data["Notice_GMT"];
			
			// もっと見るボタンの表示を非表示にする処理
			if( (data["Next_Date"] as string) == string.Empty )
			{
				// "as string" yields null for a missing or non-string value, and null does not
				// equal string.Empty, so only an explicit empty string hides an arrow.
				GameObject.Find("Button/Pager_Left").SetActive(false);
			}
			if( (data["Prev_Date"] as string) == string.Empty )
			{
				GameObject.Find("Button/Pager_Right").SetActive(false);
			}
			
			// histories must hold at least Page_Count entries, since the loop indexes it up to
			// m_PageElementNum - 1.
			IList m_IList = (IList)data["histories"];
			
			// With no records the count text and pager are hidden and Parse returns, leaving the
			// panel size, footer positions and password texts untouched.
			if(m_PageElementNum <= 0)
			{
				GameObject.Find("/Canvas/Text/Text_Num_Of_Items").SetActive(false);
				GameObject.Find("/Canvas/Button/Page").SetActive(false);
				return;
			}
			
			for(int i = 0; i < m_PageElementNum; i++)
			{
				resource = (GameObject)Instantiate(m_Record);
				RectTransform rect = resource.GetComponent<RectTransform>();
				rect.pivot = new Vector2(rect.pivot.x, m_PivotPosY + (m_PivotHeightRate * i));
				// The clone is parented first so that the zero anchoredPosition set next is
				// measured from the Record title.
				resource.transform.parent = base_title.transform;
				
				rect.anchoredPosition = new Vector2(0, 0);
				
				IDictionary root = (IDictionary)m_IList[i];
				
				// Each record mixes per-entry values from root with shared captions from the
				// top-level data, such as Added and Purchased.
				resource.transform.FindChild("Text_Title").GetComponent<Text>().text			= (string)root["Order_Date"];
				
				//Added
				resource.transform.FindChild("Text_Added").GetComponent<Text>().text			= (string)data["Added"];
				//Purchased
				resource.transform.FindChild("Text_Purchased_Added").GetComponent<Text>().text	= (string)data["Purchased"];
				//Value
				resource.transform.FindChild("Text_Purchased_Added_Value").GetComponent<Text>().text = (string)root["Order_Add_Record_Point"];
				
				//Earned
				resource.transform.FindChild("Text_Earned_Added").GetComponent<Text>().text			= (string)data["Earned"];
				//Value
				resource.transform.FindChild("Text_Earned_Added_Value").GetComponent<Text>().text = (string)root["Order_Add_Free_Point"];
				
				
				//Current
				resource.transform.FindChild("Text_Current_Amount").GetComponent<Text>().text	= (string)data["Current_Amount"];

				//Purchased
				resource.transform.FindChild("Text_Purchased_Current").GetComponent<Text>().text	= (string)data["Purchased"];
				//Value
				resource.transform.FindChild("Text_Purchased_Current_Value").GetComponent<Text>().text = (string)root["Order_Record_Point"];
				
				//Earned
				resource.transform.FindChild("Text_Earned_Current").GetComponent<Text>().text			= (string)data["Earned"];
				//Value
				resource.transform.FindChild("Text_Earned_Current_Value").GetComponent<Text>().text = (string)root["Order_Record_Free_Point"];
				
				// Only the last record shows its End_Bar, and the item-count text is filled only
				// here, so it stays unset when there are no records.
				if(i + 1 == m_PageElementNum)
				{
					resource.transform.FindChild("End_Bar").gameObject.SetActive(true);
					GameObject.Find ("/Canvas/Text/Text_Num_Of_Items").GetComponent<Text>().text = (string)data["Number_Of_Items"];
				}
			}
			
			// Panel
			resource = GameObject.Find("/Canvas/Panel/Panel");
			Vector2 rt_size = resource.GetComponent<RectTransform>().sizeDelta;
			// This sizes the panel for a single page first; the next block overrides it when there
			// are more pages.
			resource.GetComponent<RectTransform>().sizeDelta = new Vector2(rt_size.x, (m_PageElementNum * m_Interval) + m_InitHeight + m_OptionHeight);
			
			
			if(page > 1)
			{
				resource.GetComponent<RectTransform>().sizeDelta = new Vector2(rt_size.x, (m_PageElementNum * m_Interval) + m_InitHeight + m_OptionHeight + m_OptionHeight2);
			}
			
			for(int i= 0; i < m_MoveObject.Length; i++)
			{
				resource = GameObject.Find(m_MoveObject[i]);
				// rt_size now holds a position; its x is kept and its y is replaced.
				rt_size = resource.GetComponent<RectTransform>().anchoredPosition;
				
				// With 3 records and several pages, the first four objects go to y -405 and the
				// last two to -365.
				if(i < m_Separator && page > 1)
				{
					resource.GetComponent<RectTransform>().anchoredPosition = new Vector2(rt_size.x, (m_PageElementNum * -m_Interval) - m_OptionHeight - m_OptionHeight2);
				}
				else
				{
					resource.GetComponent<RectTransform>().anchoredPosition = new Vector2(rt_size.x, (m_PageElementNum * -m_Interval) - m_OptionHeight);
				}
			}

			#region Page Button

			// ページ数が１ならば表示しない
			if(page == 1)
			{
				GameObject.Find("/Canvas/Button/Page").SetActive(false);
			}
			else
			{
				// Reserves one slot more than the page count for ≫, capped at 6, and a middle
				// current page adds one for ≪; on page 2 of 3, length 5 gives ≫ 3 2 1 ≪.
				int length = page + 1;
				if(length > (m_MaxButton + 1))
				{
					length = m_MaxButton + 1;
				}
				
				if(current != 1 && current != page)
				{
					length++;
				}
				
				GameObject orijinal = GameObject.Find("/Canvas/Button/Page/Page_Original");
				RectTransform page_rt;

				for(int i = 0; i < length; i++)
				{
					resource = (GameObject)Instantiate(m_PageButton);
					page_rt = resource.GetComponent<RectTransform>();
					// Pivot x centres the row: length 4 gives -1.3, -0.1, 1.1 and 2.3, and length
					// 5 runs from -1.9 to 2.9 in steps of 1.2.
					if(length % 2 == 0)
					{
						page_rt.pivot = new Vector2(m_ButtonCenterEven - (m_ButtonInterval * (length / 2)) + (i * m_ButtonInterval), page_rt.pivot.y);
					}
					else
					{
						page_rt.pivot = new Vector2(m_ButtonCenterOdd - (m_ButtonInterval * (length / 2)) + (i * m_ButtonInterval), page_rt.pivot.y);
					}
					
					// Index 0 becomes ≫ except on the last page, and its URL is cleared through
					// AlternativeAddListener.
					if( i == 0 && current != page)
					{
						resource.GetComponentInChildren<Text>().text = "≫";
						resource.GetComponent<AlternativeAddListener>().SetUrl(string.Empty);
					}
					else if(i == length - 1 && current != 1)
					{
						resource.GetComponentInChildren<Text>().text = "≪";
					}
					else
					{
						// Numbers count down from the left and skip the ≪ slot when it is present;
						// on page 1 of 3, length 4 gives ≫ 3 2 1.
						resource.GetComponentInChildren<Text>().text = (length - i - (current != 1 ? 1 : 0)).ToString();
					}
					
					resource.transform.parent = GameObject.Find("/Canvas/Button/Page").transform;
					page_rt.anchoredPosition = new Vector2(0, 0);
					
					resource.transform.FindChild("Label").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
				}

				// The scene's template button is removed once the clones exist; Destroy takes
				// effect at the end of the frame.
				Destroy(orijinal);
			}
			#endregion
			
			
			GameObject.Find ("Sub/Password/Text_Register_Password").GetComponent<Text>().text = (string)data["Register_Password"];
			
			GameObject.Find ("Sub/Password/Text_Info1").GetComponent<Text>().text = (string)data["Info_Create_Password1"];
			
			GameObject.Find ("Sub/Password/Text_Info2").GetComponent<Text>().text = (string)data["Info_Create_Password2"];
			
			// パスワードのを作成したかチェック
			bool hasPassword = ((string)data["Has_Password"] == "0" ? false : true);			
			// Only the exact string "0" means no password; any other string counts as created.
			if( hasPassword )
			{
				GameObject.Find ("Sub/Password/Text_Create_Password").GetComponent<Text>().text = (string)data["Password_Txt_Created"];
			}
			else
			{
				GameObject.Find ("Sub/Password/Text_Create_Password").GetComponent<Text>().text = (string)data["Password_Txt_Not_Created"];
			}
			
			// Register_Password Register_Button_Label
			GameObject.Find ("Sub/Password/Password_Register/Label").GetComponent<Text>().text = (string)data["Register_Button_Label"];
		}
	}
}
