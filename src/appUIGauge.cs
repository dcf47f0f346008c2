/*
 * Shows a value as a filled sprite bar between a minimum and a maximum, with optional tinting by
 * fill thresholds, a numeric label and an object shown at the maximum. Each SetValue call that
 * changes the value clamps it, redraws the bar, colour and label, and opens the gauge. With
 * AutoClose on, a value of exactly 0 closes the gauge at once, and Update closes it after
 * m_DispTime seconds without a change.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Ui/appUIGauge")]
public class appUIGauge : appUI3D {

	private UISprite m_FrontBar;

	private float m_MinValue;
	private float m_MaxValue = 1.0f;
	private float m_NowValue;

	private float m_DispElapse;
	private float m_DispTime = 1.0f;
	private bool m_IsAutoClose;

	private UILabel m_TextLabel;
	private int m_OffsetRate = 1;

	private GameObject m_MaxOnObj;

	private struct ColorInfo
	{
		private Color m_Color;
		private float m_Rate;

		private int m_CompRate;

		public ColorInfo(Color color, float rate)
		{
			m_Color = color;
			m_Rate = rate;

			// Truncated percentage used only for sorting; 0.305 becomes 30.
			m_CompRate = (int)(rate*100);
		}

		public Color Color{
			get{return m_Color;}
		}

		public float Rate{
			get{return m_Rate;}
		}

		public int CompRate{
			get{return m_CompRate;}
		}
	};
	private List<ColorInfo> m_ColorInfo = new List<ColorInfo>();

	public bool AutoClose {
		set { m_IsAutoClose = value; }
	}

	public int OffsetRate{
		set{m_OffsetRate = value;}
	}

	public static string key { get { return "UIGauge"; } }
	public static string loadPath { get { return "Prefabs/UI/GamePlay/" + key; } }

	protected override void Awake()
	{
		base.Awake();

		m_FrontBar = GetComponentInChildren<UISprite>();
	}

	protected	void	Update()
	{
		if (isPaused) return;

		_UpdateAutoClose();
	}

	public override void Open()
	{
		if(!OpenCloseCtrl.IsClosed) return;

		base.Open ();
		m_DispElapse = 0.0f;
	}

	public override void Close()
	{
		if(!OpenCloseCtrl.IsOpened) return;

		base.Close ();
	}

	/// <summary>
	/// Skips the opened-state check that Close makes.
	/// </summary>
	public void CloseForce()
	{
		base.Close ();
	}

	public override void Release()
	{
		// After the base release, marks the object for automatic release and runs OnClosed.
		base.Release ();
		SetAutoRelease();
		OnClosed();
	}

	public virtual void InitValue(float now, float min, float max)
	{
		SetMaxMinValue(min, max);
		SetValue(now);
	}

	public void SetMaxMinValue(float min, float max)
	{
		m_MinValue = min;
		m_MaxValue = max;
	}

	public void SetValue(float now)
	{
		// Compared before clamping, so a repeated out-of-range value still redraws and reopens the
		// gauge.
		if(m_NowValue == now) return;

		m_NowValue = Mathf.Clamp(now, m_MinValue, m_MaxValue);

		_UpdateProgressBar();

		if(m_MaxOnObj != null){
			// Uses the unclamped value, so an input above the maximum leaves this object hidden.
			m_MaxOnObj.SetActive(now == m_MaxValue);
		}

		if(now == 0.0f && m_IsAutoClose)
		{
			Close();
		}else
		{
			// Open returns early unless the gauge is closed, so the timer is also reset here to
			// keep an already open gauge visible after each change.
			Open();
			m_DispElapse = 0.0f;
		}
	}

	public void AddValue(float add)
	{
		SetValue(m_NowValue + add);
	}

	private	void	_UpdateProgressBar()
	{
		if(m_FrontBar == null) return;

		float rate = 1.0f;

		// A zero or inverted range shows a full bar. E.g. min 0, max 200 and now 50 give 0.25.
		float diff = (m_MaxValue - m_MinValue);
		if(diff > 0.0f)
		{
			rate = (m_NowValue - m_MinValue) / diff;
		}

		m_FrontBar.fillAmount = rate;
	
		if(m_FrontBar != null)
		{
			Color color = Color.white;
			if(m_ColorInfo.Count >0)
			{
				// Entries are sorted ascending, so the last threshold at or below the fill wins.
				// With 0.0, 0.3 and 0.6, a fill of 0.45 takes the 0.3 colour. Below every
				// threshold the bar is white.
				for(int i=0,l=m_ColorInfo.Count;i<l;i++)
				{
					if(m_FrontBar.fillAmount >= m_ColorInfo[i].Rate)
					{
						color = m_ColorInfo[i].Color;
					}
				}
			}
			m_FrontBar.color = color;
		}

		_UpdateLabel();
	}

	private	void _UpdateLabel()
	{
		if(m_TextLabel==null) return;
		// Both sides are scaled by OffsetRate. E.g. 0.5 of 2 with a rate of 100 shows "50 / 200".
		m_TextLabel.text = (m_NowValue*m_OffsetRate) + " / " + (m_MaxValue*m_OffsetRate);
	}

	private void _UpdateAutoClose()
	{
		if(OpenCloseCtrl.IsOpened && m_IsAutoClose)
		{
			m_DispElapse += sysTimerManager.DeltaTime;
			
			if(m_DispElapse >= m_DispTime)
			{
				Close();
			}
		}
	}

	public	void	SetLabel(UILabel label)
	{
		m_TextLabel = label;
		_UpdateLabel();
	}

	public	void	AddColorInfo(Color color, float rate)
	{
		m_ColorInfo.Add(new ColorInfo(color,rate));

		// レートの小さい順に並び替え
		m_ColorInfo.Sort((a,b) => (a.CompRate - b.CompRate));
	}

	public	void	AddMaxOnObject(string objName)
	{
		m_MaxOnObj = NGUIUtil.FindChildAll(gameObject, objName);
		m_MaxOnObj.SetActive(m_NowValue == m_MaxValue);
	}

	public static appUIGauge Create()
	{
		// Takes an instance from the UI root cache under key and logs loadPath when none is
		// available. If the instance has this component, it is opened.
		GameObject instGameObject = appUIRootContainer.instance.GetCacheAlloc(key);
		if (instGameObject == null) {
			Debug.LogError("ゲームオブジェクトインスタンス化エラー > " + loadPath);
			return null;
		}

		appUIGauge gauge = instGameObject.GetComponent<appUIGauge>();
		if(gauge!=null) {
			gauge.Open();
		}

		return gauge;
	}
}
