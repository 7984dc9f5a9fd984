/*
 * Starts the quest scene by parsing the json scene parameter and instantiating the event prefab
 * that its event_type selects. Null JSON or a null variable object sends the player back to the
 * home page, while a missing event_type logs an error and stops. The back button is wired to the
 * quit confirmation before the prefab is created.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using MiniJSON;
using Jalvabex.Controllers;
using Jalvabex.Core;
using Jalvabex.GalacticOperations;

public class MapController : MonoBehaviour
{
    public EventTypeParams EventTypeDataParams;

    public GameObject[] EventPrefabArray;

    public enum EventTypeParams
    {
        Normal,
        Galactic_Operations,
        Revenge_Of_The_Bosses,
        Tatooine_Bounty_Hunt,
        Battle_Event,
        Episode,
        Rogue
    }

    IEnumerator Start()
    {
        var nextUrl = (string)Controller.SceneParams["json"];

        IDictionary allDic = (IDictionary)Json.Deserialize( nextUrl );

        if (allDic == null)
        {
            Debug.Log("allDic is null");

            // A page is loaded only once this scene has finished loading.
            while (Controller.ContentLoadingState != Controller.ContentLoadingStateType.Running) yield return null;
            Controller.LoadUrl(NetworkManager.GetUri("home/home"), null, true);
            yield break;
        }

        IDictionary variableDic = (IDictionary)allDic["variable"];

        if (variableDic == null)
        {
            Debug.Log("variableDic is null");

            while (Controller.ContentLoadingState != Controller.ContentLoadingStateType.Running) yield return null;
            Controller.LoadUrl(NetworkManager.GetUri("home/home"), null, true);
            yield break;
        }

        if (variableDic.Contains("event_type"))
        {
            EventTypeDataParams  = (EventTypeParams)Convert.ToInt32(variableDic["event_type"].ToString());

            Debug.Log("EventTypeDataParams : " + EventTypeDataParams);
        }
        else
        {
            Debug.LogError("event_type is missing!!");
            // Unlike the null checks above, this stops without loading another page.
            yield break;
        }

        Controller.OnBackPressed += () =>
        {
            Controller.ConfirmToQuit();
        };

        // The enum value indexes the array directly: event_type 1 gives Galactic_Operations and
        // EventPrefabArray[1], and a value past the array's end throws.
        Instantiate(EventPrefabArray[(int)EventTypeDataParams]);

    }
    

}
