/*
 * Drives a wobble on the Y scale. After Animation, or SelectOn with parameters, each Update
 * advances an angle and outputs y = 1 - sin(angle) * scale, with X and Z kept at 1. At every full
 * turn the amplitude shrinks by the attenuate factor. Once it drops below the minimum, the
 * animation stops unless selection is on; with selection on it restarts from the start amplitude.
 * Callers read Scale after each Update.
 */
using UnityEngine;

//--------------------------------------------
// アニメーション
//--------------------------------------------
public class appSelectAnimation
{
		// 定数
	const int		PROC_END = 100;

		// メンバ変数
	bool			m_Select;
	Vector3			m_Output;
	int				m_Proc;
	float			m_Deg;
	float			m_ScaleStart;
	float			m_Scale;
	float			m_ScaleMin;
	float			m_ScaleAttenuate;

		// プロパティ
	public		bool			isSelect	{ get { return m_Select; } }	
	public		bool			isEndAnim	{ get { return m_Proc == PROC_END; } }
	public		Vector3			Scale		{ get { return m_Output; } }

		// ロジック
	public		void			Initialize()
	{
		m_Select = false;
		m_Output = Vector3.one;
		m_Proc = PROC_END;
		m_Deg = 0.0f;
		m_ScaleStart = 0.0f;
		m_Scale = 0.0f;
		m_ScaleMin = 0.0f;
		m_ScaleAttenuate = 0.5f;
	}
	public		void			Reset()
	{
		m_Select = false;
		m_Output = Vector3.one;
		m_Proc = PROC_END;
		m_Deg = 0.0f;
		m_ScaleStart = 0.0f;
		m_Scale = 0.0f;
		m_ScaleMin = 0.0f;
		m_ScaleAttenuate = 0.5f;
	}

		// 更新
	public		void			Update()
	{
		if(m_Proc == PROC_END) {
			return;
		}
		switch(m_Proc) {
		// This first step only resets the angle, so the output stays at 1 for one frame.
		case 0:
			m_Deg = 0.0f;
			m_Proc = 1;
			break;
		case 1:
			// Three full turns per second, i.e. 1080 degrees per second of timer delta.
			m_Deg += 360.0f * sysTimerManager.DeltaTime * 3.0f;
			if(m_Deg > 360.0f) {
				m_Deg -= 360.0f;
				m_Scale *= m_ScaleAttenuate;
				// Example: scale 0.2, attenuate 0.5 and min 0.05 give 0.1, then 0.05, which is not
				// below the minimum, then 0.025, which ends or restarts the wobble on the third
				// turn.
				if(m_Scale < m_ScaleMin) {
					if(!m_Select) {
						m_Scale = 0.0f;
						m_Proc = PROC_END;
					}
					else {
						m_Scale = m_ScaleStart;
					}
				}
			}
			float	sin = Mathf.Sin(Mathf.Deg2Rad * m_Deg) * m_Scale;
			m_Output.y = 1.0f - sin;
			break;
		}
	}

		// 選択ON
	public		void			SelectOn()
	{
		m_Select = true;
	}
	public		void			SelectOn(float scale, float scaleMin, float attenuate)
	{
		Animation(scale, scaleMin, attenuate);
		m_Select = true;
	}
	public		void			SelectOff()
	{
		if(isEndAnim) {
			m_Output = Vector3.one;
			m_Select = false;
		}
		else {
			m_Select = false;
		}
	}

		// アニメーション
	public		void			Animation(float scale, float scaleMin, float attenuate)
	{
		m_Proc = 0;
		m_ScaleStart = scale;
		m_Scale = scale;
		m_ScaleMin = scaleMin;
		m_ScaleAttenuate = attenuate;
		m_Output = Vector3.one;
	}
		// アニメーション終了
	public		void			AnimationEnd()
	{
		m_Proc = PROC_END;
		m_Output = Vector3.one;
	}
}
