/*
 * Runs an effect made of the ParticleSystems and TrailRenderers under its GameObject, on top of
 * the sysEffect base lifecycle. Awake gathers the particles, their renderers and the trails, and
 * saves each trail's authored time so it can be restored after trails are zeroed, frozen or
 * hidden. Each Update first copies the base pause state onto particles and trails, then fires
 * timed screen flashes through sysFlash, then runs the base update. OnPlay, OnStop and OnLoop move
 * the effect through the base phases, and OnLoop sends it to DELETE once the alive time runs out
 * or the particles have finished.
 */
using UnityEngine;

[AddComponentMenu("Scripts/System/Effect/sysEffectParticle")]
public class sysEffectParticle : sysEffect
{
	//--------------.
	// PRIVATE.
	//--------------.
	[SerializeField] protected ParticleSystem m_MainParticles = null;
	/// <summary>
	/// Replaced in Awake by the systems found on this object and its children, so an Inspector
	/// value does not survive; m_ParticleRenders uses the same indices.
	/// </summary>
	[SerializeField] protected ParticleSystem[] m_Particles = null;
	/// <summary>
	/// Timed flash requests, checked by UpdateFlash on every frame until the effect is stopped.
	/// </summary>
	[SerializeField] protected FlashParams[] m_Flashes = null;

	[System.Serializable]
	protected class FlashParams
	{
		public string name = string.Empty;
		public Color color = Color.white;
		[Range(0, 1)] public float alpha = 0;
		[Range(0, 1)] public float alphaMax = 1.0f;
		public float triggerTime = 0;
		public float duration = 0;
		/// <summary>
		/// Both ends are inclusive, so a triggerTime of 0 fires on the first frame (before is 0). A
		/// trigger that falls exactly on a frame boundary matches both neighbouring windows: with
		/// 0.5 it matches [0.48, 0.5] and [0.5, 0.52].
		/// </summary>
		public bool IsTrigger(float before, float after)
		{
			return (before <= triggerTime && triggerTime <= after);
		}
	}

	/// <summary>
	/// Set by OnStop. It ends flash checks, turns Stop into a no-op, and makes a resume from pause
	/// stop the particles instead of replaying them. Reset and Release clear it.
	/// </summary>
	protected bool m_Stop = false;
	/// <summary>
	/// Records that the pause has already been applied, so ParticlePause does its work only when
	/// the pause state changes, not on every frame.
	/// </summary>
	private bool m_ParticlePause = false;
	/// <summary>
	/// Seconds accumulated from sysTimerManager.DeltaTime by UpdateFlash and compared with each
	/// flash's triggerTime; Reset sets it back to 0.
	/// </summary>
	protected float m_ElapsedTime = 0;
	
	protected Renderer[] m_ParticleRenders = null;
	protected TrailRenderer[] m_TrailRenders = null;
	/// <summary>
	/// The authored time of each trail, indexed like m_TrailRenders, used to restore trails after
	/// Initialize, a pause or UpdateDisp has changed it.
	/// </summary>
	protected float[] m_TrailRendersTime = null;
	
	//--------------.
	// PUBLIC.
	//--------------.
	public override bool isValid { get { return (m_Particles.Length > 0); } }

	//============================================================.
	//
	// SYSTEM.
	//
	//============================================================.
	protected override void OnDrawGizmos() {}

	protected override void Awake()
	{
		// The renderer array gets the same length so that index i of both arrays refers to the
		// same system; an entry stays null when the system has no Renderer.
		Component[] ary = gameObject.GetComponentsInChildren (typeof(ParticleSystem));
		m_Particles = new ParticleSystem[ary.Length];
		m_ParticleRenders = new Renderer[ary.Length];
		if( ary != null && ary.Length > 0 ){
			for (int i = 0; i < ary.Length; i++) {
				m_Particles [i] = ary [i] as ParticleSystem;
				if (m_Particles [i] != null) {
					m_ParticleRenders[i] = m_Particles[i].GetComponent<Renderer>();
				}
			}
		}
		
		Component[] trailRenderers = gameObject.GetComponentsInChildren (typeof(TrailRenderer));
		m_TrailRenders = new TrailRenderer[trailRenderers.Length];
		m_TrailRendersTime = new float[trailRenderers.Length];
		if (trailRenderers != null && trailRenderers.Length > 0) {
			for( int i = 0; i < trailRenderers.Length; i++ ){
				m_TrailRenders[i] = trailRenderers[i] as TrailRenderer;
				if( m_TrailRenders[i] != null )
				{
					// Saves the authored trail length before Initialize sets it to 0.
					m_TrailRendersTime[i] = m_TrailRenders[i].time;
				}
			}
		}
	}

	public override void Initialize( string name )
	{
		base.Initialize ( name );
		
		if( m_TrailRenders != null ){
			for( int i = 0; i < m_TrailRenders.Length; i++ ){
				// Zero time collapses each trail to no length. UpdateDisp puts the saved time back
				// on a frame where the particle renderers were already enabled.
				m_TrailRenders[i].time = 0;
			}
		}

		// m_ShaderScale selects whether each particle material gets the effect scale or a neutral
		// scale of one in "_Scaling".
		if (m_ShaderScale) {
			SetupShaderScl ();
		}else{
			ReleaseShaderScl ();
		}
	}
	
	public override void Reset()
	{
		base.Reset();
		
		m_Stop = false;
		m_ElapsedTime = 0;
	}
	
	public override void Release()
	{
		// シェーダーのスケール調整を解除.
		ReleaseShaderScl ();

		base.Release();
		m_Stop = false;
	}
	
	public override void Update()
	{
		// The pause state is applied before the flash and base updates in the same frame.
		ParticlePause();
		UpdateFlash();
		base.Update ();
	}
	
	public override bool UpdateImpl()
	{
		// Returns true whatever the base implementation did.
		base.UpdateImpl ();
		return true;
	}


	//============================================================.
	//
	// FLASH.
	//
	//============================================================.
	public void UpdateFlash()
	{
		if( !m_Stop )
		{
			float before = m_ElapsedTime;
			// Each frame checks the window from the old to the new elapsed time. With an elapsed
			// time of 0.98 and a DeltaTime of 0.033 the window is [0.98, 1.013], so a flash at 1.0
			// fires and m_ElapsedTime becomes 1.013.
			float after = m_ElapsedTime + sysTimerManager.DeltaTime;
			foreach( FlashParams flash in m_Flashes )
			{
				if( flash.IsTrigger( before, after ) )
				{
					// フラッシュを実行する.
					// フラッシュリクエストのパラメータ保持用構造体に値をセット.
					sysFlash.RequestParams rp = new  sysFlash.RequestParams();
					rp.id = flash.name;
					rp.color = flash.color;
					rp.alpha = flash.alpha;
					rp.alphaMax = flash.alphaMax;
					rp.time = flash.duration;
					bool isFlashing = sysFlash.IsRunning;
					// A flash already running only adds this alpha to the request count instead of
					// restarting.
					if( isFlashing )
					{
						// 現在フラッシュ中の場合はリクエスト数を加算.
						sysFlash.ReqestAdd(rp.alpha);
					}
					else
					{
						// With no flash running, starts a new one with this entry's name as its id
						// and its color, alpha, alphaMax and duration.
						sysFlash.RequestFlash(rp);
					}
				}
			}
			m_ElapsedTime = after;
		}
	}

	//============================================================.
	//
	// PARTICLEPAUSE.
	//
	//============================================================.
	public void ParticlePause()
	{
		if (isPaused)
		{
			if (!m_ParticlePause)
			{
				for (int i = 0; i < m_Particles.Length; ++i)
				{
					ParticleSystem ps = m_Particles[i];
					if (ps != null)
					{
						if (ps.isPlaying)
						{
							// Only playing systems are paused. Resuming touches only systems in
							// the paused state, so a system that had already stopped stays
							// stopped.
							ps.Pause();
						}
					}
				}
				
				for (int i = 0; i < m_TrailRenders.Length; ++i)
				{
					TrailRenderer tr = m_TrailRenders[i];
					if (tr != null)
					{
						// A trail time of float.MaxValue stops existing trail segments from
						// expiring while the effect is paused.
						tr.time = float.MaxValue;
					}
				}
				
				m_ParticlePause = true;
			}
		}
		else
		{
			if (m_ParticlePause)
			{
				for (int i = 0; i < m_Particles.Length; ++i)
				{
					ParticleSystem ps = m_Particles[i];
					if (ps != null)
					{
						if (ps.isPaused)
						{
							// If OnStop ran during the pause, the paused systems are stopped
							// instead of resumed.
							if (m_Stop == false)
							{
								ps.Play();
							}
							else
							{
								ps.Stop();
							}
						}
					}
				}
				
				if( m_TrailRendersTime != null ){
					for (int i = 0; i < m_TrailRenders.Length; ++i)
					{
						TrailRenderer tr = m_TrailRenders[i];
						if (tr != null)
						{
							tr.time = m_TrailRendersTime[i];
						}
					}
				}
				
				m_ParticlePause = false;
			}
		}
	}

	//============================================================.
	//
	// SETTER.
	//
	//============================================================.
	//-------------------------------------------.
	//  シェーダードのスケール調整.
	//-------------------------------------------.
	public override void SetShaderScl( bool sw )
	{
		// Applies or clears the per-material "_Scaling" vector before the base class records the
		// flag.
		if (!sw) {
			ReleaseShaderScl();
		} else {
			SetupShaderScl();
		}
		base.SetShaderScl (sw);
	}
	//-------------------------------------------.
	//  エフェクト描画.
	//-------------------------------------------.
	public override void Play()
	{
		// Acts only from INIT: it moves to PLAY and writes the transform at once.
		if( m_Phase == Phase.INIT ){
			SetPhase( Phase.PLAY );
			UpdateDraw();
		}
	}

	//-------------------------------------------.
	//  エフェクト消去.
	//-------------------------------------------.
	//  removeFlag:強制的に削除するフラグ.
	public override void Stop( bool removeFlag=false )
	{
		// Once OnStop has run, further calls are ignored and the base stop is not entered again.
		if (m_Stop == false) {
			base.Stop (removeFlag);
		}
	}

	//-------------------------------------------.
	//  エフェクトループ.
	//-------------------------------------------.
	public override bool IsLoopFlag()
	{
		// A main particle system decides looping by itself. Without one, the effect counts as
		// looping if any system loops.
		if (m_MainParticles != null) {
			return m_MainParticles.loop;
		}
		for (int _i = 0; _i < m_Particles.Length; ++_i) {
			ParticleSystem ps = m_Particles [_i];
			if (ps != null) {
				if (ps.loop) {
					return true;
				}
			}
		}
		return false;
	}

	//-------------------------------------------.
	//  エフェクトの再生速度を変更する.
	//-------------------------------------------.
	public void SetSpeedRate (float rate)
	{
		foreach (ParticleSystem ps in m_Particles)
		{
			if (ps != null)
			{
				// playbackSpeed scales simulation speed: 1 is normal and 0.5 is half speed.
				ps.playbackSpeed = rate;
			}
		}
		
	}

	//============================================================.
	//
	// DRAW SETTER.
	//
	//============================================================.
	//--------------------------------.
	// 描画オブジェクトの準備.
	//--------------------------------.
	protected override void SetupDrawObject()
	{
		// Stops every system and hides its renderer. UpdateDisp enables the renderers again while
		// m_FlagDraw is set.
		if( m_Particles.Length == 0 ){
			return;
		}

		for( int i = 0; i < m_Particles.Length; i++ ){
			ParticleSystem ptc = m_Particles [i];
			if( ptc != null ){
				// 再生位置もどす.
				ptc.Stop();
			}
			
			if( m_ParticleRenders[i] != null ){
				// 非表示.
				m_ParticleRenders[i].enabled = false;
			}
		}
	}
	//--------------------------------.
	// 描画オブジェクトの解除.
	//--------------------------------.
	protected override void ReleaseDrawObject()
	{
		if( m_Particles.Length == 0 ){
			return;
		}
	}
	//-------------------------------.
	// 表示. 
	//-------------------------------.
	public override void DrawEnable()
	{
		base.DrawEnable ();
		for( int i = 0; i < m_Particles.Length; ++i ){
			m_Particles[i].gameObject.SetActive(true);
		}
	}
	
	//-------------------------------.
	// 非表示. 
	//-------------------------------.
	public override void DrawDisable()
	{
		base.DrawDisable ();
		for( int i = 0; i < m_Particles.Length; ++i ){
			m_Particles[i].gameObject.SetActive(false);
		}
	}


	//-------------------------------.
	// シェーダードのスケール調整.
	//-------------------------------.
	private void SetupShaderScl()
	{
		if( m_ParticleRenders != null ){
			for (int i = 0; i < m_Particles.Length; ++i)
			{
				if( m_ParticleRenders[i] != null ){
					// スケールを適用.
            		m_ParticleRenders[i].material.SetVector("_Scaling", m_Scl);
				}
			}
		}
	}

	//-------------------------------.
	// シェーダードのスケール調整を解除.
	//-------------------------------.
	private void ReleaseShaderScl()
	{
		if( m_ParticleRenders != null ){
			for (int i = 0; i < m_Particles.Length; ++i)
			{
				if( m_ParticleRenders[i] != null ){
					// スケールを解除.
            		m_ParticleRenders[i].material.SetVector("_Scaling", Vector3.one);
				}
			}
		}
	}


	//============================================================.
	//
	// UPDATE ..
	//
	//============================================================.
	//-------------------------------------------.
	//  エフェクト再生時間を更新.
	//-------------------------------------------.
	public override void UpdatePlayTime()
	{
		// Starting from float.MinValue lets any system's time win; with times 0.4, 1.2 and 0.9 the
		// result is 1.2. With no main system and no particles, m_PlayTime becomes float.MinValue.
		float time = float.MinValue;
		if (m_MainParticles != null) {
			time = m_MainParticles.time;
		} else {
			// 一番再生時間の長い時間を取得.
			for (int i = 0; i < m_Particles.Length; i++) {
				if (m_Particles [i].time > time) {
					time = m_Particles [i].time;
				}
			}
		}
		m_PlayTime = time;
	}

	//-------------------------------------------.
	//  エフェクト表示更新.
	//-------------------------------------------.
	public override void UpdateDisp()
	{
		// Becomes true only if some renderer was already enabled when this call began, meaning it
		// has been visible since an earlier frame.
		bool preCheck = false;
		
		for (int i = 0, _ns = m_Particles.Length; i < _ns; ++i)
		{
			if( m_ParticleRenders[i] != null ){
				if( m_FlagDraw ){
					if( !m_ParticleRenders[i].enabled ){
						m_ParticleRenders[i].enabled = true;
					}
					else{
						preCheck = true;
					}
				}
				else{
					if( m_ParticleRenders[i].enabled ){
						m_ParticleRenders[i].enabled = false;
					}
				}
			}
		}
		
		if( m_TrailRenders != null ){
			if( m_FlagDraw ){
				// On the first call after hiding, the renderers are switched on with preCheck
				// false and the trails stay off. On the next call the renderers are found enabled,
				// preCheck is true, and the trails get their saved time back and are enabled, one
				// frame after the particles.
				if( preCheck ){
					for( int i = 0; i < m_TrailRenders.Length; i++ ){
						m_TrailRenders[i].time = m_TrailRendersTime[i];
						m_TrailRenders[i].enabled = true;
					}
				}
			}
			else{
				for( int i = 0; i < m_TrailRenders.Length; i++ ){
					// Hiding also zeroes each trail, so no old trail remains when it is shown
					// again.
					m_TrailRenders[i].time = 0;
					m_TrailRenders[i].enabled = false;
				}
			}
		}
	}
	
	//-------------------------------------------.
	//  エフェクト描画更新.
	//-------------------------------------------.
	//  return 処理が完了したらtrue.
	public override bool UpdateDraw()
	{
		// The scale and transform writes happen inside this loop, so with an empty m_Particles
		// nothing is applied.
		for (int i = 0, _ns = m_Particles.Length; i < _ns; ++i) {
			// スケールを適用.
			if (m_ParticleRenders != null && m_ParticleRenders[i] != null && m_Scl != Vector3.one){
            	m_ParticleRenders[i].material.SetVector("_Scaling", m_Scl);
			}

			//  とりあえず親の空間に配置しておきます.
			if( m_RenderMode == RenderMode.TO_PARENT ){
				continue;
			}

			// An attached child uses the offset and rotation relative to its parent. Otherwise it
			// is placed in world space at m_Pos plus m_Offset.
			if (m_AttachChild) {
				m_Transform.localPosition = m_Offset;
				m_Transform.localRotation = Quaternion.Euler (m_Rot);
			} else {
				Vector3 pos = m_Pos + m_Offset;
				// Take m_Pos.z 2, m_Offset.z 1 and m_DrawDepth 5. In depth mode with a local
				// layer, z becomes 5. In depth mode without a local layer, z stays 3. Outside
				// depth mode, the depth is added and z becomes 8.
				if (m_DrawDepthMode) {
					if (m_FlagLocalLayer) {
						pos.z = m_DrawDepth;
					}
				} else {
					pos.z += m_DrawDepth;
				}
				m_Transform.position = pos;
				m_Transform.rotation = Quaternion.Euler (m_Rot);
			}
			m_Transform.localScale = m_Scl;
		}

		return true;
	}


	//============================================================.
	//
	// EXEC.
	//
	//============================================================.
	//-------------------------------------------.
	//  再生周りの処理.
	//-------------------------------------------.
	protected override void OnPlay()
	{
		for (int i = 0; i < m_Particles.Length; ++i)
		{
			// 親が非アクティブだったら一度アクティベートしてから動かす.
			m_Particles[i].gameObject.SetActive (false);
			m_Particles[i].gameObject.SetActive (true);
			
			m_Particles[i].enableEmission = true;
			m_Particles[i].Play();
		}
		
		DrawEnable();
		// After starting the systems the effect enters LOOP, where OnLoop checks for the end.
		SetPhase(Phase.LOOP);
	}
	
	//-------------------------------------------.
	//  消去周りの処理.
	//-------------------------------------------.
	protected override void OnStop()
	{
		// Set before the systems stop, so UpdateFlash and ParticlePause already see the stopped
		// state.
		m_Stop = true;
		
		for (int i = 0; i < m_Particles.Length; ++i)
		{
			m_Particles[i].enableEmission = false;
			m_Particles[i].Stop();
		}
		
		// A forced removal goes straight to DELETE. Otherwise the effect stays in LOOP so the
		// emitted particles can finish, and OnLoop deletes it after that.
		if (m_Remove == true) {
			m_Transform.position = Vector3.zero;
			DrawDisable();
			SetPhase(Phase.DELETE);
		}else{
			SetPhase(Phase.LOOP);
		}
	}
	
	//-------------------------------------------.
	//  ループ周りの処理.
	//-------------------------------------------.
	protected override void OnLoop()
	{
		// 再生時間制限.
		bool flag = true;
		// An m_AliveTime of 0 means no limit. With an alive time of 3 and a play time of 3.1, the
		// effect is deleted.
		if( m_AliveTime != 0 ){
			if( m_PlayTime >= m_AliveTime ){
				flag = false;
			}
		}

		if (flag) {
			if( m_MainParticles != null ){
				if( m_MainParticles.isStopped ){
					flag = false;
				}
			}else{
				bool loop = false;
				for (int i = 0; i < m_Particles.Length; ++i) {
					// A single system that has not stopped is enough to keep the effect alive.
					if( !m_Particles[i].isStopped ){
						loop = true;
						break;
					}
				}
				flag = loop;
			}
		}
		
		// 全ての再生が終了してたら削除する.
		if (flag == false) {
			m_Transform.position = Vector3.zero;
			DrawDisable();
			SetPhase(Phase.DELETE);
		}
	}
}
