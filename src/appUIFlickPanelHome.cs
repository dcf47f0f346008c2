/*
 * Home-screen variant of the flick panel that skips the per-touch tracking and builds gesture bits
 * only when a press is released without being handled by the operate delegate. When IsFlick fails,
 * UpdateSnapshot reports a tap or a press. When it succeeds, it reports one direction along the
 * dominant axis.
 */
using UnityEngine;

public class appUIFlickPanelHome : appUIFlickPanel {
	/// <summary>
	/// 更新
	/// </summary>
	protected override void Update()
	{

		// Replaces the base Update, so no TouchData is tracked and m_NowSnap is not cleared each
		// frame.
		if (isPaused) return;
	}

	/// <summary>
	/// スナップ機能-画面遷移スナップ
	/// </summary>
	protected override void UpdateSnapshot()
	{

		if (isPaused) return;
		m_CurrentTouchPos = UICamera.currentTouch.pos;
		m_TouchMoveDelta = m_CurrentTouchPos - m_TouchStartPos;

		if (IsFlick() == false) {
			// The CLICK bit replaces every other bit; PRESS is then set or cleared from
			// m_IsTouched.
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

			float distX = Mathf.Abs(m_TouchMoveDelta.x);
			float distY = Mathf.Abs(m_TouchMoveDelta.y);

			// Ties go to the horizontal axis. E.g. delta (-60, 20) has distX 60 ≥ distY 20 and
			// exceeds m_MoveLimit, so it gives LEFT.
			if(distX >= distY){
				float diffX = m_TouchMoveDelta.x;
				if(Mathf.Abs(diffX) > m_MoveLimit){
					if(diffX > 0.0f){
						m_NowSnap |= (1<<((int)DIR_ID.RIGHT));
					} else 
					if(diffX < 0.0f){
						m_NowSnap |= (1<<((int)DIR_ID.LEFT));
					}
				}
			}else {
				float diffY = m_TouchMoveDelta.y;
				if(Mathf.Abs(diffY) > m_MoveLimit){
					if(diffY > 0.0f){
						m_NowSnap |= (1<<((int)DIR_ID.TOP));
					} else 
						if(diffY < 0.0f){
						m_NowSnap |= (1<<((int)DIR_ID.BOTTOM));
					}
				}
			}
			
			// フリック中は常時
			if(m_IsTouched) m_NowSnap |= (1<<((int)DIR_ID.PRESS)); 
		}
	}

	/// <summary>
	/// タッチイベント
	/// </summary>
	protected override	void OnPress(bool isPress)
	{
		if (isPress)
		{
			m_TouchStartPos = UICamera.currentTouch.pos;
			m_TouchMoveDelta = Vector2.zero;
			
			m_IsDragging = false;
			m_TouchElapse = 0.0f;
			m_StartDragTime = float.MaxValue;

			m_IsOperated = false;
			
			OnTouchBegin();
		}
		else
		{
			if(!m_IsDragging) {OnClicked();}
			
			OnTouchEnd();
			
			if(!m_IsOperated) {
				UpdateSnapshot();
			}
		}

		m_IsTouched = isPress;
	}

}
