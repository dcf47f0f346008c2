using UnityEngine;
using System.Collections;

/// <summary>
/// Display settings for one stage area. Save and Load are empty here, so only subclasses that
/// override them persist these values.
/// </summary>
[System.Serializable]
public class appStageSetting_AreaInfo_Param : IAreaInfo_Param
{
	//	変数群

	//	初期値
	protected float m_StartTime  = 0.0f;
	protected float m_AnimateTime = 0.0f;


	// 0~1の色 / Color when no valle
	protected Color m_Color = Color.white;
	
	//	点滅状態 / ON=blink Off= not blink
	protected bool m_Blink = false;
	
	// 0~1の色 / Color when Bkink
	protected Color m_BlinkColor = Color.black;
	
	// 点滅間隔 / Blink Interval
	protected float m_BlinkInterval = 0.0f;


	//	アクセス
	//	色

	// 0~1の色 / Color when no valle
	public Color BaseColor
	{
		// Replaces the whole colour, alpha included; the R/G/B setters below leave alpha
		// untouched.
		set
		{
			this.m_Color = value ;
		}
		
		get
		{
			return this.m_Color;
		}
	}

	// 0~1の色 / Color when no valle R
	public float BaseColorR
	{
		set
		{
			// Color is a struct held in a field, so this writes the component in place; doing the
			// same through the BaseColor getter would change only a copy.
			this.m_Color.r = value;
		}
		
		get
		{
			return this.m_Color.r;
		}
	}

	// 0~1の色 / Color when no valle G
	public float BaseColorG
	{
		set
		{
			this.m_Color.g = value;
		}
		
		get
		{
			return this.m_Color.g;
		}
	}
	
	// 0~1の色 / Color when no valle B
	public float BaseColorB
	{
		set
		{
			this.m_Color.b = value;
		}
		
		get
		{
			return this.m_Color.b;
		}
	}

	//	初期値
	public float StartTime
	{
		set
		{
			this.m_StartTime = value;
		}
		
		get
		{
			return this.m_StartTime;
		}
	}	

	//	初期値
	public float AnimateTime
	{
		set
		{
			this.m_AnimateTime = value;
		}
		
		get
		{
			return this.m_AnimateTime;
		}
	}	

	//	点滅状態 / ON=blink Off= not blink
	public bool Blink
	{
		set
		{
			this.m_Blink = value;
		}
		
		get
		{
			return this.m_Blink;
		}
	}	

	// 0~1の色 / Color when Bkink
	public Color BlinkColor
	{
		set
		{
			this.m_BlinkColor = value ;
		}
		
		get
		{
			return this.m_BlinkColor;
		}
	}

	//	点滅色 R / Color when blink R
	public float BlinkColorR
	{
		set
		{
			// Writes the field in place for the same reason as BaseColorR; alpha keeps its current
			// value.
			this.m_BlinkColor.r = value;
		}
		
		get
		{
			return this.m_BlinkColor.r;
		}
	}
	
	//	点滅色 G / Color when blink G
	public float BlinkColorG
	{
		set
		{
			this.m_BlinkColor.g = value;
		}
		
		get
		{
			return this.m_BlinkColor.g;
		}
	}
	
	//	点滅色 B / Color when blink B
	public float BlinkColorB
	{
		set
		{
			this.m_BlinkColor.b = value;
		}
		
		get
		{
			return this.m_BlinkColor.b;
		}
	}
	
	//	点滅間隔
	public float BlinkInterval
	{
		set
		{
			this.m_BlinkInterval = value;
		}
		
		get
		{
			return this.m_BlinkInterval;
		}
	}	

	public virtual void Save( sysJson json, string prefix )
	{
	}
	
	public virtual void Load( IDictionary json, string prefix )
	{
	}
}
