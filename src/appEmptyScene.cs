using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 空シーンの定義です。
/// </summary>
[AddComponentMenu("Scripts/Scene/appEmptyScene")]
public class appEmptyScene : appScene
{
	/// <summary>
	/// Empty JSON object held by the scene; nothing in this class reads or writes it.
	/// </summary>
	sysJson m_GuiJson = new sysJson(sysJson.Type.OBJECT);

	// Unity標準実装


	/// <summary>
	/// 初期化時のイベントです。
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
	}


	// 継承実装


	/// <summary>
	/// 読み込みコルーチンです。
	/// </summary>
	protected override IEnumerator Load()
	{
		// Nothing to load here, so the base loading flow moves straight on to the next step.
		yield break;
	}

	/// <summary>
	/// 初期化イベントです。
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();
		Startup();
	}

	/// <summary>
	/// リリースイベントです。
	/// </summary>
	public override void Release()
	{
		base.Release();
	}

	/// <summary>
	/// 更新イベントです。
	/// </summary>
	protected override void Update()
	{
		// Skips the base update until Initialize has run, so the state machine never ticks before
		// setup.
		if (!isInitialized) {
			return;
		}
		base.Update();
	}

	// ===========================================================
	// ステート


	/// <summary>
	/// セットアップステート開始のハンドリング
	/// </summary>
	protected override void StateSetup_Begin(sysStateMachine state)
	{
		base.StateSetup_Begin(state);
	}

	/// <summary>
	/// セットアップステートのハンドリング
	/// </summary>
	protected override void StateSetup(sysStateMachine state)
	{
		// Goes straight to idle because this scene has no view to wait for.
		RequestState("idle");
	}
	
	/// <summary>
	/// セットアップステート終了のハンドリング
	/// </summary>
	protected override void StateSetup_End(sysStateMachine state)
	{
		base.StateSetup_End(state);
	}

	/// <summary>
	/// メインステート開始のハンドリング
	/// </summary>
	protected override void StateIdle_Begin(sysStateMachine state)
	{
		// Startup is also called from Initialize, so it runs again on entering idle.
		Startup();
	}

	/// <summary>
	/// メインステートのハンドリング
	/// </summary>
	protected override void StateIdle(sysStateMachine state)
	{
	}
	
	/// <summary>
	/// メインステート終了のハンドリング
	/// </summary>
	protected override void StateIdle_End(sysStateMachine state)
	{
	}
}
