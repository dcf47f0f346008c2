using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Named states, each with begin/main/end handlers. Reset switches at once; RequestState switches
/// on the next Update, running end of the old state, then begin of the new one. proc, time and
/// frameCount start again from 0 on every switch.
/// </summary>
public class sysStateMachine
{
	public delegate void StateMethod(sysStateMachine state);

	//-------------------------------------------------------------
	private class State
	{
		public string name;
		public StateMethod begin;
		public StateMethod main;
		public StateMethod end;
	}

	private List<State> m_States = new List<State>();
	private int m_Current = -1;
	private int m_Prev = -1;
	private int m_Request = -1;
	// Counts switches, so a Reset made inside an end handler stops the switch that ran it.
	private int m_ChangeCount = 0;
	private StateMethod m_ChangeCallback;

	private int m_Proc = 0;
	private float m_Time = 0.0f;
	private int m_FrameCount = 0;

	//-------------------------------------------------------------
	public int proc { get { return m_Proc; } set { m_Proc = value; } }				// ステート内の工程
	public float time { get { return m_Time; } set { m_Time = value; } }			// ステート経過時間(秒)
	public int frameCount { get { return m_FrameCount; } }							// ステート経過フレーム

	//-------------------------------------------------------------
	//	初期化
	public void Initialize()
	{
		m_States.Clear();
		m_Current = -1;
		m_Prev = -1;
		m_Request = -1;
		m_Proc = 0;
		m_Time = 0.0f;
		m_FrameCount = 0;
	}

	//-------------------------------------------------------------
	//	ステート登録 (戻り値はステートID)
	public int AddState(string name, StateMethod begin = null, StateMethod main = null, StateMethod end = null)
	{
		State state = new State();
		state.name = name;
		state.begin = begin;
		state.main = main;
		state.end = end;
		m_States.Add(state);
		return m_States.Count - 1;
	}
	// The callers pass group 0 only; it makes no difference to the state.
	public int AddState(int group, string name, StateMethod begin, StateMethod main, StateMethod end)
	{
		return AddState(name, begin, main, end);
	}

	//-------------------------------------------------------------
	//	ステート変更時のコールバック
	public void SetChangeCallback(StateMethod callback)
	{
		m_ChangeCallback = callback;
	}

	//-------------------------------------------------------------
	//	即時変更 (旧ステートの終了処理は呼ばない)
	public void Reset(string name)
	{
		int id = FindState(name);
		if (id == -1)
		{
			Debug.LogWarning("sysStateMachine : unknown state > " + name);
			return;
		}
		m_Request = -1;
		Change(id);
	}

	//-------------------------------------------------------------
	//	変更リクエスト (次の Update で変更)
	public void RequestState(string name)
	{
		int id = FindState(name);
		if (id == -1)
		{
			Debug.LogWarning("sysStateMachine : unknown state > " + name);
			return;
		}
		m_Request = id;
	}

	//-------------------------------------------------------------
	//	更新
	public void Update()
	{
		Update(false);
	}
	public void Update(bool force)
	{
		// A begin handler may request again; every pending request is taken before main runs.
		while (m_Request != -1)
		{
			int next = m_Request;

			// The end handler still sees the request (GetRequestStateName) it is leaving for.
			int count = m_ChangeCount;
			if (m_Current != -1 && m_States[m_Current].end != null)
			{
				m_States[m_Current].end(this);
			}
			if (m_Request == next)
			{
				m_Request = -1;
			}
			if (count != m_ChangeCount)
			{
				continue;
			}
			Change(next);
		}

		if (m_Current != -1 && m_States[m_Current].main != null)
		{
			m_States[m_Current].main(this);
		}

		m_Time += sysTimerManager.DeltaTime;
		m_FrameCount++;
	}

	//-------------------------------------------------------------
	//	経過時間
	public float GetTime() { return m_Time; }
	public void ResetTime() { m_Time = 0.0f; }

	//-------------------------------------------------------------
	//	ステート取得
	public int GetCurrentState() { return m_Current; }
	public int GetRequestState() { return m_Request; }
	public bool IsRequestState() { return m_Request != -1; }
	public string GetCurrentStateName() { return GetName(m_Current); }
	public string GetPrevStateName() { return GetName(m_Prev); }
	public string GetRequestStateName() { return GetName(m_Request); }

	//-------------------------------------------------------------
	//	ステート比較
	public bool EqualState(string name)
	{
		return m_Current != -1 && m_States[m_Current].name == name;
	}
	public bool EqualStateAndReq(string name)
	{
		return EqualState(name) || (m_Request != -1 && m_States[m_Request].name == name);
	}

	//-------------------------------------------------------------
	private void Change(int id)
	{
		m_ChangeCount++;
		m_Prev = m_Current;
		m_Current = id;
		m_Proc = 0;
		m_Time = 0.0f;
		m_FrameCount = 0;

		if (m_ChangeCallback != null)
		{
			m_ChangeCallback(this);
		}
		if (m_States[id].begin != null)
		{
			m_States[id].begin(this);
		}
	}

	private int FindState(string name)
	{
		return m_States.FindIndex((State s) => { return s.name == name; });
	}

	private string GetName(int id)
	{
		return id != -1 ? m_States[id].name : string.Empty;
	}
}
