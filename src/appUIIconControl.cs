/*
 * Shows a count as a row of child icons named by a prefix and a two-digit index, each optionally
 * paired with a blank placeholder. Initialize hides every icon and blank it finds, then shows the
 * first activeNum. Update moves the shown count one step per call toward a target, turning an icon
 * on and its blank off, or the reverse.
 */
using UnityEngine;

public class appUIIconControl  {


	private GameObject[] m_Targets;  
	
	private GameObject[] m_Blanks;
	
	private GameObject m_RootObj;
	
	private int m_ObjNum;
	private int m_CurrentCnt;

	private bool m_IsInitialized;

	public int currentCnt
	{
		get{return m_CurrentCnt;}
	}

	public void Initialize(GameObject root , string prefix, string blankSurfix, int num, int activeNum)
	{
		if(root == null) return;
		if(num <= 0) return;

		m_RootObj = root;
		m_ObjNum = num;

		m_Targets = new GameObject[m_ObjNum];
		m_Blanks = new GameObject[m_ObjNum];

		GameObject targetObj = null;
		for(int i=0;i< m_ObjNum;i++)
		{
			// Names are 1-based and zero-padded. With prefix "Icon", slot 0 looks for "Icon01",
			// and its blank is "Icon01" followed by blankSurfix.
			string surfix = prefix + (i+1).ToString("00");
			targetObj = NGUIUtil.FindChildAll(m_RootObj, surfix);
			if(targetObj==null)
			{
				Debug.LogWarning("Not found " + surfix + " @ " + m_RootObj.name);
				// A missing icon leaves the slot null. Add and Reduce still count the slot but do
				// not change any object for it.
				continue;
			}
			
			targetObj.SetActive(false);
			
			m_Targets[i] = targetObj;
			
			if(!string.IsNullOrEmpty(blankSurfix))
			{
                string blankStr = surfix + blankSurfix;
				targetObj = NGUIUtil.FindChildAll(m_RootObj, blankStr);
				if(targetObj==null)
				{
					Debug.LogWarning("Not found " + blankStr + " @ " + m_RootObj.name);
					continue;
				}
				
				targetObj.SetActive(false);
				
				m_Blanks[i] = targetObj;
			}
		}

		m_IsInitialized = true;

		// すでに存在するやつを事前作成
		activeNum = Mathf.Clamp(activeNum, 0, m_ObjNum);
		// activeNum is clamped to 0..num before this loop, so e.g. 9 with 5 slots shows all 5.
		for(int i=0;i<activeNum;i++)
		{
			Add ();
		}
	}

	public void Release()
	{
		m_CurrentCnt = 0;

		m_RootObj = null;
		for(int i=0;i<m_ObjNum;i++)
		{
			m_Targets[i] = null;
			m_Blanks[i] = null;
		}
		m_Targets = null;
		m_Blanks = null;

	}

	private void Add()
	{
		if(!m_IsInitialized)return;
		if(m_CurrentCnt >= m_ObjNum)return;

		if(m_Targets[m_CurrentCnt] != null) { m_Targets[m_CurrentCnt].SetActive(true); }
		if(m_Blanks != null && m_Blanks[m_CurrentCnt] != null) { m_Blanks[m_CurrentCnt].SetActive(false);}
		
		m_CurrentCnt++;
		
	}

	private void Reduce()
	{
		if(!m_IsInitialized)return;
		if(m_CurrentCnt <= 0)return;
		
		if(m_Targets[m_CurrentCnt -1] != null) { m_Targets[m_CurrentCnt -1].SetActive(false); }
		
		if(m_Blanks != null && m_Blanks[m_CurrentCnt - 1] != null) { m_Blanks[m_CurrentCnt - 1].SetActive(true);}
		
		m_CurrentCnt--;
	}

	private void ReduceAll()
	{
		if(!m_IsInitialized)return;
		if(m_CurrentCnt <= 0)return;

		while(currentCnt > 0)
		{
			Reduce();
		}
	}

	/// <summary>
	/// Only one step is taken per call, so going from 2 to a target of 5 takes three calls.
	/// </summary>
	public void Update(int targetNum)
	{
		if(!m_IsInitialized)return;

		if(currentCnt == targetNum) return;
		
		if(currentCnt < targetNum) 					Add();
		else Reduce();
	}

}
