// Engine stand-in: coroutine handle and the yield instructions the frame loop understands.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal IEnumerator Root;
		internal string MethodName;
		internal MonoBehaviour Owner;
		internal object Waiting;
		internal float WaitUntilTime;
		internal int WaitFrame;
		internal bool Done;
		internal Coroutine() { }
		// A coroutine runs while its owner is alive and active.
		internal bool OwnerActive { get { return Owner != null && !Owner.destroyed && Owner.gameObjectRef.activeInHierarchy; } }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float until;
		public WaitForSecondsRealtime(float time) { until = Time.unscaledTime + time; }
		public override bool keepWaiting { get { return Time.unscaledTime < until; } }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		internal float progressValue;
		public virtual bool isDone { get { return done; } }
		public virtual float progress { get { return done ? 1f : progressValue; } }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		/// <summary>
		/// A handler added after Complete has run is never called here; in Unity, adding one to an
		/// operation that is already done calls it at once.
		/// </summary>
		public event Action<AsyncOperation> completed;
		internal void Complete() { done = true; progressValue = 1f; completed?.Invoke(this); }
	}
}
