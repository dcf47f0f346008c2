/*
 * Shows a unit's luck as a label with optional bonus and external-add labels, and swaps to a max
 * display once luck plus bonus reaches the configured limit. A caller wraps the root, registers
 * each part by child name or object, then calls the public SetLuckValue, which writes the texts
 * first and then toggles which parts are visible.
 */
using UnityEngine;

public class appUILuckIcon
{
	private UnityEngine.GameObject m_Root = null;
	private UnityEngine.GameObject m_Back = null;
	private UnityEngine.GameObject m_MaxBack = null;
	private UILabel m_LuckValue = null;
	private UnityEngine.GameObject m_LuckMax = null;
	private UILabel m_LuckBonusValue = null;
	private UILabel m_LuckExtValue = null;

	private readonly Color LUCK_DEFAULT_COLOR = new Color( 1f, 0.784f, 0f );
	private readonly Color LUCK_MAX_COLOR = new Color( 1f, 0.117f, 0f );

    /// <summary>
    /// When true the main label shows base luck and the bonus sits in its own label; when false it
    /// shows the sum and the bonus label stays hidden.
    /// </summary>
    private bool m_IsDispBonus = true;

	public appUILuckIcon( UnityEngine.GameObject root, bool isDispBonus )
	{
		m_Root = root;
        m_IsDispBonus = isDispBonus;
	}
	
	public UnityEngine.GameObject Root
	{
		get{ return m_Root; }
	}
	
	public void Activete()
	{
		if ( m_Root != null )
		{
			m_Root.SetActive( true ); 
		}
	}
	
	public void Deactivate()
	{
		if ( m_Root != null )
		{
			m_Root.SetActive( false ); 
		}
	}

	/// <summary>
	/// 背景スプライト設定
	/// </summary>
	/// <param name="name"></param>
	public void SetBack( string name )
	{
		if ( m_Root != null )
		{
			// Name setters only look up children while a root exists; an unset part is skipped by
			// SetLuckValue.
			SetBack( NGUIUtil.FindChildAll( m_Root, name, true ) );
		}
	}
	public void SetBack( UnityEngine.GameObject obj )
	{
		m_Back = obj;
	}
	
	/// <summary>
	/// 最大時の背景スプライト設定
	/// </summary>
	/// <param name="name"></param>
	public void SetBackMax( string name )
	{
		if ( m_Root != null )
		{
			SetBackMax( NGUIUtil.FindChildAll( m_Root, name, true ) );
		}
	}
	public void SetBackMax( UnityEngine.GameObject obj )
	{
		m_MaxBack = obj;
	}

	/// <summary>
	/// ラックの値ラベル　設定
	/// </summary>
	/// <param name="name"></param>
	public void SetLuckLabel( string name )
	{
		if ( m_Root != null )
		{
			SetLuckLabel( NGUIUtil.FindChildComponentAll<UILabel>( m_Root, name, true ) );
		}
	}
	public void SetLuckLabel( UILabel label )
	{
		m_LuckValue = label;
	}

	/// <summary>
	/// 最大MAXテキスト
	/// </summary>
	/// <param name="name"></param>
	public void SetLuckMax( string name )
	{
		if ( m_Root != null )
		{
			SetLuckMax( NGUIUtil.FindChildAll( m_Root, name, true ) );
		}
	}
	public void SetLuckMax( UnityEngine.GameObject obj )
	{
		m_LuckMax = obj;
	}
	
	/// <summary>
	/// ラックの上がり値ラベル　設定
	/// </summary>
	/// <param name="name"></param>
	public void SetBonusLuckLabel( string name )
	{
		if ( m_Root != null )
		{
			SetBonusLuckLabel( NGUIUtil.FindChildComponentAll<UILabel>( m_Root, name, true ) );
		}
	}
	public void SetBonusLuckLabel( UILabel label )
	{
		m_LuckBonusValue = label;
	}
	
	/// <summary>
	/// ラックの武器加算値ラベル　設定
	/// </summary>
	/// <param name="name"></param>
	public void SetExtLuckLabel( string name )
	{
		if ( m_Root != null )
		{
			SetExtLuckLabel( NGUIUtil.FindChildComponentAll<UILabel>( m_Root, name, true ) );
		}
	}
	public void SetExtLuckLabel( UILabel label )
	{
		m_LuckExtValue = label;
	}

	/// <summary>
	/// ラック加算などの諸々反映
	/// </summary>
	/// <param name="luck"></param>
	/// <param name="bonus"></param>
	/// <param name="ext"></param>
	public void SetLuckValue( int luck, int bonus, int ext )
	{
		SetLuckValue( luck, bonus );
		SetLuckExtValue( ext );

        // With a configured max of 100, luck 90 and bonus 10 reach it, so the value label and
        // normal background hide while the max text and max background show.
        int maxValue = appCommonParam.GetConstInt(appCommonParam.Category.SYSTEM, "luck_max");
        
        bool isMax = luck + bonus >= maxValue;
		if ( m_LuckValue != null )
		{
			m_LuckValue.gameObject.SetActive( !isMax );
		}
		
		if ( m_LuckMax != null )
		{
			m_LuckMax.SetActive( isMax == true );
		}
		
		if ( m_Back != null )
		{
			m_Back.SetActive( !isMax );
		}
		if ( m_MaxBack != null )
		{
			m_MaxBack.SetActive( isMax == true );
		}
		
		if ( m_LuckExtValue != null )
		{
			m_LuckExtValue.gameObject.SetActive( ext > 0 );
		}

		if ( m_LuckBonusValue != null )
		{
            // The bonus label shows only with a positive bonus, bonus display enabled and luck
            // below max.
            m_LuckBonusValue.gameObject.SetActive(bonus > 0 && m_IsDispBonus && !isMax);
		}
	}

	/// <summary>
	/// ラック、ラック加算値　反映
	/// </summary>
	/// <param name="luck"></param>
	/// <param name="bonus"></param>
	private void SetLuckValue( int luck, int bonus )
	{
		if ( m_LuckValue != null )
		{
            // Luck 40 with bonus 5 shows 40 plus a separate +5 when bonus display is on, or 45
            // otherwise.
            int luckValue = m_IsDispBonus ? luck : luck + bonus;
            m_LuckValue.text = luckValue.ToString();
			// Any positive bonus switches the value to the max colour, even below the max.
			m_LuckValue.color = bonus > 0 ? LUCK_MAX_COLOR : LUCK_DEFAULT_COLOR;
		}
		if ( m_LuckBonusValue != null )
		{
			// Text is written even for a zero bonus; visibility is decided afterwards by the
			// public SetLuckValue.
			m_LuckBonusValue.text = "＋" + bonus.ToString();
		}
    }

	private void SetLuckExtValue( int ext )
	{
		if ( m_LuckExtValue != null )
		{
			m_LuckExtValue.text = "＋" + ext.ToString();
			m_LuckExtValue.gameObject.SetActive( ext > 0 );
		}
	}
}
