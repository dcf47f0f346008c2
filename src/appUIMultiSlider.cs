/*
 * Keeps a pool of UISlider components on one GameObject, and each slider moves its own thumb
 * object over the background widget taken from the existing slider in Awake. Awake has to run
 * before AddObject, because AddObject copies m_Widget into each new slider. AddObject adds a
 * hidden, unused slider to the pool. Activate hands the oldest unused slider to an id and shows
 * its thumb, Deactivate returns it to the pool, and SetValue moves it within the min/max range.
 */
using System.Collections.Generic;

using UnityEngine;


[AddComponentMenu("Scripts/Ui/appUIMultiSlider")]
public class appUIMultiSlider : sysMonoBehaviour
{
	/*
	-------------------------------------------------------------------
		Public variables
	-------------------------------------------------------------------
	*/
	public bool IsActive { get { return gameObject.activeSelf; } }

	/*
	-------------------------------------------------------------------
		Public methods
	-------------------------------------------------------------------
	*/
	private void Awake()
	{
		UISlider slider = GetComponent<UISlider>();
		if( slider != null ) m_Widget = slider.backgroundWidget;
	}

	public bool AddObject(GameObject target)
	{
		if( target == null ) return false;

		UISlider add = gameObject.AddComponent<UISlider>();
		if( add == null ) return false;

		add.value			= 0.0f;
		add.backgroundWidget= m_Widget;
		add.thumb			= target.transform;
		// The thumb stays hidden until Activate assigns its slider to an id.
		target.SetActive(false);
		
		m_Unuseds.Add(add);
		return true;
	}

	/// <summary>
	/// 利用可能かチェック済みのGameObject(Unused)を取得する
	/// </summary>
	public bool Activate(int id)
	{
		if( m_Unuseds.Count <= 0 ) return false;

		m_Unuseds[0].thumb.gameObject.SetActive(true);
		// Dictionary.Add throws if the id is already active, and because this happens before
		// RemoveAt, the slider then stays in the unused list.
		m_Sliders.Add(id, m_Unuseds[0]);
		m_Unuseds.RemoveAt(0);
		return true;
	}

	public bool Deactivate(int id)
	{
		if( !m_Sliders.ContainsKey(id) ) return false;

		UISlider slider = m_Sliders[id];
		slider.thumb.gameObject.SetActive(false);
		m_Sliders.Remove(id);

		// A returned slider goes to the end of the list, so Activate reuses the slider that has
		// waited longest.
		m_Unuseds.Add(slider);
		return true;
	}

	public void SetValueMinMax(float min, float max)
	{
		m_WidthMin = min;
		m_WidthMax = max;
	}

	public void SetValue(int id, float value)
	{
		// The value is normalised into 0..1. With the default min -1 and max 1, an input of 0
		// becomes (0 + 1) / 2 = 0.5. Equal bounds are skipped so the division never runs with a
		// zero divisor.
		if( m_Sliders.ContainsKey(id) && m_WidthMin != m_WidthMax )
		{
			value -= m_WidthMin;
			m_Sliders[id].value = value / (m_WidthMax - m_WidthMin);
		}
	}

	public void RequestEnd()
	{
		gameObject.SetActive(false);
	}
	/*
	-------------------------------------------------------------------
		Private variable
	-------------------------------------------------------------------
	*/
	private UIWidget m_Widget;

	private List<UISlider> m_Unuseds = new List<UISlider>();
	private Dictionary<int,UISlider> m_Sliders = new Dictionary<int, UISlider>();

	private float m_WidthMin = -1.0f;
	/// <summary>
	/// These defaults give a range of -1..1 until SetValueMinMax is called.
	/// </summary>
	private float m_WidthMax = 1.0f;
}
