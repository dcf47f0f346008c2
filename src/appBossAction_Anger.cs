/*
 * Runs the boss's anger sequence: a list of preliminary actions, then one main action, with
 * progress kept in the boss's AngerStep. OnBegin removes the BERSERK condition, copies the
 * preliminary list and main action name from the work info, and sets AngerTimer. In Update, START
 * finds the next preliminary entry whose mode test passes and requests it. WAIT and MAIN then wait
 * until this anger action is current again, and either rescan or run the main action. END pops the
 * anger camera, requests NUT and puts the step back at START.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// appBossAction_Anger
/// </summary>
public class appBossAction_Anger : appBossAction_Attack
{
	/// <summary>
	/// One preliminary step: with IsCheckMode false it always runs; with it true it runs only when
	/// CurrentBattleMode equals TargetMode, or differs from it when IsResultNot is set.
	/// </summary>
	public class PreviousActionInfo
	{
		public bool IsCheckMode;
		public string ActionName = string.Empty;
		public string TargetMode = string.Empty;
		public bool IsResultNot;

		public PreviousActionInfo()
		{

		}
		public sysJson Export()
		{
			sysJson json = new sysJson(sysJson.Type.OBJECT);
			json.AddField("ActionName", this.ActionName);
			json.AddField("IsCheckMode", this.IsCheckMode);
			json.AddField("TargetMode", this.TargetMode);
			json.AddField("IsResultNot", this.IsResultNot);
			return json;
		}
		/// <summary>
		/// A null dictionary leaves all four fields unchanged; the keys match the ones Export
		/// writes.
		/// </summary>
		public void Import(IDictionary json)
		{
			if (json == null)
			{
				return;
			}
			this.ActionName = MiniJSONUtil.GetSafeString(json, "ActionName");
			this.IsCheckMode = MiniJSONUtil.GetSafeBool(json, "IsCheckMode");
			this.TargetMode = MiniJSONUtil.GetSafeString(json, "TargetMode");
			this.IsResultNot = MiniJSONUtil.GetSafeBool(json, "IsResultNot");
		}
		public void Import(sysJson json)
		{
			if (json == null)
			{
				return;
			}
			this.ActionName = json.GetFieldString("ActionName");
			this.IsCheckMode = json.GetFieldBool("IsCheckMode");
			this.TargetMode = json.GetFieldString("TargetMode");
			this.IsResultNot = json.GetFieldBool("IsResultNot");
		}
	}

	string mainAction;
	/// <summary>
	/// Index of the next preliminary entry to examine; it survives across updates and is reset only
	/// by OnBegin when anger params are present.
	/// </summary>
	int calledPreActIndex = 0;
	List<PreviousActionInfo> previousActions = new List<PreviousActionInfo>();

	/// <summary>
	/// Constructor
	/// </summary>
	public appBossAction_Anger(appChara owner)
		: base("anger", owner)
	{
	}

	/// <summary>
	/// [Implement] appBossAction.Inialize
	/// </summary>
	public override bool Initialize(sysActionController controller)
	{
		if (base.Initialize(controller) == false)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	public override void Release()
	{
		base.Release();
	}

	void ExecuteMainAction()
	{
		if (!string.IsNullOrEmpty(this.mainAction))
		{
			this.bossActGrp.RequestActionByName(this.mainAction);

			if (this.boss != null)
			{
				// アンガー式アタック開始
				this.boss.CameraPushAnger();
			}
		}
		// END is set even when mainAction is empty, so the next Update still runs the END cleanup.
		this.boss.AngerStep = appCharaBoss.ANGER_STEP.END;
	}

	/// <summary>
	/// UPDATE
	/// </summary>
	public override void Update()
	{
		this.boss.bossElem.ResetAngerValueOnly();

		switch (this.boss.AngerStep)
		{
			// 開始
			case appCharaBoss.ANGER_STEP.START:
				{
					// 前段アクション存在するかチェック
					bool hasPre = true;
					// Example: take entries [A unchecked, B checked for mode M, C unchecked] with
					// the boss not in M. A breaks at once and is requested; next time B fails, the
					// index moves to C, and C is requested. An empty ActionName or running off the
					// list ends the scan and goes straight to the main action.
					while (true)
					{
						if (this.calledPreActIndex >= this.previousActions.Count)
						{
							hasPre = false;
							break;
						}
						if (string.IsNullOrEmpty(previousActions[calledPreActIndex].ActionName))
						{
							hasPre = false;
							break;
						}
						else if (previousActions[calledPreActIndex].IsCheckMode == false)
						{
							break;
						}
						else
						{
							if (previousActions[calledPreActIndex].IsResultNot == false)
							{
								if (this.boss.CurrentBattleMode == previousActions[calledPreActIndex].TargetMode)
								{
									break;
								}
							}
							else
							{
								if (this.boss.CurrentBattleMode != previousActions[calledPreActIndex].TargetMode)
								{
									break;
								}
							}
							this.calledPreActIndex++;
						}
					}

					// 前段アクション存在する
					if (hasPre)
					{
						this.bossActGrp.RequestActionByName(this.previousActions[this.calledPreActIndex].ActionName);
						this.calledPreActIndex++;
						this.boss.AngerStep = appCharaBoss.ANGER_STEP.WAIT;
						// When the request used the last entry, MAIN replaces WAIT, so the main
						// action runs on return instead of another scan.
						if (this.calledPreActIndex >= this.previousActions.Count)
						{
							this.boss.AngerStep = appCharaBoss.ANGER_STEP.MAIN;
						}
					}
					// 前段アクション存在しない
					else
					{
						this.ExecuteMainAction();
					}
					break;
				}
			// 待機
			case appCharaBoss.ANGER_STEP.WAIT:
				{
					// 次のアクション遷移を検知したら、START状態に戻す
					if ((this.bossActGrp.action.current == this) )
					{
						// The requested preliminary action replaces this one; the sequence
						// continues only once the controller's current action is this anger action
						// again.
						this.boss.AngerStep = appCharaBoss.ANGER_STEP.START;
					}
					break;
				}
			case appCharaBoss.ANGER_STEP.MAIN:
				{
					// ステートがすでに変わってる可能性あるので、次のアクション遷移を検知したら、処理を実行する
					if ((this.bossActGrp.action.current == this))
					{
						this.ExecuteMainAction();
					}
					break;
				}
			// 終了
			case appCharaBoss.ANGER_STEP.END:
				{
					if (this.boss != null)
					{
						this.boss.CameraPopAnger();
					}
					this.m_Owner.RequestAction(appBossAction.Type.NUT);
					this.boss.AngerStep = appCharaBoss.ANGER_STEP.START;
					break;
				}
		}
		
	}

	/// <summary>
	/// [Implement] appBossAction.OnBegin
	/// </summary>
	public override void OnBegin()
	{
		if (this.boss.condition.HasType(appCondition.Type.BERSERK))
		{
			this.boss.condition.Remove(appCondition.Type.BERSERK);
		}

		base.OnBegin();

		// イベント取得
		var workInfo = this.GetWork() as appBossActionWorkInfo;
		if (workInfo != null)
		{
			var bossWorkInfo = workInfo.actParam as appBossActionWorkInfoParam.AngerParam;
			// The list is copied below, so this action owns its list and the Clear on a later
			// begin never empties the param's collection.
			if (bossWorkInfo != null && bossWorkInfo.angerParam != null)
			{
				// アンガーから呼び出すアクション設定
				this.previousActions.Clear();
				// まれにnullになる時があったので
				this.previousActions = new List<PreviousActionInfo>(bossWorkInfo.angerParam.previousActions);

				// クリア
				this.calledPreActIndex = 0;

				// メインの挙動名称を記録
				this.mainAction = bossWorkInfo.angerParam.mainAction;
			}
		}

		// キャラ弱体化時間設定
		this.boss.AngerTimer = 15.0f;
 	}

	/// <summary>
	/// [Implement] appBossAction.OnEnd
	/// </summary>
	public override void OnEnd()
	{

		base.OnEnd();
	}
}
