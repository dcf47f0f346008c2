/*
 * Plays legacy Animation clips by moving each AnimationState's time by hand instead of letting
 * Unity's clock advance it. Reset sets every state's speed to zero, so only Update changes the
 * time. Update adds speed times the frame delta, wraps or clamps at the clip ends, counts loops,
 * and passes the previous and new time to the attached sysAnimationEvent. The SetAnim family
 * switches the current state, rewinds it, tells the event object which clip is now current and
 * starts playback. The Is* queries read the flags that Update and the setters maintain.
 */
using UnityEngine;
using System.Collections.Generic;

//-----------------------------------
// アニメーション再生専用処理
//-----------------------------------

public class
    sysAnimation
{	
	/// <summary>
	/// Told about every clip change through SetAnim, and given a time window on each advancing
	/// Update so it can fire timed actions.
	/// </summary>
	private sysAnimationEvent		m_Event 		= null;				// イベント
	private Animation				m_Animation		= null;				// アニメーションコンポーネント
	/// <summary>
	/// When true, Update uses Time.deltaTime; otherwise it uses sysTimerManager.DeltaTime.
	/// Initialize turns it off again.
	/// </summary>
	private bool					m_SysFrameMode	= false;			// システムフレーム速度を利用するか

	/// <summary>
	/// The state whose time Update advances; null until a clip name resolves.
	/// </summary>
	private AnimationState			m_AnimState		= null;				// 再生アニメーション

	private string					m_AnimCurrent;						// 現在のアニメーション
	/// <summary>
	/// Clip seconds advanced per second of delta. A negative value plays backward, and the sign
	/// also picks which way Step moves.
	/// </summary>
	private float					m_AnimSpeed 	= 1f;				// 1秒の速度
	private float					m_AnimFadeTime;						// フェードタイム

	private bool					m_AnimPause		= false;			// ポーズ
	private bool					m_AnimPlay		= false;			// 再生中
	private bool					m_AnimStep		= false;			// 一コマ
	/// <summary>
	/// Stays true once an end has been reached, until a setter or Play clears it.
	/// </summary>
	private bool					m_AnimEnd		= false;			// 終了
	/// <summary>
	/// Cleared at the start of every advancing Update, so it is true only for the update in which
	/// an end was crossed.
	/// </summary>
	private bool					m_AnimLoopEnd	= false;			// ループ終了
	/// <summary>
	/// Incremented at each end crossing, in both directions and whether or not the clip loops.
	/// </summary>
	private int						m_AnimLoopCount	= 0;				// ループ回数


	public sysAnimation(){}
	public sysAnimation( Animation anim ){ Initialize(anim); }




	/// <summary>
	/// システムフレーム速度を使うならば有効にする
	/// </summary>
	public void
	EnableSysFrameMode()
	{
		m_SysFrameMode = true;
	}

	/// <summary>
	/// システムフレーム速度を使わないならば無効にする
	/// </summary>
	public void
	DisableSysFrameMode()
	{
		m_SysFrameMode = false;
	}



	//-------------------------------
	//-------------------------------
	public virtual void
	Initialize( Animation anim, sysAnimationEvent ev )
	{
		// Reset runs after m_Animation is assigned, so that it zeroes the speeds of this
		// component's states.
		m_Event			= ev;
		m_Animation		= anim;
		m_SysFrameMode	= false;
		Reset();

		// With playAutomatically on, the first state Unity already reports as playing becomes the
		// current clip, and internal playback starts through SetAnim.
		if( m_Animation 
		&&  m_Animation.playAutomatically )
		{
			// 自動再生の場合は最初の再生中アニメーションを読み込む
			foreach( AnimationState state in m_Animation )
			{
				if( m_Animation.IsPlaying(state.name) )
				{
					SetAnim(state.name);
					break;
				}
			}
		}
	}

	public virtual void
	Initialize( Animation anim )
	{
		Initialize( anim, null );
	}

	//-------------------------------
	// システムリセット処理
	//-------------------------------
	public void 
	Reset()
	{
		m_AnimState		= null;
		m_AnimCurrent	= string.Empty;
		m_AnimSpeed 	= 1f;
		// Default cross-fade length used by SetAnimFade.
		m_AnimFadeTime	= 0.1f;

		m_AnimPause		= false;
		m_AnimPlay		= false;
		m_AnimStep		= false;
		m_AnimEnd		= false;
		m_AnimLoopEnd	= false;
		m_AnimLoopCount	= 0;

		if( m_Animation )
		{
			// 全アニメーションを停止
			foreach( AnimationState state in m_Animation )
			{
				// A speed of zero keeps Unity from advancing the states on its own, leaving Update
				// as the only thing that moves time.
				state.speed = 0f;
			}
		}

		// イベントリセット
		if( m_Event != null )
		{
			m_Event.Reset();
		}
	}


	//-----------------------------------
	// アニメ更新処理
	//-----------------------------------
	public void 
	Update( float speedRate )
	{
		if( m_Animation == null ){ return; }
		// A pause returns before any flag changes, so clearing pause resumes exactly where
		// playback stopped.
		if( m_AnimPause ){ return; }
		if( !m_AnimPlay ){ return; }

		if( m_AnimCurrent != string.Empty 
		&&  m_AnimState != null )
		{
			// For example, m_AnimSpeed 0.5 with speedRate 2 gives 1, which is normal speed.
			float speed = m_AnimSpeed * speedRate;

			m_AnimLoopEnd = false;
			// Taken before advancing, so the event window runs from prevTime to the new time.
			float prevTime = m_AnimState.time;
			bool reverseFlag = false;

			// A single step moves exactly one clip frame and then stops playback. At 30 fps that
			// is 1/30 s. A speed of zero takes the backward branch.
			if( m_AnimStep )
			{
				m_AnimStep = false;
				m_AnimPlay = false;

				// 前進
				if( speed > 0f )
				{
					m_AnimState.time += 1f / m_AnimState.clip.frameRate;
				}
				// 後退
				else
				{
					m_AnimState.time -= 1f / m_AnimState.clip.frameRate;
				}
			}
			else
			{
				// システムフレーム速度利用
				if( m_SysFrameMode )
				{
					m_AnimState.time += speed * Time.deltaTime;
				}
				// 通常利用
				else
				{
					m_AnimState.time += speed * sysTimerManager.DeltaTime;
				}
			}

			// 時間が経過中
			// 前進
			if( speed > 0f )
			{
				// Example with length 2, time 1.95 and a delta of 0.1 at speed 1: time becomes
				// 2.05, which is at least 2, so an end is counted.
				if( m_AnimState.time >= m_AnimState.length )
				{
					m_AnimEnd 		= true;				// 一周終了
					m_AnimLoopEnd 	= true;
					m_AnimLoopCount ++;

					// 終了
					if( m_AnimState.wrapMode != WrapMode.Loop )
					{
						// 終了
						m_AnimState.time = m_AnimState.length;
						m_AnimPlay = false;
					}
					// ループ再生
					else
					{
						// Subtracting the length keeps the overshoot, so time 2.05 becomes 0.05
						// and no time is lost.
						m_AnimState.time -= m_AnimState.length;
					}
				}
			}
			// 後退
			else if( speed < 0f )
			{
				// Tells the event object to look for actions between the new time and the old one.
				reverseFlag = true;

				if( m_AnimState.time <= 0f )
				{
					m_AnimEnd 		= true;				// 一周終了
					m_AnimLoopEnd 	= true;
					m_AnimLoopCount ++;

					// 終了
					if( m_AnimState.wrapMode != WrapMode.Loop )
					{
						// 終了
						m_AnimState.time = 0f;
						m_AnimPlay = false;
					}
					// ループ再生
					else
					{
						// Adding the length wraps backward past zero. For example, -0.05 becomes
						// 1.95 with length 2.
						m_AnimState.time += m_AnimState.length;
					}
				}

				// Timed events are updated below with the reverse flag set.
			}

			// アニメイベント更新処理(前→後)
			if( m_Event != null )
			{
				// The first argument is seconds per frame, not a frame rate. The event object
				// multiplies it by each action's frame to get seconds.
				m_Event.Update( 
					1f / m_AnimState.clip.frameRate,
					prevTime, 
					m_AnimState.time, m_AnimState.length,
					reverseFlag
				);
			}
		}
	}
	public void 
	Update()
	{
		Update(1f);
	}





	//--------------------------
	// アニメイベント設定
	//--------------------------
	public void
	SetAnimEvent( sysAnimationEvent animationEvent )
	{
		m_Event = animationEvent;
	}




	//-----------------------------------
	//-----------------------------------
	public Transform
	GetBoneTransform( string boneName )
	{
		// Only direct children of the Animation's transform are searched, not deeper descendants.
		if( m_Animation != null )
		{
			for( int n = 0;n < m_Animation.transform.childCount;n ++ )
			{
				Transform tf = m_Animation.transform.GetChild(n);
				if( tf.name == boneName )
				{
					return tf;
				}
			}
		}

		return null;
	}

	//-----------------------------------
	// アニメーション設定
	//-----------------------------------
	public Vector3
	SetAnim( string name, string boneName )
	{
		// Switches clip and returns how far a named bone jumped because of the switch. The bone's
		// world position is recorded, frame 0 of the new clip is sampled, and the old position is
		// compared with the bone's new local position.
		if( m_Animation != null )
		{
			// アニメが存在しているならば変更
			AnimationState state = GetStateFromName(name);
			if( state != null )
			{
				m_AnimState = state;

				// 座標を保持
				Transform tf = GetBoneTransform(boneName);
				// Stays zero when the bone is not found, but the clip still switches.
				Vector3 nowPos = Vector3.zero;
				if( tf != null )
				{
					nowPos = tf.position;
				}

				// アニメ
				m_Animation.Play(name);

				// 現在の再生中
				m_AnimCurrent = name;

				// 最初から再生
				m_AnimState.time = 0f;
				m_AnimEnd = false;
				m_AnimLoopEnd = false;
				m_AnimLoopCount = 0;

				// サンプリング
				m_Animation.Sample();

				// Play再生
				Play();

				// 計算
				tf = GetBoneTransform(boneName);
				// The bone is fetched again after the sample, so its localPosition reflects frame
				// 0 of the new clip.
				if( tf != null )
				{
					// Converts the remembered world position into the Animation object's local
					// space, so it can be compared with localPosition.
					Vector3 localPos = m_Animation.transform.worldToLocalMatrix.MultiplyPoint3x4(nowPos);

					Vector3 diff = localPos - tf.localPosition;
					// イベント通知
					if( m_Event != null )
					{	
						m_Event.SetAnim( state );
					}
					// The implicit Vector3-to-Vector4 conversion sets w to 0, so the matrix
					// applies only rotation and scale. The result is a world-space offset, not a
					// point.
					return m_Animation.transform.localToWorldMatrix * diff;
				}
				else
				{
					// イベント通知
					if( m_Event != null )
					{	
						m_Event.SetAnim( state );
					}
				}
			}
		}

		// Returned when there is no component or the name does not resolve.
		return Vector3.zero;
	}


	//-----------------------------------
	// アニメーション設定
	//-----------------------------------
	public void
	SetAnim( string name )
	{
		if( m_Animation != null )
		{
			// アニメが存在しているならば変更
			AnimationState state = GetStateFromName(name);
			if( state != null )
			{
				m_AnimState = state;

				// アニメ
				m_Animation.Play(name);

				// 現在の再生中
				m_AnimCurrent = name;

				// 最初から再生
				m_AnimState.time = 0f;
				m_AnimEnd = false;
				// Play below sets this back to true, so the clip starts playing from time 0.
				m_AnimPlay = false;
				m_AnimLoopEnd = false;
				m_AnimLoopCount = 0;

				// イベント通知
				if( m_Event != null )
				{	
					m_Event.SetAnim( state );
				}
			}

			// Runs even when the name did not resolve. In that case the previous state keeps its
			// time and resumes, with its end and loop counters cleared.
			Play();
		}
	}

	public void
	SetAnimReverse( string name )
	{
		if( m_Animation != null )
		{
			// アニメが存在しているならば変更
			AnimationState state = GetStateFromName(name);
			if( state != null )
			{
				// Meant to be paired with a negative speed: time starts at the clip's length, so
				// Update walks it back toward zero.
				m_AnimState = state;

				// アニメ
				m_Animation.Play(name);

				// 現在の再生中
				m_AnimCurrent = name;

				// 最生終了から再生
				m_AnimState.time = m_AnimState.length;
				m_AnimEnd = false;
				m_AnimPlay = false;
				m_AnimLoopEnd = false;
				m_AnimLoopCount = 0;

				// イベント通知
				if( m_Event != null )
				{	
					m_Event.SetAnim( state );
				}
			}

			Play();
		}
	}



	//-----------------------------------
	// アニメーションフェード
	//-----------------------------------
	public void
	SetAnimFade( string name )
	{
		if( m_Animation != null )
		{
			// Unlike SetAnim, an unknown name overwrites the current state with null, and Update
			// then does nothing.
			m_AnimState = GetStateFromName(name);
			if( m_AnimState != null )
			{
				// Unity blends from the old clip over m_AnimFadeTime seconds, while this class
				// rewinds the new state's time to 0.
				m_Animation.CrossFade(name,m_AnimFadeTime);

				// 現在の再生中
				m_AnimCurrent = name;
				m_AnimState.time = 0f;
				m_AnimEnd = false;
				m_AnimLoopEnd = false;
				m_AnimLoopCount = 0;

				// イベント通知
				if( m_Event != null )
				{	
					m_Event.SetAnim( m_AnimState );
				}
			}

			Play();
		}
	}





	//-----------------------------------
	// 再生中のアニメーションを取得
	//-----------------------------------
	public string
	GetAnim()
	{
		return m_AnimCurrent;
	}






	//-----------------------------------
	// スピード変更
	//-----------------------------------
	public void
	SetSpeedRate( float maxTime )
	{
		if( m_AnimState != null )
		{
			AnimationClip clip = m_AnimState.clip;
			float rate = 1f;
			// Picks a speed that makes the clip last maxTime seconds. For example, a 2 s clip with
			// maxTime 4 gives speed 0.5.
			float speed = clip.length / maxTime * rate;
			m_AnimSpeed = speed;
		}
	}


	public void
	SetSpeed( float speed )
	{
		// Takes effect on the next Update, because speed is multiplied in fresh each time.
		m_AnimSpeed = speed;
	}

	//-----------------------------------
	// スピード取得
	//-----------------------------------
	public float
	GetSpeed()
	{
		return m_AnimSpeed;
	}



	//-----------------------------------
	// フェードスピード変更
	//-----------------------------------
	public void
	SetFadeTime( float time )
	{
		m_AnimFadeTime = time;
	}

	//-----------------------------------
	// フェードタイム取得
	//-----------------------------------
	public float
	GetFadeTime()
	{
		return m_AnimFadeTime;
	}


	//-----------------------------------
	// アニメコントロールーの取得
	//-----------------------------------
	public AnimationState
	GetState()
	{
		return m_AnimState;
	}

	//-----------------------------------
	// タイム設定
	//-----------------------------------
	public void
	SetTime( float time )
	{
		if( m_AnimState != null )
		{
			// Moving time directly fires no events; the next Update's window starts from the time
			// set here.
			m_AnimState.time = time;
		}
	}


	//-----------------------------------
	// フレームから秒に変換
	//-----------------------------------
	public float
	GetTimeFromFrame( int frame )
	{
		if( m_AnimState != null )
		{
			// For example, at 30 fps frame 15 gives 0.5 s.
			return 1f / m_AnimState.clip.frameRate * frame;
		}

		return 0f;
	}


	//-----------------------------------
	// タイム取得
	//-----------------------------------
	public float
	GetTime()
	{
		if( m_AnimState != null )
		{
			// 秒
			return m_AnimState.time;
		}

		return 0f;
	}

	//-----------------------------------
	// フレーム取得
	//-----------------------------------
	public int
	GetFrame()
	{
		if( m_AnimState != null )
		{
			// Truncates toward zero. For example, time 0.55 at 30 fps is 16.5 frames and returns
			// 16.
			return (int)( m_AnimState.time / ( 1f / m_AnimState.clip.frameRate ) );
		}

		return 0;
	}

	//-----------------------------------
	// リスト取得
	//-----------------------------------
	public AnimationState[]
	GetStates()
	{
		// Collects every state the component enumerates, not only the current one.
		List<AnimationState> states = new List<AnimationState>();
		
		// 全アニメを記録
		foreach( AnimationState state in m_Animation )
		{
			states.Add(state);
		}

		return states.ToArray();
	}


	public AnimationState
	GetStateFromName( string name )
	{
		if( m_Animation != null )
		{
			// An empty name returns null without querying the component.
			if( name != string.Empty )
			{
				return m_Animation[name];
			}
		}

		return null;
	}
	public AnimationState this[ string name ] { get { return GetStateFromName( name ); } }




	//-----------------------------------
	//-----------------------------------
	public void
	PlayReset()
	{
		// Same as Play, but also rewinds the current state to time 0.
		m_AnimPlay 		= true;
		m_AnimStep 		= false;
		m_AnimEnd		= false;
		m_AnimLoopEnd	= false;
		m_AnimLoopCount	= 0;
		SetTime(0f);
	}


	//-----------------------------------
	// アニメーション再生開始
	//-----------------------------------
	public void
	Play()
	{
		// Leaves the current time alone, so playback continues from wherever the state is.
		m_AnimPlay 		= true;
		m_AnimStep 		= false;
		m_AnimEnd		= false;
		m_AnimLoopEnd	= false;
		m_AnimLoopCount	= 0;
	}


	//-----------------------------------
	// アニメーションを一コマ進める
	//-----------------------------------
	public void
	Step()
	{
		// The next Update moves one frame and clears both flags.
		m_AnimPlay = true;
		m_AnimStep = true;
	}

	//-----------------------------------
	// アニメーション再生終了
	//-----------------------------------
	public void
	Stop()
	{
		// Keeps the current time and the end and loop flags, so Play resumes from the same point.
		m_AnimPlay = false;
		m_AnimStep = false;
	}

	public bool
	pause
	{
		get { return m_AnimPause; }
		set { m_AnimPause = value; }
	}


	//-----------------------------------
	// ラップモード設定
	//-----------------------------------
	public void
	SetWrapMode( WrapMode wrapMode )
	{
		if( m_AnimState != null )
		{
			m_AnimState.wrapMode = wrapMode;
		}
	}


	//-----------------------------------
	// ループカウント取得
	//-----------------------------------
	public int
	GetLoopCount()
	{
		// Only Play, PlayReset and the SetAnim family reset this to zero.
		return m_AnimLoopCount;
	}






	//---------------------------------
	//---------------------------------
	public float
	GetAnimLength( string str )
	{
		// Looks the clip up by name, independent of the current state, and returns 0 when no clip
		// has that name.
		var animation = m_Animation.GetClip(str);
		return ( animation ) ? animation.length : 0f;
	}




	/// <summary>
	/// アニメーション名が存在しているかチェック
	/// </summary>
	/// <returns><c>true</c>, if animation was ised, <c>false</c> otherwise.</returns>
	/// <param name="name">Name.</param>
	public bool
	IsAnimState( string name )
	{
		if( m_Animation != null )
		{
			return GetStateFromName( name ) != null;
		}

		return false;
	}
	//---------------------------------------------




	/// <summary>
	/// アニメーション名が存在しているかチェック
	/// </summary>
	/// <returns><c>true</c>, if anim was hased, <c>false</c> otherwise.</returns>
	/// <param name="name">Name.</param>
	public bool
	HasAnim( string name )
	{
		// Same result as IsAnimState.
		return IsAnimState( name );
	}


	//---------------------------------------------
	// 再生中か？
	/// <summary>
	/// 再生中かチェック
	/// </summary>
	/// <returns><c>true</c>, if play was ised, <c>false</c> otherwise.</returns>
	public bool
	IsPlay()
	{
		if( m_Animation != null )
		{
			return m_AnimPlay;
		}

		return false;
	}

	//---------------------------------------------
	// 停止中か？
	/// <summary>
	/// 停止中かチェック
	/// </summary>
	/// <returns><c>true</c>, if stop was ised, <c>false</c> otherwise.</returns>
	public bool
	IsStop()
	{
		// Without a component, both IsPlay and IsStop return false.
		if( m_Animation != null )
		{
			return !m_AnimPlay;
		}

		return false;
	}


	//---------------------------------------------
	// 再生終了しているか？
	/// <summary>
	/// 終了したかチェック
	/// </summary>
	/// <returns><c>true</c>, if end was ised, <c>false</c> otherwise.</returns>
	public bool
	IsEnd()
	{
		if( m_Animation != null )
		{
			return m_AnimEnd;
		}

		return false;
	}


	//---------------------------------------------
	// ループ再生の場合は1周したら知らせてくれる
	//---------------------------------------------
	/// <summary>
	/// ループが1週したのかチェック
	/// </summary>
	/// <returns><c>true</c>, if loop end was ised, <c>false</c> otherwise.</returns>
	public bool
	IsLoopEnd()
	{
		if( m_Animation != null )
		{
			// A looping clip that wraps keeps playing, so this flag, not IsEnd, is the per-lap
			// signal; IsEnd stays true after the first lap.
			return m_AnimLoopEnd;
		}

		return false;
	}
}
