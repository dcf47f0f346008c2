// The engine stand-in: coroutines (Coroutine, nested IEnumerators, WaitForSeconds, WaitForEndOfFrame) and the
// asynchronous operations they wait on (AsyncOperation, ResourceRequest, AssetBundleCreateRequest).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// One running routine: a stack of IEnumerators (a yielded IEnumerator runs nested) and what it waits on.
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal float m_ResumeAt;
		internal int m_LastFrame = -1;
		internal bool m_Done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Routine = routine;
			m_Stack.Push(routine);
		}

		internal bool Ready
		{
			get
			{
				object w = m_Wait;
				if (w is WaitForSeconds) return Time.time >= m_ResumeAt;
				if (w is Coroutine) return ((Coroutine)w).m_Done;
				if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
				if (w is WWW) return ((WWW)w).isDone;
				return !(w is WaitForEndOfFrame);
			}
		}

		// Runs up to the next yield that waits.
		internal void Step()
		{
			m_LastFrame = EngineHost.s_Frame;
			m_Wait = null;
			while (!m_Done)
			{
				if (m_Stack.Count == 0) { Finish(); return; }
				IEnumerator e = m_Stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); Finish(); return; }
				if (m_Done) return;
				if (!more) { m_Stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator) { m_Stack.Push((IEnumerator)y); continue; }
				if (y is Coroutine && ((Coroutine)y).m_Done) continue;
				if (y is WaitForSeconds) m_ResumeAt = Time.time + ((WaitForSeconds)y).m_Seconds;
				m_Wait = y;
				return;
			}
		}

		// A routine waiting on this one resumes at once.
		void Finish()
		{
			m_Done = true;
			foreach (Coroutine c in EngineHost.s_Coroutines.ToArray())
				if (!c.m_Done && c.m_Wait == this) c.Step();
		}
	}

	// Done from the frame after it was made (EngineHost.Frame).
	public class AsyncOperation : YieldInstruction
	{
		readonly int m_DoneFrame = EngineHost.s_Frame + 1;
		public bool isDone { get { return EngineHost.s_Frame >= m_DoneFrame; } }
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset { get { return m_Asset; } }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle m_Bundle;
		public AssetBundle assetBundle { get { return m_Bundle; } }
	}
}
