using System.Collections.Generic;

/// <summary>
/// ポーズ管理.
/// A stack of pause handles with Default at the bottom. PauseAll sets the pause of every handle
/// on the stack at that moment, so a handle pushed afterwards (a menu, a cut-in) keeps running
/// while the rest is paused.
/// </summary>
public class sysPauseProc
{
	private static sysPauseProc m_Default = new sysPauseProc("default");
	private static List<sysPauseProc> m_Stack = new List<sysPauseProc>() { m_Default };

	private string m_Name;
	private bool m_Paused;

	public static sysPauseProc Default { get { return m_Default; } }
	public bool isPaused { get { return m_Paused; } }

	//-------------------------------------------------------------
	private sysPauseProc(string name)
	{
		m_Name = name;
	}

	//-------------------------------------------------------------
	//	追加
	public static sysPauseProc Push(string name)
	{
		sysPauseProc proc = new sysPauseProc(name);
		m_Stack.Add(proc);
		return proc;
	}

	//-------------------------------------------------------------
	//	削除 (Default は残る)
	public static void Pop(sysPauseProc proc)
	{
		if (proc != m_Default)
		{
			m_Stack.Remove(proc);
		}
	}
	public static void Pop(string name)
	{
		int idx = m_Stack.FindLastIndex((sysPauseProc p) => { return p.m_Name == name; });
		if (idx > 0)
		{
			m_Stack.RemoveAt(idx);
		}
	}

	//-------------------------------------------------------------
	//	最上段
	public static sysPauseProc Peek()
	{
		return m_Stack[m_Stack.Count - 1];
	}

	//-------------------------------------------------------------
	//	全体ポーズ
	public static void PauseAll(bool pause)
	{
		for (int i = 0; i < m_Stack.Count; i++)
		{
			m_Stack[i].m_Paused = pause;
		}
	}
}
