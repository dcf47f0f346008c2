/*
 * Plain class that manages appToggle components as radio-style groups. Initialize clears the list
 * and adds every appToggle under a root. Add sets each toggle's Parent and initial state, marking
 * the first toggle flagged IsStartActive as the start toggle. Switch then keeps at most one toggle
 * active per non-zero GroupId, while GroupId 0 toggles flip on their own.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu( "Scripts/Ui/NGUIExt/appToggleGroupController" )]
public class appToggleGroupController
{
    /// <summary>
    /// The start toggle is chosen across the whole controller, not per group, and Clear does not
    /// reset it.
    /// </summary>
    private appToggle m_StartActive = null;
    /// <summary>
    /// When true, switching an already active toggle turns it off instead of keeping it on.
    /// </summary>
    private bool m_EnableClose = false;


    private List<appToggle> m_Toggles = new List<appToggle>();

    public bool isMoving
    {
        get
        {
            foreach ( var toggle in m_Toggles )
            {
                if ( toggle != null )
                {
                    if ( toggle.isMoving == true )
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
    /// <summary>
    /// 初期化.
    /// </summary>
    /// <param name="root"></param>
    public void Initialize( GameObject root )
    {
        Clear();
        //Toggleがついているオブジェクトを一括取得.
        appToggle[] toggles = root.GetComponentsInChildren<appToggle>();
        foreach ( var toggle in toggles )
        {
            //追加.
            Add( toggle );
        }
        //初期アクティブ設定.
        if ( m_StartActive != null && m_StartActive.GroupId != 0 )
        {
            // Switching the start toggle turns off the other members of its group; a start toggle
            // in group 0 is left as Add set it.
            Switch( m_StartActive );
        }
    }

    /// <summary>
    /// 解放.
    /// </summary>
    public void Release()
    {
        Clear();
    }

    /// <summary>
    /// 切り替え.
    /// </summary>
    /// <param name="toggle"></param>
    public void Switch( appToggle toggle )
    {
        if ( toggle == null )
        {
            return;
        }

        //方針 : GroupIdが0の場合、単体.
        if ( toggle.GroupId == 0 )
        {
            // Ungrouped toggles simply flip, and no other toggle is touched.
            toggle.Set( !toggle.IsActivate );
            return;
        }

        //対象グループのトグルをアクティブ切り替え.
        foreach ( var itr in m_Toggles )
        {
            //グループ登録されてるかどうか.
            if ( itr.GroupId == toggle.GroupId )
            {
                //タッチされたトグルであるかどうか.
                if ( itr == toggle )
                {
                    if ( m_EnableClose )
                    {
                        itr.Set( !itr.IsActivate );
                    }
                    else
                    {
                        itr.Set( true );
                    }
                }
                else
                {
                    //対象item以外はDisableにする.
                    itr.Set( false );
                }
            }
        }
    }



    /// <summary>
    /// 閉じる.
    /// </summary>
    public void Close()
    {
        foreach ( appToggle toggle in m_Toggles )
        {
            // With tween groups, Set(false) plays each toggle's close animation.
            if ( toggle != null )
            {
                toggle.Set( false );
            }
        }
    }

    /// <summary>
    /// 追加.
    /// </summary>
    /// <param name="toggle"></param>
    public void Add( appToggle toggle )
    {
        // Duplicates are ignored, so a toggle keeps its first registration and state.
        if ( !m_Toggles.Contains( toggle ) )
        {
            toggle.Parent = this;
            m_Toggles.Add( toggle );
            //起動時アクティブかどうか.
            bool activate = ( toggle.IsStartActive && m_StartActive == null );
            if ( activate )
            {
                m_StartActive = toggle;
            }
            // Passing init = true forces the state even when it matches, so every new toggle
            // starts visibly on or off.
            toggle.Set( activate, true );
        }
    }

    /// <summary>
    /// 削除.
    /// </summary>
    /// <param name="toggle"></param>
    public void Remove( appToggle toggle )
    {
        if ( m_Toggles.Contains( toggle ) )
        {
            // This does not clear Parent on the removed toggle.
            m_Toggles.Remove( toggle );
        }
    }

    /// <summary>
    /// クリア.
    /// </summary>
    public void Clear()
    {
        m_Toggles.Clear();
    }

    /// <summary>
    /// トグル閉じるフラグ切り替え.
    /// </summary>
    /// <param name="activate"></param>
    public void SetCloseFlag( bool activate )
    {
        m_EnableClose = activate;
    }
}
