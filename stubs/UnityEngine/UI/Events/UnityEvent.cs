// Engine stand-in: UnityEngine.Events (UnityAction delegates, UnityEventBase, UnityEvent and UnityEvent<T0..T3>).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	public enum UnityEventCallState
	{
		Off = 0,
		EditorAndRuntime = 1,
		RuntimeOnly = 2
	}

	/// <summary>
	/// Holds the runtime listeners (added by AddListener). Persistent listeners come from scenes and prefabs, which
	/// are not written in this stand-in: the start adds the ones it wires for them (Host.AddPersistentListener).
	/// Invoke runs the persistent listeners, then the runtime ones in the order they were added, over a copy of the
	/// list, so a listener that adds or removes listeners does not break the running call.
	/// </summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		private sealed class PersistentCall
		{
			public string methodName = string.Empty;
			public UnityEventCallState callState = UnityEventCallState.RuntimeOnly;
			public Delegate call;
		}

		private readonly List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		private readonly List<Delegate> m_Calls = new List<Delegate>();

		public int GetPersistentEventCount()
		{
			return m_PersistentCalls.Count;
		}

		public string GetPersistentMethodName(int index)
		{
			if (index < 0 || index >= m_PersistentCalls.Count)
			{
				return string.Empty;
			}
			return m_PersistentCalls[index].methodName;
		}

		public void SetPersistentListenerState(int index, UnityEventCallState state)
		{
			if (index < 0 || index >= m_PersistentCalls.Count)
			{
				return;
			}
			m_PersistentCalls[index].callState = state;
		}

		/// <summary>Removes the runtime listeners; persistent ones stay, as in Unity.</summary>
		public void RemoveAllListeners()
		{
			m_Calls.Clear();
		}

		internal void AddPersistentCall(Delegate call)
		{
			m_PersistentCalls.Add(new PersistentCall { methodName = call.Method.Name, call = call });
		}

		protected void AddCall(Delegate call)
		{
			if (call != null)
			{
				m_Calls.Add(call);
			}
		}

		protected void RemoveCall(Delegate call)
		{
			if (call != null)
			{
				m_Calls.Remove(call);
			}
		}

		/// <summary>A copy of the persistent listeners that are not off and the runtime ones, taken when Invoke starts.</summary>
		protected List<Delegate> PrepareInvoke()
		{
			var calls = new List<Delegate>();
			foreach (var persistent in m_PersistentCalls)
			{
				if (persistent.call != null && persistent.callState != UnityEventCallState.Off)
				{
					calls.Add(persistent.call);
				}
			}
			calls.AddRange(m_Calls);
			return calls;
		}

		/// <summary>A listener whose target is a destroyed engine object is skipped, as in Unity.</summary>
		protected static bool AllowInvoke(Delegate call)
		{
			object target = call.Target;
			if (target == null)
			{
				return true;
			}
			var engineObject = target as Object;
			if (!ReferenceEquals(engineObject, null))
			{
				return engineObject != null;
			}
			return true;
		}

		public override string ToString()
		{
			return base.ToString() + " " + GetType().FullName;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public UnityEvent()
		{
		}

		public void AddListener(UnityAction call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction call)
		{
			RemoveCall(call);
		}

		public void Invoke()
		{
			foreach (var call in PrepareInvoke())
			{
				if (AllowInvoke(call))
				{
					((UnityAction)call)();
				}
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public UnityEvent()
		{
		}

		public void AddListener(UnityAction<T0> call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			RemoveCall(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (var call in PrepareInvoke())
			{
				if (AllowInvoke(call))
				{
					((UnityAction<T0>)call)(arg0);
				}
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public UnityEvent()
		{
		}

		public void AddListener(UnityAction<T0, T1> call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction<T0, T1> call)
		{
			RemoveCall(call);
		}

		public void Invoke(T0 arg0, T1 arg1)
		{
			foreach (var call in PrepareInvoke())
			{
				if (AllowInvoke(call))
				{
					((UnityAction<T0, T1>)call)(arg0, arg1);
				}
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public UnityEvent()
		{
		}

		public void AddListener(UnityAction<T0, T1, T2> call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction<T0, T1, T2> call)
		{
			RemoveCall(call);
		}

		public void Invoke(T0 arg0, T1 arg1, T2 arg2)
		{
			foreach (var call in PrepareInvoke())
			{
				if (AllowInvoke(call))
				{
					((UnityAction<T0, T1, T2>)call)(arg0, arg1, arg2);
				}
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
	{
		public UnityEvent()
		{
		}

		public void AddListener(UnityAction<T0, T1, T2, T3> call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction<T0, T1, T2, T3> call)
		{
			RemoveCall(call);
		}

		public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
		{
			foreach (var call in PrepareInvoke())
			{
				if (AllowInvoke(call))
				{
					((UnityAction<T0, T1, T2, T3>)call)(arg0, arg1, arg2, arg3);
				}
			}
		}
	}
}
