// A stand-in for the Unity engine (not Unity itself): coroutine handles and the things a coroutine can yield.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_methodName;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal int m_waitFrame;
		internal bool m_done;
		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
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
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly System.Func<bool> m_predicate;
		public WaitUntil(System.Func<bool> predicate) { m_predicate = predicate; }
		public override bool keepWaiting { get { return !m_predicate(); } }
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly System.Func<bool> m_predicate;
		public WaitWhile(System.Func<bool> predicate) { m_predicate = predicate; }
		public override bool keepWaiting { get { return m_predicate(); } }
	}

	// 完了を待てるもの (AsyncOperation, WWW)
	internal interface IAwaitable { bool IsReady { get; } }
}
