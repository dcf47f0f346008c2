using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// タイトルシーンの定義です。
/// </summary>
[AddComponentMenu("Scripts/Scene/appTitleScene")]
public class appTitleScene : appScene
{
	// Unity標準実装

	private void OnApplicationPause(bool isPause)
	{
		if (!isPause)
		{
			ResetScreenOrientation();
		}
	}

	/// <summary>
	/// 初期化時のイベントです。
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		// The stored orientation is applied as soon as the title scene wakes, and again on every
		// resume.
		ResetScreenOrientation();
	}

	// 継承実装


	/// <summary>
	/// 読み込みコルーチンです。
	/// </summary>
	protected override IEnumerator Load()
	{
		// The title scene loads no tables of its own; Preparation in the base class loads the
		// common ones.
		yield break;
	}

	/// <summary>
	/// 初期化イベントです。
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

		// The atlas container is created before Startup and destroyed only after the base release.
		appUIAtlasContainer.Create();

		Startup();
	}

	/// <summary>
	/// リリースイベントです。
	/// </summary>
	public override void Release()
	{
		base.Release();

		appUIAtlasContainer.Destroy();
	}

	/// <summary>
	/// 更新イベントです。
	/// </summary>
	protected override void Update()
	{
		base.Update();
		
		if (!isInitialized) {
			return;
		}
	}

	// ===========================================================
	// ステート


	/// <summary>
	/// セットアップステート開始のハンドリング
	/// </summary>
	protected override void StateSetup_Begin(sysStateMachine state)
	{
		base.StateSetup_Begin(state);
		
		// ビューを開く
		viewController.Push("titleRoot", new appTitleRootView("titleRoot"));
	}
	
	/// <summary>
	/// セットアップステートのハンドリング
	/// </summary>
	protected override void StateSetup(sysStateMachine state)
	{
		sysViewLayer layer = viewController.GetCurrentLayer();
		// Stays in setup until the title root view layer has finished opening.
		if (layer != null && layer.isOpened)
		{
			RequestState("idle");
		}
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
		// View input is enabled only while idle, and StateIdle_End disables it again.
		viewController.eventPause = false;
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
		viewController.eventPause = true;
	}
}
