/*
 * Queues notification windows for a team and shows them one at a time in each player's balloon UI.
 * The public Add methods build Param entries and append them to m_Logs. Flag, boss and treasure
 * events are also keyed in m_Params, so each type and index pair is queued once until Initialize
 * clears that registry. Update is called every frame and moves the head entry through NONE,
 * DISP_BEGIN, DISP and DISP_END: it calls the matching Enable method for the team's players, waits
 * the entry's timeMax seconds, then calls the matching Disable method and drops the entry. The
 * static GetScore reads the m_Params of several instances and gives a 1.2 multiplier to whoever
 * took each flag earliest.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// チェックポイント(吹き出し)
/// </summary>
public class appCheckPoint
{
	/// <summary>
	/// Stage of the head entry of m_Logs as Update moves it along. DISP_END lasts one frame before
	/// the phase returns to NONE.
	/// </summary>
	public enum LogPhase
	{
		NONE,			// ログ無し
		DISP_BEGIN,		// 表示の開始
		DISP,			// 表示中
		DISP_END,		// 表示の終了
	}

	/// <summary>
	/// Event kind of a queued entry. For COMMON windows it picks the text key and the icon in
	/// SetupCommonBalloon, and together with an index it forms the m_Params key.
	/// </summary>
	public enum Type
	{
		NONE,				// なし
		
		FLAG,				// フラグ取得
		
		BOSS_APPEAR,		// ボス出現
		BOSS_ESCAPE,		// ボス脱出
		BOSS_DEAD,			// ボス死亡
		BOSS_DIZZY,			// ボスめまい付与
		
		TRESURE,			// 宝箱の出現
		
		WAVE_START,			// ウェーブ開始
		WAVE_CLEAR,			// ウェーブ出現数クリア
		WAVE_MOVING,		// ウェーブ移動
		WAIT_CONTINUE,		// 次のウェーブへ進行待ち
	}

	/// <summary>
	/// Which window of the balloon's NGUIWindowList an entry opens. The values before MAX are in
	/// the same order as the eight keys in WINDOW_KEY.
	/// </summary>
	public enum WindowMode
	{
		COMMON,				// 共通のメッセージウィンドウ
		
		CLEAR_TIME,			// ウェーブクリアタイム表示のウィンドウ
		
		BOSS_ESCAPE_SOLO,	// ボス脱出のメッセージウィンドウ（ソロ用）
		BOSS_ESCAPE_MULTI,	// ボス脱出のメッセージウィンドウ（マルチ用・貢献度表示）

		ALERT,				// ボス出現
		
		RANKING,			// ウェーブ終了時のランキング表示
		
		WAVE_START,			// ウェーブスタート
		WAVE_MOVING,		// ウェーブ移動
		
		/// <summary>
		/// Not a window: m_CurrentWindow holds this value while nothing is on screen.
		/// </summary>
		MAX,				// 数
	}

	// 設定引数
	public class Param
	{
		/// <summary>
		/// ウィンドウの種類
		/// </summary>
		public WindowMode mode;
		
		/// <summary>
		/// タイプ
		/// </summary>
		public Type type;

		/// <summary>
		/// タイプ別　インデックス
		/// </summary>
		public int index;

		/// <summary>
		/// タイプ別　時間
		/// </summary>
		public float timer;

		/// <summary>
		/// 汎用 int値1
		/// </summary>
		public int iValue1;
		
		/// <summary>
		/// 汎用 int値2
		/// </summary>
		public int iValue2;
		
		/// <summary>
		/// 汎用 float値1
		/// </summary>
		public float fValue1;
		
		/// <summary>
		/// ログ表示する秒数
		/// </summary>
		public float timeMax = 3.0f;
	}

	/// <summary>
	/// 自動ウィンドウを閉じる処理管理
	/// </summary>
	private class AutoClose
	{
		/// <summary>
		/// 有効かどうか
		/// </summary>
		public bool enable = false;
		
		/// <summary>
		/// ウィンドウまでの時間
		/// </summary>
		public float time = 0.0f;
		
		/// <summary>
		/// 消す対象
		/// </summary>
		public appTeamPlayer target = null;
		
		/// <summary>
		/// 消してよいタイミングの宣言が来たときに呼ばれる処理
		/// </summary>
		public System.Action<appTeamPlayer> onClose = null;

		/// <summary>
		/// 表示秒数
		/// </summary>
		public float timeMax = 2.0f;

		/// <summary>
		/// ウィンドウを閉じてよいかどうか
		/// </summary>
		public bool IsClose { get { return enable && time >= timeMax; } }

		/// <summary>
		/// 更新
		/// </summary>
		public void Update()
		{
			// Time only advances after Enable, so IsClose stays false on a disabled instance
			// whatever time holds.
			if( enable == true )
			{
				time += sysTimerManager.DeltaTime;
			}
		}
		
		/// <summary>
		/// 閉じる許可をもらったら自動で閉じる処理を有効にする
		/// </summary>
		public void Enable( float in_timeMax, appTeamPlayer in_target, System.Action<appTeamPlayer> in_onClose )
		{
			// Enabling again resets the clock, so a second call before closing starts a fresh
			// timeMax period.
			enable	= true;
			timeMax	= in_timeMax;
			time	= 0.0f;
			target	= in_target;
			onClose = in_onClose;
		}
		
		/// <summary>
		/// 無効にして次回のために初期化する
		/// </summary>
		public void Disable()
		{
			enable	= false;
			time	= 0.0f;
			target	= null;
			onClose = null;
		}

		/// <summary>
		/// 閉じてよい
		/// </summary>
		public void Close()
		{
			// The callback runs only when both a target and a callback were given. The instance is
			// disabled either way, but target and onClose are kept until Disable.
			if( target != null && onClose != null )
			{
				onClose( target );
			}
			enable = false;
		}
	}

	/// <summary>
	/// Clears only the duplicate registry. Entries already queued in m_Logs stay and are still
	/// shown.
	/// </summary>
	public void Initialize()
	{
		m_Params.Clear();
	}

	public void Release()
	{
	}

	/// <summary>
	/// Used both as the display time in seconds for the windows queued by the AddEnable methods and
	/// as the tween group number that EnableAlert plays.
	/// </summary>
	private const int TWEEN_LOOP = 2;
	/// <summary>
	/// Window names looked up in the balloon's NGUIWindowList. Each Enable and Disable pair uses
	/// one fixed position, for example 4 for the alert.
	/// </summary>
	private readonly string[] WINDOW_KEY = { "Common", "ClearTime", "EscapeSolo", "EscapeMulti", "Alert", "Ranking", "WaveStart", "WaveMoving"};

	/// <summary>
	/// Full scale of the contribution display. It is the gauge height for a 100 percent share and
	/// the total that the shown percentages are made to reach.
	/// </summary>
	private const int CONTRIBUTE_GRAPH_MAX = 100;
	
	/// <summary>
	/// True from the frame the alert opens until its entry is removed, because m_CurrentWindow
	/// follows the head entry while it is shown.
	/// </summary>
	public bool IsBossApeerAlert { get { return m_CurrentWindow == WindowMode.ALERT; } }

	/// <summary>
	/// Registry keyed by GetKey, so AddFlag, AddBossAppear, AddBossEscape_MultiNotLocal and
	/// AddTresure queue each type and index once. Entries stay here after they leave m_Logs, and
	/// GetScore reads the flag entries.
	/// </summary>
	private Dictionary<string, Param>	m_Params = new Dictionary<string, Param>();
	/// <summary>
	/// Display queue: index 0 is the entry on screen and later ones wait. The same Param can appear
	/// more than once when AddBossDizzy reuses it.
	/// </summary>
	private List<Param>		m_Logs = new List<Param>();
	
	private appCheckPoint.WindowMode m_CurrentWindow = WindowMode.MAX;
			
	/// <summary>
	/// Update asks this team, through CallPlayer, to run each Enable and Disable method for its
	/// players.
	/// </summary>
	public appCheckPoint( appTeam team )
	{
		m_Team = team;
	}

	/// <summary>
	/// Must be called once per frame. Each entry takes one frame to leave NONE, at least its
	/// timeMax seconds in DISP, then one frame in DISP_END, so queued windows never overlap.
	/// </summary>
	public void Update()
	{
		switch( m_LogPhase )
		{
		case LogPhase.NONE:
			// An empty queue keeps the machine idle here.
			if( m_Logs.Count > 0 )
			{
				m_LogPhase = LogPhase.DISP_BEGIN;
			}
			break;
		case LogPhase.DISP_BEGIN:
			if( m_Team != null )
			{
				// The head entry's mode picks the Enable method. The method runs for each player
				// that CallPlayer passes, with values read from the same head entry.
				switch( m_Logs[0].mode )
				{
				case WindowMode.COMMON:// 共通網羅ウィドウ
					m_Team.CallPlayer( ( appTeamPlayer p ) =>
					                  {
						EnableBalloon( p, m_Logs[0] );
					} );
					break;
				case WindowMode.CLEAR_TIME://ウェーブクリア（クリア時間表示）
					m_Team.CallPlayer( ( appTeamPlayer p ) =>
					                  {
						EnableClearTime( p, m_Logs[0].index, m_Logs[0].timer );
					} );
					break;
				case WindowMode.BOSS_ESCAPE_SOLO:// ボス脱出メッセージ
					m_Team.CallPlayer( ( appTeamPlayer p ) =>
					                  {
						EnableBossEscapeSolo( p );
					} );
					break;
				case WindowMode.BOSS_ESCAPE_MULTI:// マルチ用ボス脱出メッセージ（倒した際の貢献度表示アリ）
					m_Team.CallPlayer( ( appTeamPlayer p ) =>
					                  {
						EnableBossEscapeMulti( p, m_Logs[0].index );
					} );
					break;
				case WindowMode.ALERT:// ボス出現メッセージ
					m_Team.CallPlayer( ( appTeamPlayer p ) =>
					                  {
						EnableAlert( p );
					} );
					break;
				case WindowMode.RANKING:// 全プレイヤーのウェーブ終了時のランキング表示
					m_Team.CallPlayer( ( appTeamPlayer p ) =>
					                  {
						EnableRanking( p, m_Logs[0].iValue1 );
					} );
					break;
				case WindowMode.WAVE_START:// ウェーブスタートメッセージ
					m_Team.CallPlayer( ( appTeamPlayer p ) =>
					                  {
						EnableWaveStart( p );
					} );
					break;
				case WindowMode.WAVE_MOVING:// 次のウェーブに進む際のメッセージ
					m_Team.CallPlayer( ( appTeamPlayer p ) =>
					                  {
						EnableWaveMoving( p );
					} );
					break;
				}

				// Timing starts only after the windows are opened, so the display time is measured
				// from this frame.
				m_LogTime = 0.0f;
				m_LogPhase = LogPhase.DISP;
				m_CurrentWindow = m_Logs[0].mode;
			}
			else
			{
				// Without a team nothing can be shown, so the entry is dropped without being
				// displayed.
				m_Logs.RemoveAt( 0 );
				m_LogPhase = LogPhase.NONE;
				m_CurrentWindow = WindowMode.MAX;
			}
			break;
		case LogPhase.DISP:
			// Uses Unity's frame delta, unlike AutoClose, which uses sysTimerManager.DeltaTime.
			// With timeMax 3 at about 60 frames per second, the window closes after roughly 180
			// frames. AddWaveClear and the similar methods can lower timeMax to 1 even for this
			// entry while it is on screen.
			m_LogTime += Time.deltaTime;
			if( m_LogTime >= m_Logs[0].timeMax )
			{
				// The same mode picks the Disable method that closes the window opened in
				// DISP_BEGIN.
				switch( m_Logs[0].mode )
				{
				case WindowMode.COMMON:// 共通網羅ウィドウ
					m_Team.CallPlayer( ( appTeamPlayer p ) =>
					                  {
						DisableBalloon( p );
					} );
					break;
				case WindowMode.CLEAR_TIME://ウェーブクリア（クリア時間表示）
					m_Team.CallPlayer( ( appTeamPlayer p ) =>
					                  {
						DisableClearTime( p );
					} );
					break;
				case WindowMode.BOSS_ESCAPE_SOLO:// ボス脱出メッセージ
					m_Team.CallPlayer( ( appTeamPlayer p ) =>
					                  {
						DisableBossEscapeSolo( p );
					} );
					break;
				case WindowMode.BOSS_ESCAPE_MULTI:// マルチ用ボス脱出メッセージ（倒した際の貢献度表示アリ）
					m_Team.CallPlayer( ( appTeamPlayer p ) =>
					                  {
						DisableBossEscapeMulti( p );
					} );
					break;
				case WindowMode.ALERT:// ボス出現メッセージ
					m_Team.CallPlayer( ( appTeamPlayer p ) =>
					                  {
						DisableAlert( p );
					} );
					break;
				case WindowMode.RANKING:// 全プレイヤーのウェーブ終了時のランキング表示
					m_Team.CallPlayer( ( appTeamPlayer p ) =>
					                  {
						DisableRanking( p );
					} );
					break;
				case WindowMode.WAVE_START:// ウェーブスタートメッセージ
					m_Team.CallPlayer( ( appTeamPlayer p ) =>
					                  {
						DisableWaveStart( p );
					} );
					break;
				case WindowMode.WAVE_MOVING:// 次のウェーブに進む際のメッセージ
					m_Team.CallPlayer( ( appTeamPlayer p ) =>
					                  {
						DisableWaveMoving( p );
					} );
					break;
				}
				// Any phase that DisableBalloon or EnableClearTime wrote is replaced here by
				// DISP_END, which turns into NONE on the next frame.
				m_Logs.RemoveAt( 0 );
				m_LogPhase = LogPhase.DISP_END;
				m_CurrentWindow = WindowMode.MAX;
			}
			break;
		case LogPhase.DISP_END:
			m_LogPhase = LogPhase.NONE;
			break;
		}
	}
	
	// メッセージウィンドウ表示
	private void EnableBalloon( appTeamPlayer player, appCheckPoint.Param param )
	{
		// Players that are neither local nor connected get nothing. The same guard opens every
		// Enable and Disable method except DisableBalloon.
		if( player.isLocal == false && player.IsConnected() == false )
		{
			return;
		}

		// The window is reached through the player's balloon object, then its NGUIWindowList, then
		// the window by name. If any link is missing, the call ends silently.
		GameObject target = player.GetBalloon();
		if( target == null )
		{
			return ;
		}
		NGUIWindowList window_list = target.GetComponent<NGUIWindowList>();
		if( window_list == null )
		{
			return ;
		}

		// Position 0 of WINDOW_KEY is the common window.
		NGUIWindowBase window = window_list.Activate( WINDOW_KEY[0] );
		SetupCommonBalloon( player, window, param );
	}

	/// <summary>
	/// Fills the common message window from one entry. EnableRanking also calls this with the
	/// ranking window's background.
	/// </summary>
	private void SetupCommonBalloon( appTeamPlayer player, NGUIWindowBase window, appCheckPoint.Param param )
	{
		if( window == null )
		{
			return ;
		}
		// The first call on a window caches the label and the icon objects in valueList, so later
		// calls skip the child search. A window whose valueList already holds fields is used as it
		// is.
		if( window.valueList.Count == 0 )
		{
			GameObject root = window.gameObject;
			if( root != null )
			{
				GameObject object_label = NGUIUtil.FindChildAll( root, "textLabel" );
				if( object_label != null )
				{
					window.valueList.AddField( "label", object_label.GetComponent<UILabel>() );
				}
				window.valueList.AddField( "flag", NGUIUtil.FindChildAll( root, "IconFlag", true ) );
				window.valueList.AddField( "enemy", NGUIUtil.FindChildAll( root, "IconEnemy", true ) );
				window.valueList.AddField( "wave", NGUIUtil.FindChildAll( root, "IconWave", true ) );
			}
		}

		// All texts come from one UI message set. Without it, the window keeps whatever text and
		// icons it had before.
		appMessageParam.MessageSet msgset = appMessageParam.GetMessageSet( appMessageParam.Category.UI, "Balloon", "text" );
		if( msgset != null )
		{
			// フラグ
			UILabel label = window.valueList.GetFieldUILabel( "label" );
			GameObject disp = window.valueList.GetFieldGameObject( "flag" );
			if( disp != null )
			{
				// Each block shows its icon only for its own types and hides it otherwise. Each
				// type matches at most one block, so the label is written once. The timer is
				// printed rounded to a whole number, so 12.6 gives "13".
				if( param.type == Type.FLAG )
				{
					label.text = msgset.GetString( "flag", string.Format( "{0:F0}", param.timer ) );
					disp.SetActive( true );
				}
				else
				{
					disp.SetActive( false );
				}
			}
			// ボス出現
			disp = window.valueList.GetFieldGameObject( "enemy" );
			if( disp != null )
			{
				if( param.type == Type.BOSS_APPEAR )
				{
					label.text = msgset.GetString( "boss_appear", string.Format( "{0:F0}", param.timer ) );
					disp.SetActive( true );
				}
				else if( param.type == Type.BOSS_ESCAPE )
				{
					// An escaped boss uses the boss_dead text with the same enemy icon.
					label.text = msgset.GetString( "boss_dead", string.Format( "{0:F0}", param.timer ) );
					disp.SetActive( true );
				}
				else if( param.type == Type.BOSS_DIZZY )
				{
					// For dizzy, index is split by appObjectUtil.GetIndex, and only the resulting
					// object layer is used, to find the team whose layer index matches.
					appObjectLayer  obj_layer = null;
					appObject.Side  obj_side  = appObject.Side.NONE;
					appObject.Type  obj_type  = appObject.Type.NONE;
					int             obj_num   = 0;
					appObjectUtil.GetIndex( param.index, ref obj_layer, ref obj_side, ref obj_type, ref obj_num );

					string playerName = string.Empty;
					
					if( obj_layer != null )
					{
						// 仲間がめまい付与をくれた場合、テキストの表示を変える
						foreach( appTeam t in appTeamManager.instance.GetTeamList() )
						{
							// エリアが一致
							if( t.GetObjectLayer().index == obj_layer.index )
							{
								// リーダーを調べる
								appTeamPlayer team_leader = t.GetPlayerLeader();
								// チームリーダーが自分でなかったら
								if( team_leader != null && team_leader != appTeamManager.localPlayer )
								{
									// When several teams match, the last one whose leader is not
									// the local player supplies the name.
									playerName = team_leader.GetName();
								}
							}
						}
					}

					// An empty name gives the self text. The name is empty when no team matches or
					// when the local player leads the matching team.
					if( string.IsNullOrEmpty( playerName ) == false )
					{
						label.text = msgset.GetString( "boss_dizzy", playerName );
					}
					else
					{
						label.text = msgset.GetString( "boss_dizzy_self" );
					}
					
					disp.SetActive( true );
				}
				else
				{
					disp.SetActive( false );
				}
			}
			// 宝箱出現
			disp = window.valueList.GetFieldGameObject( "tresure" );
			if( disp != null )
			{
				if( param.type == Type.TRESURE )
				{
					label.text = msgset.GetString( "tresure" );
					disp.SetActive( true );
				}
				else
				{
					disp.SetActive( false );
				}
			}
			// ウェーブ進行
			disp = window.valueList.GetFieldGameObject( "wave" );
			if( disp != null )
			{
				if( param.type == Type.WAVE_START )
				{
					// Shows the two int values as a fraction, so iValue1 2 and iValue2 5 give
					// "2/5".
					label.text = msgset.GetString( "wavestart", param.iValue1.ToString() + "/" + param.iValue2.ToString() );
					disp.SetActive( true );
				}
				else if( param.type == Type.WAVE_CLEAR )
				{
					// iValue1 holds the cleared area number, which AddWaveClear sets.
					label.text = msgset.GetString( "waveclear", param.iValue1.ToString() );
					disp.SetActive( true );
				}
				else if( param.type == Type.WAVE_MOVING )
				{
					label.text = msgset.GetString( "wavemoving" );
					disp.SetActive( true );
				}
				else
				{
					disp.SetActive( false );
				}
			}
			// 次のウェーブ待ち
			disp = window.valueList.GetFieldGameObject( "cntn" );
			if( disp != null )
			{
				if( param.type == Type.WAIT_CONTINUE )
				{
					label.text = msgset.GetString( "waitcont" );
					disp.SetActive( true );
				}
				else
				{
					disp.SetActive( false );
				}
			}
		}
	}

	// メッセージウィンドウ削除
	private void DisableBalloon( appTeamPlayer player )
	{
		// There is no local or connected guard here.
		GameObject target = player.GetBalloon();
		if( target == null )
		{
			return ;
		}
		NGUIWindowList window_list = target.GetComponent<NGUIWindowList>();
		if( window_list == null )
		{
			return ;
		}
		// The common window is closed only when it is the current one; the phase then returns to
		// NONE once the window raises its closed event. When another window is current, the phase
		// is reset at once.
		if( window_list.current != null && window_list.current.name == WINDOW_KEY[0] )
		{
			NGUIWindowBase window = window_list.Disactivate( );
			if( window != null )
			{
				window.AddEvent( NGUIWindowBase.EVENT_CLOSED,
				                ( NGUIWindowBase.EventDesc desc ) => {
					m_LogPhase = LogPhase.NONE;
				} );	
			}
		}
		else
		{
			m_LogPhase = LogPhase.NONE;
		}
	}

	/// <summary>
	/// Queues a clear-time window shown for TWEEN_LOOP seconds. index is the wave number put into
	/// the message, and time is the clear time in seconds.
	/// </summary>
	public void		AddEnableClearTime( int index, float time )
	{
		Param p = new Param();
		p.mode = WindowMode.CLEAR_TIME;
		p.type = Type.WAVE_CLEAR;
		p.index = index;
		p.timer = time;
		p.timeMax = TWEEN_LOOP;
		m_Logs.Add( p );
	}

	private void	EnableClearTime( appTeamPlayer player, int index, float time )
	{
		if( player.isLocal == false && player.IsConnected() == false )
		{
			return;
		}

		GameObject target = player.GetBalloon();
		if( target == null )
		{
			return ;
		}
		NGUIWindowList window_list = target.GetComponent<NGUIWindowList>();
		if( window_list == null )
		{
			return ;
		}
		// Any common balloon still open is closed first, so the clear-time window replaces it. The
		// NONE set here is replaced by DISP when Update finishes DISP_BEGIN.
		DisableBalloon( player );
		m_LogPhase = LogPhase.NONE;

		NGUIWindowBase window = window_list.Activate( WINDOW_KEY[1] );
		if( window == null )
		{
			return ;
		}
		UILabel objectTime = window.valueList.GetFieldUILabel( "Time" );
		if( objectTime != null )
		{
			// Keeps two decimals by truncating, then uses a colon as the separator: 83.456 becomes
			// 8345, then 83.45, then "083.45", then "083:45".
			string tm = ( Mathf.FloorToInt( time * 100.0f ) * 0.01f ).ToString( "000.00" );
			objectTime.text = tm.Replace( ".", ":" );
		}
		UILabel objectMessage = window.valueList.GetFieldUILabel( "Message" );
		if( objectMessage != null )
		{
			string message = appMessageParam.GetString( appMessageParam.Category.UI, "Balloon", "text", "waveclear" );
			// The <n> placeholder in the message template is replaced with the wave number.
			objectMessage.text = message.Replace( "<n>", index.ToString() );
		}

		appSoundManager.instance.PlaySE( "reward1" );
	}

	private void DisableClearTime( appTeamPlayer player )
	{
		if( player.isLocal == false && player.IsConnected() == false )
		{
			return;
		}

		GameObject target = player.GetBalloon();
		if( target == null )
		{
			return ;
		}
		NGUIWindowList window_list = target.GetComponent<NGUIWindowList>();
		if( window_list == null )
		{
			return ;
		}
		// Closes the window only if it is still the current one, so a window opened since then is
		// left alone. The same check ends the other Disable methods.
		if( window_list.current != null && window_list.current.name == WINDOW_KEY[1] )
		{
			window_list.Disactivate();
		}
	}

	private void EnableBossEscapeSolo( appTeamPlayer player )
	{
		if( player.isLocal == false && player.IsConnected() == false )
		{
			return;
		}

		GameObject target = player.GetBalloon();
		if( target == null )
		{
			return ;
		}
		NGUIWindowList window_list = target.GetComponent<NGUIWindowList>();
		if( window_list == null )
		{
			return ;
		}

		window_list.Activate( WINDOW_KEY[2] );
	}

	private void DisableBossEscapeSolo( appTeamPlayer player )
	{
		if( player.isLocal == false && player.IsConnected() == false )
		{
			return;
		}

		GameObject target = player.GetBalloon();
		if( target == null )
		{
			return ;
		}
		NGUIWindowList window_list = target.GetComponent<NGUIWindowList>();
		if( window_list == null )
		{
			return ;
		}
		if( window_list.current != null && window_list.current.name == WINDOW_KEY[2] )
		{
			window_list.Disactivate();
		}
	}

	/// <summary>
	/// A solo escape window with no values; only the mode and timeMax matter to Update.
	/// </summary>
	public void		AddEnableBossEscapeSolo()
	{
		Param p = new Param();
		p.mode = WindowMode.BOSS_ESCAPE_SOLO;
		p.type = Type.BOSS_ESCAPE;
		p.index = 0;
		p.timer = 0.0f;
		p.timeMax = TWEEN_LOOP;
		m_Logs.Add( p );
	}

	private void EnableBossEscapeMulti( appTeamPlayer player, int areaIndex )
	{
		if( player.isLocal == false && player.IsConnected() == false )
		{
			return;
		}

		GameObject target = player.GetBalloon();
		if( target == null )
		{
			return ;
		}
		NGUIWindowList window_list = target.GetComponent<NGUIWindowList>();
		if( window_list == null )
		{
			return ;
		}

		NGUIWindowBase window = window_list.Activate( WINDOW_KEY[3] );
		if( window != null )
		{
			// Contribution is read from every player the manager lists, not only this team's
			// players, using each player's score for the area.
			List<appTeamPlayer> members = appTeamManager.instance.GetPlayerList();

			// damageAll sums only scores above 1.0, and idxMax ends on the last player with such a
			// score.
			int idxMax = 0;
			float damageAll = 0;
			for( int i = 0; i < members.Count; i++ )
			{
				float dmg = members[ i ].GetScore( areaIndex );
				if( dmg > 1.0f )
				{
					damageAll += dmg;
					idxMax = i;
				}
			}

			int conttributeAll = 0;
			// Only the first three players get a row. Rows for missing players are hidden, and a
			// null player leaves its row untouched.
			for( int i = 0;i < 3;++i )
			{
				GameObject root = window.valueList.GetFieldGameObject( "Root" + ( i + 1 ).ToString( "00" ) );
				if( root == null )
				{
					continue;
				}
				if( i >= members.Count )
				{
					root.SetActive( false );
					continue;
				}
				else if( members[ i ] == null )
				{
					continue;
				}

				float dmg = members[ i ].GetScore( areaIndex );
				// weight is the player's share of damageAll, so scores 20 and 10 give 0.667 and
				// 0.333.
				float weight = dmg > 0 ? dmg / damageAll : 0;

				UISprite gauge = NGUIUtil.FindChildComponentAll<UISprite>( root, "Graph", true );
				if( gauge != null )
				{
					// Gauge height on the CONTRIBUTE_GRAPH_MAX scale, so weight 0.667 gives 66.
					gauge.height = (int)( CONTRIBUTE_GRAPH_MAX * weight );
				}

				// 貢献度計算
				UISprite[] numbers = new UISprite[ 3 ];
				{
					numbers[ 0 ] = NGUIUtil.FindChildComponentAll<UISprite>( root, "Contribution100", true );
					numbers[ 1 ] = NGUIUtil.FindChildComponentAll<UISprite>( root, "Contribution010", true );
					numbers[ 2 ] = NGUIUtil.FindChildComponentAll<UISprite>( root, "Contribution001", true );

					// The shown percent is the truncated share, except from idxMax on, where it is
					// whatever is left of 100, so the rows add up. With scores 20 and 10, idxMax
					// is 1: row 0 shows 66 and row 1 shows 100 - 66 = 34.
					int cnt = (int)( weight * CONTRIBUTE_GRAPH_MAX );
					if( i >= idxMax )
					{
						cnt = CONTRIBUTE_GRAPH_MAX - conttributeAll;
					}

					// The running total is kept within 0 to 100, so the remainder never goes
					// negative or above 100.
					conttributeAll = Mathf.Clamp( conttributeAll + cnt, 0, CONTRIBUTE_GRAPH_MAX );

					// Digits come from the zero-padded string, and leading zeros are hidden. For
					// 34 the string is "034": digit 0 is hidden because 3 - 0 is more than 2, and
					// digits 1 and 2 show the sprites for 3 and 4. A value of 0 shows only the
					// last digit.
					string wk = cnt.ToString();
					string str = cnt.ToString( "000" );
					for( int j = 0; j < str.Length; j++ )
					{
						if( numbers[ j ] != null )
						{
							numbers[ j ].gameObject.SetActive( ( numbers.Length - j ) <= wk.Length );
							numbers[ j ].spriteName = "Result_kagayaki_num_" + str[ j ].ToString();
						}
					}
				}
			}
		}

		// Grids are repositioned after rows are hidden, so the visible rows close up.
		UIGrid[] grids = window.gameObject.GetComponentsInChildren<UIGrid>( true );
		for( int i = 0; grids != null && i < grids.Length; i++ )
		{
			grids[ i ].Reposition();
		}
	}

	private void DisableBossEscapeMulti( appTeamPlayer player )
	{
		if( player.isLocal == false && player.IsConnected() == false )
		{
			return;
		}

		GameObject target = player.GetBalloon();
		if( target == null )
		{
			return ;
		}
		NGUIWindowList window_list = target.GetComponent<NGUIWindowList>();
		if( window_list == null )
		{
			return ;
		}
		if( window_list.current != null && window_list.current.name == WINDOW_KEY[3] )
		{
			window_list.Disactivate();
		}
	}

	/// <summary>
	/// Queues the multiplayer escape window. The area index goes into index, which Update passes to
	/// EnableBossEscapeMulti, and the boss life goes into fValue1.
	/// </summary>
	public void AddEnableBossEscape_MultiLocal( int areaIndex, float bossLifeMax )
	{
		Param p = new Param();
		p.mode = WindowMode.BOSS_ESCAPE_MULTI;
		p.type = Type.BOSS_ESCAPE;
		p.index = areaIndex;
		p.timer = 0.0f;
		p.timeMax = TWEEN_LOOP;
		p.fValue1 = bossLifeMax;
		m_Logs.Add( p );
	}

	public void EnableAlert( appTeamPlayer player )
	{
		if( player.isLocal == false && player.IsConnected() == false )
		{
			return;
		}

		GameObject target = player.GetBalloon();
		if( target == null )
		{
			return ;
		}
		NGUIWindowList window_list = target.GetComponent<NGUIWindowList>();
		if( window_list == null )
		{
			return ;
		}

		NGUIWindowBase window = window_list.Activate( WINDOW_KEY[4] );
		if( window != null )
		{
			// Plays tween group TWEEN_LOOP, which is 2, of the alert window.
			NGUITweenList.Group group = window.tweenList.GetGroup( TWEEN_LOOP );
			if( group != null )
			{
				group.Play( true );
			}
		}
	}

	public void DisableAlert( appTeamPlayer player )
	{
		if( player.isLocal == false && player.IsConnected() == false )
		{
			return;
		}

		GameObject target = player.GetBalloon();
		if( target == null )
		{
			return ;
		}
		NGUIWindowList window_list = target.GetComponent<NGUIWindowList>();
		if( window_list == null )
		{
			return ;
		}
		if( window_list.current != null && window_list.current.name == WINDOW_KEY[4] )
		{
			window_list.Disactivate();
		}
	}

	/// <summary>
	/// Queues the boss alert for TWEEN_LOOP seconds; IsBossApeerAlert is true while it shows.
	/// </summary>
	public void		AddEnableAlert()
	{
		Param p = new Param();
		p.mode = WindowMode.ALERT;
		p.type = Type.BOSS_APPEAR;
		p.index = 0;
		p.timer = 0.0f;
		p.timeMax = TWEEN_LOOP;
		m_Logs.Add( p );
	}

	public void EnableRanking( appTeamPlayer player, int areaIndex )
	{
		if( player.isLocal == false && player.IsConnected() == false )
		{
			return;
		}

		GameObject target = player.GetBalloon();
		if( target == null )
		{
			return ;
		}
		NGUIWindowList window_list = target.GetComponent<NGUIWindowList>();
		if( window_list == null )
		{
			return ;
		}

		NGUIWindowBase window = window_list.Activate( WINDOW_KEY[5] );
		if( window != null )
		{
			// Rows come from teams that are local or connected, not from individual players.
			List<appTeam> members = appTeamManager.instance.GetTeamList();
			members = members.FindAll( ( appTeam o ) => { return o.isLocal || o.IsConnected(); } );
			// Teams are sorted by area rank, with a rank of 0 or below treated as int.MaxValue so
			// unranked teams come last: ranks 2, 0, 1 become 1, 2, 0.
			members.Sort( ( a, b ) =>
			{
				int pointa = a.GetAreaRank( areaIndex );
				int pointb = b.GetAreaRank( areaIndex );
				if( pointa <= 0 )
				{
					pointa = int.MaxValue;
				}
				if( pointb <= 0 )
				{
					pointb = int.MaxValue;
				}
				return pointa.CompareTo( pointb );
			} );

			appTeam localTeam = player.GetTeam();
			appStageSetting stageSetting = localTeam != null ? localTeam.stageSetting : null;
			appStageSetting.AreaInfo areaInfo = stageSetting != null ? stageSetting.GetAreaInfo( areaIndex ) : null;

			UILabel name = null;
			UILabel time = null;
			// myRank is the rank of the given player's own team. It is -1 when the team, stage
			// setting or area info is missing, and then no place label is shown.
			int myRank = -1;
			if( areaInfo != null )
			{
				myRank = areaInfo.GetRank();
			}
			localTeam = null;
			stageSetting = null;
			areaInfo = null;

			// Clear time of the first-place team. Rows are in rank order, so it is set before any
			// lower row reads it, and it stays 0 when no team is ranked first.
			float firstTime = 0;
			for( int i = 0; i < 3; i++ )
			{
				GameObject root = window.valueList.GetFieldGameObject( "Root" + ( i + 1 ).ToString( "00" ) );
				if( root == null )
				{
					continue;
				}

				if( i >= members.Count )
				{
					root.SetActive( false );
					continue;
				}

				// 名前
				{
					appTeam team = members[ i ];
					name = NGUIUtil.FindChildComponentAll<UILabel>( root, "Name", true );
					if( name != null && team.GetPlayerNum() > 0 )
					{
						List<appTeamPlayer> players = team.GetPlayerList();
						// A team row shows the name of its first player.
						name.text = players[ 0 ].GetName();
					}
				}

				// 時間
				{
					time = NGUIUtil.FindChildComponentAll<UILabel>( root, "Time", true );
					if( time != null )
					{
						appTeam team = members[ i ];
						int rank = team.GetAreaRank( areaIndex );
						if( rank == 1 )
						{
							// 自分が一位だったのなら時間を表示
							appStageSetting.AreaInfo info = team.GetAreaInfo( areaIndex );
							if( info != null )
							{
								firstTime = info.GetClearTime();
								// The winner shows zero time; lower rows show their gap to it.
								time.text = "000:00";
							}
						}
						else
						{
							bool NowTiming = true;
							// 自分よりランク下のチームならタイム差をだす
							if( rank > 1 )
							{
								time.gameObject.SetActive( true );
								appStageSetting.AreaInfo teamArea = team.GetAreaInfo( areaIndex );
								if( teamArea != null
								   && teamArea.GetClearTime() > 0.0f )
								{
									// Gap to first place, printed like the clear time with the
									// sign dropped. 95.30 - 83.45 gives "011.85", then "011:85"; a
									// negative gap such as -1.2 gives "001:20".
									float dist = teamArea.GetClearTime() - firstTime;
									string timeStr = dist.ToString( "000.00" );
									timeStr = timeStr.Replace( ".", ":" );
									timeStr = timeStr.Replace( "-", string.Empty );

									time.text = timeStr;
									NowTiming = false;
								}
							}

							// Rows without a clear time yet, including unranked teams, show the
							// timing text instead.
							if( NowTiming == true )
							{
								time.text = appMessageParam.GetString( appMessageParam.Category.UI, "Panel_Game", "Ranking", "timing" );
							}
						}
					}
				}
			}
			// One place label shows when myRank is 1, 2 or 3, and none shows otherwise.
			GameObject obj = window.valueList.GetFieldGameObject( "firstLabel" );
			if( obj != null )
			{
				obj.SetActive( myRank == 1 );
			}
			obj = window.valueList.GetFieldGameObject( "secondLabel" );
			if( obj != null )
			{
				obj.SetActive( myRank == 2 );
			}
			obj = window.valueList.GetFieldGameObject( "thirdLabel" );
			if( obj != null )
			{
				obj.SetActive( myRank == 3 );
			}
		}


		// The ranking window's background is filled as a common balloon with the wave-moving text,
		// using a local Param that is never queued.
		NGUIWindowBase windowBG = window_list.GetWindowBackground( WINDOW_KEY[5] );
		Param messageParam = new Param();
		if( messageParam != null )
		{
			messageParam.mode = WindowMode.COMMON;
			messageParam.type = Type.WAVE_MOVING;
			messageParam.index = areaIndex;
			messageParam.timer = 0.0f;
		}
		SetupCommonBalloon( player, windowBG , messageParam );
	}

	public void DisableRanking( appTeamPlayer player )
	{
		if( player.isLocal == false && player.IsConnected() == false )
		{
			return;
		}

		GameObject target = player.GetBalloon();
		if( target == null )
		{
			return ;
		}
		NGUIWindowList window_list = target.GetComponent<NGUIWindowList>();
		if( window_list == null )
		{
			return ;
		}
		if( window_list.current != null && window_list.current.name == WINDOW_KEY[5] )
		{
			window_list.Disactivate();
		}
	}

	/// <summary>
	/// Stores the area index in iValue1, which Update passes to EnableRanking.
	/// </summary>
	public void AddEnableRanking( int areaIndex )
	{
		Param p = new Param();
		p.mode = WindowMode.RANKING;
		p.type = Type.WAVE_START;
		p.index = 0;
		p.timer = 0.0f;
		p.timeMax = TWEEN_LOOP;
		p.iValue1 = areaIndex;
		m_Logs.Add( p );
	}

	private void EnableWaveStart( appTeamPlayer player )
	{
		if( player.isLocal == false && player.IsConnected() == false )
		{
			return;
		}

		GameObject target = player.GetBalloon();
		if( target == null )
		{
			return ;
		}
		NGUIWindowList window_list = target.GetComponent<NGUIWindowList>();
		if( window_list == null )
		{
			return ;
		}

		// The wave start window opens with no data of its own.
		window_list.Activate( WINDOW_KEY[6] );
	}

	private void DisableWaveStart( appTeamPlayer player )
	{
		if( player.isLocal == false && player.IsConnected() == false )
		{
			return;
		}

		GameObject target = player.GetBalloon();
		if( target == null )
		{
			return ;
		}
		NGUIWindowList window_list = target.GetComponent<NGUIWindowList>();
		if( window_list == null )
		{
			return ;
		}
		if( window_list.current != null && window_list.current.name == WINDOW_KEY[6] )
		{
			window_list.Disactivate();
		}
	}

	private void EnableWaveMoving( appTeamPlayer player )
	{
		if( player.isLocal == false && player.IsConnected() == false )
		{
			return;
		}

		GameObject target = player.GetBalloon();
		if( target == null )
		{
			return ;
		}
		NGUIWindowList window_list = target.GetComponent<NGUIWindowList>();
		if( window_list == null )
		{
			return ;
		}

		window_list.Activate( WINDOW_KEY[7] );
	}

	private void DisableWaveMoving( appTeamPlayer player )
	{
		if( player.isLocal == false && player.IsConnected() == false )
		{
			return;
		}

		GameObject target = player.GetBalloon();
		if( target == null )
		{
			return ;
		}
		NGUIWindowList window_list = target.GetComponent<NGUIWindowList>();
		if( window_list == null )
		{
			return ;
		}
		if( window_list.current != null && window_list.current.name == WINDOW_KEY[7] )
		{
			window_list.Disactivate();
		}
	}

	/// <summary>
	/// Queues a flag message once per flag index. A repeated call with the same index is ignored,
	/// even after the first entry has been shown, until Initialize. timer appears in the text and
	/// is compared by GetScore.
	/// </summary>
	public void AddFlag( int index, float timer )
    {
        string key = GetKey( Type.FLAG, index );
        if( m_Params.ContainsKey( key ) == false )
        {
            Param p = new Param();
			p.mode = WindowMode.COMMON;
			p.type = Type.FLAG;
            p.index = index;
            p.timer = timer;
            m_Params.Add( key, p );
            m_Logs.Add( p );
        }
    }

    /// <summary>
    /// Follows the same once-per-index rule as AddFlag, keyed with BOSS_APPEAR.
    /// </summary>
    public void AddBossAppear( int index, float timer )
    {
		string key = GetKey( Type.BOSS_APPEAR, index );
		if( m_Params.ContainsKey( key ) == false )
		{
			Param p = new Param();
			p.mode = WindowMode.COMMON;
			p.type = Type.BOSS_APPEAR;
			p.index = index;
			p.timer = timer;
			m_Params.Add( key, p );
			m_Logs.Add( p );
		}
    }

    /// <summary>
    /// Queues the common escape text (boss_dead) once per index, unlike
    /// AddEnableBossEscape_MultiLocal, which opens the contribution window.
    /// </summary>
    public void AddBossEscape_MultiNotLocal( int index, float timer )
	{
		string key = GetKey( Type.BOSS_ESCAPE, index );
		if( m_Params.ContainsKey( key ) == false )
		{
			Param p = new Param();
			p.mode = WindowMode.COMMON;
			p.type = Type.BOSS_ESCAPE;
			p.index = index;
			p.timer = timer;
			m_Params.Add( key, p );
			m_Logs.Add( p );
		}
	}

    /// <summary>
    /// Unlike the other keyed adds, a repeated index queues again. The registered Param is reused,
    /// so the same object can sit in m_Logs more than once.
    /// </summary>
    public void AddBossDizzy( int index )
    {
		string key = GetKey( Type.BOSS_DIZZY, index );
		Param p = null;
		if( m_Params.ContainsKey( key ) == false )
		{
			p = new Param();
			p.mode = WindowMode.COMMON;
			p.type = Type.BOSS_DIZZY;
			m_Params.Add( key, p );
		}
		else
		{
			p = m_Params[ key ];
		}
		p.index = index;
		m_Logs.Add( p );
    }

    /// <summary>
    /// Queues the treasure text once per index, like AddFlag.
    /// </summary>
    public void AddTresure( int index, float timer )
    {
		string key = GetKey( Type.TRESURE, index );
		if( m_Params.ContainsKey( key ) == false )
		{
			Param p = new Param();
			p.mode = WindowMode.COMMON;
			p.type = Type.TRESURE;
			p.index = index;
			p.timer = timer;
			m_Params.Add( key, p );
			m_Logs.Add( p );
		}
    }

    /// <summary>
    /// Queues the wave start window with the default 3 seconds.
    /// </summary>
    public void AddWaveStart( int nowAreaIdx, int maxAreaIdx )
    {
		Param p = new Param();
		p.mode = WindowMode.WAVE_START;
		p.type = Type.WAVE_START;
		m_Logs.Add( p );
    }

    public void AddWaveClear( int nowAreaIdx )
    {
		// Every waiting entry, and the one on screen, is cut to 1 second, so the queue drains
		// quickly before the wave clear text. The new entry keeps the default 3 seconds.
		foreach( Param p in m_Logs )
		{
			if( p != null )
			{
				p.timeMax = 1.0f;
			}
		}
		Param p3 = new Param();
		p3.mode = WindowMode.COMMON;
		p3.type = Type.WAVE_CLEAR;
		p3.index = nowAreaIdx;
		p3.timer = 0.0f;
		p3.iValue1 = nowAreaIdx;
		m_Logs.Add( p3 );
    }

    public void AddWaveMoving( int nowAreaIdx )
    {
		// Applies the same shortening as AddWaveClear before the wave moving window.
		foreach( Param p in m_Logs )
		{
			if( p != null )
			{
				p.timeMax = 1.0f;
			}
		}
		Param p3 = new Param();
		p3.mode = WindowMode.WAVE_MOVING;
		p3.type = Type.WAVE_MOVING;
		p3.index = nowAreaIdx;
		p3.timer = 0.0f;
		m_Logs.Add( p3 );
    }

    public void AddWaitContinue()
    {
		// Applies the same shortening before the text for waiting on the next wave.
		foreach( Param p in m_Logs )
		{
			if( p != null )
			{
				p.timeMax = 1.0f;
			}
		}
		Param p3 = new Param();
		p3.mode = WindowMode.COMMON;
		p3.type = Type.WAIT_CONTINUE;
		p3.index = 0;
		p3.timer = 0.0f;
		m_Logs.Add( p3 );
    }

    /// <summary>
    /// Key used by m_Params; index 7 with BOSS_APPEAR gives "7@BOSS_APPEAR".
    /// </summary>
    public string GetKey( Type type, int index )
    {
        return index + "@" + type;
    }

    public Param GetLog( Type type )
    {
        // Returns the first queued entry of the type, or null when none is queued. Entries that
        // have already been shown are no longer found.
        return m_Logs.Find( ( appCheckPoint.Param o ) => { return o.type == type; } );
    }

    /// <summary>
    /// スコア1.2倍の適用
    /// </summary>
    public static float[] GetScore( List<appCheckPoint> list )
    {
        // Groups the flag entries of all instances by flag number, keeping each entry with the
        // position of its instance in list.
        Dictionary<int, List<sysHelper.Work<Param, int>>> indexMap = new Dictionary<int, List<sysHelper.Work<Param, int>>>();

        // Each instance starts at 1.0. The result has one value per list element, in the same
        // order.
        float[] point = new float[ list.Count ];
        for( int i = 0; i < list.Count; i++ )
        {
            point[ i ] = 1.0f;
        }

        // 1.フラグを分類する
        for( int i = 0; i < list.Count; i++ )
        {
            foreach( KeyValuePair<string, Param> pair in list[ i ].m_Params )
            {
                Param p = pair.Value;
                if( p.type == appCheckPoint.Type.FLAG )
                {
					// Flags are grouped by the number appObjectUtil.GetIndexNum returns for the
					// entry's index.
					int index = appObjectUtil.GetIndexNum( p.index );
					if( indexMap.ContainsKey( index ) == false )
                    {
                        indexMap.Add( index, new List<sysHelper.Work<Param, int>>() );
                    }
                    indexMap[index].Add( new sysHelper.Work<Param, int>( p, i ) );
                }
            }
        }

        // 時間昇順にソート
        foreach( KeyValuePair<int, List<sysHelper.Work<Param, int>>> pair in indexMap )
        {
            // Within each flag group, the earliest timer comes first.
            pair.Value.Sort( delegate( sysHelper.Work<Param, int> p1, sysHelper.Work<Param, int> p2 )
            {
                return p1.obj.timer.CompareTo( p2.obj.timer );
            } );
        }

        // 時間が同じなら1.2倍
        foreach( KeyValuePair<int, List<sysHelper.Work<Param, int>>> pair in indexMap )
        {
            // The first taker of each flag, and any taker with exactly the same timer, is
            // multiplied by 1.2. An instance first on two flags gets 1.2 * 1.2 = 1.44. Timers 10,
            // 10 and 12 for instances 0, 1 and 2 give 1.2, 1.2 and 1.0.
            float time = pair.Value[0].obj.timer;
            point[pair.Value[0].value] *= 1.2f;

            for( int i = 1; i < pair.Value.Count; i++ )
            {
                if( pair.Value[i].obj.timer == time )
                {
                    point[pair.Value[i].value] *= 1.2f;
                }
            }
        }
        return point;
    }

	private appTeam	m_Team = null;					// 参照先チーム

	/// <summary>
	/// DisableBalloon and EnableClearTime also write this phase, besides Update.
	/// </summary>
	private LogPhase m_LogPhase = LogPhase.NONE;	// ログの段階
	private float m_LogTime = 0.0f;					// ログの経過時間
}
