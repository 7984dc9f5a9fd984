/*
 * Wraps a Scaleform movie and serves the ActionScript bridge calls made from the SWF.
 * ASBridge_RegisterSwf stores the SWF's root value, which GetValue and GetCurrentFrame read. The
 * other bridge methods forward custom-scheme messages, navigate pages and run HTTP send-and-load
 * requests on a coroutine hosted by a helper GameObject. SetVisible toggles both the SWF's
 * _visible and the ShouldHandleEvents flag that gates the Accept*Events overrides, and Destroy
 * removes the helper object before destroying the base movie.
 */
using UnityEngine;
using System.Collections;
using Scaleform;
using System.Collections.Generic;

/// <summary>
/// SWFのスクリプトラッパー。
/// </summary>
public class SwfMovie : Movie
{
	private Value value = null;
	private SwfCamera camera = null;
    protected MonoBehaviour networkBehaviour;

    /// <summary>
    /// Empty component used only as a coroutine host, since this class is not a MonoBehaviour.
    /// </summary>
    private class NetworkRunner : MonoBehaviour {}

    // SEを鳴らすべきか;
    protected bool ShouldHandleEvents = true;

	/// <summary>
	/// Takes focus on creation and makes a new NetworkBehaviour GameObject for each movie, which
	/// stays until Destroy is called.
	/// </summary>
	public SwfMovie (SwfCamera camera, SFManager sfmgr, SFMovieCreationParams cp) : base (sfmgr, cp) {
		this.camera = camera;
		SetFocus (true);
		this.networkBehaviour = new GameObject ("NetworkBehaviour").AddComponent<NetworkRunner>();
	}

	public override bool HandleTouchEvent(int fingerId, float x , float y , int icase , ref bool breturnOnHandled)
	{
		DebugEx.Log( "HandleTouchEvent -> fingerId: " + fingerId );

		// 複数指でスウィープしても、SWF側には多重反応させない仕様
		if (fingerId != 0)
		{
			// Touches from any finger other than 0 are reported as not handled.
			return false;
		}

		return base.HandleTouchEvent( 0, x, y, icase, ref breturnOnHandled );
	}

	/// <summary>
	/// SWF側から呼ばれるスクリプト。
	/// </summary>
	/// <param name='value'>
	/// Value.
	/// </param>
	public void ASBridge_RegisterSwf (Value value)
	{
        DebugEx.Log ("SWF Structure was captured!\nYou can use GetValue() method.");
		this.value = value;
		// Sets is_unity to 1 on the root value, where SWF code can read it.
		this.value.SetMember ("is_unity", 1);

		//SWF Display Info
		SFDisplayInfo bdi = value.GetDisplayInfo ();
		//AAOff,HighAAオン	
		bdi.EdgeAAmode = EdgeAAMode.EdgeAA_HighAA;
        value.SetDisplayInfo (bdi);
	}

	public void ASBridge_SendMessage (string message)
	{
        CustomSchemeEventHandler.Invoke(CustomScheme.CreateCustomScheme(message));
	}

	/// <summary>
	/// URLs starting with dciapp go straight to the custom scheme handler. Otherwise the key/value
	/// array becomes a query, URI-escaped only for GET, and the first value for a repeated key
	/// wins. POST loads the page with those fields, GET appends them to the URL, and any other
	/// method does nothing.
	/// </summary>
	public void ASBridge_RequestUrl (string url, string window,string method, Value arrayValue)
	{
		if (url.StartsWith ("dciapp"))
		{
			CustomSchemeEventHandler.Invoke (url);
			return;
		}

		Dictionary<string, string> query = new Dictionary<string, string> ();
		int arraySize = arrayValue.GetArraySize();
		for (uint j=0; j < arraySize; j++)
		{
			Value v = arrayValue.GetElement(j);
			string key = (string)v.GetMember("key");
			string value = (string)v.GetMember("value");
			if (method == "GET")
			{
				key = System.Uri.EscapeDataString (key);
				value = System.Uri.EscapeDataString (value);
			}

			if (!query.ContainsKey (key))
			{
				query.Add (key, value);
			}
		}

        if (method == "POST")
		{
			//通常ページ遷移
			BaseSystem.LoadUrl (url, query);
		}
		else if (method == "GET")
		{
			//ページを開く
			BaseSystem.LoadUrl (NetworkManager.AddParam(url, query));
		}
	}


	/// <summary>
	/// スクリプトからASの変数を設定する。
	/// </summary>
	/// <param name='str'>
	/// 変数名
	/// </param>
	/// <param name='value'>
	/// 値.
	/// </param>
	public void SetVariable(string str, object value)
	{
		// Names are rooted at _root, so SetVariable("score", 3) sets _root.score.
		base.SetVariable ("_root."+str, CreateValue(value), Movie.SetVarType.SetVar_Sticky);
	}


	public Value GetValue()
	{
		return this.value;
	}

	/// <summary>
	/// Returns -1 until the SWF has registered. ActionScript numbers arrive as double, hence the
	/// cast through double before int.
	/// </summary>
	public int GetCurrentFrame()
	{
		int cf = -1;		
		if (value != null) {
			Value tmp = value.GetMember("_currentframe");
			cf =(int)(double)tmp;
		}
		return cf;
	}

	/// <summary>
	/// Hiding also stops key, char, mouse and touch input from being accepted, through
	/// ShouldHandleEvents.
	/// </summary>
	public void SetVisible(bool visible)
	{
		ShouldHandleEvents = visible;
		SetVariable ("_visible", visible);
	}

	public override bool AcceptKeyEvents ()
	{
		return base.AcceptKeyEvents() && this.ShouldHandleEvents;
	}
	
	public override bool AcceptCharEvents ()
	{
        return base.AcceptCharEvents() && this.ShouldHandleEvents;
	}
	
	public override bool AcceptMouseEvents ()
	{
		return base.AcceptMouseEvents() && this.ShouldHandleEvents;
	}
	
	public override bool AcceptTouchEvents ()
	{
        return base.AcceptTouchEvents() && this.ShouldHandleEvents;
	}

    /// <summary>
    /// Runs the request on the helper component's coroutine, so the bridge call returns at once and
    /// the result arrives later through loadVars.onLoad.
    /// </summary>
    public void ASBridge_SendAndLoadVars(string url, Value loadVars, string method, Value sendArray)
	{
        this.networkBehaviour.StartCoroutine(this.waitForDownloadingFinished(url, loadVars, method, sendArray));
	}

    public void UnityCallback_SendAndLoadVars(string url, Value loadVars, string method, Value sendArray)
	{
		this.ASBridge_SendAndLoadVars (url, loadVars, method, sendArray);
	}

    /// <summary>
    /// The url doubles as the request key for polling and reset. On Finished the body is parsed as
    /// URL-encoded pairs: a=1&amp;b=x%20y sets a to 1 and b to x y on loadVars, pairs without
    /// exactly one equals sign are skipped, and onLoad(true) is invoked. Error, TimeOut and
    /// NoAccess invoke onLoad(false). The request is reset afterwards either way.
    /// </summary>
    private IEnumerator waitForDownloadingFinished(string url, Value loadVars, string method, Value sendArray)
	{
		int arraySize = sendArray.GetArraySize();
		Dictionary<string, string> query = new Dictionary<string, string> ();
		for (uint i=0; i < arraySize; i++)
		{
			Value v = sendArray.GetElement(i);
			string key = (string)v.GetMember("key");
			string value = (string)v.GetMember("value");
			if (method == "GET")
			{
				key = System.Uri.EscapeDataString (key);
				value = System.Uri.EscapeDataString (value);
			}
			
			if (!query.ContainsKey (key))
			{
				query.Add (key, value);
			}
		}
        if (method == "POST")
		{
			//POST送信
			NetworkManager.RequestPostHttp (url, url, query);
        }
		else if (method == "GET")
		{
			//GET送信
			NetworkManager.RequestHttp (url, url, query);
        }

        while(true)
        {
			NetworkConst.Status status = NetworkManager.CheckWwwAccessMode (url);
			if (status == NetworkConst.Status.Finished)
			{
				//Flash側に通信結果を返却
				string loadVarsString = NetworkManager.GetWwwData (url).text;
				DebugEx.Log ("通信完了: " + loadVarsString);
				string[] loadVarsArray = loadVarsString.Split ('&');
				if (loadVarsArray != null && loadVarsArray.Length > 0)
				{
					foreach (string v in loadVarsArray)
					{
						string[] dataArray = v.Split ('=');
						if (dataArray == null || dataArray.Length != 2)
						{
							continue;
						}
						
						loadVars.SetMember (System.Uri.UnescapeDataString (dataArray [0]), System.Uri.UnescapeDataString (dataArray [1]));
					}
				
					//コールバック：成功
					loadVars.Invoke ("onLoad", true);
				}
				else
				{
					//コールバック：失敗
					loadVars.Invoke ("onLoad", false);
				}

				break;
			}
			else if (status == NetworkConst.Status.Error || status == NetworkConst.Status.TimeOut || status == NetworkConst.Status.NoAccess)
			{
				//失敗
				loadVars.Invoke ("onLoad", false);
				break;
			}

			//通信途中
			yield return 0;
		}
		
		NetworkManager.ResetRequest (url);
	}
	
	/// <summary>
	/// Drops the held value and camera and destroys the helper GameObject before the base Destroy.
	/// </summary>
	public void Destroy()
	{
        this.value = null;
		this.camera = null;
        if (this.networkBehaviour != null && this.networkBehaviour.gameObject != null)
        {
            GameObject.Destroy(this.networkBehaviour.gameObject);
        }
        DebugEx.Log("!!! LOG FOR SCALEFORM !!!! ---> MOVIE を破棄しました.");
		base.Destroy();
	}
}
