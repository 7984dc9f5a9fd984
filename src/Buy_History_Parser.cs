/**
 * @file    Buy_History_Parser.cs
 * @describe   購入履歴JSONデータ解析＆該当ボタン押下時画面表示切り替えを行うクラス
 */

using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;


/// <summary>
/// Loads purchase-history JSON from a Resources text asset and builds the history screen from it.
/// Parse fills the header texts and spawns one record prefab per history entry. It then resizes the
/// panel, moves the footer objects below the records, builds the page buttons and fills the
/// password menu texts. Start calls Parse once.
/// </summary>
public class Buy_History_Parser: MonoBehaviour {

    TextAsset m_TextAsset;          // テキスト
    /// <summary>
    /// Holds the JSON text that Parse deserializes. ReadTextData appends to it instead of replacing
    /// it.
    /// </summary>
    string m_JsonCode = string.Empty;
    private int m_PageNum;
    /// <summary>
    /// Public, but Parse overwrites it from "Page_Count". It is the number of records spawned and
    /// drives every height and offset calculation.
    /// </summary>
    public int m_PageElementNum;
    public GameObject m_Record;
    public GameObject m_PageButton;
    /// <summary>
    /// m_MaxButton caps the numbered page buttons. The interval and the two centre offsets are
    /// pivot units, in button widths, used to spread the buttons horizontally.
    /// </summary>
    private int m_MaxButton=5;
    private float m_ButtonInterval = 1.2f;
    private float m_ButtonCenterEven = 1.1f;
    private float m_ButtonCenterOdd = 0.5f;
    /// <summary>
    /// Each record's pivot y is m_PivotPosY + m_PivotHeightRate * i. For i = 2 that is 1.0 + 4.6 *
    /// 2 = 10.2. The anchored position stays at zero, so a larger pivot y pushes each later record
    /// further down.
    /// </summary>
    public float m_PivotHeightRate = 4.6f;
    public float m_PivotPosY = 1.0f;
    /// <summary>
    /// Panel height is records * m_Interval + m_InitHeight + m_OptionHeight. m_OptionHeight2 is
    /// added when there is more than one page. For 3 records that is 3 * 115 + 300 + 20 = 665, or
    /// 705 with page buttons.
    /// </summary>
    public float m_InitHeight = 300;
    public float m_Interval = 115.0f;
    public float m_OptionHeight = 20.0f;
    public float m_OptionHeight2 = 40.0f;
    /// <summary>
    /// These objects are moved below the records. Only the first m_Separator entries (Text_GMT,
    /// Password, Back and BG_Bottom) get the extra m_OptionHeight2 offset when page buttons are
    /// shown. The item count text and the Page container always use the smaller offset.
    /// </summary>
    string[] m_MoveObject = {"/Canvas/Text/Text_GMT","/Canvas/Title/Sub/Password","/Canvas/Button/Back"
        ,"/Canvas/BG/BG_Bottom","/Canvas/Text/Text_Num_Of_Items","/Canvas/Button/Page"};
    int m_Separator = 4;
	
	void Start () {
        Parse("json/buy_history");
	}
	
	void Update () {
	}
    

    private void ReadTextData(string filepath){
        // The path is relative to a Resources folder and has no extension. If no TextAsset is
        // found, the as-cast gives null and the next line throws.
        TextAsset json = Resources.Load(filepath, typeof(TextAsset)) as TextAsset;
        m_JsonCode = m_JsonCode + json.text;
    }


    /// <summary>
    /// The argument is passed straight to Resources.Load, so it is a resource path.
    /// </summary>
    public void Parse(string url){
        /*-------------------------------------------*/
        string filepath = url;
        ReadTextData(filepath);

        GameObject spawn;
        // The fields read below are cast to string, so the JSON must carry them, including the
        // counts, as strings. Otherwise the cast throws.
        var jsonObject = Json.Deserialize(m_JsonCode) as IDictionary;
        GameObject spawnPos = GameObject.Find("/Canvas/Title/Sub/Record");
        m_PageNum =  int.Parse((string)jsonObject["All_Page_Count"]);
        m_PageElementNum = int.Parse((string)jsonObject["Page_Count"]);
        // len repeats All_Page_Count. It decides whether page buttons are shown and how many.
        int len = int.Parse((string)jsonObject["All_Page_Count"]);
        int currentPage = int.Parse((string)jsonObject["Current_Page"]);
        //レイアウト適用
        //==ヘッダの文字設定==
        GameObject.Find("/Canvas/Title/Shop/Label").GetComponent<Text>().text = (string)jsonObject["Shop"];
        GameObject.Find("/Canvas/Panel/Panel_Title/Label").GetComponent<Text>().text = (string)jsonObject["Purchase_History"];
        GameObject.Find("/Canvas/Text/Text_Date").GetComponent<Text>().text = (string)jsonObject["Current_Month"];
        GameObject.Find("/Canvas/Text/Text_Crystal_Num").GetComponent<Text>().text = (string)jsonObject["Point"] + " " + (string)jsonObject["Unit"];
        GameObject.Find("/Canvas/Text/Text_Earn_More_Crystals").GetComponent<Text>().text = (string)jsonObject["Details"] + "\n(" + (string)jsonObject["Purchased"] + " " + (string)jsonObject["Record_point"] + " / " + (string)jsonObject["Purchased"] + " " + (string)jsonObject["Free_point"] + ")";
        GameObject.Find("/Canvas/Text/Text_GMT").GetComponent<Text>().text = (string)jsonObject["Notice_GMT"];
        
        //==メインの文字設定==
        
        if ((string)jsonObject["Next_Date"]==string.Empty) {
            GameObject.Find("Button/Pager_Left").SetActive(false);
        }
        if ((string)jsonObject["Prev_Date"]==string.Empty) {
            GameObject.Find("Button/Pager_Right").SetActive(false);
        }
        var itemList = (System.Collections.IList)jsonObject["histories"];
        // With zero or fewer records, this hides the item count and page buttons and returns
        // early. The panel is then not resized, no page buttons are built and the password texts
        // are not set.
        if (m_PageElementNum <= 0) {
            GameObject.Find("/Canvas/Text/Text_Num_Of_Items").SetActive(false);
            GameObject.Find("/Canvas/Button/Page").SetActive(false);
            return;
        } else {
            // histories must have at least Page_Count entries, because itemList is indexed up to
            // that count.
            for (int i=0; i<m_PageElementNum; i++) {
                spawn = Instantiate(m_Record) as GameObject;
                RectTransform spawnRect = spawn.GetComponent<RectTransform>();
                spawnRect.pivot = new Vector2(spawnRect.pivot.x, m_PivotPosY + m_PivotHeightRate * i);
                // Assigning transform.parent keeps the world position. The anchored position is
                // reset right after so that only the pivot places the record.
                spawn.transform.parent = spawnPos.transform;
                spawnRect.anchoredPosition = new Vector2(0,0);
                var purchaseDate = (System.Collections.IDictionary)itemList[i];
                spawn.transform.FindChild("Text_Title").GetComponent<Text>().text = (string)purchaseDate["Order_Date"];
                spawn.transform.FindChild("Text_Added").GetComponent<Text>().text = (string)jsonObject["Added"];
                spawn.transform.FindChild("Text_Purchased_Added").GetComponent<Text>().text = (string)jsonObject["Purchased"];
                spawn.transform.FindChild("Text_Purchased_Added_Value").GetComponent<Text>().text = (string)purchaseDate["Order_Add_Record_Point"];
                spawn.transform.FindChild("Text_Earned_Added").GetComponent<Text>().text = (string)jsonObject["Earned"];
                spawn.transform.FindChild("Text_Earned_Added_Value").GetComponent<Text>().text = (string)purchaseDate["Order_Add_Free_Point"];
                spawn.transform.FindChild("Text_Current_Amount").GetComponent<Text>().text = (string)jsonObject["Current_Amount"];
                spawn.transform.FindChild("Text_Purchased_Current").GetComponent<Text>().text = (string)jsonObject["Purchased"];
                spawn.transform.FindChild("Text_Purchased_Current_Value").GetComponent<Text>().text = (string)purchaseDate["Order_Record_Point"];

                spawn.transform.FindChild("Text_Earned_Current").GetComponent<Text>().text = (string)jsonObject["Earned"];
                spawn.transform.FindChild("Text_Earned_Current_Value").GetComponent<Text>().text = (string)purchaseDate["Order_Record_Free_Point"];

                // Only the last record shows End_Bar. The item count text is set here, so it is
                // written only when at least one record exists.
                if (i+1==m_PageElementNum) {
                    spawn.transform.FindChild("End_Bar").gameObject.SetActive(true);
                    GameObject.Find("/Canvas/Text/Text_Num_Of_Items").GetComponent<Text>().text = (string)jsonObject["Number_Of_Items"];
                }
            }
        }
        spawn = GameObject.Find("/Canvas/Panel/Panel");
        Vector2 tmpVector = spawn.GetComponent<RectTransform>().sizeDelta;
        // Example: 3 records on a single page gives 665.
        spawn.GetComponent<RectTransform>().sizeDelta = new Vector2(tmpVector.x,m_PageElementNum * m_Interval + m_InitHeight +m_OptionHeight);
        if (len>1) {
            spawn.GetComponent<RectTransform>().sizeDelta = new Vector2(tmpVector.x,m_PageElementNum * m_Interval + m_InitHeight + m_OptionHeight + m_OptionHeight2);
        }
        // The y offset is -(records * m_Interval + m_OptionHeight), plus m_OptionHeight2 for the
        // first four objects when there are several pages. With 3 records and pages, that is -405
        // for those four and -365 for the other two.
        for (int i=0; i<m_MoveObject.Length; i++) {
            spawn = GameObject.Find(m_MoveObject[i]);
            Vector2 temp = spawn.GetComponent<RectTransform>().anchoredPosition;
            if (i < m_Separator && len>1) {//ページボタンの表示によって座標を決める
                spawn.GetComponent<RectTransform>().anchoredPosition = new Vector2(temp.x,(float)(m_PageElementNum * -m_Interval - m_OptionHeight- m_OptionHeight2));
            }else{
                spawn.GetComponent<RectTransform>().anchoredPosition = new Vector2(temp.x,(float)(m_PageElementNum * -m_Interval - m_OptionHeight));
            }
        }
        if (len==1) {
            GameObject.Find("/Canvas/Button/Page").SetActive(false);
        } else {
            // pageCount is len + 1, capped at m_MaxButton + 1 (6). One more is added when the
            // current page is neither the first nor the last. For len 3 and page 2: 4, then 5. For
            // len 10 and page 1: 11, capped to 6.
            int pageCount=len+1;//最低この数
            if (pageCount>m_MaxButton+1) {
                pageCount=m_MaxButton+1;
            }
            if (currentPage!=1 && currentPage!=len) {
                pageCount++;
            }
            // The template button is found before the clones are parented next to it. It is
            // destroyed after the loop, and Destroy takes effect at the end of the frame.
            GameObject deleteObject = GameObject.Find("/Canvas/Button/Page/Page_Original");
            for (int i=0; i<pageCount; i++) {
                spawn = Instantiate(m_PageButton) as GameObject;
                RectTransform spawnRect = spawn.GetComponent<RectTransform>();
                //spawnRectの座標位置の快適化を行う
                if (pageCount%2==0) {//偶数
                    //中心がなす誤差＝m_ButtonCenterEven
                    spawnRect.pivot = new Vector2(m_ButtonCenterEven-((m_ButtonInterval)*(pageCount/2))+(m_ButtonInterval*i), spawnRect.pivot.y);
                }else{
                    // Odd case, pageCount 5: 0.5 - 2.4 + 1.2 * i gives -1.9, -0.7, 0.5, 1.7, 2.9.
                    // A larger pivot x shifts the rect left, so i = 0 ends up rightmost.
                    spawnRect.pivot = new Vector2(m_ButtonCenterOdd-((m_ButtonInterval)*(pageCount/2))+(m_ButtonInterval*i), spawnRect.pivot.y);
                }
                //ボタンに表示する数値を入力する処理
                //リンク先設定処理
                if (i==0 && currentPage!=len) {
                    spawn.GetComponentInChildren<Text>().text = "≫";
                    spawn.GetComponent<AlternativeAddListener>().SetUrl("");//リンク先を中止するCommonクラスの関数
                }else if(i==pageCount-1 && currentPage!=1){
                    spawn.GetComponentInChildren<Text>().text = "≪";
                }else{
                    // Other buttons count down from the right. For pageCount 5, page 2, len 3, i =
                    // 1..3 give 3, 2, 1, so the row reads ≪ 1 2 3 ≫.
                    spawn.GetComponentInChildren<Text>().text = (pageCount-i-(currentPage!=1?1:0)).ToString();
                }
                
                spawnPos = GameObject.Find("/Canvas/Button/Page");
                spawn.transform.parent = spawnPos.transform;
                // The anchored position is reset after parenting, as with records, so the pivot
                // alone spreads the buttons. The Label child is also re-centred.
                spawnRect.anchoredPosition = new Vector2(0,0);
                spawnRect.FindChild("Label").GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
            }
            Destroy(deleteObject);
        }
        //パスワード入力メニューの処理
        GameObject.Find("Sub/Password/Text_Register_Password").GetComponent<Text>().text = (string)jsonObject["Register_Password"];
        GameObject.Find("Sub/Password/Text_Info1").GetComponent<Text>().text = (string)jsonObject["Info_Create_Password1"];
        GameObject.Find("Sub/Password/Text_Info2").GetComponent<Text>().text = (string)jsonObject["Info_Create_Password2"];
        // Only the string "0" means no password. Any other value, including an empty string,
        // counts as having one.
        bool hasPassword = (string)jsonObject["Has_Password"]=="0"?false:true;
        if (hasPassword) {
            GameObject.Find("Sub/Password/Text_Create_Password").GetComponent<Text>().text = (string)jsonObject["Password_Txt_Created"];
        }else{
            GameObject.Find("Sub/Password/Text_Create_Password").GetComponent<Text>().text = (string)jsonObject["Password_Txt_Not_Created"];
        }
        GameObject.Find("Sub/Password/Password_Register/Label").GetComponent<Text>().text = (string)jsonObject["Register_Button_Label"];
        
    }

}
