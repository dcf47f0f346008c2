/*
 * Fills a rescue button with the leader name of a team and sets its time label to "00", after
 * giving the root object an open/close controller. If appTeamManager has no team at the given
 * index, the button is marked invalid and its root is hidden.
 */
using UnityEngine;

public class appUIRescueButtonControl {

	GameObject m_RootObj;
	UILabel m_NameLabel;
	UILabel m_TimeLabel;

	private bool m_IsInitialized;

	private int m_TeamIdx = -1;
	private bool m_Valid = true;

	private appUiOpenCloseController m_OpenCloseCtrl;
	
	private string m_Name = string.Empty;

	public void Initialize(GameObject root, int teamIdx)
	{
		if(root == null) return;

		m_RootObj = root;

		if(m_RootObj!=null){
			m_OpenCloseCtrl = new appUiOpenCloseController();
			m_OpenCloseCtrl.Initialize (m_RootObj);
			m_OpenCloseCtrl.DontPlayMiddleTween = false;
		}


		appTeam team = appTeamManager.instance.GetTeam(teamIdx);
		if(team == null){
			m_Valid = false;

			m_RootObj.SetActive(false);
			return;
		}

		// Only reached with a team present. It reads the name from the team's player leader.
		m_Name = 	team.GetPlayerLeader().GetName();

		m_TeamIdx = teamIdx;

		GameObject obj = NGUIUtil.FindChildAll(m_RootObj, "NameLabel");
		if( obj != null) m_NameLabel = obj.GetComponent<UILabel>();

		obj = NGUIUtil.FindChildAll(m_RootObj, "TimeLabel");
		if( obj != null) m_TimeLabel = obj.GetComponent<UILabel>();

		if( m_NameLabel != null) m_NameLabel.text = m_Name;
		if( m_TimeLabel != null) m_TimeLabel.text = "00";

		m_IsInitialized = true;

	}

	public void Release()
	{
		m_RootObj = null;
		m_NameLabel = null;
		m_TimeLabel = null;
	}

	public void Update()
	{
		// Does nothing before a successful Initialize or for an invalid team. Otherwise it looks
		// the team up again and returns either way.
		if(!m_IsInitialized)return;
		if(!m_Valid) return;
		

		appTeam team = appTeamManager.instance.GetTeam(m_TeamIdx);
		if(team == null){
			return;
		}
	}

}
