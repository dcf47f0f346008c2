using UnityEngine;
using Ionic.Zlib;

[AddComponentMenu("Scripts/System/Effect/sysEffect")]
public class sysEffect : sysMonoBehaviour
{
	/// <summary>
	/// 描画モードの列挙型です.
	/// </summary>
	public enum RenderMode
	{
		DRAW_2D,	//!< 2D描画です.
		DRAW_3D,	//!< 3D描画です.
		NONE,		//!< 描画しません.
		TO_PARENT,	//!< 親の空間に置きます.
	}

	/// <summary>
	/// 演出フェーズの列挙型です.
	/// </summary>
	protected enum Phase
	{
		/// <summary>
		/// Play only starts from IDLE, and Stop from IDLE goes straight to DELETE.
		/// </summary>
		IDLE,		//!< アイドル. (未実行)
		PLAY,		//!< プレイ. (実行開始)
		LOOP,		//!< ループ. (実行中)
		STOP,		//!< ストップ. (停止・削除開始)
		DELETE,		//!< 削除. (演出終了)
		WAIT,		//!< ウェイト. (未実行)
		INIT = IDLE,	//!< sysEffectParticle waits in IDLE under this name.
	}

	/// <summary>
	/// エフェクトイベントです.
	/// </summary>
	/// <param name="effect">解放するエフェクトです.</param>
	public delegate void EffectEvent(sysEffect effect);

	protected Transform m_Transform;
	protected sysAnimation m_Animation;

	[SerializeField]
	protected RenderMode m_RenderMode = RenderMode.DRAW_3D;

	[SerializeField]
	protected string m_Id = string.Empty;
	protected bool m_FlagDraw = false;
	protected bool m_FlagLocalLayer = true;

	[SerializeField]
	protected bool m_RenderDepthMode = false;
	[SerializeField]
	protected float m_RenderDepth = 0.0f;

	[SerializeField]
	protected Vector3 m_Pos = Vector3.zero;
	
	[SerializeField]
	protected Vector3 m_Rot = Vector3.zero;

	[SerializeField]
	protected Vector3 m_Scl = Vector3.one;

	[SerializeField]
	protected Vector3 m_Offset = Vector3.zero;
	[SerializeField]
	protected Color m_Color = Color.white;
	[SerializeField]
	protected float m_Opacity = 1f;
	[SerializeField]
	protected float m_AliveTime = 0.0f;

	protected Phase m_Phase = Phase.IDLE;
	/// <summary>
	/// Cleared by SetPhase on every real phase change, so it can track steps within one phase.
	/// </summary>
	protected int m_PhaseProc = 0;
	protected bool m_Remove = false;
	protected float m_Time = 0.0f;
	protected float m_PlayTime = 0.0f;

	protected bool m_AttachChild = false;
	protected Transform m_Attach = null;
	protected bool m_SyncPos = false;
	protected bool m_SyncRot = false;
	protected bool m_SyncRotRev = false;

	protected bool m_DrawDepthMode = false;
	protected float m_DrawDepth = 0.0f;

	protected bool m_ShaderScale = false;

	protected EffectEvent m_EventUpdate = null;

	/// <summary>
	/// アニメーションコンポーネントを取得します.
	/// </summary>
	public sysAnimation animation { get{ return m_Animation; } }

	/// <summary>
	/// エフェクトが有効かを取得します.
	/// </summary>
	/// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
	public virtual bool isValid { get { return false; } }


	// Unityのエディット画面用表示.
	protected virtual void OnDrawGizmos ()
	{
	}

	/// <summary>
	/// 起動時に呼ばれます(MonoBehaviour).
	/// </summary>
	protected virtual void Awake()
	{
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="id">エフェクトの識別子です.</param>
	public virtual void Initialize(string id)
	{
		base.Initialize();

		m_Transform = gameObject.transform;

		var anim = GetComponent<Animation>();
		if(anim != null) {
			m_Animation = new sysAnimation(anim);
		}

		m_Id = id;
		Reset();
		SetupDrawObject();
	}

	/// <summary>
	/// 再実行設定.
	/// </summary>
	public override void Reset()
	{
		base.Reset();

		m_FlagDraw = false;
		m_FlagLocalLayer = true;

		m_Phase = Phase.IDLE;
		m_PhaseProc = 0;
		
		m_Remove = false;
		m_Time = 0f;
		m_PlayTime = 0f;

		m_AttachChild = false;
		m_Attach = null;
		m_SyncPos = false;
		m_SyncRot = false;
		m_SyncRotRev = false;

		m_EventUpdate = null;

		m_Pos = Vector3.zero;
		m_Rot = Vector3.zero;
		m_Scl = Vector3.one;

		m_Color = Color.white;
		m_Opacity = 1.0f;

		// The serialized depth settings are the defaults each reuse starts from; the setters only
		// change the working copies.
		m_DrawDepthMode = m_RenderDepthMode;
		m_DrawDepth = m_RenderDepth;
	}

	/// <summary>
	/// リリース.
	/// </summary>
	public override void Release()
	{
		base.Release();

		Detach();

		ReleaseDrawObject();

		m_Animation = null;
	}

	/// <summary>
	/// 更新処理.
	/// </summary>
	public virtual void Update()
	{
		// The base isValid is false, so a derived class must override it or the effect never
		// advances.
		if(isInitialized == false || isValid == false) return;
		if(isPaused) return;

		// Time accumulates before the phase handler, so a handler sees this frame's total.
		m_Time += sysTimerManager.DeltaTime;
		UpdateDisp();

		switch(m_Phase) {
		case Phase.IDLE:	OnIdle();		break;
		case Phase.PLAY:	OnPlay();		break;
		case Phase.STOP:	OnStop();		break;
		// Play time is updated only while looping, before the loop handler runs.
		case Phase.LOOP:	UpdatePlayTime();	OnLoop();		break;
		case Phase.DELETE:	OnDelete();		break;
		case Phase.WAIT:	OnWait();		break;
		}

		// Runs after the phase handler, so attachment sync sees the phase set this frame.
		if(UpdateImpl()) {
			UpdateDraw();
		}

		if(m_EventUpdate != null) {
			m_EventUpdate(this);
		}
	}

	/// <summary>
	/// 更新処理の実装.
	/// </summary>
	/// <returns>The impl.</returns>
	public virtual bool UpdateImpl()
	{
		// A parented effect follows its target through the transform hierarchy, so no manual sync
		// is needed.
		if(m_AttachChild) {
			return true;
		}

		if(m_Attach != null) {
			if(m_SyncPos) {
				m_Pos = m_Attach.position;
			}
			if(m_SyncRot) {
				var euler = m_Attach.rotation.eulerAngles;
				if(m_SyncRotRev) {
					// Reverse sync faces the effect opposite the target, e.g. a target at 30
					// degrees gives 210.
					SetRot(euler.z + 180f);
				}
				else {
					SetRot(euler.z);
				}
			}
		}

		return true;
	}

	/// <summary>
	/// 最終更新処理.
	/// </summary>
	public virtual void LateUpdate() 
	{
		if(isPaused == false) {
			if(m_Animation != null) {
				m_Animation.Update();
			}
		}
	}

	/// <summary>
	/// 対象に設定します.
	/// </summary>
	/// <param name="target">対稱の座標情報です.</param>
	public virtual void AttachChild(Transform target, Vector3 offset, float rot)
	{
		// Detach first so an earlier parenting is undone before the new one is set.
		Detach();

		m_AttachChild = true;
		m_Attach = target;
		m_Offset = offset;
		m_Rot.z = rot;

		// In depth mode the offset z is replaced by the render depth; otherwise the depth is
		// added, e.g. z 2 with depth 0.5 gives 2.5.
		if(m_DrawDepthMode) {
			// This reads the working m_DrawDepth that SetRenderDepth changes.
			m_Offset.z = m_DrawDepth;
		}
		else {
			m_Offset.z += m_DrawDepth;
		}

		// Parenting is done before the local values are set, so these values are kept relative
		// to the target.
		m_Transform.parent = target;
		m_Transform.localPosition = m_Offset;
		m_Transform.localRotation = Quaternion.Euler(m_Rot);
		m_Transform.localScale = m_Scl;
	}

	/// <summary>
	/// 座標を刷新.
	/// </summary>
	/// <param name="target">Target.</param>
	public virtual void Attach(Transform target, bool pos, bool rot)
	{
		Detach();

		m_AttachChild = false;
		m_Attach = target;
		m_SyncPos = pos;
		m_SyncRot = rot;

		// Syncs once at once so the effect does not show at its old place for a frame.
		if(m_Attach != null) {
			SetPos(m_Attach.position);
			UpdateImpl();
			UpdateDraw();
		}
	}

	/// <summary>
	/// 対象から外す.
	/// </summary>
	public virtual void Detach()
	{
		// Only a parented effect needs reparenting back under the controller root; a follow-only
		// attachment just drops the reference.
		if(m_Attach != null && m_AttachChild) {
			sysEffectController.instance.ConnectRoot(gameObject);
		}

		m_Attach = null;
		m_AttachChild = false;
		m_SyncPos = false;
		m_SyncRot = false;
	}

	/// <summary>
	/// Ps the os sync.
	/// </summary>
	/// <param name="sync">If set to <c>true</c> sync.</param>
	public virtual void SyncPos(bool sync)
	{
		m_SyncPos = sync;
		if(m_SyncPos) {
			UpdateImpl();
			UpdateDraw();
		}
	}

	/// <summary>
	/// Rs the ot sync.
	/// </summary>
	/// <param name="sync">If set to <c>true</c> sync.</param>
	public virtual void SyncRot(bool sync)
	{
		m_SyncRot = sync;
		// Plain sync always turns off the 180-degree reversal.
		m_SyncRotRev = false;
		if(m_SyncRot) {
			UpdateImpl();
			UpdateDraw();
		}
	}

	/// <summary>
	/// Rs the ot sync re.
	/// </summary>
	/// <param name="sync">If set to <c>true</c> sync.</param>
	public virtual void SyncRotRev(bool sync)
	{
		m_SyncRot = sync;
		m_SyncRotRev = true;
		if(m_SyncRot) {
			UpdateImpl();
			UpdateDraw();
		}
	}

	/// <summary>
	/// エフェクトの識別子を取得.
	/// </summary>
	/// <returns>The identifier.</returns>
	public string GetId()
	{
		return m_Id;
	}

	/// <summary>
	/// エフェクトの座標を設定.
	/// </summary>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="z">The z coordinate.</param>
	public virtual void SetPos(float x, float y, float z)
	{
		m_Pos.x = x;
		m_Pos.y = y;
		m_Pos.z = z;
	}

	/// <summary>
	/// エフェクトの座標を設定.
	/// </summary>
	/// <param name="pos">The position.</param>
	public virtual void SetPos(Vector3 pos)
	{
		SetPos(pos.x, pos.y, pos.z);
	}

	/// <summary>
	/// エフェクトの座標X設定.
	/// </summary>
	/// <param name="x">The x coordinate.</param>
	public virtual void SetPosX(float x)
	{
		SetPos(x, m_Pos.y, m_Pos.z);
	}

	/// <summary>
	/// エフェクトの座標Y設定.
	/// </summary>
	/// <param name="y">The y coordinate.</param>
	public virtual void SetPosY(float y)
	{
		SetPos(m_Pos.x, y, m_Pos.z);
	}

	/// <summary>
	/// エフェクトの座標を取得.
	/// </summary>
	/// <returns>The position.</returns>
	public virtual Vector3 GetPos()
	{
		return m_Pos;
	}

	/// <summary>
	/// エフェクトの拡大率を設定.
	/// </summary>
	/// <param name="x">The x scale.</param>
	/// <param name="y">The y scale.</param>
	public virtual void SetScl(float x, float y)
	{
		m_Scl.x = x;
		m_Scl.y = y;
		// Scale is 2D; z is always forced to 1.
		m_Scl.z = 1.0f;
	}

	/// <summary>
	/// エフェクトの拡大率を設定.
	/// </summary>
	/// <param name="scl">The scale.</param>
	public virtual void SetScl(Vector3 scl)
	{
		SetScl(scl.x, scl.y);
	}

	/// <summary>
	/// エフェクトの拡大率を取得.
	/// </summary>
	/// <returns>The scale.</returns>
	public virtual Vector3 GetScl()
	{
		return m_Scl;
	}

	/// <summary>
	/// エフェクトの拡大率のXを乗算.
	/// </summary>
	/// <param name="x">The Vector X.</param>
	public virtual void MulSclX(float x)
	{
		m_Scl.x = m_Scl.x * x;
	}

	/// <summary>
	/// エフェクトの回転を設定.
	/// </summary>
	/// <param name="z">The z coordinate.</param>
	public virtual void SetRot(float z)
	{
		m_Rot.x = 0.0f;
		m_Rot.y = 0.0f;
		m_Rot.z = z;
	}

	/// <summary>
	/// エフェクトの回転を設定.
	/// </summary>
	/// <param name="rot">The rotation.</param>
	public virtual void SetRot(Vector3 rot)
	{
		m_Rot = rot;
	}

	/// <summary>
	/// エフェクトのZの回転を設定.
	/// </summary>
	/// <param name="z">The z coordinate.</param>
	public virtual void SetRotZ(float z)
	{
		m_Rot.z = z;
	}

	/// <summary>
	/// エフェクトの回転を取得.
	/// </summary>
	/// <returns>The rotation.</returns>
	public virtual Vector3 GetRot()
	{
		return m_Rot;
	}

	/// <summary>
	/// エフェクトのオフセットを設定.
	/// </summary>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="z">The z coordinate.</param>
	public virtual void SetOffset(float x, float y, float z)
	{
		m_Offset.x = x;
		m_Offset.y = y;
		m_Offset.z = z;
	}

	/// <summary>
	/// エフェクトのオフセットを設定.
	/// </summary>
	/// <param name="offset">The offset.</param>
	public virtual void SetOffset(Vector3 offset)
	{
		SetOffset(offset.x, offset.y, offset.z);
	}

	/// <summary>
	/// エフェクトのオフセットを取得.
	/// </summary>
	/// <returns>The offset.</returns>
	public virtual Vector3 GetOffset()
	{
		return m_Offset;
	}

	/// <summary>
	/// エフェクトの色を設定
	/// </summary>
	/// <param name="col">			色です.</param>
	public virtual void SetColor(Color col)
	{
		m_Color = col;
	}

	/// <summary>
	/// エフェクトの色を設定.
	/// </summary>
	/// <param name="r">The red component.</param>
	/// <param name="g">The green component.</param>
	/// <param name="b">The blue component.</param>
	/// <param name="a">The alpha component.</param>
	public virtual void SetColor(float r, float g, float b, float a)
	{
		// Takes 0-255 channels, e.g. 255,128,0,255 becomes 1, about 0.5, 0, 1.
		m_Color = new Color(r / 255f, g / 255f, b / 255f, a / 255f);
	}

	/// <summary>
	/// エフェクトの色を取得.
	/// </summary>
	/// <returns>The color.</returns>
	public virtual Color GetColor()
	{
		return m_Color;
	}

	/// <summary>
	/// Sets the opacity.
	/// </summary>
	/// <param name="opacity">Opacity.</param>
	public virtual void SetOpacity(float opacity)
	{
		m_Opacity = opacity;
	}

	/// <summary>
	/// Gets the opacity.
	/// </summary>
	/// <returns>The opacity.</returns>
	public virtual float GetOpacity()
	{
		return m_Opacity;
	}

	//2d用		
	public virtual void SetRenderDepthMode(bool sw)
	{
		m_DrawDepthMode = sw;
	}

	/// <summary>
	/// 2D用Z描画位置設定.
	/// </summary>
	/// <param name="depth">Depth.</param>
	public virtual void SetRenderDepth(float depth)
	{
		m_DrawDepth = depth;
	}

	/// <summary>
	/// 2D用Z描画位置取得.
	/// </summary>
	/// <returns>The render depth.</returns>
	public virtual float GetRenderDepth()
	{
		return m_DrawDepth;
	}

	/// <summary>
	/// シェーダに拡大率を渡す.
	/// </summary>
	/// <param name="sw">If set to <c>true</c> sw.</param>
	public virtual void SetShaderScl(bool sw)
	{
		m_ShaderScale = sw;
	}

	/// <summary>
	/// シェーダに拡大率を渡す.
	/// </summary>
	/// <returns><c>true</c>, if shader scl was gotten, <c>false</c> otherwise.</returns>
	public virtual bool GetShaderScl()
	{
		return m_ShaderScale;
	}

	/// <summary>
	/// レイヤーを反映.
	/// </summary>
	/// <param name="sw">If set to <c>true</c> sw.</param>
	public virtual void SetLocalLayer(bool sw)
	{
		m_FlagLocalLayer = sw;
	}

	/// <summary>
	/// レイヤーを反映.
	/// </summary>
	/// <returns><c>true</c>, if local layer was gotten, <c>false</c> otherwise.</returns>
	public virtual bool GetLocalLayer()
	{
		return m_FlagLocalLayer;
	}
	
	/// <summary>
	/// 再生時間.
	/// </summary>
	/// <returns>The elapsed time.</returns>
	public virtual float GetTime()
	{
		return m_Time;
	}

	/// <summary>
	/// 有効時間.
	/// </summary>
	/// <param name="time">Alive time.</param>
	public virtual void SetAlivTime(float time)
	{
		m_AliveTime = time;
	}

	/// <summary>
	/// 有効時間.
	/// </summary>
	/// <returns>The alive time.</returns>
	public virtual float GetAlivTime()
	{
		return m_AliveTime;
	}

	/// <summary>
	/// 再描画イベント.
	/// </summary>
	/// <param name="ev">Event callback.</param>
	public virtual void SetEventUpdate(EffectEvent ev)
	{
		m_EventUpdate = ev;
	}

	/// <summary>
	/// フェーズ遷移設定処理.
	/// </summary>
	/// <param name="phase">フェーズ.</param>
	protected virtual void SetPhase(Phase phase)
	{
		// Setting the current phase again keeps m_PhaseProc, so the handler is not restarted.
		if(m_Phase != phase) {
			m_Phase = phase;
			m_PhaseProc = 0;
		}
	}

	/// <summary>
	/// 演出の再生を設定.
	/// </summary>
	public virtual void Play()
	{
		if(m_Phase == Phase.IDLE) {
			m_Remove = false;
			SetPhase(Phase.PLAY);
		}
	}

	/// <summary>
	/// 演出の停止を設定.
	/// </summary>
	/// <param name="removeFlag">削除フラグです.</param>
	public virtual void Stop(bool removeFlag)
	{
		if(m_Phase != Phase.IDLE) {
			// Without the remove flag the effect stays in STOP with drawing off, and the
			// controller does not reclaim it.
			m_Remove = removeFlag;
			SetPhase(Phase.STOP);
		}
		else {
			SetPhase(Phase.DELETE);
		}
	}

	/// <summary>
	/// 演出の停止を設定.
	/// </summary>
	public virtual void Stop()
	{
		Stop(false);
	}

	/// <summary>
	/// ループフラグ.
	/// </summary>
	/// <returns><c>true</c>, if loop flag was ised, <c>false</c> otherwise.</returns>
	public virtual bool IsLoopFlag()
	{
		return false;
	}

	/// <summary>
	/// 演出がアイドル状態かを調べます.
	/// </summary>
	/// <returns><c>true</c>, 演出がアイドル状態 <c>false</c> otherwise.</returns>
	public virtual bool IsIdle()
	{
		return m_Phase == Phase.IDLE;
	}

	/// <summary>
	/// 演出がその場ループ状態かを調べます.
	/// </summary>
	/// <returns><c>true</c>, 演出がその場ループ状態 <c>false</c> otherwise.</returns>
	public virtual bool IsLoop()
	{
		return m_Phase == Phase.LOOP;
	}

	/// <summary>
	/// 演出がストップ状態かを調べます.
	/// </summary>
	/// <returns><c>true</c>, if stop state, 演出がストップ状態 <c>false</c> otherwise.</returns>
	public virtual bool IsStop()
	{
		return m_Phase == Phase.STOP;
	}

	/// <summary>
	/// 演出が削除状態かを調べます.
	/// </summary>
	/// <returns><c>true</c>, if dead, 演出が削除状態 <c>false</c> otherwise.</returns>
	public virtual bool IsDead()
	{
		return m_Phase == Phase.DELETE;
	}

	/// <summary>
	/// 描画処理整合定義.
	/// </summary>
	protected virtual void SetupDrawObject()
	{
	}

	/// <summary>
	/// 描画処理整合定義解放.
	/// </summary>
	protected virtual void ReleaseDrawObject()
	{
	}

	/// <summary>
	/// 描画開始.
	/// </summary>
	public virtual void DrawEnable()
	{
		m_FlagDraw = true;
	}

	/// <summary>
	/// 描画停止.
	/// </summary>
	public virtual void DrawDisable()
	{
		m_FlagDraw = false;
	}

	/// <summary>
	/// 演出再生停止更新.
	/// </summary>
	public virtual void UpdatePlayTime()
	{
	}

	/// <summary>
	/// 演出描画更新.
	/// </summary>
	public virtual void UpdateDisp()
	{
	}

	/// <summary>
	/// 演出描画更新実装.
	/// </summary>
	public virtual bool UpdateDraw()
	{
		return true;
	}

	/// <summary>
	/// 処理
	/// </summary>
	protected virtual void OnIdle()
	{
		m_Remove = false;
	}

	/// <summary>
	/// 処理.
	/// </summary>
	protected virtual void OnPlay()
	{
		// Drawing turns on one frame after Play, when this handler runs, and then moves to LOOP.
		DrawEnable();
		SetPhase(Phase.LOOP);
	}

	/// <summary>
	/// 処理.
	/// </summary>
	protected virtual void OnStop()
	{
		DrawDisable();

		// Only DELETE lets the controller return the effect to its pool.
		if(m_Remove) {
			SetPhase(Phase.DELETE);
		}
	}

	/// <summary>
	/// ループ処理です.
	/// </summary>
	protected virtual void OnLoop()
	{
	}

	/// <summary>
	/// 削除処理.
	/// </summary>
	protected virtual void OnDelete()
	{
	}

	/// <summary>
	/// 待機処理.
	/// </summary>
	protected virtual void OnWait()
	{
	}
}
