/*
 * Queues HTTP requests as tasks, runs a limited number of them at once through Unity's WWW, and
 * reports each outcome through optional callbacks keyed by an integer ID. Request builds a task
 * and appends it to the reserved list. Each Update adds elapsed unscaled time, moves tasks from
 * the front of the reserved list into the processed list while free slots remain, and moves done
 * or timed-out tasks into the finished list before invoking their callback. A task stays queryable
 * by ID until Release, a scene load (for auto-release tasks) or destruction of the singleton drops
 * it. Server addresses come from a ConstantData asset unless overridden.
 */
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;
using Jalvabex.Core;


namespace Jalvabex.Network {
	public sealed class NetworkManagerSecured : MonoBehaviour {
		private const string dataPath = "Prefab/Network/Data";
		public const float DefaultTimeOut = 60f;

		[Serializable]
		private class Task {
			private int id;
			/// <summary>
			/// Seconds counted since the request was queued, not since it started, so waiting in
			/// the queue uses up the timeout too.
			/// </summary>
			private float time;
			private WWW www;
			private Action<int, WWW> onSuccess;
			private Action<int> onError;
			private Action<int> onTimeOut;
			private bool autoRelease = true;
			private string url = string.Empty;
			private float timeOut = DefaultTimeOut;
			private byte[] post = new byte[0];
			private StatusType status = StatusType.Idle;


			public Task() {
				// getTask, GetStatus, HasRequested and Release all look the task up by this value.
				id = GetHashCode();
			}

			public int ID {
				get {return id;}
			}

			public bool AutoRelease {
				get {return autoRelease;}
				set {autoRelease = value;}
			}

			public string Url {
				get {return url;}
				set {url = value;}
			}

			public float Time {
				get {return time;}
				set {time = value;}
			}

			public float TimeOut {
				get {return timeOut;}
				set {timeOut = value;}
			}

			public byte[] Post {
				get {return post;}
				set {post = value;}
			}

			public StatusType Status {
				get {return status;}
				set {status = value;}
			}

			public WWW Www {
				get {return www;}
				set {www = value;}
			}

			public Action<int, WWW> OnSuccess {
				get {return onSuccess;}
				set {onSuccess = value;}
			}

			public Action<int> OnError {
				get {return onError;}
				set {onError = value;}
			}

			public Action<int> OnTimeOut {
				get {return onTimeOut;}
				set {onTimeOut = value;}
			}
		}

		public enum SpeedType {
			Low,
			Normal,
			High,
			VeryHigh,
		}

		public enum UserAgentType {
			Native,
			WebView,
		}

		/// <summary>
		/// A task holds one value at a time: Busy from Request, then one of TimeOut, Error or
		/// Success from finishTask; GetStatus reports Idle for an ID it cannot find.
		/// </summary>
		[Flags]
		public enum StatusType {
			Idle    = 1 << 0,
			Busy    = 1 << 1,
			Error   = 1 << 2,
			TimeOut = 1 << 3,
			Success = 1 << 4
		}

		/// <summary>
		/// Upper bound on requests in flight at once; the Speed setter rewrites it.
		/// </summary>
		private int maxConnection = 2;
		private ThreadPriority threadPriority = ThreadPriority.Normal;

		/// <summary>
		/// Holds every live task whatever its stage; each of the other three lists holds tasks in
		/// one stage: queued, running, or done but not yet released.
		/// </summary>
		private List<Task> allTasks       = new List<Task>();
		private List<Task> reservedTasks  = new List<Task>();
		private List<Task> processedTasks = new List<Task>();
		private List<Task> finishedTasks = new List<Task>();

		public SpeedType Speed {
			get {
				// Inverse of the setter: 1 connection reads as Low, 4 as VeryHigh.
				return (SpeedType)(maxConnection - 1);
			}

			set {
				// Low allows 1 concurrent request, Normal 2, High 3, VeryHigh 4; the priority
				// chosen below is applied to each WWW as it starts, so running requests keep their
				// old priority.
				maxConnection = (int)value + 1;

				switch (value) {
					case SpeedType.Low: {
						threadPriority = ThreadPriority.Low;
					}
					break;

					case SpeedType.Normal: {
						threadPriority = ThreadPriority.BelowNormal;
					}
					break;

					case SpeedType.High: {
						threadPriority = ThreadPriority.Normal;
					}
					break;

					default: {
						threadPriority = ThreadPriority.High;
					}
					break;
				}
			}
		}

		private static NetworkManagerSecured instance = null;
		public static NetworkManagerSecured Instance {
			get {
				if (instance == null) {
					// Adding the component runs its Awake, which assigns instance, so the getter
					// returns the new manager.
					var go = new GameObject(typeof(NetworkManagerSecured).GetType().Name, typeof(NetworkManagerSecured));
				}

				return instance;
			}
		}

		public string UserAgent {
			get {
				return GetUserAgent();
			}
		}

		public string WebViewUserAgent {
			get {
				return GetUserAgent(UserAgentType.WebView);
			}
		}

		private ConstantData constantData;

		public ConstantData ConstantData {
			get {
				return constantData;
			}
		}

		private string overrideFqdn;

		public string OverrideFqdn {
			get {
				return overrideFqdn;
			}

			set {
				overrideFqdn = value;
			}
		}

		private string overrideSfqdn ;

		public string OverrideSfqdn {
			get {
				return overrideSfqdn;
			}

			set {
				overrideSfqdn = value;
			}
		}

		private string overrideDir;

		public string OverrideDir {
			get {
				return overrideDir;
			}

			set {
				overrideDir = value;
			}
		}

		public string Fqdn {
			get {
				// A null override falls back to the asset value; an empty string is not null and
				// so replaces it.
				return (overrideFqdn == null ? constantData.Fqdn : overrideFqdn);
			}
		}

		public string Sfqdn {
			get {
				return (overrideSfqdn == null ? constantData.Sfqdn : overrideSfqdn);
			}
		}

		public string Dir {
			get {
				return overrideDir == null ? constantData.Dir : overrideDir;
			}
		}

		public string GetBaseServer() {
			return GetBaseServer(false);
		}

		public string GetBaseServer(bool isSecure) {
			// Host and directory are joined as they are, with no separator inserted.
			return (isSecure ? Sfqdn : Fqdn) + Dir;
		}

		public string GetUserAgent(UserAgentType type = UserAgentType.Native) {
			// The second field is n for Native and w for WebView; the rest is the app version,
			// operating system and device model, the last two in brackets.
			var secure = type == UserAgentType.Native ? "n" : "w";
			var deviceModel = SystemInfo.deviceModel;

			return string.Format("SWFC-U/{0}/{1}/[{2}]/[{3}]", secure, SystemData.GetVersionName(), SystemInfo.operatingSystem, deviceModel);
		}

		/// <summary>
		/// All overloads feed the last one; by default tasks auto-release on scene load and time
		/// out after DefaultTimeOut seconds.
		/// </summary>
		public int Request(string url) {
			return Request(url, true, null, null, null, null, DefaultTimeOut);
		}

		public int Request(string url, bool autoRelease) {
			return Request(url, autoRelease, null, null, null, null, DefaultTimeOut);
		}

		public int Request(string url, Dictionary<string, string> post) {
			return Request(url, true, post, null, null, null, DefaultTimeOut);
		}

		public int Request(string url, bool autoRelease, Dictionary<string, string> post) {
			return Request(url, autoRelease, post, null, null, null, DefaultTimeOut);
		}

		public int Request(string url, bool autoRelease, Dictionary<string, string> post, float timeOut) {
			return Request(url, autoRelease, post, null, null, null, timeOut);
		}

		public int Request(string url, Action<int, WWW> onSuccess) {
			return Request(url, true, null, onSuccess, null, null, DefaultTimeOut);
		}

		public int Request(string url, Action<int, WWW> onSuccess, Action<int> onError, Action<int> onTimeOut) {
			return Request(url, true, null, onSuccess, onError, onTimeOut, DefaultTimeOut);
		}

		public int Request(string url, bool autoRelease, Action<int, WWW> onSuccess, Action<int> onError, Action<int> onTimeOut) {
			return Request(url, autoRelease, null, onSuccess, onError, onTimeOut, DefaultTimeOut);
		}

		public int Request(string url, Dictionary<string, string> post, Action<int, WWW> onSuccess, Action<int> onError, Action<int> onTimeOut) {
			return Request(url, true, post, onSuccess, onError, onTimeOut, DefaultTimeOut);
		}

		public int Request(string url, bool autoRelease, Dictionary<string, string> post, Action<int, WWW> onSuccess, Action<int> onError, Action<int> onTimeOut) {
			return Request(url, autoRelease, post, onSuccess, onError, onTimeOut, DefaultTimeOut);
		}

		public int Request(string url, bool autoRelease, Dictionary<string, string> post, Action<int, WWW> onSuccess, Action<int> onError, Action<int> onTimeOut, float timeOut) {
			var body = string.Empty;

			// Builds a form-encoded body, e.g. {a: "x y", b: null} gives a=x%20y&b=; keys and
			// values are percent-escaped and an empty value leaves nothing after the equals sign.
			if (post != null) {
				var index = 0;
				foreach (var e in post) {
					body += ((index == 0 ? string.Empty : "&") + Uri.EscapeDataString(e.Key) + "=" + (string.IsNullOrEmpty(e.Value) ? string.Empty : Uri.EscapeDataString(e.Value)));
					index++;
				}	
			}

			var task = new Task();
			task.Url = url;
			task.AutoRelease = autoRelease;
			// Without a dictionary Post stays null; an empty dictionary yields a zero-length byte
			// array instead.
			task.Post = post == null ? null : Encoding.UTF8.GetBytes(body);
			task.TimeOut = timeOut;
			// Busy from the moment of queueing, even before a connection slot is free.
			task.Status = StatusType.Busy;
			task.OnSuccess = onSuccess;
			task.OnError = onError;
			task.OnTimeOut = onTimeOut;

			allTasks.Add(task);
			reserveTask(task);

			// Nothing is sent here; updateProcessedTask starts the request during Update.
			return task.ID;
		}

		private void reserveTask(Task task) {
			reservedTasks.Add(task);
		}

		private void processTask(Task task) {
			// Every request carries the Native user agent.
			task.Www = new WWW(task.Url, task.Post, new Dictionary<string, string>{{"User-Agent", UserAgent}});
			task.Www.threadPriority = threadPriority;
			// Must leave the reserved list before the next pass of updateProcessedTask, which
			// always takes reservedTasks[0]; otherwise the same task would be started twice.
			reservedTasks.Remove(task);
			processedTasks.Add(task);
		}

		private void finishTask(Task task, StatusType status) {
			// The task moves to finishedTasks before its callback runs, so the callback sees the
			// final status and may call Release.
			task.Status = status;
			processedTasks.Remove(task);
			finishedTasks.Add(task);

			switch (status) {
				case StatusType.TimeOut: {
					if (task.OnTimeOut != null) {
						task.OnTimeOut(task.ID);
					}
				}
				break;

				case StatusType.Error: {
					if (task.OnError != null) {
						Debug.LogError(task.Www.error);
						task.OnError(task.ID);
					}
				}
				break;

				case StatusType.Success: {
					if (task.OnSuccess != null) {
						task.OnSuccess(task.ID, task.Www);
					}
				}
				break;
			}
		}

		/// <summary>
		/// Linear search of allTasks; the first match wins.
		/// </summary>
		private Task getTask(int id) {
			var len = allTasks.Count;
			for (int i = 0; i < len; i++) {
				var task = allTasks[i];
				if (id == task.ID) {
					return task;
				}
			}

			return null;
		}

		public StatusType GetStatus(int id) {
			var task = getTask(id);

			// Released tasks also report Idle, since release removes them from allTasks.
			return task == null ? StatusType.Idle : task.Status;
		}

		/// <summary>
		/// True from Request until the task is released, whatever its status.
		/// </summary>
		public bool HasRequested(int id) {
			var len = allTasks.Count;
			for (int i = 0; i < len; i++) {
				var task = allTasks[i];
				if (id == task.ID) {
					return true;
				}
			}

			return false;
		}

		public WWW GetWww(int id) {
			var task = getTask(id);

			// The WWW exists from the moment the task starts until it is released, so a finished
			// response stays readable here until then.
			return task == null ? null : task.Www;
		}

		public void Release(int id) {
			var task = getTask(id);
			if (task != null) {
				release(task);
			}
		}

		/// <summary>
		/// Disposes the WWW and drops the task from every list so no later Update or lookup touches
		/// it.
		/// </summary>
		private void release(Task task) {
			var www = task.Www;
			if(www != null) {
				www.Dispose();
				task.Www = null;
			}

			allTasks.Remove(task);
			if (reservedTasks.Contains(task)) {
				reservedTasks.Remove(task);
			}

			if (processedTasks.Contains(task)) {
				processedTasks.Remove(task);
			}

			if (finishedTasks.Contains(task)) {
				finishedTasks.Remove(task);
			}
		}

		private void Awake() {
			// A second manager removes this component and leaves the first in charge; its
			// OnDestroy then returns early because instance is not it.
			if(instance != null ) {
				Destroy(this);
				return;
			}

			instance = this;
			gameObject.name = typeof(NetworkManagerSecured).Name;
			constantData = Resources.Load<ConstantData>(dataPath);

			// Survives scene changes, so queued requests persist; OnLevelWasLoaded releases only
			// the auto-release ones.
			DontDestroyOnLoad(gameObject);
		}

		/// <summary>
		/// Time is added before new tasks start, and new tasks start before the finish check, which
		/// then sees them with a WWW in place.
		/// </summary>
		private void Update() {
			updateTime();
			updateProcessedTask();
			updateFinishedTask();
		}

		private void updateTime() {
			var len0 = reservedTasks.Count;
			for (int i = 0; i < len0; i++) {
				// Unscaled time, so changing Time.timeScale does not pause timeouts.
				reservedTasks[i].Time += Time.unscaledDeltaTime;
			}

			var len1 = processedTasks.Count;
			for (int i = 0; i < len1; i++) {
				processedTasks[i].Time += Time.unscaledDeltaTime;
			}
		}

		private void updateProcessedTask() {
			// Free slots are maxConnection minus running tasks; e.g. 3 allowed, 1 running and 5
			// queued starts the first 2 in queue order. If as many or more are running than
			// allowed, nothing starts.
			for (int i = maxConnection - processedTasks.Count; i > 0; i--) {
				if (reservedTasks.Count <= 0) {
					break;
				}

				var task = reservedTasks[0];
				processTask(task);
			}
		}

		private void updateFinishedTask() {
			// Iterates a copy because finishTask removes tasks from processedTasks.
			var temp = new List<Task>(processedTasks);

			var len = temp.Count;
			for (int i = 0; i < len; i++) {
				var task = temp[i];

				// A negative TimeOut disables the limit. The timeout is checked before isDone, so
				// a request that completes on the frame it crosses the limit reports TimeOut.
				if (task.TimeOut >= 0f && task.Time >= task.TimeOut) {
					finishTask(task, StatusType.TimeOut);
				} else if (task.Www != null) {
					if (task.Www.isDone) {
						// An empty error string counts as success.
						finishTask(task, string.IsNullOrEmpty(task.Www.error) ? StatusType.Success : StatusType.Error);
					}
				} else {
					// A running task with no WWW is treated as failed.
					finishTask(task, StatusType.Error);
				}
			}
		}

		private void OnLevelWasLoaded(int level) {
			var len = allTasks.Count;
			// Copied because release changes allTasks; tasks with AutoRelease off survive the
			// scene change.
			var temp = new List<Task>(allTasks);

			for (int i = 0; i < len; i++) {
				var task = temp[i];

				if (!task.AutoRelease) {
					continue;
				}

				release(task);
			}
		}

		private void OnDestroy() {
			// Only the registered manager releases tasks, so destroying a duplicate leaves the
			// live queue alone.
			if(instance != this) {
				return;
			}

			var temp = new List<Task>(allTasks);
			var len = temp.Count;
			for (int i = 0; i < len; i++) {
				var task = temp[i];

				release(task);
			}

			// Cleared so the next Instance access creates a fresh manager.
			instance = null;
		}
	}
}
