using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スプラッシュシーンの定義です。
/// </summary>
[AddComponentMenu("Scripts/Scene/appSplashScene")]
public class appSplashScene : appScene
{
	// Unity標準実装


	/// <summary>
	/// 初期化時のイベントです。
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		// Created after the base Awake, in the first scene to run, so error reporting is in place
		// for the scenes that follow.
		appBugsnagSetup.CreateInstance();
	}


	// 継承実装


	/// <summary>
	/// 読み込みコルーチンです。
	/// </summary>
	protected override IEnumerator Load()
	{
		// The splash scene has nothing to load.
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
		// The base update is skipped until initialisation, so the idle timer starts only after
		// Startup.
		if (!isInitialized) {
			return;
		}

		base.Update();
	}

	// ===========================================================
	// ステート


	/// <summary>
	/// メインステート開始のハンドリング
	/// </summary>
	protected override void StateIdle_Begin(sysStateMachine state)
	{
	}

	/// <summary>
	/// メインステートのハンドリング
	/// </summary>
	protected override void StateIdle(sysStateMachine state)
	{
		switch (state.proc)
		{
		case 0:
			// proc 0 only moves to the wait step, which checks the time and touch input.
			state.proc = 20;
			break;
			
		case 20:
			// Leaves for the title on a touch or after 0.9 s in idle, whichever comes first.
			if (sysInputManager.IsTouchDown() || state.time > 0.9f)
			{
				PushScene("title");
				// Step 30 does nothing, so PushScene is called only once.
				state.proc = 30;
			}
			break;
			
		case 30:
			break;
		}
	}
	
	/// <summary>
	/// メインステート終了のハンドリング
	/// </summary>
	protected override void StateIdle_End(sysStateMachine state)
	{
	}
}
