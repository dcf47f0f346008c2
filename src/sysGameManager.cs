/*
 * Singleton component that owns the main camera, the sprite camera, a value list and the scene
 * manager, and drives input and scene updates each frame. Initialize falls back to Camera.main,
 * then starts input, scenes and timers in that order.
 */
using UnityEngine;

[AddComponentMenu("Scripts/System/Game/sysGameManager")]
public class sysGameManager : sysMonoSingleton<sysGameManager>
{
	[SerializeField]
	protected Camera				m_MainCamera;
	[SerializeField]
	protected sysSpriteCamera		m_SpriteCamera;

	[SerializeField]
	private sysValueList			m_ValueList		= new sysValueList();

	protected sysSceneManager		m_SceneManager	= new sysSceneManager();


	public sysValueList valueList{
		get	{ return m_ValueList; }
	}


	public sysSceneManager sceneManager{
		get	{ return m_SceneManager; }
	}


	public static Camera mainCamera{
		get	{ return instance.m_MainCamera; }
	}

	public sysSpriteCamera spriteCamera{
		get	{ return m_SpriteCamera; }
	}


	public override void Initialize(){
		// Repeated calls return early, so input, scene and timer setup run once.
		if( isInitialized == true ){
			return;
		}
		base.Initialize();

		if( m_MainCamera == null ){
			m_MainCamera = Camera.main;
		}

		sysInputManager.Initialize();
		sysInputManager.Enable();
		m_SceneManager.Initialize();
		sysTimerManager.instance.Initialize();
	}


	protected override void Update(){
		base.Update();

		sysInputManager.Update();
		m_SceneManager.Update();
	}
}
