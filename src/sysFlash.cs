/*
 * Drives one flash sprite, found by the object name Flash, through a small state machine. The init
 * state moves to idle, and a request moves to running, which shows the sprite and fades its alpha
 * each frame until it reaches zero, then hides the sprite and returns to idle. Initialize
 * registers the states, and Update must be called each frame for the fade to advance. ReqestAdd
 * only raises the alpha of a flash that is already running.
 */
using UnityEngine;

public static class sysFlash
{
	public static string CurrentId { get { return m_Id; } }
	public static float AlphaMax { get { return m_AlphaMax; } }
	/// <summary>
	/// A pending switch to running also counts as running, so a flash requested this frame is seen
	/// before Update applies it.
	/// </summary>
	public static bool IsRunning { get { return m_State.GetCurrentStateName() == "running" || m_State.GetRequestStateName() == "running"; } }

	public class RequestParams
	{
		public string id = string.Empty;
		public string spriteName = string.Empty;
		public Color color = new Color(1f, 1f, 1f, 1f);
		public float alpha = 1f;
		public float alphaMax = 1f;
		public float time = 1f;
		public object work = null; // ダメージ数値などを格納するので任意のオブジェクトを格納できるように
	}

    static UISprite m_Sprite = null;
	static string m_Id = string.Empty;
	static float m_Alpha = 0f;
	static float m_AlphaMax = 1f;
	static float m_Reduce = 0.1f;

	static sysStateMachine m_State = new sysStateMachine();

	public static void Initialize()
	{
		GameObject obj = GameObject.Find("Flash");
		if (obj != null)
		{
			m_Sprite = obj.GetComponent<UISprite>();
		}
		m_Id = string.Empty;
		m_Alpha = 0f;
		m_AlphaMax = 1f;
		m_Reduce = 0.1f;

		m_State = new sysStateMachine();
		m_State.AddState("init", StateInit_Begin, null, null);
		m_State.AddState("idle", null, null, null);
		m_State.AddState("running", StateRunning_Begin, StateRunning_Main, null);
		m_State.Reset("init");
    }

    public static void Update()
	{
		m_State.Update();
	}

	static void StateInit_Begin(sysStateMachine state)
	{
		state.RequestState("idle");
	}

	static void StateRunning_Begin(sysStateMachine state)
	{
		Activate();
	}

	static void StateRunning_Main(sysStateMachine state)
	{
		// The fade rate comes from RequestFlash as alphaMax / time, so a flash starting at
		// alphaMax fades out in time seconds. For example, alphaMax 0.8 and time 0.25 give a rate
		// of 3.2 per second.
		m_Alpha -= m_Reduce * sysTimerManager.DeltaTime;
		if (m_Alpha <= 0f)
		{
			m_Alpha = 0f;
			Deactivate();

			// 終了
			state.RequestState("idle");
		}

		if (m_Sprite != null)
		{
			var c = m_Sprite.color;
			c.a = m_Alpha;
			m_Sprite.color = c;
		}
    }

	// 有効化
	static void Activate()
    {
		if (m_Sprite != null)
        {
			m_Sprite.gameObject.SetActive(true);
        }
    }

	// 無効化
	static void Deactivate()
    {
		if (m_Sprite != null)
        {
			m_Sprite.gameObject.SetActive(false);
        }
		m_Id = string.Empty;
    }

	/// <summary>
	/// フラッシュの演出を開始する
	/// </summary>
	/// <param name="param">フラッシュの設定(透明度、時間、色など)</param>
	public static void RequestFlash(RequestParams param)
	{
		if (m_Sprite != null)
        {
			if (!string.IsNullOrEmpty(param.spriteName))
			{
				m_Sprite.spriteName = param.spriteName;
			}
			m_Sprite.color = param.color;
        }
		if (!string.IsNullOrEmpty(param.id))
		{
			m_Id = param.id;
		}
		// The starting alpha is clamped to alphaMax, so alpha 1.3 with alphaMax 0.8 starts at 0.8.
		// An empty id keeps the previous id.
		m_Alpha = Mathf.Min(param.alpha, param.alphaMax);
		m_Reduce = param.alphaMax / param.time;
		m_AlphaMax = param.alphaMax;
		m_State.RequestState("running");
	}

	public static void ReqestAdd(float value)
    {
		if (!IsRunning)
        {
			return;
        }
		m_Alpha = Mathf.Min(m_Alpha + value, m_AlphaMax);
    }
}
