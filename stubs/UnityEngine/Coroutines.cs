// Stand-in for the Unity engine: the things a coroutine yields (null, WaitForSeconds on scaled time,
// WaitForEndOfFrame, a nested IEnumerator, a Coroutine, a CustomYieldInstruction such as WWW, an
// AsyncOperation). Host steps them each frame.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done, m_endOfFrame;
		internal int m_waitFrame;
		internal float m_waitUntil = -1f;
		internal AsyncOperation m_waitOp;
		internal Coroutine m_waitCo;
		internal readonly List<Coroutine> m_waiters = new List<Coroutine>();
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// Yielded like a nested IEnumerator: it is asked each frame whether to keep waiting.
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	// A scene load: progress reaches 0.9 at the end of the next frame; the scene is built at the end of
	// a later frame in which allowSceneActivation is true, then isDone (progress 1).
	public class AsyncOperation : YieldInstruction
	{
		internal string m_scene;
		internal bool m_additive;
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}
}
