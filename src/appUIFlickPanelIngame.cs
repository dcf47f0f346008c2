/*
 * In-game flick panel that adds an energy-bomb gesture check after each base Update. Its
 * UpdateSnapshot sets only tap and press bits, and it clears everything except PRESS when the
 * release is a flick.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Ui/appUIFlickPanelIngame")]
public class appUIFlickPanelIngame : appUIFlickPanel {
	private const float CHECK_RATE_DEFAULT = 0.3f;

	private bool m_IsInputEnergyBomb = false;
	private Vector2 m_EnergyInputBase = new Vector2(1.0f, -1.0f).normalized;

	private float m_CheckRate = CHECK_RATE_DEFAULT;

	protected override void PostUpdate() {
		m_IsInputEnergyBomb = false;

		foreach (TouchData touch in m_TouchData) {
			Vector2 pos = touch.StartPos;
			float widthHalf = Screen.width * 0.5f;

			// Only touches that started between 10% and 50% of the screen width count.
			if ((Screen.width * 0.1f) > pos.x || pos.x > widthHalf) {
				continue;
			}

			// The start must also satisfy y ≥ height × (1 − m_CheckRate). E.g. a rate of 0.3 on a
			// 1000-pixel-high screen needs y ≥ 700.
			if (pos.y < Screen.height * (1.0f - m_CheckRate)) {
				continue;
			}

			Vector2 move = touch.MoveDelta;
			// The move since the start must lie within 30° of the (1, -1) direction, meaning its
			// dot product with that direction exceeds cos 30° ≈ 0.866. It must also be longer than
			// 50.
			if (!(Vector2.Dot(move.normalized, m_EnergyInputBase) > Mathf.Cos(30.0f * Mathf.Deg2Rad))) {
				continue;
			}

			if (move.magnitude > 50.0f) {
				m_IsInputEnergyBomb = true;
			}
		}
	}

	public bool isInputEnergyBomb {
		get {
			return m_IsInputEnergyBomb;
		}
	}

	public void SetCheckRate(float rate) {
		m_CheckRate = rate;
	}

	protected override	void UpdateSnapshot()
	{
		if (isPaused) return;
		m_CurrentTouchPos = UICamera.currentTouch.pos;
		m_TouchMoveDelta = m_CurrentTouchPos - m_TouchStartPos;
		
		if (IsFlick() == false) {
			if (m_IsClicked && m_IsDragging == false) {
				m_PrevSnap = m_NowSnap;
				m_NowSnap = (1<<((int)DIR_ID.CLICK));
				m_IsClicked = false;
			}
			
			if(m_IsTouched) 
				m_NowSnap |= (1<<((int)DIR_ID.PRESS)); 
			else 
				m_NowSnap &= ~(1<<((int)DIR_ID.PRESS)); 
			
		} else {
			
			m_PrevSnap = 0;
			m_NowSnap = 0;
					
			// フリック中は常時
			if(m_IsTouched) m_NowSnap |= (1<<((int)DIR_ID.PRESS)); 
		}
	}

}
