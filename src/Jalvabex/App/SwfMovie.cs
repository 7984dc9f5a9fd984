/*
 * Wraps one Scaleform movie for SwfCamera and answers the ActionScript bridge calls made from the
 * SWF. ASBridge_RegisterSwf stores the root value that GetValue, GetCurrentFrame and SwfCamera's
 * texture replacement wait for. ASBridge_RequestUrl and ASBridge_SendMessage pass URLs to the
 * custom scheme handler or to Controller. ASBridge_SendAndLoadVars runs a request on a coroutine
 * host object, writes the reply into the SWF's LoadVars and then invokes its onLoad. SetVisible
 * gates every input accept method, and Destroy removes the host object before the base teardown.
 */
namespace JALVABEX.App
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Scaleform;
    using UnityEngine;

    public class SwfMovie : Movie
    {
        private Scaleform.Value value;
        private SwfCamera camera;
        protected MonoBehaviour networkBehaviour;

        /// <summary>
        /// Empty component whose only job is to host coroutines.
        /// </summary>
        private class NetworkCoroutineRunner : MonoBehaviour
        {
        }

        public SwfMovie(SwfCamera camera, SFManager sfmgr, SFMovieCreationParams cp) : base(sfmgr, cp)
        {
            this.camera = camera;

            this.SetFocus(true);

            // Each movie gets its own GameObject carrying that component, which runs the
            // SendAndLoadVars coroutines. Destroy removes the object, which also stops any
            // coroutine still running on it.
            networkBehaviour = new GameObject("NetworkBehaviour").AddComponent<NetworkCoroutineRunner>();
        }

        public override bool HandleTouchEvent(int fingerId, float x, float y, int icase, ref bool breturnOnHandled)
        {
            Debug.Log("HandleTouchEvent -> fingerId: " + fingerId);

            // Only finger id 0 reaches the base handler; every other touch is reported as not
            // handled.
            if (fingerId == 0)
            {
                return base.HandleTouchEvent(0, x, y, icase, ref breturnOnHandled);
            }
            return false;
        }

        public void ASBridge_RegisterSwf(Scaleform.Value value)
        {
            Debug.Log("SWF Structure was captured!\nYou can use GetValue() method.");
            this.value = value;
            // is_unity is set to 1 on the captured root, and the root's edge antialiasing is set
            // to Mild.
            value.SetMember ("is_unity", 1);

            SFDisplayInfo info = value.GetDisplayInfo();
            info.EdgeAAmode = EdgeAAMode.Mild;
            value.SetDisplayInfo(info);
        }

        public void ASBridge_SendMessage(string message)
        {
            CustomSchemeEventHandler.Invoke (CustomScheme.CreateCustomScheme (message));
        }

        public void ASBridge_RequestUrl(string url, string window, string method, Scaleform.Value arrayValue)
        {
            // URLs starting with dciapp go to the custom scheme handler unchanged; all others
            // become Controller page loads.
            if (url.StartsWith ("dciapp")) {
                CustomSchemeEventHandler.Invoke (url);
            } else {
                Dictionary<string, string> query = new Dictionary<string, string> ();
                int arraySize = arrayValue.GetArraySize();
                for (uint i=0;i<arraySize;i++) {
                    Scaleform.Value v = arrayValue.GetElement(i);
                    string key = (string)v.GetMember("key");
                    string value_ = (string)v.GetMember("value");
                    // For a duplicate key the first pair wins, so key a with 1 and then 2 gives
                    // a=1.
                    if (!query.ContainsKey (key)) {
                        query.Add (key, value_);
                    }
                }

                // POST passes the pairs to LoadUrl separately, GET appends them to the URL with
                // AddParam, and any other method loads nothing.
                if (method == "POST") {
                    Controller.LoadUrl(url, query, true);
                } else if (method == "GET") {
                    Controller.LoadUrl(JALVABEX.Core.NetworkManager.AddParam(url, query), null, true);
                }

            }
        }

        public void UnityCallback_SendAndLoadVars(string url, Scaleform.Value loadVars, string method, Scaleform.Value sendArray)
        {
            ASBridge_SendAndLoadVars(url, loadVars, method, sendArray);
        }

        private IEnumerator waitForDownloadingFinished(string url, Scaleform.Value loadVars, string method, Scaleform.Value sendArray) 
        {
            int arraySize = sendArray.GetArraySize();
            Dictionary<string, string> query = new Dictionary<string, string> ();
            for (uint i=0;i<arraySize;i++) {
                Scaleform.Value v = sendArray.GetElement(i);
                string key = (string)v.GetMember("key");
                string value_ = (string)v.GetMember("value");
                if (!query.ContainsKey (key)) {
                    query.Add (key, value_);
                }
            }

            if (method == "POST") {
                // The URL is also the request key, so CheckWwwAccessMode, GetWwwData and
                // ResetRequest below look the request up by the same string.
                JALVABEX.Core.NetworkManager.RequestPostHttp(url, url ,query);
            } else if (method == "GET") {
                JALVABEX.Core.NetworkManager.RequestHttp(url, url , query); 
            }

            while (true)
            {
                JALVABEX.Core.NetworkConst.Status status = JALVABEX.Core.NetworkManager.CheckWwwAccessMode (url);
                if (status == JALVABEX.Core.NetworkConst.Status.Finished)
                {
                    string loadVarsString = JALVABEX.Core.NetworkManager.GetWwwData (url).text;

                    Debug.Log("通信完了: " + loadVarsString);
                    // The reply is read as URL-encoded pairs, so "title=Top%20Page&count=3" sets
                    // title to "Top Page" and count to "3". A piece without exactly one '=', such
                    // as "flag" or "a=b=c", is skipped.
                    string[] loadVarsArray = loadVarsString.Split('&');
                    if (loadVarsArray != null && loadVarsArray.Length > 0)
                    {
                        foreach (string loadVarsLine in loadVarsArray)
                        {
                            string[] dataArray = loadVarsLine.Split('=');
                            if (dataArray == null || dataArray.Length != 2)
                            {
                                continue;
                            }
                            loadVars.SetMember(Uri.UnescapeDataString(dataArray[0]), Uri.UnescapeDataString(dataArray[1]));
                        }
                        // onLoad receives true once the pairs are set and false on error or
                        // timeout.
                        loadVars.Invoke("onLoad", new object[]{true});
                    }
                    else
                    {
                        loadVars.Invoke("onLoad", new object[]{false});
                    }
                    break;
                }
                else if (status == JALVABEX.Core.NetworkConst.Status.Error || status == JALVABEX.Core.NetworkConst.Status.TimeOut || status == 0)
                {
                    loadVars.Invoke("onLoad", new object[]{false});
                    break;
                }
                yield return 0;
            }
            // The request is freed whichever way the loop ended.
            JALVABEX.Core.NetworkManager.ResetRequest (url);
        }

        public void ASBridge_SendAndLoadVars(string url, Scaleform.Value loadVars, string method, Scaleform.Value sendArray)
        {
            networkBehaviour.StartCoroutine( waitForDownloadingFinished(url, loadVars, method, sendArray) );
        }

        public void SetVariable(string str, object value)
        {
            // Names are rooted at _root, so SetVariable("score", 5) sets _root.score.
            base.SetVariable("_root." + str, base.CreateValue(value), SetVarType.Sticky);
        }

        public Scaleform.Value GetValue()
        {
            return this.value;
        }

        public int GetCurrentFrame()
        {
            // Returns -1 until ASBridge_RegisterSwf has captured the root. The frame number comes
            // back as a double and is truncated to an int.
            int intFrame = -1;
            if (this.value != null)
            {
                Scaleform.Value frame = this.value.GetMember("_currentframe");
                // スケールフォームバリューからUnityの数値型にキャスト
                intFrame = (int)(double) frame;
            }
            return intFrame;
        }

        // Hide SWF
        public void SetVisible(bool visible)
        {
            // Hiding also stops the four Accept methods below from taking input; showing restores
            // it.
            this.ShouldHandleEvents = visible;
            SetVariable("_visible", visible);
        }

        #region Override Movie Accepters

        protected bool ShouldHandleEvents = true;

        public override bool AcceptKeyEvents()
        {
            return base.AcceptKeyEvents() && this.ShouldHandleEvents;
        }

        public override bool AcceptCharEvents()
        {
            return base.AcceptCharEvents() && this.ShouldHandleEvents;
        }

        public override bool AcceptMouseEvents()
        {
            return base.AcceptMouseEvents() && this.ShouldHandleEvents;
        }

        public override bool AcceptTouchEvents()
        {
            return base.AcceptTouchEvents() && this.ShouldHandleEvents;
        }

        #endregion Override Movie Accepters

        public void Destroy()
        {
            // Drops the references and removes the coroutine host object before the base movie is
            // destroyed.
            this.value = null;
            this.camera = null;

            if (networkBehaviour != null && networkBehaviour.gameObject != null)
            {
                UnityEngine.Object.Destroy(networkBehaviour.gameObject);
            }

            Debug.Log("!!! LOG FOR SCALEFORM !!!! ---> MOVIE を破棄しました.");
            base.Destroy();
        }
    }
}
