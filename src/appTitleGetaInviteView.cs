/*
 * Sends the player to an external web page for an invitation and waits for the result to come back
 * through PlayerPrefs. When the main state begins, the first phase clears the first-awake flag,
 * opens the page and moves to waiting. Waiting shows a loading indicator and polls the
 * "inviteProc" key on each tick. A value of 1 stores the invitation code as the inviting player's
 * friend code, a value above 1 ends with no code, and a wait past 15 also ends it. The End phase
 * pops the view once and then stays in PostEnd.
 */
using UnityEngine;

public class appTitleGetaInviteView : sysViewBase {

	public enum TouchEvent {
		CLOSE,

		MAX,
		NONE,
	}

	private enum Phase
	{
		FirstPhase,
		WaitURLScheme,
		End,
		PostEnd,
	}
	private Phase m_Phase;

	public appTitleGetaInviteView( string id ) : base( id ) {

	}

	public override void Initialize( sysViewController controller )
	{
		base.Initialize( controller );
	}
	public override void Release()
	{
		base.Release();
	}

	public override void UpdateEvent() {
		base.UpdateEvent();
    }

	public override void Update()
	{
		base.Update();
	}

	public override void UpdateBackground() {
		base.UpdateBackground();
	}

	private void SetPhase( Phase phase ) {
		m_Phase = phase;
		m_State.time = 0.0f;
		m_State.proc = 0;
	}
	private void StartConnectingIcon() {
		if (NGUILoading.HasInstance() == false) {
			NGUILoading.Create("connecting", true);
		}
	}
	private void CloseConnectingIcon() {
		// ローディング削除.
		if (NGUILoading.HasInstance() == true)
			NGUILoading.Destroy();
	}

	//#################################################################
	//状態
	//#################################################################
	//読み込み.
	protected override void		StateLoad_Begin(sysStateMachine state) {

    }

	protected override void		StateLoad_Main(sysStateMachine state) {
		base.StateLoad_Main(state);
	}

	protected override void		StateLoad_End(sysStateMachine state) {
		base.StateLoad_End(state);
	}

	//開く.
	protected override void		StateOpen_Begin(sysStateMachine state) {
		base.StateOpen_Begin(state);
	}

	protected override void		StateOpen_Main(sysStateMachine state) {
		base.StateOpen_Main(state);
	}

	protected override void		StateOpen_End(sysStateMachine state) {
		base.StateOpen_End(state);
	}

	//メイン状態.
	protected override void		StateMain_Begin(sysStateMachine state) {
		base.StateMain_Begin(state);
		SetPhase(Phase.FirstPhase);
	}

	protected override void		StateMain_Main(sysStateMachine state) {
		switch(m_Phase)
		{
		case Phase.FirstPhase:
			appPlayerPrefs.OffFirstAwake();
			string ApiEudUrl = "http://www.game-portal.example/redirect/index.html";
			sysUtilPlugin.OpenURL(ApiEudUrl);
			// The phase moves on right after opening the page, so the URL is opened only once.
			SetPhase(Phase.WaitURLScheme);
			break;
		
		case Phase.WaitURLScheme:
			MainProc_WaitURLScheme(state);
			break;
					
		case Phase.End:
			viewController.Pop();
			// PostEnd does nothing, so Pop is requested only once even though StateMain_Main keeps
			// running.
			SetPhase(Phase.PostEnd);
			break;

		case Phase.PostEnd:
			break;
		};
	}

	protected override void		StateMain_End(sysStateMachine state) {
		base.StateMain_End(state);
	}

	void MainProc_WaitURLScheme(sysStateMachine state)
	{
		if (NGUILoading.HasInstance() == false) {
			NGUILoading.Create("loading", false);
		}
		// -1 is the default when the key is absent, so the view keeps waiting; 0 and other values
		// below 1 are treated the same way.
		int proc = PlayerPrefs.GetInt("inviteProc", -1);
		if(proc == 1)
		{
			string INVITATION_KEY = "invitation";
			string INVITATIONCODE = PlayerPrefs.GetString(INVITATION_KEY);
			
			// セット
			appPlayerPrefs.SetInvitatePlayerFriendCode(INVITATIONCODE);
			// Both keys are deleted once read, so a later wait does not pick up this result again.
			PlayerPrefs.DeleteKey(INVITATION_KEY);
			PlayerPrefs.DeleteKey("inviteProc"); // 招待待ちの状態を解除
			SetPhase(Phase.End);
		}
		else if(proc>1)
		{
			PlayerPrefs.DeleteKey("inviteProc"); // 招待待ちの状態を解除
			SetPhase(Phase.End);
		}
		
		// タイムオーバーもある
		if(state.time > 15)
		{
			SetPhase(Phase.End);
		}
		
		// クローズ演出中に閉じられては困る
		if(m_Phase!=Phase.WaitURLScheme)
		{
			if (NGUILoading.HasInstance() == true)
				NGUILoading.Destroy();
		}
	}
}
