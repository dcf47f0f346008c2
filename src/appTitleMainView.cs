using UnityEngine;

/// <summary>
/// <see cref="appTitleView" />用のViewクラス.
/// </summary>
public class appTitleMainView : sysViewBase
{
	//----------------------------------------------------------------.
	// 定数.
	//----------------------------------------------------------------.
	private enum TouchEvent
	{
		TOCHECK,

        MAX
    }

    //----------------------------------------------------------------.
    //----------------------------------------------------------------.
    /// <summary>
    /// ボタンコンテナ.
    /// </summary>
    private appUIButtonContainer m_BtnContainer = null;

	//----------------------------------------------------------------.
	//----------------------------------------------------------------.
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name='id'>
	/// 識別ＩＤ.
	/// </param>
	public appTitleMainView( string id )
		: base( id )
	{
	}

    /// <summary>
    /// The message chosen depends on whether this device already has a UUID: "Exist" if so,
    /// "NoExist" if not.
    /// </summary>
    private void OpenRefundView()
    {
        // スライドウィンドウの作成.
        appSlideWindowView slideWindow = new appSlideWindowView("slide", appSlideWindowView.WindowType.SINGLE);

        // メッセージを設定.
        if(slideWindow != null)
        {
            string key = "Exist";

            if(appPlayerPrefs.IsValidUuid() == false)
            {
                key = "NoExist";
            }

            slideWindow.SetMessageSet(appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.UI, "Refund", key));
        }

        // スライドウィンドウを開く.
        viewController.Push("slide", slideWindow);
    }

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name='controller'>コントローラ.</param>
	public override void Initialize( sysViewController controller )
	{
		base.Initialize( controller );

		// UIボタンに対するタッチイベント設定.
		this.touchEvent.Initialize((int)TouchEvent.MAX);
		this.touchEvent.SetProcess((int)TouchEvent.TOCHECK,			TouchEvent.TOCHECK,					this.OnTouchToCheckVersion);
	}

	/// <summary>
	/// Release this instance.
	/// </summary>
	public override void Release()
	{
        // The container is built in StateLoad_End. If loading has not finished, there is no
        // container to release.
        base.Release();

        // ボタンコンテナを破棄
        if(m_BtnContainer != null)
        {
            m_BtnContainer.Release();
        }
        m_BtnContainer = null;
	}

	//-------------------.
	// 各ステートの処理.
	// UI以外に書かれる処理を記述.
    /// <summary>
    /// バージョンチェックをする
    /// </summary>
    private bool OnTouchToCheckVersion(sysEventController.Message msg)
	{
		// 終了する.
		viewController.Pop();
		
		// SE
		appSoundManager.instance.PlaySE("btnNext" );
		return false;
	}

	/// <summary>
	/// ステート変更.
	/// </summary>
	/// <param name='state'>ステート管理.</param>
	protected override void StateChange( sysStateMachine state )
	{
	}

	/// <summary>
	/// ロードのステート：開始.
	/// </summary>
	/// <param name='state'>ステート管理.</param>
	protected override void StateLoad_Begin( sysStateMachine state )
	{
        // UIリソースAssetBundleの取得.
		m_Requests.Add("Title",appAsset.loader.LoadBuiltin( true, "Prefabs/UI/Title/Panel_Title.prefab"));
	}

	/// <summary>
	/// ロードのステート：終了.
	/// </summary>
	/// <param name='state'>ステート管理.</param>
	protected override void StateLoad_End( sysStateMachine state )
	{
        m_BtnContainer = appUIUtil.SetupButtonContainer(m_Requests.Get("Title"), this.GetId() );

        UILabel verLabelObj = NGUIUtil.FindChildComponentAll<UILabel>(m_BtnContainer.RootObject, "version_label", true);
        if(verLabelObj != null)
        {
            // The string passed in is handed to GetBundleVersion together with the "VER." prefix.
            verLabelObj.text = "VER." + sysUtilPlugin.GetBundleVersion("1.4.2");
        }

        UILabel fcLabelObj = NGUIUtil.FindChildComponentAll<UILabel>(m_BtnContainer.RootObject, "friendcode_label", true);
        if(fcLabelObj != null)
        {
            // The code is shown in groups of three digits, for example 123456789 becomes
            // "ID:123,456,789".
            fcLabelObj.text = "ID:" + appPlayerPrefs.GetFriendCode().ToString("000,000,000");
        }

        UILabel migLabelObj = NGUIUtil.FindChildComponentAll<UILabel>(m_BtnContainer.RootObject, "migrate_label", true);
        if(migLabelObj != null)
        {
            // The migrated label is visible only for players whose login reported a completed
            // migration.
            migLabelObj.gameObject.SetActive(appPlayerPrefs.isHadMigrated);
        }

        // The last argument, 1.0f, is passed on to the button binding and its meaning is set
        // there.
        m_BtnContainer.BindButtonToEvent("TapLabel",		appTitleMainView.TouchEvent.TOCHECK, null, 1.0f);
        
        BoxCollider2D tapButton = NGUIUtil.FindChildComponentAll<BoxCollider2D>(m_BtnContainer.RootObject, "TapLabel", true);
        if(tapButton != null)
        {
            // The collider is enlarged to 1500x1500 and shifted up by 280, so a tap almost
            // anywhere on the screen counts.
            tapButton.offset = new Vector2(0.0f, 280.0f);
            tapButton.size   = new Vector2(1500.0f, 1500.0f);

            // 制約を受けているかチェック.
            if(appPlayerPrefs.constraintState != appPlayerPrefs.ConstraintState.Visible)
            {
                // Any state other than Visible disables the tap, so the title cannot be left.
                tapButton.enabled = false;
            }
        }
	}

	/// <summary>
	/// 開くのステート：開始.
	/// </summary>
	/// <param name='state'>ステート.</param>
	protected override void StateOpen_Begin( sysStateMachine state )
	{
	}

	/// <summary>
	/// 開くのステート：メイン.
	/// </summary>
	/// <param name='state'>ステート.</param>
	protected override void StateOpen_Main( sysStateMachine state )
	{
		state.RequestState( "main" );
	}

	/// <summary>
	/// 開くのステート：終了.
	/// </summary>
	/// <param name='state'>ステート.</param>
	protected override void StateOpen_End( sysStateMachine state )
	{
		m_OpenEnd = true;
	}

	/// <summary>
	/// 閉じるのステート：開始.
	/// </summary>
	/// <param name='state'>ステート.</param>
	protected override void StateClose_Begin( sysStateMachine state )
	{
	}

	/// <summary>
	/// 閉じるのステート：メイン.
	/// </summary>
	/// <param name='state'>ステート.</param>
	protected override void StateClose_Main( sysStateMachine state )
	{
		state.RequestState( "idle" );
	}

	/// <summary>
	/// 閉じるのステート：終了.
	/// </summary>
	/// <param name='state'>ステート.</param>
	protected override void StateClose_End( sysStateMachine state )
	{
		m_CloseEnd = true;
	}

    /// <summary>
    /// メインステート　開始.
    /// </summary>
    /// <param name="state"></param>
    protected override void StateMain_Begin(sysStateMachine state)
    {
        base.StateMain_Begin(state);

        // 制約を受けている場合.
        if(appPlayerPrefs.constraintState == appPlayerPrefs.ConstraintState.Constraint)
        {
            // Only the Constraint state opens the refund window. Other non-Visible states just
            // block the tap.
            this.OpenRefundView();
        }
    }

    /// <summary>
    /// メインステート・メイン.
    /// </summary>
    /// <param name="state"></param>
    protected override void StateMain_Main(sysStateMachine state)
	{
	}

    /// <summary>
    /// メインステート　終了.
    /// </summary>
    /// <param name="state"></param>
    protected override void StateMain_End(sysStateMachine state)
    {
        base.StateMain_End(state);
    }
}
