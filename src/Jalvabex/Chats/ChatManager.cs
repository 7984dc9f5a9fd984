/*
 * Runs guild chat for the whole game as one lazily created MonoBehaviour that persists across
 * scenes and is reached only through static members. While polling is on, Update calls check every
 * IntervalTime seconds. checkCoroutine asks the server for the newest chat id and calls read when
 * that id changes. readCoroutine rebuilds the id-sorted cache and raises OnReceivedNewMessages
 * with a copy. Write posts a message, reports back through a callback, then triggers a read. Most
 * failures set shouldStopCheck, which halts polling until a caller clears it, and each coroutine's
 * worker field must be nulled on every exit or that coroutine can never start again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalvabex.Core;
using Jalvabex.Localizations;
using MiniJSON;

namespace Jalvabex
{
    namespace Chats
    {
        public class ChatManager : MonoBehaviour
        {
            /// <summary>
            /// Relative endpoint paths, turned into full URIs by NetworkManager.GetUri on each
            /// request.
            /// </summary>
            private const string apiCheck = "api/guild/check_chat_update";
            private const string apiRead = "unity/chat/reload_do";
            private const string apiWrite = "api/guild/chat/write_do";

            private static ChatManager fieldInstance;
            /// <summary>
            /// Set once the application starts quitting, so that a static access during shutdown
            /// destroys the newly created object at once and gets null back.
            /// </summary>
            private static bool isQuitting = false;

            /// <summary>
            /// Starts true, so nothing is polled until some caller sets ShouldStopCheck to false.
            /// </summary>
            private bool shouldStopCheck = true;
            /// <summary>
            /// Any value of zero or less turns polling off in Update.
            /// </summary>
            private float intervalTime = -1f;
            private bool isExecutiveUser;
            /// <summary>
            /// Set by the first successful check; it forces the first read even when the server id
            /// equals lastChatID, and it gates CachedMessages.
            /// </summary>
            private bool hasFirstConnectionFinished;
            /// <summary>
            /// Unscaled seconds since the last check; it only advances while polling is on.
            /// </summary>
            private float currentTime;
            /// <summary>
            /// Newest chat id the server reported; ForceUpdate sets it to zero, so the next check
            /// sees a change unless the server id is also zero.
            /// </summary>
            private ulong lastChatID;
            /// <summary>
            /// "0", empty or null all mean the player has no legion, and then IsLegionMember is
            /// false.
            /// </summary>
            private string legionID = "0";
            private string legionGroupID;

            /// <summary>
            /// Non-null while that coroutine runs; check, read and write start nothing new while
            /// their worker is set.
            /// </summary>
            private IEnumerator checkWorker;
            private IEnumerator readWorker;
            private IEnumerator writeWorker;

            /// <summary>
            /// Messages keyed by server id in ascending order, cleared and refilled on each
            /// successful read.
            /// </summary>
            private SortedList<ulong, Chat> chats;
            private Dictionary<string, string> header;

            /// <summary>
            /// Static, so subscriptions outlive any one instance; handlers get their own copy and
            /// cannot alter the cache.
            /// </summary>
            public static event Action<SortedList<ulong, Chat>> OnReceivedNewMessages;

            /// <summary>
            /// Any static member access creates the manager if needed; AddComponent runs Awake
            /// right away, and Awake sets fieldInstance before this getter returns it.
            /// </summary>
            private static ChatManager instance
            {
                get
                {
                    if (fieldInstance == null)
                    {
                        GameObject holder = new GameObject("ChatManager");
                        holder.AddComponent<ChatManager>();
                    }

                    return fieldInstance;
                }
            }

            /// <summary>
            /// Each accessor falls back to the field's starting value when no instance exists,
            /// which happens only after quitting has begun.
            /// </summary>
            public static bool ShouldStopCheck
            {
                get { return instance != null ? instance.shouldStopCheck : true; }
                set { if (instance != null) { instance.shouldStopCheck = value; } }
            }

            public static float IntervalTime
            {
                get { return instance != null ? instance.intervalTime : -1f; }
                set { if (instance != null) { instance.intervalTime = value; } }
            }

            public static string LegionID
            {
                get { return instance != null ? instance.legionID : "0"; }
                set { if (instance != null) { instance.legionID = value; } }
            }

            public static string LegionGroupID
            {
                get { return instance != null ? instance.legionGroupID : null; }
                set { if (instance != null) { instance.legionGroupID = value; } }
            }

            public static bool IsExecutiveUser
            {
                get { return instance != null ? instance.isExecutiveUser : false; }
                set { if (instance != null) { instance.isExecutiveUser = value; } }
            }

            public static int ReadMax { get { return SystemData.ChatReadMax; } }

            /// <summary>
            /// Example: null, "" or "0" gives false; "42" gives true.
            /// </summary>
            public static bool IsLegionMember { get { return !string.IsNullOrEmpty(LegionID) && LegionID != "0"; } }

            /// <summary>
            /// True when an instance exists and any of the three conditions under which Update
            /// skips polling holds; false when there is no instance.
            /// </summary>
            public static bool IsProcessing { get { return instance != null && (ShouldStopCheck || !IsLegionMember || IntervalTime <= 0); } }

            public static bool HasCachedMessages { get { return instance != null && instance.hasFirstConnectionFinished; } }

            /// <summary>
            /// Null until the first check has succeeded; that flag is set before the read finishes,
            /// so for a moment this may return an empty list.
            /// </summary>
            public static SortedList<ulong, Chat> CachedMessages { get { return HasCachedMessages == false || instance == null ? null : new SortedList<ulong, Chat>(instance.chats, new UInt64Comparer()); } }

            public static void ForceUpdate()
            {
                if (instance != null)
                {
                    instance.lastChatID = 0;
                }
            }

            /// <summary>
            /// If a write is already running, this call is dropped and its onDone is never invoked.
            /// </summary>
            public static void Write(string message, SubmitType submitType, InputType inputType, Action<bool, string> onDone)
            {
                if (instance != null)
                {
                    instance.write(message, submitType, inputType, onDone);
                }
            }

            private void onReceivedNewMessages()
            {
                if (OnReceivedNewMessages == null) { return; }
                OnReceivedNewMessages(new SortedList<ulong, Chat>(instance.chats, new UInt64Comparer()));
            }

            private void check()
            {
                if (checkWorker == null)
                {
                    checkWorker = checkCoroutine();
                    StartCoroutine(checkWorker);
                }
            }

            /// <summary>
            /// Checks only that both keys are present; their values are converted later, and a
            /// failed conversion falls back to a default.
            /// </summary>
            private bool isValidCheckValue(Dictionary<string, object> dict)
            {
                if (dict == null) { return false; }
                return dict.ContainsKey("reloadflg") && dict.ContainsKey("nid");
            }

            /// <summary>
            /// Every failure path below sets ShouldStopCheck and clears checkWorker; without the
            /// reset, no later check could start.
            /// </summary>
            private IEnumerator checkCoroutine()
            {
                WWWForm post = new WWWForm();
                post.AddField("gid", LegionID);
                post.AddField("ggid", LegionGroupID);
                string json = string.Empty;
                // Passing form data makes WWW send a POST with the User-Agent header built in
                // Awake.
                using (WWW check = new WWW(NetworkManager.GetUri(apiCheck), post.data, header))
                {
                    // Waits one frame at a time and counts unscaled seconds, so a paused timeScale
                    // does not stop the NetworkManager.TimeOut count.
                    float time = 0;
                    while (true)
                    {
                        if (check.isDone)
                        {
                            if (!string.IsNullOrEmpty(check.error))
                            {
                                ShouldStopCheck = true;
                                checkWorker = null;
                                yield break;
                            }
                            break;
                        }
                        else if (!string.IsNullOrEmpty(check.error) || time >= NetworkManager.TimeOut)
                        {
                            ShouldStopCheck = true;
                            checkWorker = null;
                            yield break;
                        }
                        else
                        {
                            time += Time.unscaledDeltaTime;
                            yield return null;
                        }
                    }

                    // The response text is read inside the using block, before the request object
                    // is disposed.
                    json = check.text;
                }
                if (string.IsNullOrEmpty(json))
                {
                    ShouldStopCheck = true;
                    checkWorker = null;
                    yield break;
                }
                var dict = Json.Deserialize(json) as Dictionary<string, object>;
                if (dict == null || !isValidCheckValue(dict))
                {
                    ShouldStopCheck = true;
                    checkWorker = null;
                    yield break;
                }
                // Defaults apply when a conversion throws: an unreadable reloadflg counts as true
                // and stops polling, and an unreadable nid leaves the known id as it was.
                bool isMaintenance = true;
                ulong tmpLastChatID = lastChatID;
                try
                {
                    isMaintenance = Convert.ToBoolean(dict["reloadflg"]);
                    tmpLastChatID = Convert.ToUInt64(dict["nid"]);
                }
                catch { }

                if (isMaintenance)
                {
                    ShouldStopCheck = true;
                    checkWorker = null;
                    yield break;
                }
                // Cleared before read starts, so the next interval can check again while the read
                // is still running.
                checkWorker = null;
                // Example: with lastChatID 120, a server nid of 125 triggers a read; a later nid
                // of 125 does not, unless ForceUpdate has set lastChatID back to zero.
                if (lastChatID != tmpLastChatID || !hasFirstConnectionFinished)
                {
                    // The new id is also written to SystemData.LastLegionChatID.
                    lastChatID = SystemData.LastLegionChatID = tmpLastChatID;
                    hasFirstConnectionFinished = true;
                    read();
                }
                yield return null;
            }

            private void read()
            {
                if (readWorker == null)
                {
                    readWorker = readCoroutine();
                    StartCoroutine(readWorker);
                }
            }

            private bool isValidReadValue(Dictionary<string, object> dict)
            {
                if (dict == null) { return false; }
                return dict.ContainsKey("is_guild_user") && dict.ContainsKey("chat_list") && dict.ContainsKey("load_more") && dict.ContainsKey("link");
            }

            private IEnumerator readCoroutine()
            {
                string json = string.Empty;
                WWWForm post = new WWWForm();
                post.AddField("disp_num", ReadMax);
                using (WWW read = new WWW(NetworkManager.GetUri(apiRead), post.data, header))
                {
                    float time = 0;
                    while (true)
                    {
                        if (read.isDone)
                        {
                            if (!string.IsNullOrEmpty(read.error))
                            {
                                ShouldStopCheck = true;
                                readWorker = null;
                                yield break;
                            }
                            break;
                        }
                        else if (!string.IsNullOrEmpty(read.error) || time >= NetworkManager.TimeOut)
                        {
                            ShouldStopCheck = true;
                            readWorker = null;
                            yield break;
                        }
                        else
                        {
                            time += Time.unscaledDeltaTime;
                            yield return null;
                        }
                    }

                    json = read.text;
                }
                if (string.IsNullOrEmpty(json))
                {
                    ShouldStopCheck = true;
                    readWorker = null;
                    yield break;
                }
                var dict = Json.Deserialize(json) as Dictionary<string, object>;
                if (dict == null || !isValidReadValue(dict))
                {
                    ShouldStopCheck = true;
                    readWorker = null;
                    yield break;
                }
                // The cache is cleared before membership is known, so a reply saying the player is
                // not a member leaves subscribers with an empty list.
                chats.Clear();
                // If is_guild_user cannot be converted, the current IsLegionMember value is kept.
                bool isLegionMember = IsLegionMember;
                try { isLegionMember = Convert.ToBoolean(dict["is_guild_user"]); }
                catch { }

                var chatList = dict["chat_list"] as List<object>;
                if (!isLegionMember || chatList == null)
                {
                    if (!isLegionMember)
                    {
                        // Setting LegionID to "0" makes IsLegionMember false, which stops Update
                        // polling even if ShouldStopCheck is later cleared.
                        LegionID = "0";
                    }
                    ShouldStopCheck = true;
                    readWorker = null;
                    onReceivedNewMessages();
                    yield break;
                }
                foreach (var chat in chatList)
                {
                    var chatDict = chat as Dictionary<string, object>;
                    // An entry missing any of these seven keys is skipped without notice.
                    if (chatDict == null || !chatDict.ContainsKey("guild_chat_id") || !chatDict.ContainsKey("message") || !chatDict.ContainsKey("entry_date") || !chatDict.ContainsKey("self_flag") || !chatDict.ContainsKey("name") || !chatDict.ContainsKey("chat_type") || !chatDict.ContainsKey("state")) { continue; }
                    ulong id = 0;
                    string message = chatDict["message"].ToString();
                    string date = chatDict["entry_date"].ToString();
                    bool isMine = false;
                    string name = chatDict["name"].ToString();
                    SubmitType submitType = SubmitType.Normal;
                    InputType inputType = InputType.Normal;

                    // Conversion stops at the first failure, so the later fields keep their
                    // defaults; if guild_chat_id fails, the id stays 0 and every such entry shares
                    // key 0.
                    try
                    {
                        id = Convert.ToUInt64(chatDict["guild_chat_id"]);
                        isMine = Convert.ToBoolean(chatDict["self_flag"]);
                        int decimalSubmitType = Convert.ToInt32(chatDict["chat_type"]);
                        int decimalInputType = Convert.ToInt32(chatDict["state"]);
                        // These casts do not check range, so any integer from the server becomes a
                        // SubmitType or InputType value.
                        submitType = (SubmitType)decimalSubmitType;
                        inputType = (InputType)decimalInputType;
                    }
                    catch { }
                    Chat element = new Chat(name, date, message, isMine, submitType, inputType);
                    // When two entries share an id, the later one in chat_list wins.
                    if (chats.ContainsKey(id))
                    {
                        chats[id] = element;
                    }
                    else
                    {
                        chats.Add(id, element);
                    }
                }
                // Raised while readWorker is still set, so a handler that causes a read during
                // this call starts nothing.
                onReceivedNewMessages();
                readWorker = null;
                yield return null;
            }

            private void write(string message, SubmitType submitType, InputType inputType, Action<bool, string> onDone)
            {
                if (writeWorker == null)
                {
                    writeWorker = writeCoroutine(message, submitType, inputType, onDone);
                    StartCoroutine(writeWorker);
                }
            }

            /// <summary>
            /// is_member must be present for the reply to count as valid, though its value is never
            /// read.
            /// </summary>
            private bool isValidWriteValue(Dictionary<string, object> dict)
            {
                if (dict == null) { return false; }
                return dict.ContainsKey("success") && dict.ContainsKey("err_info") && dict.ContainsKey("is_member");
            }

            /// <summary>
            /// A null message ends the coroutine without calling onDone.
            /// </summary>
            private IEnumerator writeCoroutine(string message, SubmitType submitType, InputType inputType, Action<bool, string> onDone)
            {
                if (message == null)
                {
                    writeWorker = null;
                    yield break;
                }
                var json = string.Empty;
                WWWForm post = new WWWForm();
                // Unless IsExecutiveUser is true, chat_type is always sent as 0, whatever
                // submitType the caller passed.
                post.AddField("chat_type", IsExecutiveUser ? ((int)submitType).ToString() : 0.ToString());
                post.AddField("state", ((int)inputType).ToString());
                post.AddField("message", message);
                using (WWW write = new WWW(NetworkManager.GetUri(apiWrite), post.data, header))
                {
                    float time = 0;
                    while (true)
                    {
                        if (write.isDone)
                        {
                            if (!string.IsNullOrEmpty(write.error))
                            {
                                // Every transport failure, empty reply or malformed reply gives
                                // the caller the same localized network error text.
                                if (onDone != null)
                                {
                                    onDone(false, LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_SIMPLE"));
                                }

                                writeWorker = null;
                                yield break;
                            }
                            break;
                        }
                        else if (!string.IsNullOrEmpty(write.error) || time >= NetworkManager.TimeOut)
                        {
                            if (onDone != null)
                            {
                                onDone(false, LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_SIMPLE"));
                            }
                            writeWorker = null;
                            yield break;
                        }
                        else
                        {
                            time += Time.unscaledDeltaTime;
                            yield return null;
                        }
                    }

                    json = write.text;
                }
                if (string.IsNullOrEmpty(json))
                {
                    if (onDone != null)
                    {
                        onDone(false, LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_SIMPLE"));
                    }
                    writeWorker = null;
                    yield break;
                }
                var dict = Json.Deserialize(json) as Dictionary<string, object>;
                if (dict == null || !isValidWriteValue(dict))
                {
                    if (onDone != null)
                    {
                        onDone(false, LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_SIMPLE"));
                    }
                    writeWorker = null;
                    yield break;
                }

                // A success value that cannot be converted counts as failure.
                bool success = false;
                try
                {
                    success = Convert.ToBoolean(dict["success"]);
                }
                catch { }

                // The error text stays empty unless err_info is a dictionary that holds
                // err_message.
                string error = string.Empty;
                var errorDict = dict["err_info"] as Dictionary<string, object>;
                if (errorDict != null && errorDict.ContainsKey("err_message"))
                {
                    error = errorDict["err_message"].ToString();
                }

                if (onDone != null)
                {
                    // onDone runs while writeWorker is still set, so a Write called from inside
                    // the callback is dropped.
                    onDone(success, error);
                }
                writeWorker = null;
                // A read follows every write that got a valid reply, whether it succeeded or not.
                read();
                yield return null;
            }

            private void Awake()
            {
                // Any second ChatManager, such as one placed in a scene, removes its own
                // GameObject, so only one manager exists at a time.
                if (fieldInstance != null)
                {
                    Destroy(gameObject);
                    return;
                }
                if (isQuitting)
                {
                    DestroyImmediate(gameObject);
                    return;
                }

                fieldInstance = this;
                // The manager and its cache survive scene loads.
                DontDestroyOnLoad(gameObject);

                // At this point IntervalTime reads the field default of -1, so currentTime starts
                // at -1.
                currentTime = IntervalTime;
                chats = new SortedList<ulong, Chat>(new UInt64Comparer());
                header = new Dictionary<string, string>()
                {
                    { "User-Agent", NetworkManager.UserAgent },
                };
            }

            /// <summary>
            /// Only the live singleton clears the static field; a duplicate destroyed in Awake
            /// leaves it alone.
            /// </summary>
            private void OnDestroy()
            {
                if (fieldInstance == this)
                {
                    fieldInstance = null;
                }
            }

            private void OnApplicationQuit()
            {
                isQuitting = true;
            }

            private void Update()
            {
                if (shouldStopCheck || !IsLegionMember || IntervalTime <= 0)
                {
                    return;
                }

                // Example: with IntervalTime 10, a check fires once currentTime reaches 10, then
                // the count restarts from the frame's delta. If the previous check is still
                // running, check does nothing, but the count still resets.
                if (currentTime >= IntervalTime)
                {
                    check();
                    currentTime = 0f;
                }
                currentTime += Time.unscaledDeltaTime;
            }

            /// <summary>
            /// Sorts ids ascending, the same order as ulong.CompareTo.
            /// </summary>
            public class UInt64Comparer : IComparer<ulong>
            {
                public int Compare(ulong x, ulong y)
                {
                    return x.CompareTo(y);
                }
            }
        }
    }
}
