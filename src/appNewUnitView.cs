/*
 * Presents a newly obtained character after a gacha or on a result screen, with ViewType choosing
 * the prefab. Loading hides the common menu, the home background and the home characters. A
 * charaLoad state then creates the character under the scene object "dummyForNewUnit" and sets the
 * rarity label. Main shows the character with a roar animation and effects, and a wait state waits
 * for a touch. That touch either pops the view or, for a character with a leader ability whose
 * tutorial flag is unset, starts a tutorial and pops once the tutorial view is gone. Closing
 * restores what loading hid and records the character as first obtained.
 */
using UnityEngine;
using System;

public class appNewUnitView : sysViewBase
{
	/// <summary>
	/// The tutorial id that GetTutorialId returns for any character with a leader ability.
	/// </summary>
	private const long TUTORIAL_ID = 22410946L;

	private enum TouchEvent
	{
		RETURN,
		MAX
	}

	public enum ViewType
	{
		GACHA,
		RESULT
	}

	private appUIButtonContainer m_BtnContainer;
	private appUiOpenCloseController m_OpenClose;

	private readonly string PREFAB_PATH_GACHA = "Prefabs/UI/Gacha/Panel_GachaNewUnit.prefab";
	private readonly string PREFAB_PATH_RESULT = "Prefabs/UI/Result/Panel_ResultNewUnit.prefab";

	/// <summary>
	/// Set by the constructor; StateLoad_Begin uses it to choose PREFAB_PATH_GACHA or
	/// PREFAB_PATH_RESULT.
	/// </summary>
	private ViewType m_Type;
	private int m_CharaId;
	private appHomeChara m_Chara;
	private appCharaParam.Data m_ParamData;

	/// <summary>
	/// The attribute background effect. It is created in StateMain_Begin and disabled and stopped
	/// in StateClose_End.
	/// </summary>
	private sysEffect m_BackEffect;

	/// <summary>
	/// Set in StateWait_Main just before the tutorial state is requested, and read by both tutorial
	/// state methods.
	/// </summary>
	private long m_TutorialId;

	private GameObject m_RarityRoot;
	private GameObject m_Rare;
	private GameObject m_SuperRare;
	private GameObject m_UltraRare;

	/// <summary>
	/// Optional; if set, it runs at the start of closing, before the close animation.
	/// </summary>
	private System.Action m_CloseCallback;

	public appNewUnitView(string viewId, int charaId, appNewUnitView.ViewType type)
		: base(viewId)
	{
		m_CharaId = charaId;
		m_Type    = type;
	}

	public override void Initialize(sysViewController controller)
	{
		base.Initialize (controller);

		// Setup touch event.
		touchEvent.Initialize((int)TouchEvent.MAX);
		touchEvent.SetProcess((int)EventPhase.StateMain, TouchEvent.RETURN, new sysEventController.EventProcess(this.OnTouchReturn));

		// State setting.
		m_State.AddState("charaLoad", new sysStateMachine.StateMethod(this.StateCharaLoad_Begin), new sysStateMachine.StateMethod(this.StateCharaLoad_Main), null);
		m_State.AddState("wait", null, new sysStateMachine.StateMethod(StateWait_Main), null);
		m_State.AddState("tutorial", new sysStateMachine.StateMethod(StateTutorial_Begin), new sysStateMachine.StateMethod(StateTutorial_Main), null);
	}

	private void Setup()
	{
		// Used in StateMain_Begin to choose the attribute effect. StateCharaLoad_Begin looks the
		// data up again on its own.
		m_ParamData = appCharaParam.GetData(m_CharaId);
		// These objects are searched for among all descendants of the root. Any of them may be
		// null, and every later use checks for that.
		m_RarityRoot = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Result");
		m_Rare = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "RareLabel");
		m_SuperRare = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "SuperRareLabel");
		m_UltraRare = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "UltraRareLabel");
	}

	/// @brief リリース.
	public override void Release()
	{
		if (m_BtnContainer != null)
		{
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}

		if (m_Chara != null)
		{
			// Releases the character's own resources before its GameObject is destroyed.
			m_Chara.Release();
			GameObject.DestroyImmediate(m_Chara.gameObject);
			m_Chara = null;
		}

		base.Release();
	}

	protected override void StateLoad_Begin(sysStateMachine state)
	{
		// Hide common menu (user status screen etc).
		appCommonMenuView view = appCommonMenuView.GetCommonMenuView();
		if (view != null)
		{
			view.CloseUI();
		}
		// Hide home characters.
		appHomeMainView  homeMainView = appHomeMainView.GetHomeMainView();
		if (homeMainView != null)
		{
			homeMainView.SetBackgroundActive(false);
		}
		if (appHomeCharaManager.HasInstance)
		{
			// Copies the manager's list to an array, then hides each character.
			appHomeChara[] charas = appHomeCharaManager.instance.GetList().ToArray();
			for (int i = 0; charas != null && i < charas.Length; ++i)
			{
				charas[i].SetDisp(false);
			}
		}
		
		// UI prefab.
		string resourcePath = string.Empty;
		switch(m_Type)
		{
		case ViewType.GACHA:
			resourcePath = PREFAB_PATH_GACHA;
			break;
		case ViewType.RESULT:
			resourcePath = PREFAB_PATH_RESULT;
			break;
		}

		// The UI prefab is requested under the view id, the same key that StateLoad_End reads.
		m_Requests.Add(GetId(), appAsset.loader.LoadBuiltin(true, resourcePath, null));
	}

	protected override void StateLoad_Main(sysStateMachine state)
	{
		if (m_Requests.IsLoaded() == true)
		{
			// Moves on to charaLoad once every request is loaded.
			state.RequestState("charaLoad");
		}
	}

	protected override void StateLoad_End(sysStateMachine state)
	{
		// Setup UI base.
		sysAssetLoader.RequestInfo info = m_Requests.Get(this.GetId());

		if (info != null)
		{
			m_BtnContainer = appUIUtil.SetupButtonContainer(info, this.GetId());
			m_OpenClose = new appUiOpenCloseController();
			m_OpenClose.Initialize(m_BtnContainer.RootObject);

			this.Setup();

			m_BtnContainer.RootObject.SetActive(false);
		}
	}

	private void StateCharaLoad_Begin( sysStateMachine state )
	{
		GameObject dummyNewChara = GameObject.Find("dummyForNewUnit");

		// Create chara.
		if (dummyNewChara)
		{
			// The character is created under the dummy object's transform. If the dummy is missing
			// or creation returns null, the view pops itself.
			m_Chara = appHomeCharaUtil.Create(dummyNewChara.transform, 1, m_CharaId.ToString());
		}
		else
		{
			viewController.Pop();
			return;
		}
		
		if (m_Chara == null)
		{
			viewController.Pop();
			return;
		}
		
		// Parks the character 1000 units below the origin until StateMain_Begin moves it to zero.
		m_Chara.SetPos(Vector3.down * 1000.0f);

		// Display rarity.
		appCharaParam.Data data = appCharaParam.GetData(m_CharaId);
		if (data != null)
		{
			int rarity = data.GetRarity();
			// Rarity selects at most one label: 5 or more shows UltraRare, 4 shows SuperRare, 3
			// shows Rare, and lower values show none. For example, rarity 4 turns on only
			// SuperRareLabel.
			if (5 <= rarity)
			{
				if (m_Rare != null)			{ m_Rare.SetActive(false);		}
				if (m_SuperRare != null)	{ m_SuperRare.SetActive(false);	}
				if (m_UltraRare != null)	{ m_UltraRare.SetActive(true);	}
			}
			else if (4 <= rarity)
			{
				if (m_Rare != null)			{ m_Rare.SetActive(false);	}
				if (m_SuperRare != null)	{ m_SuperRare.SetActive(true);	}
				if (m_UltraRare != null)	{ m_UltraRare.SetActive(false);	}
			}
			else if (3 <= rarity)
			{
				if (m_Rare != null)			{ m_Rare.SetActive(true);	}
				if (m_SuperRare != null)	{ m_SuperRare.SetActive(false);	}
				if (m_UltraRare != null)	{ m_UltraRare.SetActive(false);	}
			}
			else
			{
				if (m_Rare != null)			{ m_Rare.SetActive(false);	}
				if (m_SuperRare != null)	{ m_SuperRare.SetActive(false);	}
				if (m_UltraRare != null)	{ m_UltraRare.SetActive(false);	}
			}

			// The rarity group stays hidden until StateMain_Begin shows it.
			if (m_RarityRoot != null)	{ m_RarityRoot.SetActive(false);	}
		}
	}

	private void StateCharaLoad_Main( sysStateMachine state )
	{
		if (m_Chara != null)
		{
			// Waits until the character reports isValid, then hides it and goes to idle until the
			// view is opened.
			if (m_Chara.isValid)
			{
				m_Chara.SetDisp(false);

				state.RequestState("idle");
			}
		}
	}

	protected override void StateOpen_Begin(sysStateMachine state)
	{
		m_BtnContainer.RootObject.SetActive(true);
		m_OpenClose.Open();

		appHomeScene scene = (sysSceneManager.instance.current as appHomeScene);
		if (scene != null)
		{
			// Sets up the camera only when the current scene is an appHomeScene.
			scene.SettingCamera();
		}
	}

	protected override void StateOpen_Main(sysStateMachine state)
	{
		if (m_OpenClose.IsOpened == true)
		{
			m_State.RequestState("main");
		}
	}

	protected override void StateOpen_End(sysStateMachine state)
	{
		m_OpenEnd = true;
	}

	/// @brief Close開始.
	protected override void StateClose_Begin(sysStateMachine state)
	{
		if (m_CloseCallback != null)
		{
			// The callback runs before the close animation starts.
			m_CloseCallback();
		}
		m_OpenClose.Close();
	}

	/// @brief Close主体.
	protected override void StateClose_Main(sysStateMachine state)
	{
		if (m_OpenClose.IsClosed == true)
		{
			m_State.RequestState("idle");
		}
	}
	
	/// @brief Close終了.
	protected override void StateClose_End(sysStateMachine state)
	{
		// Display common menu (user status screen etc).
		appCommonMenuView view = appCommonMenuView.GetCommonMenuView();
		if (view != null)
		{
			view.OpenUI();
		}
		appHomeMainView  homeMainView = appHomeMainView.GetHomeMainView();
		if (homeMainView != null)
		{
			homeMainView.SetBackgroundActive(true);
		}
		if (m_Chara != null)
		{
			m_Chara.SetDisp(false);
		}
		if (m_BackEffect != null)
		{
			m_BackEffect.DrawDisable();
			m_BackEffect.Stop();
		}
		
		m_BtnContainer.RootObject.SetActive(false);
		m_CloseEnd = true;
		// Records the character id as first obtained and saves.
		appPlayerPrefs.AddFirstGetAndSave( m_CharaId );
	}

	/// @brief Main開始.
	protected override void StateMain_Begin(sysStateMachine state)
	{
		if (m_RarityRoot != null)	{ m_RarityRoot.SetActive(true);	}

		// Replays the open animation with the argument 3.
		m_OpenClose.Open(3);

		if (m_Chara != null)
		{
			// Resets both the transform and the character position to the origin, which undoes the
			// offset set in charaLoad.
			m_Chara.gameObject.transform.localPosition = Vector3.zero;
			m_Chara.SetDisp(true);
			m_Chara.SetPos(Vector3.zero);
			m_Chara.PlayAnim(appCharaAnim.ROAR);
		}
		appEffectFactory.Create( "UI_Gatha_charaappear", m_Chara.transform.position );

		if (m_ParamData != null)
		{
			string resName = appUIUtil.GetAttributeBackEffect3D(m_ParamData.GetAttrType());
			// The background effect is placed 0.1 units forward of the character.
			m_BackEffect = appEffectFactory.Create(resName, m_Chara.transform.position + Vector3.forward * 0.1f);
		}
		appSoundManager.instance.PlaySE("strgthGauge");
	}

	/// @brief Main中.
	protected override void StateMain_Main(sysStateMachine state)
	{
		if (m_Chara != null)
		{
			if (m_Chara.IsAnimEnd() == true)
			{
				// The wait state starts only after the roar animation ends.
				state.RequestState("wait");
			}
		}
	}

	/// @brief Main終了.
	protected override void StateMain_End(sysStateMachine state)
	{

	}

	private void StateWait_Main( sysStateMachine state )
	{	
		// Any touch ends the wait.
		if (sysInputManager.IsTouch())
		{
			long tutorialId = GetTutorialId( appCharaParam.GetData( m_CharaId ) );
			// A zero id means there is no tutorial. A nonzero id runs only if its flag is not yet
			// set, and the flag is set once the tutorial ends, so each tutorial plays once.
			if ( 0 != tutorialId && appPlayerPrefs.IsTutorialFlag( tutorialId.ToString() ) == false )
			{
				m_TutorialId = tutorialId;
				state.RequestState("tutorial");
			}
			else
			{
				viewController.Pop();
			}
		}
	}

	private void StateTutorial_Begin( sysStateMachine state )
	{
		// The home main view is tried first, then the game main view; each is used only if its own
		// tutorial has ended. If neither qualifies, no tutorial is started here.
		appHomeMainView view = viewController.GetView<appHomeMainView>();
		if( view != null && view.IsEndTutorial() )
		{
			view.StartTutorial( m_TutorialId );
		}
		else
		{
			appGameMainView gameView = viewController.GetView<appGameMainView>();
			if( gameView != null && gameView.IsEndTutorial() )
			{
				gameView.StartTutorial( m_TutorialId );
			}
		}
	}

	private void StateTutorial_Main( sysStateMachine state )
	{
		switch( state.proc )
		{
		case 0:
			appGameTutorialView tutorialView = viewController.GetView< appGameTutorialView >();
			// Polls until no tutorial view exists, then pops, sets and saves the flag, and moves
			// proc to 100 so this branch runs only once.
			if( tutorialView == null )
			{
				viewController.Pop();
				appPlayerPrefs.SetTutorialFlag( m_TutorialId.ToString(), true );
				appPlayerPrefs.SaveTutorial();
				state.proc = 100;
			}
			break;
		}
	}

	public void SetCloseCallback(System.Action method)
	{
		// Takes effect only if set before closing begins.
		m_CloseCallback = method;
	}

	private long GetTutorialId( appCharaParam.Data data )
	{
		if( data == null )
			return 0;

		appAbility.Type[] ability = data.GetAbilitys();
		// A null or empty ability list means there is no tutorial.
		if(ability == null || ability.Length <= 0)
			return 0;

		foreach( appAbility.Type type in ability )
		{
			// The first leader ability found returns TUTORIAL_ID; characters without one return 0.
			if( appAbility.IsLeaderAbility( type ) )
				return TUTORIAL_ID;
		}
		return 0;
	}
}
