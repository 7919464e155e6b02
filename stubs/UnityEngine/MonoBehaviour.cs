// Stand-in for the Unity engine: Behaviour (enabled, isActiveAndEnabled) and MonoBehaviour
// (coroutines, Invoke); the messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy, ...) are
// found by name and sent by Host.
using System.Collections;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set { if (m_enabled == value) return; m_enabled = value; if (this is MonoBehaviour mb) Host.Refresh(mb); }
		}
		public bool isActiveAndEnabled { get { return m_enabled && !m_destroyed && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_on, m_started;

		// As in Unity, a coroutine runs to its first yield at once; it stops when the object is deactivated or destroyed.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { m_owner = this };
			c.m_stack.Push(routine);
			Host.s_routines.Add(c);
			Host.Step(c);
			return c;
		}

		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.m_owner == this) routine.m_done = true; }

		public void Invoke(string methodName, float time)
		{
			Host.s_invokes.Add(new Host.Invocation { owner = this, method = methodName, time = Time.time + time });
		}
	}
}
