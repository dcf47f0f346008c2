/*
 * Base component for a scene that drives startup, a per-scene load state machine and deferred
 * scene changes. Awake unloads unused assets and forces a garbage collection. The Start coroutine
 * waits for the game manager, takes its scene manager, and waits for Activate and OnStart. It then
 * runs the Load and LoadPost coroutines and finally Initialize, which registers the states and
 * resets to "load". Each Update first advances any pending scene change, then drives hit checks,
 * view events, the state machine and the view. Scene changes are queued with PushScene or
 * ResetScene and carried out by SceneChanger over several frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// シーン.
/// シーン単位で必ず必要になる機能をここにまとめる
/// </summary>
[AddComponentMenu( "Scripts/System/Game/sysScene" )]
public class sysScene : sysMonoBehaviour
{
    //---------------------------------------------------------------------------------------------
    // シーンマネージャー.
    //---------------------------------------------------------------------------------------------
    protected sysSceneManager m_SceneManager;

    //---------------------------------------------------------------------------------------------
    // 準備や起動が完了したか.
    //---------------------------------------------------------------------------------------------
    private bool m_Activate;
    /// <summary>
    /// Cleared in Awake, set only through Startup and read through IsStartup.
    /// </summary>
    private bool m_Startup;

    //---------------------------------------------------------------------------------------------
    // ロードのみ.
    //---------------------------------------------------------------------------------------------
    private bool m_ResetScene;

    //---------------------------------------------------------------------------------------------
    // 同じシーンからの呼び出し.
    //---------------------------------------------------------------------------------------------
    private bool m_NextSceneSame;

    //---------------------------------------------------------------------------------------------
    // 同じBGMで続行するか.
    //---------------------------------------------------------------------------------------------
    private bool m_BGMContinue = false;

    // ビューコントローラ.
    private sysViewController m_ViewController = new sysViewController();
    // 表示コントローラーを取得(参照のみで).
    public sysViewController viewController { get { return m_ViewController;} }

    //------------------------

    // ステートマシン.
    protected sysStateMachine m_State = new sysStateMachine();
    
    // 次に変更するステートを一時的に保持.
    protected string m_StateNext = string.Empty;

    // 直前のステート名を取得.
    public string prevState { get { return m_State.GetPrevStateName(); } }

    // 現在のステート名を取得しておく.
    public string currentState { get { return m_State.GetCurrentStateName(); } }

    public int currentStateProc { get { return m_State.proc; } }
    
    //------------------------

    // シーンチェンジ用ステートマシーン.
    private int m_SceneChange = -1;

    // 次のシーン名.
    private string m_NextScene = string.Empty;
    /// <summary>
    /// Holds the tips type from the three-argument PushScene; every other scene request sets it
    /// back to -1.
    /// </summary>
    protected int m_TipsType = -1;

    //---------------------------------------------------------------------------------------------
    //---------------------------------------------------------------------------------------------
    /// <summary>
    /// BGMを継続するか取得する
    /// </summary>
    public bool bgmContinue { get { return m_BGMContinue; } set { m_BGMContinue = value; } }

    //---------------------------------------------------------------------------------------------
    // Awake //
    //---------------------------------------------------------------------------------------------
    protected virtual void Awake()
    {
        m_Startup = false;

        m_BGMContinue = false;

        //-- 未使用Resourcesの解放.
        Resources.UnloadUnusedAssets();
        // UnloadUnusedAssets runs asynchronously, so the forced collection does not wait for it to
        // finish.
        System.GC.Collect();
    }

    //---------------------------------------------------------------------------------------------
    // Preparation Coroutine //
    //---------------------------------------------------------------------------------------------
    protected virtual IEnumerator Preparation()
    {
        //- 初期化待ち -//
        while( sysMonoSingleton<sysGameManager>.instance.isInitialized == false )
        {
            // Polls once per frame until the game manager reports initialized; m_SceneManager is
            // fetched only after that.
            yield return null;
        }
        if( sysMonoSingleton<sysDebugMenu>.instance.isInitialized == false )
        {
            yield return null;
        }

        // シーンマネージャー・画面管理機能群 の取得.
        m_SceneManager = sysMonoSingleton<sysGameManager>.instance.sceneManager;
    }

    //---------------------------------------------------------------------------------------------
    // Load Coroutine //
    //---------------------------------------------------------------------------------------------
    protected virtual IEnumerator Load()
    {
        yield break;
    }

    //---------------------------------------------------------------------------------------------
    // [PostProcess]Load Coroutine //
    //---------------------------------------------------------------------------------------------
    protected virtual IEnumerator LoadPost()
    {
        yield break;
    }

    //---------------------------------------------------------------------------------------------
    // Start Coroutine //
    //---------------------------------------------------------------------------------------------
    protected virtual IEnumerator Start()
    {
        // 準備.
        yield return StartCoroutine( Preparation() );

        //- スタンバイ待ち -//
        while( m_Activate == false )
        {
            // Start stalls here until Activate is called; this class never calls it, so an outside
            // caller or a subclass must.
            yield return null;
        }

        // あとからアクティベートしたい場合は、継承先でfalseを返してでもどうかする.
        while( OnStart() == false )
        {
            // OnStart is polled every frame, so a subclass can hold back loading by returning
            // false.
            yield return null;
        }

        // 読み込み処理.
        yield return StartCoroutine( Load() );

        // 後処理.
        yield return StartCoroutine( LoadPost() );

        // 機能毎の初期化開始.
        Initialize();
    }

    // 主に追加でアクティベート開始を待ちたい場合に継承先で実装する.
    protected virtual bool OnStart()
    {
        return true;
    }

    //---------------------------------------------------------------------------------------------
    // [Virtual Function] Initializer/Killer //
    //---------------------------------------------------------------------------------------------
    //- 初期化 -//
    public override void Initialize()
    {
        // Base setup runs first; the hit controller and view controller are created before the
        // states are registered, because Update drives all three.
        base.Initialize();

        // あたり判定コントローラーの初期化.
        sysHitController.Create();

        // 表示コントローラー
        m_ViewController.Initialize();

        //------------------------

        // ステートマシン初期化.
        m_State.SetChangeCallback( StateChange );
        // The default handlers chain load, loaded, loadPost, setup and idle, each requesting the
        // next, so an override that requests nothing keeps the machine in its state.
        m_State.AddState( "idle", StateIdle_Begin, StateIdle, StateIdle_End );
        m_State.AddState( "load", StateLoad_Begin, StateLoad, StateLoad_End ); // ロード中.
        m_State.AddState( "loaded", StateLoaded_Begin, StateLoaded, StateLoaded_End ); // ロードしたが、完了ではない.
        m_State.AddState( "loadPost", StateLoadPost_Begin, StateLoadPost, StateLoadPost_End ); // ロード完了後（更新初回の前まで）.
        m_State.AddState( "setup", StateSetup_Begin, StateSetup, StateSetup_End );
        // "load" is the starting state; "idle" is reached only after the whole chain.
        m_State.Reset( "load" );
    }

    //- 解放 -//
    public override void Release()
    {
        // おそらく最後に解放したいためここで解放する.
        m_ViewController.Release();

        // あたり判定（当たり判定コントローラーは破壊で.Impactの解放も兼ねている）.
        sysHitController.Destroy();


        // Teardown runs in reverse order of Initialize: view controller, then hit controller, then
        // base.
        base.Release();
    }

    //---------------------------------------------------------------------------------------------
    // Update //
    //---------------------------------------------------------------------------------------------
    protected virtual void Update()
    {
        // シーンチェンジの評価.
        SceneChanger();

        // 初期化後に実行可能.
        if( isInitialized == false )
            return;

        // シーン遷移中の更新抑止.
        if( m_SceneManager.IsSceneChange() == true )
            return;

        // あたり判定を全て有効にする.
        sysHitController.PreparationAll();

        // イベント処理
        m_ViewController.UpdateEvent();

        // 各シーンでのステートマシン.
        m_State.Update();

        // シーンが変更される場合は、表示を止める.
        if( IsChangeScene() == false )
            m_ViewController.Update();
    }
    //---------------------------------------------------------------------------------------------
    // [Public Function] Scene Change   //
    //---------------------------------------------------------------------------------------------
    //- シーンチェンジ中か -//
    protected bool IsChangeScene()
    {
        // Any value other than -1 means a change is pending; Update then skips the view
        // controller's Update but still runs events and the state machine.
        return m_SceneChange == -1 ? false : true;
    }

    //- 次シーンの登録 -//
    public virtual void PushScene( string next, bool sameFlag, int tipsType )
    {
        m_ResetScene = false;
        m_NextSceneSame = sameFlag;
        m_NextScene = next;
        // Storing 0 arms SceneChanger for the next Update; a later request before the change
        // finishes overwrites the target and rearms the counter.
        m_SceneChange = 0;

        m_TipsType = tipsType;
    }
    //- 次シーンの登録 -//
    public virtual void PushScene( string next, bool sameFlag )
    {
        m_ResetScene = false;
        m_NextSceneSame = sameFlag;
        m_NextScene = next;
        m_SceneChange = 0;

        // The two-argument form sets the tips type back to -1.
        m_TipsType = -1;
    }
    public virtual void PushScene( string next )
    {
        PushScene( next, false );
    }

    //- 次シーンの登録 -//
    public virtual void ResetScene( string next, bool sameFlag )
    {
        // Same as PushScene, except this flag makes step 110 call the scene manager's ResetScene
        // instead of PushScene.
        m_ResetScene = true;
        m_NextSceneSame = sameFlag;
        m_NextScene = next;
        m_SceneChange = 0;

        m_TipsType = -1;
    }
    public virtual void ResetScene( string next )
    {
        ResetScene( next, false );
    }

    //- シーンを変更する -//
    protected delegate void SceneChangeCallback();
    protected virtual IEnumerator SceneChange( string next, SceneChangeCallback callback )
    {
        // The default waits one frame and then calls back; an override must invoke callback, or
        // the counter stays at 101 and the change never completes.
        yield return null;

        //- コール -//
        if( callback != null )
            callback();
    }

    //---------------------------------------------------------------------------------------------
    // [Public Function] //
    //---------------------------------------------------------------------------------------------
    //- 起動 -//
    public void Activate()
    {
        m_Activate = true;
    }

    //- 起動済み -//
    protected void Startup()
    {
        m_Startup = true;
    }

    //- サブステートの変更 -//
    public void ResetState( string stateName, string nextState )
    {
        m_StateNext = nextState;
        m_State.Reset( stateName );
    }
    //- サブステートの変更 -//
    public void ResetState( string stateName )
    {
        // The overload without a follow-up clears m_StateNext, so a value from an earlier call
        // does not remain.
        m_StateNext = string.Empty;
        m_State.Reset( stateName );
    }

    //- サブステートの変更予約 -//
    public void RequestState( string stateName, string nextState )
    {
        m_StateNext = nextState;
        m_State.RequestState( stateName );
    }
    //- サブステートの変更予約 -//
    public void RequestState( string stateName )
    {
        m_StateNext = string.Empty;
        m_State.RequestState( stateName );
    }

    //- サブステートの取得 -//
    public bool IsStartup()
    {
        return m_Startup;
    }
    public bool IsIdle()
    {
        if( m_State.EqualState( "idle" ) == true )
            return true;

        return false;
    }
    public bool IsLoading()
    {
        // True while the current or requested state is any of the three loading states.
        if( m_State.EqualStateAndReq( "load" ) == true
        ||  m_State.EqualStateAndReq( "loaded" ) == true
        ||  m_State.EqualStateAndReq( "loadPost" ) == true )
            return true;

        return false;
    }
    public bool IsSceneChange()
    {
        if( m_State.EqualStateAndReq( "changer" ) == true )
            return true;
        else return false;
    }

    //- サブステートの更新イベント -//
    protected virtual void StateChange( sysStateMachine state )
    {}

    protected virtual void StateIdle_Begin( sysStateMachine state )
    {}
    protected virtual void StateIdle( sysStateMachine state )
    {}
    protected virtual void StateIdle_End( sysStateMachine state )
    {}

    protected virtual void StateLoad_Begin( sysStateMachine state )
    {}
    protected virtual void StateLoad( sysStateMachine state )
    {
        RequestState( "loaded" );
    }
    protected virtual void StateLoad_End( sysStateMachine state )
    {}

    protected virtual void StateLoaded_Begin( sysStateMachine state )
    {}
    protected virtual void StateLoaded( sysStateMachine state )
    {
        // 後処理.
        RequestState( "loadPost" );
    }
    protected virtual void StateLoaded_End( sysStateMachine state )
    {}

    protected virtual void StateLoadPost_Begin( sysStateMachine state )
    {}
    protected virtual void StateLoadPost( sysStateMachine state )
    {
        RequestState( "setup" );
    }
    protected virtual void StateLoadPost_End( sysStateMachine state )
    {}

    protected virtual void StateSetup_Begin( sysStateMachine state )
    {}
    protected virtual void StateSetup( sysStateMachine state )
    {
        RequestState( "idle" );
    }
    protected virtual void StateSetup_End( sysStateMachine state )
    {}

    //---------------------------------------------------------------------------------------------
    // [Protected] Scene Change //
    //---------------------------------------------------------------------------------------------
    protected virtual void SceneChanger()
    {
        if( m_SceneChange == -1 )
            return ;

        // Trace after PushScene: the first Update runs StateSceneChanger_Begin and sets 100; the
        // next starts the SceneChange coroutine and sets 101. Frames at 101 only log. The callback
        // sets 110, and that frame hands the change to the scene manager and ends at -1.
        switch( m_SceneChange )
        {
        case 0:
            StateSceneChanger_Begin();
            m_SceneChange = 100;
            break;

        // シーンチェンジ.
        default:
            StateSceneChanger();
            break;
        }
    }

    protected virtual void StateSceneChanger_Begin()
    {
        // 次のシーン名が未設定の場合はエラーを出力.
        if( m_NextScene == string.Empty )
        {
            Debug.LogError( "次のシーン名が設定されていません" );
        }

        // View events are paused from the first step of the change.
        m_ViewController.eventPause = true;
    }
    protected virtual void StateSceneChanger()
    {
        switch( m_SceneChange )
        {
        // シーン遷移.
        case 100:
            m_SceneChange = 101;
            // The callback runs inside the coroutine, so the move to 110 is picked up by a later
            // Update.
            StartCoroutine( SceneChange( m_NextScene, () => {
                m_SceneChange = 110;

            } ) );
            break;

        // シーン遷移の終了待ち.
        case 101:
            Debug.Log( "scene change waiting ...." );
            break;

        //------------------------
        // 終了処理.
        case 110:
            // 200 marks the handoff; StateSceneChanger_End then sets the counter to -1, so an
            // override of it that skips the base leaves 200, which no case handles.
            m_SceneChange = 200;

            // m_ResetScene chooses the scene manager call, and m_NextSceneSame is passed along as
            // the same-scene flag.
            if( m_ResetScene == true )
                 m_SceneManager.ResetScene( m_NextScene, m_NextSceneSame );
            else m_SceneManager.PushScene( m_NextScene, m_NextSceneSame );

            StateSceneChanger_End();
            break;
        }
    }
    //---------------------------------------------------------------------------------------------
    protected virtual void StateSceneChanger_End()
    {
        // Clearing the request fields and the counter ends the change, so IsChangeScene turns
        // false and Update runs the view again.
        m_ResetScene = false;
        m_NextSceneSame = false;
        m_NextScene = string.Empty;
        m_SceneChange = -1;
    }
}
