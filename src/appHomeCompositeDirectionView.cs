/*
 * Plays the material-merge and luck-max presentation as a view driven by a named state machine.
 * The base load state fetches the panel prefab and hides the home screen, and "charaLoad" spawns
 * the result character out of view. The open state then branches into one of two chains: the
 * composite chain (materials gather, result banner, touch) or the luck-max chain (banner, paper
 * storm, optional one-time tutorial). When the merge reached luck max, the composite chain hands
 * over to the luck-max chain. UIItem drives one material node's gather tween, and UILuckMax wraps
 * the banner and tutorial open/close controllers. SetMaterials has to be called before loading
 * finishes, because materials are read when the load state ends.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 合成・運極演出.
/// </summary>
public class appHomeCompositeDirectionView : sysViewBase
{
	/// <summary>
	/// Group numbers looked up in tween lists found under the panel. The gather group is played by
	/// each material node, result open/close by the "Result" node, and direction and tutorial
	/// open/close by the luck-max nodes.
	/// </summary>
	private const int TWEEN_GATHER			= 10;
	private const int TWEEN_RESULT_OPEN		= 20;
	private const int TWEEN_RESULT_CLOSE	= 47;
	private const int TWEEN_DIRECTION_OPEN	= 45;
	private const int TWEEN_DIRECTION_CLOSE = 01;
	private const int TWEEN_TUTORIAL_OPEN	= 46;
	private const int TWEEN_TUTORIAL_CLOSE	= 01;

	/// <summary>
	/// Holds the instantiated panel. Its RootObject is the search root for every node lookup below,
	/// and it is released in Release.
	/// </summary>
	private appUIButtonContainer m_BtnContainer;
	/// <summary>
	/// Open/close controller for the whole panel. It is opened only in compositeOpen and closed in
	/// the base close state for both types.
	/// </summary>
	private appUiOpenCloseController m_OpenClose;
	private long m_DataId;
	/// <summary>
	/// Picks the GreatSuccess label over the Success label under "Result".
	/// </summary>
	private bool m_IsGreatSuccess;
	/// <summary>
	/// Decides whether a touch on the composite result continues into the luck-max chain or ends
	/// the view.
	/// </summary>
	private bool m_IsBeLuckMax;
	private DirectionType m_Type;
	/// <summary>
	/// Controls the "Result" banner. Its open group plays in compositeWait and its close group in
	/// compositeClose.
	/// </summary>
	private appUiOpenCloseController m_ResultOpenClose;
	private UILuckMax m_LuckMax;
	/// <summary>
	/// Kept only so the close state can stop the effect created in luckMaxMain.
	/// </summary>
	private sysEffect m_PaperStorm;
	private appHomeChara m_Chara;
	/// <summary>
	/// Callback set through SetOnEnd and run at the start of OnTouchReturn.
	/// </summary>
	private System.Action m_OnEnd;
	/// <summary>
	/// 合成素材キャラの表示にとりまー合わせます
	/// 2014-12-12
	/// </summary>
	private Vector3 m_CharaScale = Vector3.one;
	/// <summary>
	/// Uniform character scale factor eased every frame. While m_ScaleUp is false the factor
	/// shrinks toward 0.9; while it is true it eases back toward 1.0.
	/// </summary>
	private float m_ScaleRate = 1.0f;
	private bool m_ScaleUp = true;

	/// <summary>
	/// Loaded by StateLoad_Begin under the view id. MODEL_PIVOT names the field object the spawned
	/// character is parented to.
	/// </summary>
	private readonly string PREFAB_PATH = "Prefabs/UI/Unit/Panel_CompositeDirection.prefab";
	private readonly string MODEL_PIVOT = "COMPOSITE_ROOT";
	/// <summary>
	/// 合成素材アイテム.
	/// </summary>
	private UIItem[] m_Items = new UIItem[0];
	/// <summary>
	/// 合成素材.
	/// </summary>
	private MaterialParam[] m_Materials = new MaterialParam[0];

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appHomeCompositeDirectionView(string id, long dataId, bool isGreatSuccess, bool isBeLuckMax)
		: base(id)
	{
		// Composite presentation. When isBeLuckMax is true, the result touch chains into the
		// luck-max banner instead of returning.
		m_DataId = dataId;
		m_IsGreatSuccess = isGreatSuccess;
		m_IsBeLuckMax = isBeLuckMax;
		m_Type = DirectionType.COMPOSITE;
	}

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appHomeCompositeDirectionView(string id, long dataId, DirectionType type)
		: base(id)
	{
		// Both flags are forced false. With COMPOSITE this hides the luck-max nodes and makes the
		// result touch return directly; for either type the Success label is chosen over
		// GreatSuccess.
		m_DataId = dataId;
		m_IsGreatSuccess = false;
		m_IsBeLuckMax = false;
		m_Type = type;
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public override void Initialize(sysViewController controller)
	{
		// Registers the extra states on top of the base load, open, main and close states. Each
		// has Begin, Main and End handlers, and the handlers below move between them with
		// RequestState.
		base.Initialize(controller);
		m_State.AddState("charaLoad", new sysStateMachine.StateMethod(StateCharaLoad_Begin), new sysStateMachine.StateMethod(StateCharaLoad_Main));

		m_State.AddState("compositeOpen", new sysStateMachine.StateMethod(StateCompositeOpen_Begin), new sysStateMachine.StateMethod(StateCompositeOpen_Main), new sysStateMachine.StateMethod(StateCompositeOpen_End));
		m_State.AddState("compositeMain", new sysStateMachine.StateMethod(StateCompositeMain_Begin), new sysStateMachine.StateMethod(StateCompositeMain_Main), new sysStateMachine.StateMethod(StateCompositeMain_End));
		m_State.AddState("compositeClose", new sysStateMachine.StateMethod(StateCompositeClose_Begin), new sysStateMachine.StateMethod(StateCompositeClose_Main), new sysStateMachine.StateMethod(StateCompositeClose_End));
		m_State.AddState("compositeWait", new sysStateMachine.StateMethod(StateCompositeWait_Begin), new sysStateMachine.StateMethod(StateCompositeWait_Main), new sysStateMachine.StateMethod(StateCompositeWait_End));

		m_State.AddState("luckMaxOpen", new sysStateMachine.StateMethod(StateLuckMaxOpen_Begin), new sysStateMachine.StateMethod(StateLuckMaxOpen_Main), new sysStateMachine.StateMethod(StateLuckMaxOpen_End));
		// 運極タップから文字が出終わるまで
		m_State.AddState("luckMaxAmong", new sysStateMachine.StateMethod(StateLuckMaxAmong_Begin), new sysStateMachine.StateMethod(StateLuckMaxAmong_Main), new sysStateMachine.StateMethod(StateLuckMaxAmong_End));
		m_State.AddState("luckMaxMain", new sysStateMachine.StateMethod(StateLuckMaxMain_Begin), new sysStateMachine.StateMethod(StateLuckMaxMain_Main), new sysStateMachine.StateMethod(StateLuckMaxMain_End));
		m_State.AddState("luckMaxClose", new sysStateMachine.StateMethod(StateLuckMaxClose_Begin), new sysStateMachine.StateMethod(StateLuckMaxClose_Main), new sysStateMachine.StateMethod(StateLuckMaxClose_End));
		m_State.AddState("luckMaxWait", new sysStateMachine.StateMethod(StateLuckMaxWait_Begin), new sysStateMachine.StateMethod(StateLuckMaxWait_Main), new sysStateMachine.StateMethod(StateLuckMaxWait_End));

		m_State.AddState("tutorialOpen", new sysStateMachine.StateMethod(StateTutorialOpen_Begin), new sysStateMachine.StateMethod(StateTutorialOpen_Main), new sysStateMachine.StateMethod(StateTutorialOpen_End));
		m_State.AddState("tutorialMain", new sysStateMachine.StateMethod(StateTutorialMain_Begin), new sysStateMachine.StateMethod(StateTutorialMain_Main), new sysStateMachine.StateMethod(StateTutorialMain_End));
		m_State.AddState("tutorialClose", new sysStateMachine.StateMethod(StateTutorialClose_Begin), new sysStateMachine.StateMethod(StateTutorialClose_Main), new sysStateMachine.StateMethod(StateTutorialClose_End));
		m_State.AddState("tutorialWait", new sysStateMachine.StateMethod(StateTutorialWait_Begin), new sysStateMachine.StateMethod(StateTutorialWait_Main), new sysStateMachine.StateMethod(StateTutorialWait_End));

		// The word atlas loaded here is unloaded under the same built name in Release, so both
		// names have to stay identical.
		string lang = "_ja";
		appUIAtlasContainer.instance.AtlasLoad("atlas_word" + lang, true);
	}

	/// <summary>
	/// ボタンセットアップ.
	/// </summary>
	private void SetupButton()
	{
		CompornentSetup(m_BtnContainer.RootObject);
		BindEvents();
	}

	/// <summary>
	/// コンポーネントセットアップ.
	/// </summary>
	private void CompornentSetup(GameObject root)
	{
		// キャラ/アイテム関連
		List<UIItem> itemlist = new List<UIItem>();
		// Collects nodes named Node01, Node02 and so on, stopping at the first missing number. For
		// example, Node01 and Node03 with no Node02 yields one item.
		int i = 1;
		GameObject node = NGUIUtil.FindChildAll(root, "Node" + i.ToString("00"), true);
		while (node != null)
		{
			itemlist.Add(new UIItem(node));
			node = NGUIUtil.FindChildAll(root, "Node" + (++i).ToString("00"), true);
		}
		m_Items = itemlist.ToArray();
		// Materials are matched to nodes by index. With five nodes and three materials, nodes 4
		// and 5 are deactivated, and materials beyond the node count are dropped.
		for (i = 0; m_Items != null && i < m_Items.Length; i++)
		{
			if (i < m_Materials.Length)
			{
				// CHARA shows the character icon and hides the item icon; ITEM does the reverse.
				switch (m_Materials[i].type)
				{
					case MaterialParam.Type.CHARA:
						m_Items[i].SetCharaId(m_Materials[i].id);
						break;
					case MaterialParam.Type.ITEM:
						m_Items[i].SetItemId(m_Materials[i].id);
						break;
				}
			}
			else
			{
				m_Items[i].Deactivate();
			}
		}

		// 運極Tween
		node = NGUIUtil.FindChildAll(root, "Str", true);
		if(node != null)
		{
			// Passing true includes inactive children, so rotation tweens on the still-hidden text
			// also get the callback that plays a sound effect when each finishes.
			TweenRotation[] tweens = node.GetComponentsInChildren<TweenRotation>(true);
			if(tweens is TweenRotation[])
			{
				foreach(TweenRotation tw in tweens)
				{
					System.Action oneceMethod = () => {
						appSoundManager.instance.PlaySE("sUnkyokuMoji", 1.0f);
					};
					// SetOnFinished replaces any finish callbacks already on the tween with this
					// one.
					tw.SetOnFinished(new EventDelegate.Callback(oneceMethod.Invoke));
				}
			}
		}
	}

	/// <summary>
	/// イベントにボタンをバインド.
	/// </summary>
	private void BindEvents()
	{
	}

	/// <summary>
	/// オブジェクトセットアップ.
	/// </summary>
	private void SetupObject()
	{
		// Result
		const bool unlitbool = true;
		// When both nodes exist, exactly one of the Success and GreatSuccess labels is active,
		// chosen by m_IsGreatSuccess.
		GameObject result = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Result", true);
		if (result != null)
		{
			GameObject obj = NGUIUtil.FindChildAll(result, "Success", true);
			if (obj != null)
			{
				obj.SetActive(!m_IsGreatSuccess);
			}

			obj = NGUIUtil.FindChildAll(result, "GreatSuccess", true);
			if (obj != null)
			{
				obj.SetActive(m_IsGreatSuccess == unlitbool);
			}
		}

		// ディレクション
		m_ResultOpenClose = new appUiOpenCloseController();
		if (m_ResultOpenClose != null)
		{
			// The result controller works on the same Result node. Its open group is reset and
			// frozen so the banner holds its first frame until compositeWait opens it.
			m_ResultOpenClose.Initialize(NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Result", true), true);

			NGUITweenList.Group group = m_ResultOpenClose.TweenList.GetGroup(TWEEN_RESULT_OPEN);
			if (group != null && group.tweens != null)
			{
				foreach (UITweener tweener in group.tweens)
				{
					// ResetToBeginning rewinds the tween, Sample(0) writes the first-frame values
					// at once, and disabling keeps it from advancing. The panel and luck-max
					// groups are prepared with the same three steps.
					tweener.ResetToBeginning();
					tweener.Sample(0f, false);
					tweener.enabled = false;
				}
			}
		}

		// Built for both types. Construction binds and resets the banner and tutorial controllers.
		m_LuckMax = new UILuckMax(m_BtnContainer.RootObject);

		switch (m_Type)
		{
			case DirectionType.COMPOSITE:
				// 運極じゃない場合はチュートリアル含めて事前に隠しておく
				if (!m_IsBeLuckMax)
				{
					GameObject node = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "AchieveLuckMaster", true);
					if (node != null)
					{
						node.SetActive(false);
					}
					node = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "LuckTutorial", true);
					if (node != null)
					{
						node.SetActive(false);
					}
				}
				else
				{
					NGUITweenList.Group group = m_OpenClose.TweenList.GetGroup(TWEEN_DIRECTION_OPEN);
				}
				break;
			case DirectionType.LUCK_MAX:
				// The luck-max-only presentation hides the material icons. Update also skips item
				// and scale updates for this type.
				GameObject obj = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Icons", true);
				if (obj != null)
				{
					obj.SetActive(false);
				}
				break;
		}
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public override void Update()
	{
		base.Update();

		// Only the composite type advances the material items and the character scale pulse. The
		// luck-max type relies on its state handlers alone.
		if(m_Type == DirectionType.COMPOSITE)
		{
			for(int i = 0; m_Items != null && i < m_Items.Length; i++)
			{
				m_Items[i].Update();
			}

			UpdateCharaScale();
		}
	}

	/// <summary>
	/// 縮小しすぎたキャラのスケールを直す.
	/// 2014-12-12
	/// </summary>
	private void UpdateCharaScale()
	{
		// Worked example starting at 1.0 with m_ScaleUp false: the rate goes to 0.95 (still above
		// 0.93), then to 0.925, which flips m_ScaleUp. It then rises to 0.9475, then 0.963, and
		// keeps moving toward 1.0, giving a short shrink-and-recover pulse.
		if (m_ScaleUp)
		{
			m_ScaleRate = Mathf.Lerp(m_ScaleRate, 1.0f, 0.3f);
		}
		else
		{
			m_ScaleRate = Mathf.Lerp(m_ScaleRate, 0.9f, 0.5f);
		}
		// Lerp from zero to one by the rate yields (rate, rate, rate), so the rate itself is the
		// uniform scale.
		m_CharaScale = Vector3.Lerp(Vector3.zero, Vector3.one, m_ScaleRate);
		if (!m_ScaleUp && m_CharaScale.x <= 0.93f)
		{
			m_ScaleUp = true;
		}

		if (m_Chara != null)
		{
			// The scale is written every frame while the composite type updates. Outside a pulse
			// the value is 1.0 or easing toward it.
			m_Chara.SetScl(m_CharaScale);
		}
	}

	// 合成が完了した時点で小さくなるように呼ばせる
	private void CharaSmallScale()
	{
		// Called from each material's gather-finish delegate, so every material that finishes
		// restarts the shrink from the current rate.
		m_ScaleUp = false;
	}

	/// <summary>
	/// 解放.
	/// </summary>
	public override void Release()
	{
		// Releases the panel container and destroys the spawned character immediately. It then
		// shows the home characters hidden in StateLoad_Begin again and sets them to the NUT
		// animation.
		if (m_BtnContainer != null)
		{
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}

		// キャラ
		if(m_Chara != null)
		{
			m_Chara.Release();
			Object.DestroyImmediate(m_Chara.gameObject);
			m_Chara = null;
		}

		// ホームキャラ戻す
		if(appHomeCharaManager.HasInstance)
		{
			appHomeChara[] homechara = appHomeCharaManager.instance.GetList().ToArray();
			foreach(appHomeChara go in homechara)
			{
				go.SetDisp(true);
				go.PlayAnim(appCharaAnim.NUT);
			}
		}

		string lang = "_ja";
		appUIAtlasContainer.instance.Unload("atlas_word" + lang);

		base.Release();
	}

	/// <summary>
	/// Boot処理開始.
	/// </summary>
	protected override void StateLoad_Begin(sysStateMachine state)
	{
		// Queues the panel prefab under the view id, and StateLoad_End fetches it back with the
		// same key. The background and common menu hidden next are restored in the close state,
		// and the home characters in Release.
		m_Requests.Add(GetId(), appAsset.loader.LoadBuiltin(true, PREFAB_PATH, null));

		appHomeMainView homemain = appHomeMainView.GetHomeMainView();
		if(homemain != null)
		{
			homemain.SetBackgroundActive(false);
		}

		appCommonMenuView common = appCommonMenuView.GetCommonMenuView();
		if (common != null)
		{
			common.CloseUI();
		}

		// ホームキャラ下げる
		if(appHomeCharaManager.HasInstance)
		{
			appHomeChara[] homechara = appHomeCharaManager.instance.GetList().ToArray();
			foreach(appHomeChara go in homechara)
			{
				go.SetDisp(false);
			}
		}
	}

	/// <summary>
	/// Boot処理中.
	/// </summary>
	protected override void StateLoad_Main(sysStateMachine state)
	{
		// Moves to charaLoad once every queued request is loaded. The panel itself is set up in
		// StateLoad_End, when this state is left.
		if (m_Requests.IsLoaded())
		{
			state.RequestState("charaLoad");
		}
	}

	/// <summary>
	/// Boot処理終了.
	/// </summary>
	protected override void StateLoad_End(sysStateMachine state)
	{
		sysAssetLoader.RequestInfo info = m_Requests.Get(GetId());
		if (info != null)
		{
			m_BtnContainer = appUIUtil.SetupButtonContainer(info, GetId());

			m_OpenClose = new appUiOpenCloseController();
			m_OpenClose.Initialize(m_BtnContainer.RootObject);

			// Group 0 of the panel's tween list is frozen at its first frame, so the panel keeps
			// its starting pose until compositeOpen calls Open.
			NGUITweenList.Group parentGroup = m_OpenClose.TweenList.GetGroup(0);
			if (parentGroup != null && parentGroup.tweens != null)
			{
				foreach (UITweener tweener in parentGroup.tweens)
				{
					tweener.ResetToBeginning();
					tweener.Sample(0f, false);
					tweener.enabled = false;
				}
			}
		}

		SetupButton();
		SetupObject();
	}

	private void StateCharaLoad_Begin(sysStateMachine state)
	{
		appNetworkElement.DataChara chara;
		// A missing character record for m_DataId pops the view before anything is spawned.
		if (!appPlayerPrefs.TryGetCharaData(m_DataId, out chara))
		{
			viewController.Pop();
			return;
		}

		GameObject obj = appHomeCharaManager.instance.valueList.GetFieldGameObject(MODEL_PIVOT);

		// Created from the record's level and char_id. A null result also pops the view.
		m_Chara = appHomeCharaManager.instance.Create((int)chara.level, chara.char_id.ToString(), this);
		if (m_Chara == null)
		{
			viewController.Pop();
			return;
		}
		// 見えないところで出しておく
		m_Chara.gameObject.transform.parent = obj.transform;
		m_Chara.SetDisp(false);
		// compositeMain later moves the character up and shows it. The luck-max chain leaves it
		// here hidden and only reads its position for the light effect.
		m_Chara.gameObject.transform.localPosition = Vector3.down * 1000;
	}

	private void StateCharaLoad_Main(sysStateMachine state)
	{
		// Goes to idle once the spawned model reports valid. If charaLoad popped the view, m_Chara
		// is null and this state does not advance.
		if (m_Chara != null && m_Chara.isValid)
		{
			state.RequestState("idle");
		}
	}

	/// <summary>
	/// Open処理開始.
	/// </summary>
	protected override void StateOpen_Begin(sysStateMachine state)
	{
		// COMPOSITE goes to compositeOpen; any other type goes to luckMaxOpen.
		string next = m_Type == DirectionType.COMPOSITE ? "compositeOpen" : "luckMaxOpen";
		state.RequestState(next);
	}

	/// <summary>
	/// Open処理完了.
	/// </summary>
	protected override void StateOpen_Main(sysStateMachine state)
	{
	}

	/// <summary>
	/// Open処理終了.
	/// </summary>
	protected override void StateOpen_End(sysStateMachine state)
	{
	}

	/// <summary>
	/// Idle処理開始.
	/// </summary>
	protected override void StateMain_Begin(sysStateMachine state)
	{
	}

	/// <summary>
	/// Idle処理中.
	/// </summary>
	protected override void StateMain_Main(sysStateMachine state)
	{
	}

	/// <summary>
	/// Idle処理終了.
	/// </summary>
	protected override void StateMain_End(sysStateMachine state)
	{
	}

	/// <summary>
	/// Close処理開始.
	/// </summary>
	protected override void StateClose_Begin(sysStateMachine state)
	{
		// Closes the panel, restores the home background and common menu hidden at load, and stops
		// the paper storm if the luck-max chain created one.
		m_OpenClose.Close();

		appHomeMainView homemain = appHomeMainView.GetHomeMainView();
		if(homemain != null)
		{
			homemain.SetBackgroundActive(true);
		}

		appCommonMenuView common = appCommonMenuView.GetCommonMenuView();
		if (common != null)
		{
			common.OpenUI();
		}

		if(m_PaperStorm != null)
		{
			m_PaperStorm.Stop();
		}
	}

	/// <summary>
	/// Close処理中.
	/// </summary>
	protected override void StateClose_Main(sysStateMachine state)
	{
		// Goes to idle only after the panel is closed. When a home main view exists, its back
		// layer must also report opened; without one, the panel closing is enough.
		if (m_OpenClose.IsClosed)
		{
			appHomeMainView homemain = appHomeMainView.GetHomeMainView();
			if (homemain != null)
			{
				if(homemain.isBackOpened)
				{
					state.RequestState("idle");
				}
			}
			else
			{
				state.RequestState("idle");
			}
		}
	}

	/// <summary>
	/// Close処理終了.
	/// </summary>
	protected override void StateClose_End(sysStateMachine state)
	{
		m_CloseEnd = true;
	}

	/// <summary>
	/// 合成演出オープン処理開始.
	/// </summary>
	private void StateCompositeOpen_Begin(sysStateMachine state)
	{
		// Opens the whole panel, and compositeOpen's Main waits for it to finish before the
		// materials start.
		m_OpenClose.Open();
	}

	/// <summary>
	/// 合成演出オープン処理中.
	/// </summary>
	private void StateCompositeOpen_Main(sysStateMachine state)
	{
		if (m_OpenClose.IsOpened)
		{
			state.RequestState("compositeMain");
		}
	}

	/// <summary>
	/// 合成演出オープン処理終了.
	/// </summary>
	private void StateCompositeOpen_End(sysStateMachine state)
	{
		// m_OpenEnd is set when leaving either opening state, compositeOpen or luckMaxOpen.
		m_OpenEnd = true;
	}

	/// <summary>
	/// 合成演出メイン処理開始.
	/// </summary>
	private void StateCompositeMain_Begin(sysStateMachine state)
	{
		if (m_Items == null)
		{
			viewController.Pop();
			return;
		}

		if (m_Chara != null)
		{
			float bodyradius = m_Chara.GetBodyRadius();
			// The character is lowered from the pivot by its body radius, shown, and put into NUT
			// before the materials gather.
			m_Chara.gameObject.transform.localPosition = Vector3.down * bodyradius;
			m_Chara.SetDisp(true);
			m_Chara.PlayAnim(appCharaAnim.NUT);
		}

		// Every item is started and given the delegate, deactivated ones included. The delegate
		// spawns the light effect at the character, starts the shrink pulse and plays the merge
		// sound.
		foreach (UIItem item in m_Items)
		{
			item.Start();
			item.SetTweenFinishDelegate(new EventDelegate(delegate()
			{
				appUiEffectFactory.Create("UI_compound_light", m_Chara.transform.position);
				// キャラを縮小する.
				CharaSmallScale();
				appSoundManager.instance.PlaySE("strgthTogether");
			}));
		}

		appSoundManager.instance.PlaySE("strgthMaterial");
	}

	/// <summary>
	/// 合成演出メイン処理.
	/// </summary>
	private void StateCompositeMain_Main(sysStateMachine state)
	{
		const bool enableFlag = true;
		// isEnd starts true and only active items can clear it. Each item deactivates itself when
		// its gather ends, so this waits until no active item is unfinished. With no active items
		// at all it advances on the first frame.
		bool isEnd = true;
		for (int i = 0; m_Items != null && i < m_Items.Length; i++)
		{
			if (m_Items[i].IsActive)
			{
				isEnd &= m_Items[i].IsEnd == enableFlag;
			}
		}
		if (isEnd)
		{
			state.RequestState("compositeWait");
		}
	}

	/// <summary>
	/// 合成演出メイン処理終了.
	/// </summary>
	private void StateCompositeMain_End(sysStateMachine state)
	{

	}

	/// <summary>
	/// 合成演出クローズ処理開始.
	/// </summary>
	private void StateCompositeClose_Begin(sysStateMachine state)
	{
		// Closes the result banner with its close group. Once it is closed, the chain goes on to
		// luckMaxOpen instead of returning.
		m_ResultOpenClose.Close(TWEEN_RESULT_CLOSE);
	}

	/// <summary>
	/// 合成演出クローズ処理中.
	/// </summary>
	private void StateCompositeClose_Main(sysStateMachine state)
	{
		if (m_ResultOpenClose.IsClosed)
		{
			state.RequestState("luckMaxOpen");
		}
	}

	/// <summary>
	/// 合成演出クローズ処理中.
	/// </summary>
	private void StateCompositeClose_End(sysStateMachine state)
	{

	}

	/// <summary>
	/// 合成演出終了待ち状態入り.
	/// </summary>
	private void StateCompositeWait_Begin(sysStateMachine state)
	{
		if (m_Chara != null)
		{
			// Starts ROAR and plays the result banner's open group together.
			m_Chara.PlayAnim(appCharaAnim.ROAR);
		}

		if(m_ResultOpenClose != null)
		{
			m_ResultOpenClose.Open(TWEEN_RESULT_OPEN);
		}
	}

	/// <summary>
	/// 合成演出終了待ち状態中.
	/// </summary>
	private void StateCompositeWait_Main(sysStateMachine state)
	{
		// Touches are ignored until the ROAR animation ends.
		if (m_Chara != null && !m_Chara.IsAnimEnd())
		{
			return;
		}

		if (sysInputManager.IsTouch())
		{
			// With luck max reached, the touch goes to compositeClose and from there to the
			// luck-max banner. Otherwise it ends the view through OnTouchReturn.
			if (m_IsBeLuckMax)
			{
				// 強制的に閉じる
				state.RequestState("compositeClose");
			}
			else
			{
				OnTouchReturn(null);
			}
		}
	}

	/// <summary>
	/// 合成演出終了待ち状態出る.
	/// </summary>
	private void StateCompositeWait_End(sysStateMachine state)
	{
	}

	/// <summary>
	/// 運極演出開く.
	/// </summary>
	private void StateLuckMaxOpen_Begin(sysStateMachine state)
	{
		// Opens the luck-max banner's open group and plays its sound.
		m_LuckMax.DirectionOpen();
		appSoundManager.instance.PlaySE("sUnkyoku", 1.0f);
	}

	/// <summary>
	/// 運極演出開く.
	/// </summary>
	private void StateLuckMaxOpen_Main(sysStateMachine state)
	{
		// 0.9時点で文字が出てるよ
		if (m_LuckMax.isDirectionOpened && state.GetTime() > 0.9f)
		{
			// Advances only when the banner reports opened and more than 0.9 s have passed in this
			// state, spawning the light effect at the character's position.
			appUiEffectFactory.Create("UI_compound_light", m_Chara.transform.position);
			state.RequestState("luckMaxAmong");
		}
	}

	/// <summary>
	/// 運極演出開く.
	/// </summary>
	private void StateLuckMaxOpen_End(sysStateMachine state)
	{
		m_OpenEnd = true;
	}

	/// <summary>
	/// Holds no setup. Its Main only waits out the fixed interval between the banner text and the
	/// celebration.
	/// </summary>
	private void StateLuckMaxAmong_Begin(sysStateMachine state)
	{
		
	}

	private void StateLuckMaxAmong_Main(sysStateMachine state)
	{
		// 1.8秒がMainまで
		if(state.GetTime() > 1.8f)
		{
			state.RequestState("luckMaxMain");
		}
	}

	private void StateLuckMaxAmong_End(sysStateMachine state)
	{
		
	}

	/// <summary>
	/// 運極演出メイン.
	/// </summary>
	private void StateLuckMaxMain_Begin(sysStateMachine state)
	{
		if (m_Chara != null)
		{
			m_Chara.PlayAnim(appCharaAnim.ROAR);
		}

		// Created at (0, 0, -10), turned 180 degrees about the y axis, and kept in m_PaperStorm so
		// the close state can stop it.
		sysEffect paperstorm = appUiEffectFactory.Create("UI_paperstorm", Vector3.back * 10);
		if (paperstorm != null)
		{
			paperstorm.SetRot(Vector3.up*180);
		}
		m_PaperStorm = paperstorm;
		appSoundManager.instance.PlaySE("sUnkyokuJingle");
	}

	/// <summary>
	/// 運極演出メイン.
	/// </summary>
	private void StateLuckMaxMain_Main(sysStateMachine state)
	{
		// After 1 s of the celebration, luckMaxWait starts accepting touches.
		if (state.GetTime() > 1.0f)
		{
			state.RequestState("luckMaxWait");
		}
	}

	/// <summary>
	/// 運極演出メイン.
	/// </summary>
	private void StateLuckMaxMain_End(sysStateMachine state)
	{

	}

	/// <summary>
	/// 運極演出閉じる.
	/// </summary>
	private void StateLuckMaxClose_Begin(sysStateMachine state)
	{
	}

	/// <summary>
	/// 運極演出閉じる中.
	/// </summary>
	private void StateLuckMaxClose_Main(sysStateMachine state)
	{
	}

	/// <summary>
	/// 運極演出閉じる中.
	/// </summary>
	private void StateLuckMaxClose_End(sysStateMachine state)
	{
	}

	/// <summary>
	/// 運極演出終了待ち.
	/// </summary>
	private void StateLuckMaxWait_Begin(sysStateMachine state)
	{
	}

	/// <summary>
	/// 運極演出終了待ち.
	/// </summary>
	private void StateLuckMaxWait_Main(sysStateMachine state)
	{
		if (sysInputManager.IsTouch())
		{
			// The tutorial appears only while the saved isLuckMaxDisplayed flag is false.
			// tutorialWait sets and saves the flag, so later luck-max results return on the first
			// touch.
			if (!appPlayerPrefs.isLuckMaxDisplayed)
			{
				state.RequestState("tutorialOpen");
			}
			else
			{
				OnTouchReturn(null);
			}
		}
	}

	/// <summary>
	/// 運極演出終了待ち.
	/// </summary>
	private void StateLuckMaxWait_End(sysStateMachine state)
	{
	}

	/// <summary>
	/// 運極チュートリアル開いてます.
	/// </summary>
	private void StateTutorialOpen_Begin(sysStateMachine state)
	{
		m_LuckMax.TutorialOpen();
		appSoundManager.instance.PlaySE("btnNext");
	}

	/// <summary>
	/// 運極チュートリアル開いてます.
	/// </summary>
	private void StateTutorialOpen_Main(sysStateMachine state)
	{
		// tutorialMain begins only once the tutorial panel reports opened; a null controller
		// counts as opened.
		if (m_LuckMax.isTutorialOpened)
		{
			state.RequestState("tutorialMain");
		}
	}

	/// <summary>
	/// 運極チュートリアル開いてます.
	/// </summary>
	private void StateTutorialOpen_End(sysStateMachine state)
	{
	}

	/// <summary>
	/// 運極チュートリアルメイン.
	/// </summary>
	private void StateTutorialMain_Begin(sysStateMachine state)
	{
	}

	/// <summary>
	/// 運極チュートリアルメイン.
	/// </summary>
	private void StateTutorialMain_Main(sysStateMachine state)
	{
		// Waits a fixed 1 s after the tutorial opens before touches are accepted.
		if (state.time > 1.0f)
		{
			state.RequestState("tutorialWait");
		}
	}

	/// <summary>
	/// 運極チュートリアルメイン.
	/// </summary>
	private void StateTutorialMain_End(sysStateMachine state)
	{
	}

	/// <summary>
	/// 運極チュートリアル閉じる.
	/// </summary>
	private void StateTutorialClose_Begin(sysStateMachine state)
	{
	}

	/// <summary>
	/// 運極チュートリアル閉じる.
	/// </summary>
	private void StateTutorialClose_Main(sysStateMachine state)
	{
	}

	/// <summary>
	/// 運極チュートリアル閉じる.
	/// </summary>
	private void StateTutorialClose_End(sysStateMachine state)
	{
	}

	/// <summary>
	/// 運極チュートリアル終了待ち.
	/// </summary>
	private void StateTutorialWait_Begin(sysStateMachine state)
	{
		// The flag is saved as soon as the wait state begins, before the closing touch arrives.
		appPlayerPrefs.isLuckMaxDisplayed = true;
		appPlayerPrefs.SaveOption();
	}

	/// <summary>
	/// 運極チュートリアル終了待ち.
	/// </summary>
	private void StateTutorialWait_Main(sysStateMachine state)
	{
		if (sysInputManager.IsTouch())
		{
			OnTouchReturn(null);
		}
	}

	/// <summary>
	/// 運極チュートリアル終了待ち.
	/// </summary>
	private void StateTutorialWait_End(sysStateMachine state)
	{
	}

	/// <summary>
	/// 戻るボタン押した時の処理.
	/// </summary>
	protected override bool OnTouchReturn(sysEventController.Message msg)
	{
		// Runs the end callback first, then the back sound, then the base return handling, whose
		// result is returned. Every touch-driven exit above calls this with a null message.
		if(m_OnEnd != null)
		{
			m_OnEnd();
		}

		appSoundManager.instance.PlaySE("btnBack");

		return base.OnTouchReturn(msg);
	}

	/// <summary>
	/// 素材データをセットします.
	/// </summary>
	public void SetMaterials(MaterialParam[] mats)
	{
		// The array is stored, not copied. It is read once when the load state ends, so later
		// changes to it do not reach the icons.
		m_Materials = mats;
	}

	/// <summary>
	/// コールバックを設定します.
	/// </summary>
	public void SetOnEnd(System.Action method)
	{
		m_OnEnd = method;
	}

	/// <summary>
	/// 合成素材アイテム
	/// </summary>
	class UIItem
	{
		private GameObject m_Root;
		private appUICharaDataIcon m_CharIcon;
		private appUIItemIcon m_ItemIcon;
		/// <summary>
		/// m_IsStart is set by Start and m_IsEnd by OnTweenEnd; m_CachGroup caches the gather
		/// group.
		/// </summary>
		private bool m_IsStart;
		private bool m_IsEnd;
		private NGUITweenList m_Tweens;
		private NGUITweenList.Group m_CachGroup;
		// ===========================================================
		// Constructors
		// ===========================================================
		public UIItem(GameObject root)
		{
			m_Root = root;
			// Each material node holds a character icon under "Chara" and an item icon under
			// "Item". SetCharaId and SetItemId show one and deactivate the other.
			m_CharIcon = new appUICharaDataIcon(NGUIUtil.FindChildAll(root, "Chara", true), appUICharaDataIcon.IconType.LIST);
			if (m_CharIcon != null)
			{
				var charaIcon = m_CharIcon.charaIcon;
				if (charaIcon != null)
				{
					charaIcon.SetIconObjects("Chara", "BG", "Attribute", "Weapon", "LightBG", "Frame", "FrameRainbow", string.Empty);
				}
			}
			m_ItemIcon = new appUIItemIcon(NGUIUtil.FindChildAll(root, "Item", true));
			if (m_ItemIcon != null)
			{
				m_ItemIcon.SetMainSprite("Sprite");
			}

			m_Tweens = new NGUITweenList();
			// The node's tween list supplies the gather group that Start plays and Update polls.
			m_Tweens.Initialize(root, true);
			if (m_Tweens != null)
			{
				m_CachGroup = m_Tweens.GetGroup(TWEEN_GATHER);
			}
		}

		/// <summary>
		/// Reports the node's own active flag, or false when there is no root. Deactivate and
		/// OnTweenEnd clear it.
		/// </summary>
		public bool IsActive { get { return m_Root != null ? m_Root.activeSelf : false; } }
		public bool IsStart { get { return m_IsStart; } }
		public bool IsEnd { get { return m_IsEnd; } }

		public void SetTweenFinishDelegate(EventDelegate eventDelegate)
		{
			if (m_Tweens != null && eventDelegate != null)
			{
				// Only the gather group's first tween gets the delegate, so the delegate follows
				// that tween's finish rather than the whole group's.
				m_CachGroup.tweens[0].AddOnFinished(eventDelegate);
			}
		}

		public void Update()
		{
			if (m_CharIcon != null)
			{
				m_CharIcon.Update();
			}

			// After Start, the item ends once the gather group reports disabled. Later frames call
			// OnTweenEnd again, which only repeats the deactivate and the flag set.
			if (m_IsStart)
			{
				if (m_CachGroup != null && m_CachGroup.IsDisable())
				{
					OnTweenEnd();
				}
			}
		}

		public void Deactivate()
		{
			if (m_Root != null)
			{
				m_Root.SetActive(false);
			}
		}

		public void SetCharaId(int id)
		{
			if (m_CharIcon != null)
			{
				m_CharIcon.SetCharaParamId(id, true);
			}
			if (m_ItemIcon != null)
			{
				m_ItemIcon.Deactivate();
			}
		}

		public void SetItemId(int id)
		{
			if (m_ItemIcon != null)
			{
				m_ItemIcon.SetId(id);
			}
			if (m_CharIcon != null)
			{
				m_CharIcon.Deactivate();
			}
		}

		public void Start()
		{
			if (m_CachGroup != null)
			{
				m_CachGroup.Play(true);
			}
			m_IsStart = true;
		}

		private void OnTweenEnd()
		{
			// Hiding the node also drops it from the active-item check in StateCompositeMain_Main.
			Deactivate();
			m_IsEnd = true;
		}
	}

	/// <summary>
	/// 運極画面.
	/// </summary>
	class UILuckMax
	{
		/// <summary>
		/// Controllers for the AchieveLuckMaster banner and the LuckTutorial panel, both
		/// initialized with the second argument true. Their open groups are reset in Initialize.
		/// </summary>
		public appUiOpenCloseController m_DirectionOpenClose;
		public appUiOpenCloseController m_TutorialOpenClose;
		// ===========================================================
		// Constructors
		// ===========================================================
		public UILuckMax(GameObject root)
		{
			m_DirectionOpenClose = new appUiOpenCloseController();
			m_TutorialOpenClose = new appUiOpenCloseController();
			if(m_DirectionOpenClose != null)
			{
				m_DirectionOpenClose.Initialize(NGUIUtil.FindChildAll(root, "AchieveLuckMaster", true), true);
			}
			if(m_TutorialOpenClose != null)
			{
				m_TutorialOpenClose.Initialize(NGUIUtil.FindChildAll(root, "LuckTutorial", true), true);
			}

			Initialize();
		}

		/// <summary>
		/// Each property reports true when its controller is null, so a state waiting on it does
		/// not stall.
		/// </summary>
		public bool isDirectionOpened { get {return m_DirectionOpenClose != null ? m_DirectionOpenClose.IsOpened : true;} }
		public bool isDirectionClosed { get {return m_DirectionOpenClose != null ? m_DirectionOpenClose.IsClosed : true;} }
		public bool isTutorialOpened { get {return m_TutorialOpenClose != null ? m_TutorialOpenClose.IsOpened : true;} }
		public bool isTutorialClosed { get {return m_TutorialOpenClose != null ? m_TutorialOpenClose.IsClosed : true;} }

		public void Initialize()
		{
			if(m_DirectionOpenClose != null)
			{
				// Both open groups are frozen at their first frame, so neither panel shows before
				// DirectionOpen or TutorialOpen plays it.
				NGUITweenList.Group parentGroup = m_DirectionOpenClose.TweenList.GetGroup(TWEEN_DIRECTION_OPEN);
				if (parentGroup != null && parentGroup.tweens != null)
				{
					foreach (UITweener tweener in parentGroup.tweens)
					{
						tweener.ResetToBeginning();
						tweener.Sample(0f, false);
						tweener.enabled = false;
					}
				}
			}

			if(m_TutorialOpenClose != null)
			{
				NGUITweenList.Group parentGroup = m_TutorialOpenClose.TweenList.GetGroup(TWEEN_TUTORIAL_OPEN);
				if (parentGroup != null && parentGroup.tweens != null)
				{
					foreach (UITweener tweener in parentGroup.tweens)
					{
						tweener.ResetToBeginning();
						tweener.Sample(0f, false);
						tweener.enabled = false;
					}
				}
			}
		}

		public void DirectionOpen()
		{
			if(m_DirectionOpenClose != null)
			{
				m_DirectionOpenClose.Open(TWEEN_DIRECTION_OPEN);
			}
		}

		public void DirectionClose()
		{
			if(m_DirectionOpenClose != null)
			{
				m_DirectionOpenClose.Close(TWEEN_DIRECTION_CLOSE);
			}
		}

		public void TutorialOpen()
		{
			if(m_TutorialOpenClose != null)
			{
				m_TutorialOpenClose.Open(TWEEN_TUTORIAL_OPEN);
			}
		}

		public void TutorialClose()
		{
			if(m_TutorialOpenClose != null)
			{
				m_TutorialOpenClose.Close(TWEEN_TUTORIAL_CLOSE);
			}
		}
	}

	// 演出の種類
	public enum DirectionType
	{
		COMPOSITE,		// 合成演出
		LUCK_MAX,		// 運極演出?
	}

	/// <summary>
	/// One merge material: id goes to SetCharaId when type is CHARA and to SetItemId when type is
	/// ITEM.
	/// </summary>
	public class MaterialParam
	{
		public enum Type
		{
			CHARA,
			ITEM,
		}
		public int id;
		public Type type;
	}
}
