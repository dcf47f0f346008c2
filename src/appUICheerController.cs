/*
 * Runs a shake-to-cheer overlay. A singleton controller wraps each numbered fairy widget and one
 * shake prompt under a root object in a nested state machine that moves idle → in → loop → out →
 * idle and plays a tween group for each stage. StartCheer inserts every widget and enables the
 * gyro. Once every fairy is in loop, Update treats each detected shake as a cheer: each active
 * fairy draws a weighted point/effect entry and adds it to the local team at its own screen
 * position. Shakes are capped per call of StartCheer, and reaching the cap calls EndCheer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Mathf = UnityEngine.Mathf;

public class appUICheerController
{

	/// <summary>
	/// Tracks whether cheering was last started or ended, so a repeated StartCheer or EndCheer call
	/// returns without doing anything.
	/// </summary>
	private enum Phase : int {
		None = 0,
		Start,
		End
	}

	//=========================================================================
	// 様式・定数.
	//=========================================================================

	private class UICheer
	{

		// Tween identifier.
		private const int TWEEN_IN		= 20;
		/// <summary>
		/// These are group ids passed to NGUITweenList.GetGroup; the in, loop and out states each
		/// play one group.
		/// </summary>
		private const int TWEEN_LOOP	= 21;
		private const int TWEEN_OUT		= 22;

		/// <summary>
		/// The root's own active flag is what IsActive reports; Update skips the state machine
		/// while it is off.
		/// </summary>
		private GameObject		m_Root		= null;
		/// <summary>
		/// The child UISprite named "Fairy"; GetPosInNGUI measures from it.
		/// </summary>
		private UISprite		m_MainSprite= null;
		/// <summary>
		/// Its scale is reset to zero each time the in state begins.
		/// </summary>
		private GameObject		m_Light		= null;
		private NGUITweenList	m_Tweens	= null;
		private sysStateMachine	m_State		= null;

		/// <summary>
		/// For fairies this is the number in the object name minus one; the prompt uses 0.
		/// </summary>
		private int m_Index = -1;

		public UICheer( GameObject root, int index )
		{
			// 初期化
			m_Root			= root;
			m_MainSprite	= NGUIUtil.FindChildComponentAll< UISprite >( root, "Fairy", true );
			m_Light			= NGUIUtil.FindChildAll( root, "LightSphere", true );
			m_Index			= index;

			// Tween.
			m_Tweens = new NGUITweenList();
			// Built from the root so the group ids above can be looked up later.
			m_Tweens.Initialize( root, true );

			// State.
			m_State = new sysStateMachine();
			// Idle registers no handlers, so updates in it do nothing.
			m_State.AddState( "idle" , null, null, null );
			m_State.AddState( "in"   , new sysStateMachine.StateMethod( StateIn_Begin   ), new sysStateMachine.StateMethod( StateIn_Main   ), null );
			m_State.AddState( "loop" , new sysStateMachine.StateMethod( StateLoop_Begin  ), new sysStateMachine.StateMethod( StateLoop_Main  ), null );
			m_State.AddState( "out"  , new sysStateMachine.StateMethod( StateOut_Begin   ), new sysStateMachine.StateMethod( StateOut_Main   ), null );
			m_State.Reset( "idle" );

			// 非表示にしておく.
			if( m_Root != null ) {
				// Kept hidden until Insert.
				m_Root.SetActive( false );
			}
		}

		/** アクティブチェック */
		public bool IsActive
		{
			// activeSelf reads only this object's own flag and ignores inactive parents.
			get { return m_Root != null ? m_Root.activeSelf : false; }
		}

		public bool isLoopState {
			get {
				// IsEnableShake checks this flag on every fairy before accepting shakes.
				return m_State.GetCurrentStateName () == "loop";
			}
		}

		public int Index {
			get { return m_Index; }
		}

		/** 開放 */
		public void Release()
		{
			// Only clears references; m_State is kept.
			m_Root		= null;
			m_MainSprite= null;
			m_Light		= null;

			if( m_Tweens != null ) {
				m_Tweens.Release();
				m_Tweens = null;
			}
		}

		/** 更新 */
		public void Update()
		{
			if( IsActive == false ) {
				return;
			}

			// ステートマシーン更新.
			m_State.Update( true );
		}

		/** アクティブ */
		public void Activate()
		{
			if( m_Root != null ) {
				m_Root.SetActive( true );
			}
		}

		/** 非アクティブ */
		public void Deactivate()
		{
			if( m_Root != null ) {
				m_Root.SetActive( false );
			}
		}

		/** In開始 */
		private void StateIn_Begin( sysStateMachine state )
		{
			if( m_Root != null ) {
				// Resets the position and the light scale so the in tween starts from a known
				// pose.
				m_Root.transform.localPosition = Vector3.zero;
			}
			if( m_Light != null ) {
				m_Light.transform.localScale = Vector3.zero;
			}

			// 演出開始.
			PlayTween( TWEEN_IN );
		}

		/** In処理中 */
		private void StateIn_Main( sysStateMachine state )
		{
			// 終了を検知.
			if( IsPlayingTween( TWEEN_IN ) == false ) {
                // 次はループ.
                state.RequestState("loop");
                state.proc = 10;
			}
		}

		/** Loop開始 */
		private void StateLoop_Begin( sysStateMachine state )
		{
			// StateLoop_Main is empty, so the widget stays in loop until Out is called.
			PlayTween( TWEEN_LOOP );
		}

		/** Loop処理中 */
		private void StateLoop_Main( sysStateMachine state )
		{
		}

		/** Out開始 */
		private void StateOut_Begin( sysStateMachine state )
		{
			PlayTween( TWEEN_OUT );
		}

		/** Out処理中 */
		private void StateOut_Main( sysStateMachine state )
		{
			// 終了を検知.
			if( IsPlayingTween( TWEEN_OUT ) == false ) {
				// Once the out tween stops, the widget hides itself and returns to idle.
				if( m_Root != null ) {
					m_Root.SetActive( false );
				}

				// 待機に戻す.
				state.RequestState( "idle" );
			}
		}

		/** 挿入 */
		public void Insert()
		{
			// Activates the root first because Update ignores inactive widgets and would never
			// step into the in state.
			if( m_Root != null ) {
				m_Root.SetActive( true );
			}
			m_State.RequestState( "in" );
		}

		/** 削除 */
		public void Out()
		{
			// Ignored in idle and out, so a widget that was never inserted stays hidden and a
			// running out tween is not restarted.
			if( m_State.GetCurrentStateName() != "idle" &&
				m_State.GetCurrentStateName() != "out" ) {
				m_State.RequestState( "out" );
			}
		}

		/**
		  * 声援を受け取る.
		  * 
		  * @param param 受け取るパラメータ
		  */
		public void OnCheer( ParamInfo param )
		{
			// The sprite position is taken in panel space and then converted to a 3D position. It
			// is computed even when param is null, but then nothing is added.
			Vector3 NGUI_pos = GetPosInNGUI();
			Vector3 Unity_pos = NGUIUtil.GetNGUITo3DPos( NGUI_pos );

			if( param != null ) {
				appTeamManager.localTeam.AddEnergyBombSegment( param, Unity_pos );
			}
		}

		/** Tween再生 */
		private void PlayTween( int twGrp )
		{
			if( m_Tweens != null ) {
				NGUITweenList.Group grp = m_Tweens.GetGroup( twGrp );
				if( grp != null ) {
					grp.Play( true );
				}
			}
		}

		/** Tween停止 */
		private void StopTween( int twGrp )
		{
			if( m_Tweens != null ) {
				NGUITweenList.Group grp = m_Tweens.GetGroup( twGrp );
				if( grp != null ) {
					// Stops the group by disabling each of its tweeners.
					foreach( UITweener tween in grp.tweens ) {
						tween.enabled = false;
					}
				}
			}
		}

		/** Tweenチェック */
		private bool IsPlayingTween( int twGrp )
		{
			if( m_Tweens != null ) {
				NGUITweenList.Group grp = m_Tweens.GetGroup( twGrp );
				if( grp != null ) {
					// A missing or empty group counts as not playing, so the in and out states
					// move on at their next update.
					if( grp.tweens.Length > 0 ) {
						return grp.IsEnable();
					}
				}
			}
			return false;
		}

		public Vector3 GetPosInNGUI() {
			if( m_MainSprite == null ) {
				return Vector3.zero;
			}

			// The walk up the hierarchy stops once it has included this panel's own transform.
			UIPanel uiPanel = m_MainSprite.panel;

			Vector3 pos = Vector3.zero;
			// Each step scales the running offset by the current transform's scale and then adds
			// its local position. Example: a sprite at (10,0) under a parent at (5,0) with scale 2
			// gives 10*2+5 = (25,0). If the panel is not an ancestor, the walk goes on to the
			// scene root.
			for( Transform t = m_MainSprite.transform; t != null; t = t.parent ) {
				Vector3 offsetPos = t.localPosition;
				// Depth is dropped, so the result stays in the panel plane.
				offsetPos.z = 0.0f;

				Vector3 scale = t.localScale;
				pos = Vector3.Scale( pos, scale );

				pos += offsetPos;
				if( t == uiPanel.transform ) {
					break;
				}
			}
			return pos;
		}
	}

	/// <summary>
	/// Holds a point value and an effect name as read-only data; the selector returns one of these
	/// per draw.
	/// </summary>
	public class ParamInfo {
		private	int			m_Point;		// 加算ポイント.
		private	string		m_Effect;		// エフェクト名.

		public ParamInfo( int pt, string eff )
		{
			m_Point		= pt;
			m_Effect	= eff;
		}

		public int point {
			get { return m_Point; }
		}

		public string effectName {
			get { return m_Effect; }
		}
	}

	//=========================================================================
	// メンバ変数.
	//=========================================================================

	private UICheer[]		m_Cheers			= null;		// 声援.
	/// <summary>
	/// The single "ShakeDevice" prompt. It is inserted and removed like a fairy but is ignored by
	/// IsEnableShake and OnShake.
	/// </summary>
	private UICheer			m_Telop				= null;		// 振ってね.
	/// <summary>
	/// 999 stays in place when the area count is not positive.
	/// </summary>
	private int				m_MaxShakePerWave = 999;		// 1wave毎の最大振動回数.
	private Phase			m_Phase				= Phase.None;
	private sysProbSelector< ParamInfo >	m_Selector	= null;	// 演出選択

	private static sysProbSelector< ParamInfo >.Compare ait;

	// 現在のWave中に発生したシェイクの数.
	private int				m_CurrentWaveShakeNum		= 0;	// wave毎に0にする.

	//=========================================================================
	// コンストラクタ.
	//=========================================================================

	/** コンストラクタ */
	public appUICheerController( GameObject root )
	{
		// ジャイロをOFFにしておく.
		sysInputManager.DisableGyro();

		// 妖精.
		List< UICheer > listCheer = new List< UICheer >();
		// Looks up Fairy01, Fairy02 and so on until the first missing number. With Fairy01 to
		// Fairy03 present, this gives indices 0, 1 and 2; a Fairy05 after a gap is never found.
		int nIdxStart = 1;
		for( GameObject fairy = NGUIUtil.FindChildAll( root, "Fairy" + nIdxStart.ToString( "00" ), true ); fairy != null;
			fairy = NGUIUtil.FindChildAll( root, "Fairy" + (++nIdxStart).ToString( "00" ), true ) ) {
			var obj = new UICheer( fairy, nIdxStart-1 );
			listCheer.Add( obj );
		}

		// 振ってねサインは1つだけ配置可能.
		{
			// Only one prompt is looked up.
			GameObject shakePopup = NGUIUtil.FindChildAll( root, "ShakeDevice" );
			if( shakePopup != null ) {
				m_Telop = new UICheer( shakePopup, 0 );

				// サインの作成.
				m_Telop.Deactivate();
			}
		}

		// 見えないので消しておく
		{
			GameObject obj = NGUIUtil.FindChildAll( root, "BBInfo" );
			if( obj != null ) {
				obj.SetActive( false );
			}
		}

		// 作成登録.
		m_Cheers= listCheer.ToArray();
		// Set here as well as in Create, so a directly constructed controller is also registered.
		// InitSegmentParameter runs after this and reads the local team's stage setting.
		m_Instance = this;
		InitSegmentParameter();
	}

	//=========================================================================
	// インスタンス.
	//=========================================================================
	private static appUICheerController m_Instance = null;
	public static appUICheerController instance {
		get { return m_Instance; }
	}

	//=========================================================================
	// 各種メソッド.
	//=========================================================================

	/** 開放 */
	public void Release()
	{
		// 声援.
		if( m_Cheers != null && m_Cheers.Length > 0 ) {
			for( int i = 0; i < m_Cheers.Length; ++i ) {
				m_Cheers[i].Release();
				m_Cheers[i] = null;
			}
			m_Cheers = null;
		}
		// 振ってね.
		if( m_Telop != null ) {
			m_Telop.Release();
			m_Telop = null;
		}
        if (m_Selector != null)
        {
            m_Selector.Release();
            m_Selector = null;
        }
		// 登録解除.
		m_Instance = null;
	}

	/** 更新 */
	public void Update()
	{
		// 声援.
		if( m_Cheers != null && m_Cheers.Length > 0 ) {
			// Widgets are stepped before the shake check below.
			foreach( var c in m_Cheers ) {
				if( c != null ) {
					c.Update();
				}
			}
		}
		// 振ってね.
		if( m_Telop != null ) {
			m_Telop.Update();
		}
		// シェイクによる応援処理.
		if( IsEnableShake() && sysInputManager.IsShake() ) {
			OnShake();
		}
	}

	/** 区間パラメータの初期化 */
	private void InitSegmentParameter() {
		// wave毎の最大シェイク回数計算.
		var max_shake = appCommonParam.GetConstInt( appCommonParam.Category.GAME, "cheer_max" );
		var num_wave = appTeamManager.localTeam.stageSetting.GetAreaNum();
		if( num_wave > 0 ) {
			// Ceiling division: a cheer_max of 10 over 3 areas gives 10/3 = 3 plus 1 for the
			// remainder, so 4 per wave. Across all waves the total can exceed cheer_max.
			m_MaxShakePerWave = max_shake / num_wave;
			if( max_shake % num_wave > 0 ) {
				m_MaxShakePerWave++;
			}
		}

		// エフェクト発動確率計算.
		float shakePt1w		= appCommonParam.GetConstInt( appCommonParam.Category.GAME, "cheer_weight_pt1" );
		float shakePt2w		= appCommonParam.GetConstInt( appCommonParam.Category.GAME, "cheer_weight_pt2" );
		float shakePt3w		= appCommonParam.GetConstInt( appCommonParam.Category.GAME, "cheer_weight_pt3" );

		int shakePt1		= appCommonParam.GetConstInt( appCommonParam.Category.GAME, "cheer_pt1" );
		int shakePt2		= appCommonParam.GetConstInt( appCommonParam.Category.GAME, "cheer_pt2" );
		int shakePt3		= appCommonParam.GetConstInt( appCommonParam.Category.GAME, "cheer_pt3" );

		// 抽選機構生成.
        m_Selector = new sysProbSelector<ParamInfo>( ( ParamInfo a, ParamInfo b ) => { return a.point == b.point; } );
		m_Selector.Initialize();
		// Three tiers, each pairing a point value with an effect name and its own weight.
		m_Selector.Add( new ParamInfo( shakePt1, "eff_genkiball" ), shakePt1w );
		m_Selector.Add( new ParamInfo( shakePt2, "eff_genkiball_M" ), shakePt2w );
		m_Selector.Add( new ParamInfo( shakePt3, "eff_genkiball_L" ), shakePt3w );
	}

	/** 区間パラメータのリセット */
	private void ResetSegmentParameter() {
		m_CurrentWaveShakeNum = 0;
	}

	/** 声援開始 */
	public void StartCheer()
	{	
		// 声援が存在しない場合、即終了.
		if( m_Cheers == null || m_Cheers.Length == 0 ) {
			return;
		}

		// Phase becomes Start only when fairies exist, so with none, IsStarted stays false.
		if( m_Phase == Phase.Start ) {
			return;
		}
		m_Phase = Phase.Start;

		// ジャイロスタート.
		sysInputManager.EnableGyro();

		// 声援の開始.
		for( int i = 0; i < m_Cheers.Length; ++i ) {
			UICheer cheer = m_Cheers[i];
			if( cheer != null ) {
				cheer.Insert();
			}
		}
		// テロップの開始.
		if( m_Telop != null ) {
			m_Telop.Insert();
		}

		// The cap counts shakes from this StartCheer onward.
		ResetSegmentParameter();
	}

	/** 声援終了 */
	public void EndCheer()
	{
		// Sets phase to End, after which StartCheer may run again; a null m_Cheers is tolerated
		// here.
		if( m_Phase == Phase.End ) {
			return;
		}
		m_Phase = Phase.End;

		// ジャイロストップ.
		sysInputManager.DisableGyro();

		// 声援の終了.
		for( int i = 0; m_Cheers != null && i < m_Cheers.Length; ++i ) {
			if( m_Cheers[ i ] != null ) {
				m_Cheers[ i ].Out();
			}
		}
		// テロップの終了.
		if( m_Telop != null ) {
			m_Telop.Out();
		}
	}

	/** シェイクごとに演出を一回やる */
	private void OnShake()
	{
		// 上限に達したら、シェイクを受け入れない.
		if( m_CurrentWaveShakeNum >= m_MaxShakePerWave ) {
			return;
		}

		// Every active fairy draws separately, so one shake with three active fairies adds three
		// segments but counts once.
		foreach( var c in m_Cheers ) {
			if( c == null ) {
				continue;
			}
			if( c.IsActive == true ) {

				ParamInfo eff = null;

				if( m_Selector != null ) {
					eff = m_Selector.Select();
				}
				if( eff != null ) {
					c.OnCheer( eff );
				}
			}
		}

		// シェイク効果音.
		appSoundManager.instance.PlaySE( "tapThanks_b" );

		// 回数を加算.
		m_CurrentWaveShakeNum++;

		// 上限に達した場合は、終了する.
		if( m_CurrentWaveShakeNum >= m_MaxShakePerWave ) {
			// EndCheer starts the out tweens, so fairies leave loop and IsEnableShake turns false.
			EndCheer();
		}
	}

	/** 全てを非表示にする */
	public void AllDisable()
	{
		// Hides roots directly without changing states. The prompt is hidden only when the fairy
		// array exists.
		if( m_Cheers != null ) {
			foreach( var c in m_Cheers ) {
				c.Deactivate();
			}
			if( m_Telop != null ) {
				m_Telop.Deactivate();
			}
		}
	}

	/** 応援開始が可能かチェック */
	public bool IsEnableShake()
	{
		if( m_Cheers == null ) {
			return false;
		}
		// If the array is empty, the loop finds nothing and this returns true.
		foreach( var c in m_Cheers ) {
			if( !c.isLoopState ) {
				return false;
			}
		}
		return true;
	}

	//=========================================================================
	// 静的メソッド.
	//=========================================================================

	/** 開始フェーズのチェック */
	public static bool IsStarted()
	{
		// False when no instance exists.
		return (instance != null && instance.m_Phase == Phase.Start );
	}

	/** 生成 */
	public static void Create( GameObject root )
	{
		// 作成.
		if( instance == null ) {
			// A second Create call is ignored while an instance exists; the constructor itself
			// assigns m_Instance.
			m_Instance = new appUICheerController( root );
		}
	}

	/** 削除 */
	public static void Remove()
	{
		if( m_Instance != null ) {
			// Release already clears m_Instance; clearing it again here changes nothing.
			m_Instance.Release();
			m_Instance = null;
		}
	}
}
