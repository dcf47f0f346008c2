/*
 * Drives a boss life gauge across a queue of boss elements, each identified by an area index and
 * guid joined as "area@guid". The first key added becomes the tracked element and the rest wait in
 * order. Update feeds the tracked element's life into the double gauge, and once life reaches zero
 * and the bar has stopped animating, Next advances to the following element at full life. The bar
 * and backing colors show how many elements remain queued.
 */
using UnityEngine;
using System.Collections.Generic;

public class appUIBossGauge : appUI3D
{
	private appUIDoubleGauge m_Gauge;
	private appObjectElement m_Element;

	/// <summary>
	/// Indexed by queued count: the front bar uses entry count+1 and the backing sprite uses entry
	/// count, with white past the end; entry 0 is fully transparent.
	/// </summary>
	private readonly Color[] GAUGE_COLORS = { 
		new Color(0,0,0,0),
		new Color(252/255.0f,252/255.0f,0),
		new Color(0,186/255.0f,10/255.0f),
		new Color(0,181/255.0f,255/255.0f),
		new Color(206/255.0f,1f,253/255.0f),
		new Color(175/255.0f,99/255.0f,255/255.0f),
		new Color(129/255.0f,249/255.0f,1f),
		new Color(81/255.0f,198/255.0f,131/255.0f),
		new Color(1f,196/255.0f,246/255.0f),
	};
	private string m_Current = string.Empty;
	private List<string> m_Guids = new List<string>();
	private UISprite m_Back;

	protected override void Awake()
	{
		base.Awake();

		m_Gauge = GetComponent<appUIDoubleGauge>();
		if( null == m_Gauge )
		{
			m_Gauge = gameObject.AddComponent<appUIDoubleGauge>();
		}

		if( null != m_Gauge )
		{
			m_Gauge.LerpTime = 1f;
			m_Gauge.SetFrontSprite( "gauge_bar" );
			m_Gauge.SetMiddleDamageSprite( "gauge_bar_damage" );
			m_Gauge.SetMiddleRecoverSprite( "gauge_bar_recover" );
		}
		m_Back = NGUIUtil.FindChildComponentAll<UISprite>(gameObject,"gauge_bar_back");
	}

	void Update()
	{
		if(!gameObject.activeSelf)
			return;
		if( null != m_Gauge && m_Element != null )
		{
			float life = m_Element.GetLife();
			// Waiting for IsLerping to end lets the damage animation finish before the bar refills
			// for the next element.
			if( life <= 0.0f && !m_Gauge.IsLerping )
			{
				bool next = Next();
				if( next )
				{
					// Uses the new element's max so the SetValue below shows a full bar instead of
					// the zero just read.
					life = m_Element.GetLifeMax();
				}
			}
			m_Gauge.SetValue( life, true );
		}
	}

	public void AddGuid( int areaIndex, string guid )
	{
		// Example: area 2 and guid "abc" give the key "2@abc".
		string key = areaIndex + "@" + guid;
		// Only the first key becomes current and sets the gauge to full (max, min 0, value max);
		// later keys are queued behind it.
		if( string.IsNullOrEmpty( m_Current ) )
		{
			m_Current = key;
			SetElement( key );

			if( null != m_Gauge && m_Element != null )
			{
				float lifeMax = m_Element.GetLifeMax();
				m_Gauge.InitValue( lifeMax, 0.0f, lifeMax );
				m_Gauge.RequestStandby();
				m_Gauge.Open();
			}
		}
		else
		{
			m_Guids.Add( key );
		}
		SetSprite();
	}

	/*	ゲージ用のエレメント情報保持	*/
	private void SetElement( string key )
	{
		appStageSetting s = appTeamManager.localTeam.GetStageSetting();

		if( null != s )
		{
			// Splits the key back into area index and guid; with no stage setting or a failed
			// lookup, m_Element keeps its previous value.
			string[] data = key.Split(new char[]{'@'});
			appObjectElement element = s.FindElement( int.Parse( data[0] ), data[1] );
			if( element != null && null != m_Gauge )
			{
				m_Element = element;
			}
		}
	}

	/*	スプライトセット	*/
	private void SetSprite()
	{
		if( null != m_Gauge )
		{
			// Example: with two keys queued the front uses GAUGE_COLORS[3] and the backing
			// GAUGE_COLORS[2], which is the color the front takes after the next Next call; with
			// eight or more queued the front is white.
			Color col = m_Guids.Count + 1 < GAUGE_COLORS.Length ? GAUGE_COLORS[m_Guids.Count + 1] : Color.white;
			m_Gauge.SetFrontSpriteColor( col );
		}

		if( null != m_Back )
		{
			if( m_Guids.Count >= 1 )
			{
				m_Back.enabled = true;

				Color col = m_Guids.Count < GAUGE_COLORS.Length ? GAUGE_COLORS[ m_Guids.Count ] : Color.white;
				m_Back.color = col;
			}
			else
			{
				m_Back.enabled = false;
			}
		}
	}

	public bool Next()
	{
		// Returns false with nothing queued and keeps the current element; otherwise it returns
		// true once the oldest key is dequeued, even if its element lookup failed.
		if( m_Guids.Count <= 0 ) return false;

		m_Current = m_Guids[ 0 ];
		m_Guids.RemoveAt( 0 );
		SetElement( m_Current );
		SetSprite();

		if( null != m_Gauge && m_Element != null )
		{
			float lifeMax = m_Element.GetLifeMax();
			m_Gauge.SetMaxMinValue( 0.0f, lifeMax );
			m_Gauge.SetValueForce( lifeMax );
		}

		return true;
	}
}
