/*
 * In debug builds only, fetches the server's source version info and stores the raw response text
 * through SystemData.SetSvnWebVersion. Failures and timeouts are ignored.
 */
using UnityEngine;


using MiniJSON;
using WWWKit;

using UI;
using ModalKit;
using DialogSetting = ModalManager.DialogSetting;

public class SvnGetWebVer
{
	private const string	API = "api/native/svninfo";

	public static void Execute (MonoBehaviour monoBehaviour, bool isTutorial = false)
	{
		// Release builds return here before any request is made.
		if (!Debug.isDebugBuild)
			return ;

		WWWClient client = new WWWClient (monoBehaviour, NetworkManager.GetBaseServer(true) + API);
		
		client.OnDone     = (WWW www) => {
			SystemData.SetSvnWebVersion (www.text);
		};
		
		client.OnFail     = (WWW www) => {
		};
		
		client.OnDisposed     = () => {
		};
		
		client.Request ();
	}
}
