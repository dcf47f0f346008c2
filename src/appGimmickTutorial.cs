/*
 * Tutorial gimmick that shows a set of tutorial pages in single play on a quest not yet cleared,
 * once the local player's rightmost element has moved past it. InitializeParam builds the pages
 * from the object's work values (sprite names) and its message strings, and SetupParam loads the
 * atlas those sprites come from. UpdateAi checks these conditions on each update, calls
 * PushTutorialView, and after a short delay marks itself cleared. IsExecultion reports true once
 * the view is pushed or the quest already counts as cleared.
 */
using UnityEngine;
using System;

/// <summary>
/// チュートリアルギミック.
/// </summary>
[AddComponentMenu("Scripts/Objects/Gimmick/appGimmickTutorial")]
public class appGimmickTutorial : appGimmick
{
	/// <summary>
	/// Param.
	/// </summary>
	private struct Param
	{
		/// <summary>
		/// Sprite name looked up in the atlas, while title and text stay null when the object has
		/// no message array.
		/// </summary>
		public string sprite;
		public string title;
		public string text;
	};

	/// <summary>
	/// ソロフラグ.
	/// </summary>
	private bool m_SingleFlag = false;

	/// <summary>
	/// クリアフラグ.
	/// </summary>
	private bool m_ClearFlag = false;

	/// <summary>
	/// 実行フラグ.
	/// </summary>
	private bool m_ExecutionFlag = false;
	
	/// <summary>
	/// 実行までの時間を計測.
	/// </summary>
	private float m_ExecuteTime = 0.0f;
	
	/// <summary>
	/// アトラス.
	/// </summary>
	private UIAtlas m_Atlas;
	
	/// <summary>
	/// チュートリアルパラメータ.
	/// </summary>
	private Param[] m_Params;

	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void Awake()
	{
		// 親
		base.Awake();
	}

	/// <summary>
	/// マルチ用初期化.
	/// </summary>
	public override void InitializeMulti()
	{
		// 存在しない
	}

	/// <summary>
	/// 解放.
	/// </summary>
	public override void Release()
	{
		// The references are dropped before the base release runs.
		m_Params = null;
		m_Atlas = null;
		base.Release();
	}

	/// <summary>
	/// パラメータの初期化.
	/// </summary>
	public override void InitializeParam()
	{
		// 親.
		base.InitializeParam();

		// ソロフラグかどうか.
		m_SingleFlag = !appCommon.instance.battleInfo.isMultiPlay;

		// クリア済みかどうか.
		if(appCommon.instance.battleInfo.questData != null){
			// Quest ids are compared as long values.
			m_ClearFlag = appEventParam.IsQuestClear(appCommon.instance.battleInfo.questData.GetIdToLong());
		}

		// ワーク.
		appObjectData.Work work = m_Element.data.GetWork();
		if(work != null){
			appMessageParam.MessageArray msgs = m_Element.data.GetMessageArray();

			// パラメータ数.
			int work_count = work.GetValueCount();
			// With zero work values m_Params stays null, and then UpdateAi never shows the
			// tutorial.
			if(work_count > 0){
				// コピー.
				m_Params = new Param[work_count];
				// Pages are numbered from 1 in the data, so index 0 reads value1, title1 and
				// text1, index 1 reads value2, and so on.
				for(int i = 0; i < work_count; ++i){
					// スプライト情報取得.
					m_Params[i].sprite = work.GetValue("value" + (i + 1));

					// テキストパラメータ.
					if(msgs != null){
						m_Params[i].title = msgs.GetString("base", "title" + (i + 1));
						m_Params[i].text  = msgs.GetString("base", "text" + (i + 1));
					}
				}
			}
		}

		// ハードチュートリアルステージの場合はクリア済みにしておく.
		if(appCommon.instance.battleInfo.questData != null){
			appStageParam.Data data = appCommon.instance.battleInfo.questData.GetData();
			// Hard-category stages are treated as already cleared, which also stops UpdateAi.
			if(data != null && data.GetCategory() == appCommonParam.StageCategory.HARD){
				m_ClearFlag = true;
			}
		}
	}

	public override void SetupParam()
	{
		base.SetupParam();

		if(m_LoadRequest != null){
			// アトラス設定.
			appObjectData.AssetBase asset = m_Element.data.GetAsset();
			if(asset != null){
				// The atlas prefab name comes from the object name by swapping the prefix text, so
				// gm_tutorial becomes atlas_tutorial.
				string path = asset.GetObjectName().Replace("gm_", "atlas_");

				// ロード.
				GameObject obj = m_LoadRequest.LoadObject<GameObject>(path + ".prefab");
				// If the atlas prefab fails to load, m_Atlas stays null and UpdateAi never shows
				// the tutorial.
				if(obj != null){
					m_Atlas = obj.GetComponent<UIAtlas>();
				}
			}
		}
	}

	/// <summary>
	/// 初期ヒット設定.
	/// </summary>
	protected override void SetupHit()
	{
		// 親
		base.SetupHit();

		// 無敵
		SetDamageHitEnable(false);
	}

	/// <summary>
	/// 初期アクション設定.
	/// </summary>
	protected override void SetupAction()
	{
		// 親.
		base.SetupAction();
	}

	/// <summary>
	/// チュートリアルの表示を要求.
	/// </summary>
	public void PushTutorialView()
	{
		// 取得.
		appGameMainView view = sysSceneManager.instance.current.viewController
			.GetCurrentLayer().GetView<appGameMainView>();
		if(view != null){
			// まだチュートリアル中ならビューを取得しない.
			if(!view.IsEndTutorial()){
				// Returns without setting m_ExecutionFlag, so UpdateAi tries again on a later
				// update.
				return;
			}

			// 設定.
			appGameTutorialView.TutorialUISet[] tutorial = new appGameTutorialView.TutorialUISet[m_Params.Length];
			for(int i = 0; i < m_Params.Length; ++i){
				// All pages share the one atlas and get an empty third argument.
				tutorial[i] = new appGameTutorialView.TutorialUISet(m_Atlas, m_Params[i].sprite, string.Empty);
				tutorial[i].SetTitle(m_Params[i].title);
				tutorial[i].SetText(m_Params[i].text);
			}

			// 開始.
			view.StartTutorial(tutorial, "チュートリアル");

			// 実行を少し後に回す.
			m_ExecutionFlag = true;
		}
	}

	/// <summary>
	/// 実行を完了しているか判定.
	/// </summary>
	public bool IsExecultion()
	{
		// Either flag makes this true: the quest counted as cleared from the start, or the view
		// has been pushed even if the delay has not yet passed.
		return m_ClearFlag | m_ExecutionFlag;
	}
	
	/// <summary>
	/// ガンビットイベント.
	/// </summary>
	public override void OnGambitEvent(appGambitCommand.Type gambitType)
	{
		// 親
		base.OnGambitEvent(gambitType);
	}

	/// <summary>
	/// システム更新.
	/// </summary>
	protected override void UpdateAi()
	{
		// シングル、クリア済み、アトラス存在しない、パラメータ存在しない場合には通さない.
		if(!m_SingleFlag || m_ClearFlag || m_Atlas == null || m_Params == null || m_Params.Length == 0){
			return;
		}

		// 実行.
		if(m_ExecutionFlag){
			m_ExecuteTime += sysTimerManager.DeltaTime;
			// After the view is pushed, clearing waits until more than 0.25 seconds of timer delta
			// have built up, and it happens once because m_ClearFlag then stops all later updates.
			if(m_ExecuteTime > 0.25f){
				// チュートリアル(戦闘中2っ目)
				if(GetId() == "22410216"){
					appTeamPlayer player = appTeamManager.localPlayer;
					if(player != null){
						// For this one gimmick id, the local player's elements are passed to
						// AddAnger(int.MaxValue) through CallElement.
						player.CallElement((appCharaElement o) => { o.AddAnger(int.MaxValue); });
					}
				}
				m_ClearFlag = true;
			}
			return;
		}

		// 対象がプレイヤーでない.
		if(!IsLocalTeam()){
			// Only gimmicks on the local team go on to the position check.
			return;
		}

		// 自身の右側のエレメントを取得.
		appObjectElement element = appTeamManager.localPlayer.GetObjectMostRight();
		if(element != null){
			// 右端の位置情報を確認.
			float distx = GetPos().x - element.GetPos().x;

			// チュートリアルの表示判定.
			if(distx < 0.0f){
				// A negative distx means this gimmick lies left of the player's rightmost element;
				// a gimmick at x 10 and an element at x 12 give -2 and push the view.
				PushTutorialView();
			}
		}
	}
}
