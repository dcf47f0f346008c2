/*
 * A toggle that shows or hides a target object, or itself when no target is set. State changes go
 * through Set, which animates through an appUiOpenCloseController when that controller has tween
 * groups, or otherwise calls SetActive directly. The controller's opened and closed events keep
 * the target's active flag in step. An appToggleGroupController assigns Parent when it adds the
 * toggle and drives Set to keep one toggle active per group.
 */
using UnityEngine;

/// <summary>
/// トグル.
/// </summary>
[AddComponentMenu( "Scripts/Ui/NGUIExt/appToggle" )]
public class appToggle : UIWidgetContainer
{
    private bool m_IsActivate = false;
    private appToggleGroupController m_Parent = null;

    public appToggleGroupController Parent
    {
        set { m_Parent = value; }
    }
    [SerializeField]
    protected int m_GroupId = 0;

    //----------------------------------------
    // パブリック.
    //----------------------------------------
    public bool m_StartActive = false;
    public GameObject m_TargetObj = null;

    public bool IsStartActive { get { return m_StartActive; } }

    public int GroupId { get { return m_GroupId; } }

    public bool IsActivate { get { return m_IsActivate; } }

    public bool isMoving
    {
        // Reads the controller created in Awake, so it can only be used after Awake.
        get { return m_OpenClose.IsOpening || m_OpenClose.IsClosing; }
    }

    //----------------------------------------
    // プロテクト.
    //----------------------------------------
    private appUiOpenCloseController m_OpenClose = null;

    //----------------------------------------
    // 関数.
    //----------------------------------------
    /// <summary>
    /// 初期化.
    /// </summary>
    void Awake()
    {
        m_OpenClose = new appUiOpenCloseController();
        m_OpenClose.Initialize( m_TargetObj != null ? m_TargetObj : this.gameObject );
        m_OpenClose.OpenedEvent = () =>
        {
            if ( m_TargetObj != null )
            {
                m_TargetObj.SetActive( true );
            }
        };
        // Closing animates first and hides the target only when the close finishes.
        m_OpenClose.ClosedEvent = () =>
        {
            if ( m_TargetObj != null )
            {
                m_TargetObj.SetActive( false );
            }
        };
        // Registers only if a group assigned Parent before this Awake ran; Add ignores a toggle it
        // already holds.
        if ( m_Parent != null )
        {
            m_Parent.Add( this );
        }

    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 切り替え.
    /// </summary>
    public void Set( bool activate, bool init )
    {
        //同じだったら処理しない.
        if ( !init && m_IsActivate == activate )
        {
            // A repeated request is ignored, except during init, where the group forces the
            // initial state even when it matches.
            return;
        }

        m_IsActivate = activate;

        //Tween設定がされていたら Gameobject.SetActiveしない.
        if ( m_OpenClose.TweenList.HasGroup )
        {
            if ( m_IsActivate )
            {
                if ( m_TargetObj != null )
                {
                    // The target is shown before Open so the opening animation is visible.
                    m_TargetObj.SetActive( true );
                }

                m_OpenClose.Open();
            }
            else if ( init )
            {
                // Initial deactivation hides the target at once instead of playing a close
                // animation.
                if ( m_TargetObj != null )
                {
                    m_TargetObj.SetActive( false );
                }
            }
            else
            {
                m_OpenClose.Close();
            }
        }
        else if ( m_TargetObj != null )
        {
            m_TargetObj.SetActive(activate);
        }

    }

    /// <summary>
    /// 切り替え.
    /// </summary>
    public void Set( bool activate )
    {
        Set( activate, false );
    }

}
