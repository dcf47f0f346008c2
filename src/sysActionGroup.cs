/*
 * Loads action sequences from JSON and chooses which action to run next. A behaviour component
 * imports tables of action groups, interrupt groups and per-action settings, then passes them to a
 * controller once as arrays. Each group holds weighted ActionInfo entries, each a list of action
 * ids stepped through by index, plus transition rules. SelectAction draws an entry from a
 * probability selector, which CreateProbSelect must build first; CheckTranslate returns the target
 * group of the first transition whose predicate passes. Each Export writes the same keys its
 * Import overloads read, one overload taking a dictionary and one a sysJson tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アクショングループ用動作シーケンス
/// </summary>
[Serializable]
public class sysActionGroup
{
	/// <summary>
	/// A value of -1 here means the group has no activation-state condition; the activeStateBit
	/// getter also returns -1 in that case.
	/// </summary>
	public const int ACTIVE_STATE_BIT_NONE = -1;	// 状態ビットなし
	/// <summary>
	/// A value of -1 means no transition target; CheckTranslate returns the same -1 when no rule
	/// fires.
	/// </summary>
	public const int INVALID_INDEX = -1;			// 遷移先なし

	/// <summary>
	/// 行動遷移情報
	/// </summary>
	[Serializable]
	public class TransformInfo
	{
		/// <summary>
		/// 行動パターンのリンクID
		/// </summary>
		public const int TRANS_DST_PRE_ACTGRP = -1;

		/// <summary>
		/// 行動遷移条件ID
		/// </summary>
		public TranslateId translateId;

		/// <summary>
		/// 行動遷移先のID
		/// </summary>
		public int translateDstId;

		/// <summary>
		/// 行動遷移可能回数 (-1 の場合は無制限)
		/// </summary>
		public int translateMaxCount;

		/// <summary>
		/// 動作遷移の条件値(int)
		/// </summary>
		public int valueInt;

		/// <summary>
		/// 動作遷移の条件値(float)
		/// </summary>
		public float valueFloat;

		/// <summary>
		/// 動作遷移の条件値(string)
		/// </summary>
		public string valueString;

		/// <summary>
		/// アクショングループの遷移数
		/// </summary>
		private int translateCount;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public TransformInfo()
		{
			// NONE and a max count of -1 make a fresh rule unlimited and without a condition until
			// Import fills it.
			translateId = TranslateId.NONE;
			translateDstId = 0;
			translateMaxCount = -1;
			valueInt = 0;
			valueFloat = 0f;
			valueString = string.Empty;

			translateCount = 0;
		}

		/// <summary>
		/// 遷移カウント加算
		/// </summary>
		public void AddTranslateCount()
		{
			translateCount++;
		}

		/// <summary>
		/// 行動パターンの遷移が可能かチェック
		/// </summary>
		public bool IsEnable()
		{
			// With a max count of -1 the rule can fire any number of times. Otherwise, for example
			// with a max of 2, counts 0 and 1 pass and the rule is refused once it has fired
			// twice.
			if (translateMaxCount == -1)
				return true;
			return translateCount < translateMaxCount;
		}

		/// <summary>
		/// JSONオブジェクト出力
		/// </summary>
		public sysJson Export()
		{
			// The key names written here must match those read by both Import overloads.
			sysJson json = new sysJson(sysJson.Type.OBJECT);

			json.AddField("condId", (int)translateId);
			json.AddField("dstGrpId", translateDstId);
			json.AddField("maxCnt", translateMaxCount);

			json.AddField("vInt", valueInt);
			json.AddField("vFloat", valueFloat);
			json.AddField("vString", valueString);

			return json;
		}

		/// <summary>
		/// JSONオブジェクト解析
		/// </summary>
		public bool Import(IDictionary json)
		{
			if (json == null)
				return false;

			// A missing key falls back to the helper's default, and the raw integer is cast to
			// TranslateId without any range check.
			translateId = (TranslateId)MiniJSONUtil.GetSafeInt(json, "condId");
			translateDstId = MiniJSONUtil.GetSafeInt(json, "dstGrpId");
			// The default of -1 keeps a rule unlimited when the data has no "maxCnt" key.
			translateMaxCount = MiniJSONUtil.GetSafeInt(json, "maxCnt", -1);
			valueInt = MiniJSONUtil.GetSafeInt(json, "vInt");
			valueFloat = MiniJSONUtil.GetSafeFloat(json, "vFloat");
			valueString = MiniJSONUtil.GetSafeString(json, "vString");

			return true;
		}

		/// <summary>
		/// JSONオブジェクト解析
		/// </summary>
		public bool Import(sysJson json)
		{
			if (json == null)
				return false;

			// Mirrors the dictionary overload key for key, so both input forms give the same rule.
			translateId = (TranslateId)json.GetFieldInt("condId");
			translateDstId = json.GetFieldInt("dstGrpId");
			translateMaxCount = json.GetFieldInt("maxCnt", -1);
			valueInt = json.GetFieldInt("vInt");
			valueFloat = json.GetFieldFloat("vFloat");
			valueString = json.GetFieldString("vString");

			return true;
		}
	}

	/// <summary>
	/// アクション情報
	/// </summary>
	[Serializable]
	public class ActionInfo
	{
		/// <summary>
		/// アクション情報
		/// </summary>
		public class ActionIdInfo
		{
			/// <summary>
			/// アクションのID
			/// </summary>
			public int actionId;

			/// <summary>
			/// フェーズ移行を連続して行います.
			/// </summary>
			public bool isSerial;

			/// <summary>
			/// アニメーション名
			/// </summary>
			public string lerpAnmName = string.Empty;

			/// <summary>
			/// 停止させるフェーズ
			/// </summary>
			public appBossAction_Attack.Phase dstPhase = appBossAction_Attack.Phase.Fire;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public ActionIdInfo() : this(0) { }

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public ActionIdInfo(int actId)
			{
				// Serial playback is off by default, so the animation name and stop phase only
				// matter once isSerial is set.
				actionId = actId;
				isSerial = false;
				lerpAnmName = string.Empty;
				dstPhase = appBossAction_Attack.Phase.Fire;
			}

			/// <summary>
			/// JSONオブジェクト出力
			/// </summary>
			public sysJson Export()
			{
				sysJson json = new sysJson(sysJson.Type.OBJECT);

				json.AddField("actId", actionId);
				// The animation name and phase are written only for serial entries; Import reads
				// them only when "serial" is true.
				if (isSerial)
				{
					json.AddField("serial", isSerial);
					json.AddField("anmName", lerpAnmName);
					json.AddField("dstPhase", (int)dstPhase);
				}
				return json;
			}

			/// <summary>
			/// JSONオブジェクト解析
			/// </summary>
			public bool Import(IDictionary json)
			{
				if (json == null)
					return false;

				actionId = MiniJSONUtil.GetSafeInt(json, "actId");
				// When "serial" is absent or false, lerpAnmName and dstPhase keep whatever values
				// they already hold.
				isSerial = MiniJSONUtil.GetSafeBool(json, "serial", false);
				if (isSerial)
				{
					lerpAnmName = MiniJSONUtil.GetSafeString(json, "anmName");
					// If "dstPhase" is missing, a fixed default phase number is cast and used.
					dstPhase = (appBossAction_Attack.Phase)MiniJSONUtil.GetSafeInt(json, "dstPhase", 4);
				}
				return true;
			}

			/// <summary>
			/// JSONオブジェクト解析
			/// </summary>
			public bool Import(sysJson json)
			{
				if (json == null)
					return false;

				actionId = json.GetFieldInt("actId");
				// Same rule as the dictionary overload: the extra fields are read only for serial
				// entries.
				isSerial = json.GetFieldBool("serial", false);
				if (isSerial)
				{
					lerpAnmName = json.GetFieldString("anmName");
					dstPhase = (appBossAction_Attack.Phase)json.GetFieldInt("dstPhase", 4);
				}
				return true;
			}
		}

		/// <summary>
		/// ユニークID
		/// </summary>
		private int uniqId;

		/// <summary>
		/// アクションIDリスト
		/// </summary>
		public List<ActionIdInfo> actionIdList;

		/// <summary>
		/// 実行割合
		/// </summary>
		public float prob;

		/// <summary>
		/// 何番目のアクションを行うか
		/// </summary>
		private int currentActIdx;

		/// <summary>
		/// アクション回数
		/// </summary>
		private int count;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ActionInfo()
		{
			// uniqId stays -1 until Export or Import sets it. The selector's compare delegate
			// matches entries by this id, so entries must be exported or imported before they can
			// be told apart.
			uniqId = -1;
			actionIdList = new List<ActionIdInfo>();
			// One entry with action id 0 is seeded so that index 0 always exists. The legacy
			// scalar "actIds" form in Import writes into this entry.
			actionIdList.Add(new ActionIdInfo(0));
			prob = 0f;
		}

		/// <summary>
		/// 現在のアクションIndexを取得する
		/// </summary>
		public int CurrentActIdx { get { return currentActIdx; } }

		/// <summary>
		/// 次のアクションがあるかどうか
		/// </summary>
		public bool haveNextAction
		{
			// Turns false once IncrementActIdx moves past the last entry, or right after
			// ResetActionIdxMax.
			get { return currentActIdx < actionIdList.Count; }
		}

		/// <summary>
		/// 現在のアクションID
		/// </summary>
		public int actionId
		{
			// There is no bounds check here, so reading this while haveNextAction is false makes
			// the List indexer throw.
			get { return actionIdList[currentActIdx].actionId; }
		}

		/// <summary>
		/// 現在のActionIdInfoを取得する
		/// </summary>
		/// <returns></returns>
		public ActionIdInfo GetCurrentActionIdInfo()
		{
			// Returns null rather than throwing when the index is out of range.
			return GetActionIdInfo(currentActIdx);
		}

		/// <summary>
		/// 次のActionInfoを取得する
		/// </summary>
		/// <returns></returns>
		public ActionIdInfo GetNextActionIdInfo()
		{
			// Looks one step ahead without moving the index; at the last entry it returns null.
			return GetActionIdInfo(currentActIdx + 1);
		}

		/// <summary>
		/// idxのActionIdInfoを取得する
		/// </summary>
		/// <returns></returns>
		/// <param name="idx">Index.</param>
		public ActionIdInfo GetActionIdInfo(int idx)
		{
			// Negative indexes and indexes at or past Count both give null.
			if (idx >= 0 && idx < actionIdList.Count)
			{
				return actionIdList[idx];
			}
			return null;
		}


		/// <summary>
		/// アクションIndexを一段階進める
		/// </summary>
		public void IncrementActIdx()
		{
			// No upper clamp is applied; callers check haveNextAction before reading actionId.
			currentActIdx++;
		}

		/// <summary>
		/// ユニークIDを取得する
		/// </summary>
		public int uniqueId
		{
			get { return uniqId; }
		}

		/// <summary>
		/// アクション回数を取得する
		/// </summary>
		public int actCount
		{
			get { return count; }
		}

		/// <summary>
		/// アクションIndexをリセットする
		/// </summary>
		public void ResetActionIdx()
		{
			// SelectAction calls this on every pick, so each chosen entry restarts at its first
			// action.
			currentActIdx = 0;
		}

		/// <summary>
		/// アクションIndexを最後に設定する
		/// </summary>
		public void ResetActionIdxLast()
		{
			// Sets the index to the last entry. For an empty list, Count - 1 is -1, which is
			// clamped to 0.
			currentActIdx = actionIdList.Count - 1;
			if (currentActIdx < 0)
				currentActIdx = 0;
		}

		/// <summary>
		/// アクションIndexをactionIdリストの上限値にする
		/// </summary>
		public void ResetActionIdxMax()
		{
			// Setting the index to Count makes haveNextAction false, which ends the sequence at
			// once.
			currentActIdx = actionIdList.Count;
		}

		/// <summary>
		/// アクション回数を加算
		/// </summary>
		public void AddCount()
		{
			// SelectAction increments this count. While it stays 0 on preAct, that entry is chosen
			// ahead of the random draw.
			count++;
		}

		/// <summary>
		/// アクション回数リセット
		/// </summary>
		public void ResetCount()
		{
			count = 0;
		}

		/// <summary>
		/// JSONオブジェクト出力
		/// </summary>
		public sysJson Export(int id)
		{
			// Export also assigns the unique id, so ids exist in memory only after an export or an
			// import.
			uniqId = id;

			sysJson json = new sysJson(sysJson.Type.OBJECT);
			
			// The group Export passes id*100 for preAct and id*100+i+1 for each action; for group
			// 2 that gives 200, 201, 202 and so on.
			json.AddField("uniq", uniqId);

			sysJson jsonArray = new sysJson(sysJson.Type.ARRAY);
			for (int i = 0; i < actionIdList.Count; ++i)
			{
				jsonArray.Add(actionIdList[i].Export());
			}
			json.AddField("actIds", jsonArray);

			json.AddField("prob", prob);

			return json;
		}

		/// <summary>
		/// JSONオブジェクト解析
		/// </summary>
		public bool Import(IDictionary json)
		{
			// An empty dictionary is rejected as well as null, leaving the seeded defaults in
			// place.
			if (json == null || json.Count == 0)
				return false;

			uniqId = MiniJSONUtil.GetSafeInt(json, "uniq");
			// If "actIds" is absent, the list keeps its current entries.
			if (json.Contains("actIds"))
			{
				IList list = MiniJSONUtil.GetSafeList(json, "actIds");
				if (list == null)
				{
					// A non-list value is taken as a single action id and stored in the existing
					// first entry; any other entries stay as they are.
					actionIdList[0].actionId = MiniJSONUtil.GetSafeInt(json, "actIds");
				}
				else
				{
					// A list value replaces all entries, so an empty list leaves no entries at
					// all.
					actionIdList.Clear();
					int num = list.Count;
					for (int i = 0; i < num; ++i)
					{
						ActionIdInfo idInfo = new ActionIdInfo();
						idInfo.Import((IDictionary)list[i]);
						actionIdList.Add(idInfo);
					}
				}
			}
			prob = MiniJSONUtil.GetSafeFloat(json, "prob");

			return true;
		}

		/// <summary>
		/// JSONオブジェクト解析
		/// </summary>
		public bool Import(sysJson json)
		{
			// Unlike the dictionary overload, an empty object is not rejected here.
			if (json == null)
				return false;

			uniqId = json.GetFieldInt("uniq");
			if (json.HasField("actIds"))
			{
				// A null array from ToArray sends this to the single-id branch, the same as a
				// non-list value in the dictionary overload.
				sysJson[] list = json.GetField("actIds").ToArray();
				if (list == null)
				{
					actionIdList[0].actionId = json.GetFieldInt("actIds");
				}
				else
				{
					actionIdList.Clear();
					int num = list.Length;
					for (int i = 0; i < num; ++i)
					{
						ActionIdInfo idInfo = new ActionIdInfo();
						idInfo.Import(list[i]);
						actionIdList.Add(idInfo);
					}
				}
			}
			prob = json.GetFieldFloat("prob");

			return true;
		}
	}

	/// <summary>
	/// 行動パターンの遷移条件ID
	/// </summary>
	public enum TranslateId
	{
		/// <summary>
		/// Import casts the stored "condId" integer straight to this enum, so the order of the
		/// members fixes their stored values.
		/// </summary>
		LIFE_REDUCE = 0,	// HP減少
		ACTION_COUNT,		// 指定された回数アクションが行われた
		NONE,
	}

	/// <summary>
	/// 直前に行われたアクションパターン
	/// </summary>
	private ActionInfo preAct;
	
	/// <summary>
	/// アクションのリスト
	/// </summary>
	public List<ActionInfo> actionInfos;

	/// <summary>
	/// アクショングループの遷移リスト
	/// </summary>
	public List<TransformInfo> transformInfos;

	/// <summary>
	/// アクション後のディレイ値
	/// </summary>
	public float minDelayTime = 0f;
	/// <summary>
	/// When minDelayTime and maxDelayTime differ, CalcDelayTime picks a random delay between them;
	/// when they are equal it returns that fixed value.
	/// </summary>
	public float maxDelayTime = 0f;

	/// <summary>
	/// アクショングループの名前
	/// </summary>
	public string actGroupName;

	/// <summary>
	/// アクショングループID
	/// </summary>
	public int actId;

	/// <summary>
	/// 最後に返したアクションInfo
	/// </summary>
	private ActionInfo nowActInfo;

	/// <summary>
	/// 行動カウント
	/// </summary>
	private int actionCount;

	/// <summary>
	/// 行動を選択する確率抽選器
	/// </summary>
	private sysProbSelector<ActionInfo> probSelector = null;

	/// <summary>
	/// 行動候補コンペア判定関数
	/// </summary>
	private static sysProbSelector<ActionInfo>.Compare aac;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public sysActionGroup()
		:this(0)
	{
	}

	/// <summary>
	/// 設定値.
	/// </summary>
	private int activeStateBitIdx = -1;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public sysActionGroup(int id)
	{
		// The lists are created empty here; Import appends to them without clearing first.
		actionInfos = new List<ActionInfo>();
		transformInfos = new List<TransformInfo>();
		minDelayTime = 0f;
		maxDelayTime = 0f;
		// The id is shifted by one before use, so an argument of 2 gives actId 3 and the name
		// "03_". The "00" format pads single digits to two places. Import later replaces the name
		// with the "key" value if one is present.
		++id;
		actGroupName = id.ToString("00") + "_";
		actId = id;
	}
	/// <summary>
	/// 次のアクションを持つかどうか
	/// </summary>
	public bool haveNextAction
	{
		get
		{
			// With no action chosen yet, the group reports that it has no next action.
			if (nowActInfo != null)
			{
				return nowActInfo.haveNextAction;
			}
			return false;
		}
	}

	/// <summary>
	/// アクション.
	/// </summary>
	public ActionInfo actInfo
	{
		get
		{
			return nowActInfo;
		}
	}

	/// <summary>
	/// 行動回数
	/// </summary>
	public int actCount
	{
		get
		{
			return actionCount;
		}
	}

    /// <summary>
    /// 発動条件 BitState.
    /// </summary>
    public int activeStateBit
    {
        get
        {
			// The index must lie below the number of set bits in the option mask. Only indexes 0
			// to 3 map to a state constant, so any other index falls through to -1.
			if (0 <= activeStateBitIdx && activeStateBitIdx < stateBitCount)
			{
				switch (activeStateBitIdx)
				{
				case 0: return appObjectElement.OPTION_STATE_1;
				case 1: return appObjectElement.OPTION_STATE_2;
				case 2: return appObjectElement.OPTION_STATE_3;
				case 3: return appObjectElement.OPTION_STATE_4;
				}
			}
            return -1;
        }
    }

	/// <summary>
	/// 状態数.
	/// </summary>
	private int stateBitCount
	{
		get
		{
			// A standard population count: it sums bits in pairs, then nibbles, then bytes, and
			// finally halfwords. For a mask of binary 1111 the steps give 4, and the final mask
			// keeps a result from 0 to 32.
			int x = appObjectElement.OPTION_STATE_MASK;
			x = x - ((x >> 1) & 0x55555555);
			x = (x & 0x33333333) + ((x >> 2) & 0x33333333);
			x = (x + (x >> 4)) & 0x0F0F0F0F;
			x = x + (x >> 8);
			x = x + (x >> 16);
			return (x & 0x0000003f);
		}
	}

	/// <summary>
	/// 確率選択機の作成
	/// </summary>
	public void CreateProbSelect()
	{
		// Each entry's prob value is passed as its weight. The list order follows actionInfos.
		List<sysProbSelector<ActionInfo>.Prob> probs = new List<sysProbSelector<ActionInfo>.Prob>();
		for (int i = 0, num = actionInfos.Count; i < num; ++i)
		{
			ActionInfo info = actionInfos[i];
			probs.Add(new sysProbSelector<ActionInfo>.Prob(info, info.prob));
		}

		// Candidates count as equal when their uniqueId matches. Entries that still share the -1
		// default would all compare equal.
		probSelector = new sysProbSelector<ActionInfo>(probs, delegate (ActionInfo a, ActionInfo b)
		{
			return (a.uniqueId == b.uniqueId);
		});

		// Must be called before SelectAction, because that method calls Reset and Select on the
		// selector without checking for null.
		probSelector.Initialize();
	}

	/// <summary>
	/// 確率選択機のリリース.
	/// </summary>
	public void ReleaseProbSelect()
	{
		// Release is skipped if the selector was never created. The reference is kept afterwards.
		if (probSelector != null)
		{
			probSelector.Release();
		}
	}

	/// <summary>
	/// 行動を選ぶ
	/// </summary>
	public ActionInfo SelectAction()
	{
		// A preAct that has not run since the last reset takes priority over the weighted draw.
		// Because AddCount below makes its count 1, it runs once per ResetOnTranslate.
		if (preAct != null && preAct.actCount == 0)
		{
			nowActInfo = preAct;
		}
		else
		{
			// Resets the selector before every draw so each pick starts from the same state.
			probSelector.Reset();
			ActionInfo ai = probSelector.Select();
			// If the selector returns null, the previous nowActInfo is kept. On the very first
			// call that would leave it null, and the AddCount call below would then throw.
			if (ai != null)
			{
				nowActInfo = ai;
			}
			// Only weighted draws raise the group's action count; a preAct pick does not.
			++actionCount;
		}

		// Raises the chosen entry's run count and rewinds it to its first action, so the caller
		// always starts the sequence from the beginning.
		nowActInfo.AddCount();
		nowActInfo.ResetActionIdx();
		return nowActInfo;
	}

	/// <summary>
	/// パターン遷移時にカウントをリセットする
	/// </summary>
	public void ResetOnTranslate()
	{
		// Sets preAct's count back to 0 so it runs first again after this group is re-entered.
		if (preAct != null)
		{
			preAct.ResetCount();
		}
		if (probSelector != null)
		{
			probSelector.Reset();
		}
		// Only this group's counter is cleared. The per-rule transition counts in transformInfos
		// are left as they are.
		actionCount = 0;
	}

	/// <summary>
	/// ディレイタイムの取得
	/// </summary>
	public float CalcDelayTime()
	{
		// Equal bounds skip the random call. Unity's float Random.Range includes both ends.
		if (minDelayTime == maxDelayTime)
			return minDelayTime;
		return UnityEngine.Random.Range(minDelayTime, maxDelayTime);
	}

	/// <summary>
	/// 行動遷移のチェック
	/// </summary>
	public int CheckTranslate(Func<TransformInfo, bool> func)
	{
		// Rules are tested in list order, and the first enabled rule whose predicate passes wins.
		for (int i = 0, num = transformInfos.Count; i < num; ++i)
		{
			TransformInfo translateInfo = transformInfos[i];
			// Rules that have used up their allowed number of transitions are skipped before the
			// predicate is called.
			if (translateInfo.IsEnable() == false)
				continue;
			
			// The rule's count rises only when it fires, so the limit applies to successful
			// transitions only.
			if (func(translateInfo) == true)
			{
				translateInfo.AddTranslateCount();
				return translateInfo.translateDstId;
			}
		}
		return -1;
	}

	/// <summary>
	/// JSONオブジェクト出力
	/// </summary>
	public sysJson Export(int id)
	{
		// Written with the same key names that both Import overloads read.
		sysJson json = new sysJson(sysJson.Type.OBJECT);

		json.AddField("key", actGroupName);
		{
			// "stbit" is left out when no state condition is set, and Import reads it back with a
			// default of -1.
			if (activeStateBitIdx > -1) json.AddField("stbit", activeStateBitIdx);
			json.AddField("minDelay", minDelayTime);
			json.AddField("maxDelay", maxDelayTime);
			if (preAct != null)
			{
				// preAct gets the bare id*100, one below the ids given to the regular actions.
				json.AddField("preAct", preAct.Export(id * 100));
			}

			sysJson jsonActs = new sysJson(sysJson.Type.ARRAY);
			for (int i = 0; i < actionInfos.Count; ++i)
			{
				// The id numbering works only while a group has fewer than 100 actions; with 100
				// or more, ids overlap with the next group's range.
				int actInfoId = (id * 100) + (i + 1);
				jsonActs.Add(actionInfos[i].Export(actInfoId));
			}
			json.AddField("actInfos", jsonActs);

			sysJson jsonTransitions = new sysJson(sysJson.Type.ARRAY);
			for (int i = 0; i < transformInfos.Count; ++i)
			{
				jsonTransitions.Add(transformInfos[i].Export());
			}
			json.AddField("transInfos", jsonTransitions);
		}

		return json;
	}

	/// <summary>
	/// JSONオブジェクト解析
	/// </summary>
	public bool Import(IDictionary json)
	{
		// As in ActionInfo, an empty dictionary is rejected.
		if (json == null || json.Count == 0)
			return false;

		actGroupName = MiniJSONUtil.GetSafeString(json, "key");
		{
			// A missing "stbit" gives -1, which turns off the activation-state condition.
			activeStateBitIdx = MiniJSONUtil.GetSafeInt(json, "stbit", -1);
			minDelayTime = MiniJSONUtil.GetSafeFloat(json, "minDelay");
			maxDelayTime = MiniJSONUtil.GetSafeFloat(json, "maxDelay");

			// A fresh ActionInfo replaces any earlier preAct. Without the key, the existing preAct
			// is kept.
			if (json.Contains("preAct"))
			{
				preAct = new ActionInfo();
				preAct.Import(MiniJSONUtil.GetSafeDictionary(json, "preAct"));
			}

			// Imported actions are added after any that already exist; the list is not cleared
			// here.
			if (json.Contains("actInfos"))
			{
				IList list_1 = MiniJSONUtil.GetSafeList(json, "actInfos");
				if (list_1 != null && list_1.Count > 0)
				{
					for (int i = 0; i < list_1.Count; ++i)
					{
						ActionInfo actInfo = new ActionInfo();
						actInfo.Import((IDictionary)list_1[i]);
						actionInfos.Add(actInfo);
					} // for
				}
			} // if

			if (json.Contains("transInfos"))
			{
				IList list_1 = MiniJSONUtil.GetSafeList(json, "transInfos");
				if (list_1 != null && list_1.Count > 0)
				{
					for (int i = 0; i < list_1.Count; ++i)
					{
						TransformInfo transInfo = new TransformInfo();
						transInfo.Import((IDictionary)list_1[i]);
						transformInfos.Add(transInfo);
					} // for
				}
			} // if
		}

		return true;
	}

	/// <summary>
	/// JSONオブジェクト解析
	/// </summary>
	public bool Import(sysJson json)
	{
		if (json == null)
			return false;

		// Follows the dictionary overload step for step, except that an empty object is accepted.
		actGroupName = json.GetFieldString("key");
		{
			// As in the other overload, -1 is used when "stbit" is missing.
			activeStateBitIdx = json.GetFieldInt("stbit", -1);
			minDelayTime = json.GetFieldFloat("minDelay");
			maxDelayTime = json.GetFieldFloat("maxDelay");

			if (json.HasField("preAct"))
			{
				preAct = new ActionInfo();
				preAct.Import(json.GetField("preAct"));
			}

			if (json.HasField("actInfos"))
			{
				sysJson[] list_1 = json.GetField("actInfos").ToArray();
				if (list_1 != null && list_1.Length > 0)
				{
					for (int i = 0; i < list_1.Length; ++i)
					{
						ActionInfo actInfo = new ActionInfo();
						actInfo.Import(list_1[i]);
						actionInfos.Add(actInfo);
					} // for
				}
			} // if

			if (json.HasField("transInfos"))
			{
				sysJson[] list_1 = json.GetField("transInfos").ToArray();
				if (list_1 != null && list_1.Length > 0)
				{
					for (int i = 0; i < list_1.Length; ++i)
					{
						TransformInfo transInfo = new TransformInfo();
						transInfo.Import(list_1[i]);
						transformInfos.Add(transInfo);
					} // for
				}
			} // if
		}

		return true;
	}
}

/// <summary>
/// アクショングループ情報テーブル(RuntimeKey)
/// </summary>
[Serializable]
public class sysActionGroupActInfo
{
	/// <summary>
	/// アクションID(runtime-key)
	/// </summary>
	public string actionId;
	
	/// <summary>
	/// アクションの種別
	/// </summary>
	public int actionType;

	/// <summary>
	/// このアクションで使われるアニメーション名
	/// </summary>
	public string anmName;

	/// <summary>
	/// 攻撃時のATKParam名
	/// </summary>
	public string attackParamName;

	/// <summary>
	/// このアクションに設定されフレームで攻撃が当たるコリジョン名
	/// </summary>
	public string attackColliderName;
	
	/// <summary>
	/// アクションワーク
	/// </summary>
	public appBossActionWorkInfoParam.ParamBase actWorkParam;

	/// <summary>
	/// ヒットコリジョン名 リスト
	/// </summary>
	private string[] m_HitColliderNameTbl;

	/// <summary>
	/// ヒットコリジョン名 選択 Index
	/// </summary>
	private int m_SelectHitColliderIdx;

	/// <summary>
	/// 同時呼び出しタイプ.
	/// </summary>
	public bool isSync;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public sysActionGroupActInfo()
	{
		// isSync, actWorkParam and the hit collider fields keep their type defaults here.
		actionId = string.Empty;
		actionType = 0;
		anmName = string.Empty;
		attackParamName = string.Empty;
		attackColliderName = string.Empty;
	}
	
	/// <summary>
	/// アクションワークを取得する
	/// </summary>
	public appBossActionWorkInfo GetInfo()
	{
		// Builds a new work info object on each call and copies the names and parameter into it.
		return new appBossActionWorkInfo()
		{
			anmName = this.anmName,
			atkParamName = this.attackParamName,
			atkColliderName = this.attackColliderName,
			actParam = this.actWorkParam
		};
	}

	/// <summary>
	/// JSONオブジェクト出力
	/// </summary>
	public sysJson Export()
	{
		sysJson json = new sysJson(sysJson.Type.OBJECT);

		// "actId" holds actionType, while the string actionId is written under "key".
		json.AddField("key", actionId);
		json.AddField("isSync", isSync);
		json.AddField("actId", actionType);
		json.AddField("anmName", anmName);
		json.AddField("atkParam", attackParamName);
		json.AddField("atkCol", attackColliderName);

		if (actWorkParam != null)
		{
			json.AddField("actParam", actWorkParam.Export());
		}

		return json;
	}

	/// <summary>
	/// JSONオブジェクト解析
	/// </summary>
	public bool Import(IDictionary json)
	{
		// An empty dictionary is accepted, and every field then falls back to its helper default.
		if (json == null)
			return false;

		actionId = MiniJSONUtil.GetSafeString(json, "key");
		isSync = MiniJSONUtil.GetSafeBool(json, "isSync");
		actionType = MiniJSONUtil.GetSafeInt(json, "actId");
		anmName = MiniJSONUtil.GetSafeString(json, "anmName");
		attackParamName = MiniJSONUtil.GetSafeString(json, "atkParam");
		attackColliderName = MiniJSONUtil.GetSafeString(json, "atkCol");
		// The parameter object is built from actionType, so actionType must be read before this
		// line. A null result means this type has no parameters, and nothing more is read.
		actWorkParam = appBossActionWorkInfoParam.CreateBossActionWorkParam(this.actionType);
		if (actWorkParam != null)
		{
			// The older key "atkPosInfo" takes precedence when present; otherwise "actParam" is
			// read.
			if (json.Contains("atkPosInfo")) // 仕様変更により名称が atkPosInfo から actParamになったので、かなしいかな、互換性のため。
			{
				actWorkParam.Import(MiniJSONUtil.GetSafeDictionary(json, "atkPosInfo"));
			}
			else
			{
				actWorkParam.Import(MiniJSONUtil.GetSafeDictionary(json, "actParam"));
			}
		}
		return true;
	}

	/// <summary>
	/// JSONオブジェクト解析
	/// </summary>
	public bool Import(sysJson json)
	{
		if (json == null)
			return false;

		actionId = json.GetFieldString("key");
		isSync = json.GetFieldBool("isSync");
		actionType = json.GetFieldInt("actId");
		anmName = json.GetFieldString("anmName");
		attackParamName = json.GetFieldString("atkParam");
		attackColliderName = json.GetFieldString("atkCol");
		// As in the dictionary overload, the action type decides what parameter object is built
		// before its fields are read.
		actWorkParam = appBossActionWorkInfoParam.CreateBossActionWorkParam(this.actionType);
		if (actWorkParam != null)
		{
			if (json.HasField("atkPosInfo")) // 仕様変更により名称が atkPosInfo から actParamになったので、かなしいかな、互換性のため。
			{
				actWorkParam.Import(json.GetField("atkPosInfo"));
			}
			else
			{
				actWorkParam.Import(json.GetField("actParam"));
			}
		}
		return true;
	}
}

/// <summary>
/// アクショングループ情報テーブル(RuntimeKey)
/// </summary>
[AddComponentMenu("Scripts/System/Action/sysActionGroupBehaviour")]
public class sysActionGroupBehaviour : sysJsonBehaviour
{
	/// <summary>
	/// These three tables are serialized by Unity and filled by Import, and Initiailze hands them
	/// to the controller.
	/// </summary>
	[SerializeField]
	private List<sysActionGroup> m_ActionGroupTbl = new List<sysActionGroup>();
	[SerializeField]
	private List<sysActionGroup> m_InterruptActGroupTbl = new List<sysActionGroup>();

	[SerializeField]
	private List<sysActionGroupActInfo> m_ActionInfoTbl = new List<sysActionGroupActInfo>();

	public string m_ClassName = string.Empty;

	protected bool m_Initialize = false;
	protected sysActionGroupController m_Controller;

	/// <summary>
	/// The start group index read from "startGrp"; Initiailze passes it on to the controller.
	/// </summary>
	private int m_StartActGrpId = 0;
	private int m_ActionInfoNum = 0;

	private sysActionGroupActInfo m_ActionInfoTmp;

	/// <summary>
	/// アクショングループコントローラー.
	/// </summary>
	public sysActionGroupController Controller
	{
		get
		{
			return m_Controller;
		}
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public virtual void Initiailze(sysActionGroupController actGrpCtrl)
	{
		// Runs only once until Release clears the flag, so a second call does not reinitialize the
		// controller.
		if (m_Initialize == true)
			return;

		m_Controller = actGrpCtrl;
		// Passes array copies, so later changes to the lists do not reach the controller's arrays.
		m_Controller.Initialize(this.m_ActionGroupTbl.ToArray(), this.m_InterruptActGroupTbl.ToArray(), m_StartActGrpId, m_ActionInfoTbl.ToArray());

		m_Initialize = true;
	}

	/// <summary>
	/// 解放.
	/// </summary>
	public virtual void Release()
	{
		// Release clears the reference and both group tables. m_ActionInfoTbl is kept.
		if (m_Controller != null)
			m_Controller = null;
		m_InterruptActGroupTbl.Clear();
		m_ActionGroupTbl.Clear();
		m_Initialize = false;
	}

	/// <summary>
	/// クリア.
	/// </summary>
	public override void Clear()
	{
		// Clear does exactly what Release does.
		this.Release();
	}

	/// <summary>
	/// Gets the class key.
	/// </summary>
	/// <returns>The class key.</returns>
	public override string GetClassKey()
	{
		return "ActionGroup";
	}

	/// <summary>
	/// Export.
	/// </summary>
	public override sysJson Export()
	{
		// The table data is nested under "obj" beside the base class's fields, and Import reads it
		// back from the same key.
		sysJson json = base.Export();

		sysJson jsonArray = new sysJson(sysJson.Type.OBJECT);

		jsonArray.AddField("startGrp", m_StartActGrpId);

		sysJson jsonActGroups = new sysJson(sysJson.Type.ARRAY);
		for (int i = 0; i < m_ActionGroupTbl.Count; ++i)
		{
			// Groups are numbered from 1, which feeds the id*100 numbering scheme in
			// sysActionGroup.Export.
			jsonActGroups.Add(m_ActionGroupTbl[i].Export(i + 1));
		}
		jsonArray.AddField("actGrps", jsonActGroups);

		sysJson jsonInterrpts = new sysJson(sysJson.Type.ARRAY);
		for (int i = 0; i < m_InterruptActGroupTbl.Count; ++i)
		{
			jsonInterrpts.Add(m_InterruptActGroupTbl[i].Export(i + 1));
		}
		jsonArray.AddField("intrpts", jsonInterrpts);

		sysJson jsonActInfos = new sysJson(sysJson.Type.ARRAY);
		for (int i = 0; i < m_ActionInfoTbl.Count; ++i)
		{
			jsonActInfos.Add(m_ActionInfoTbl[i].Export());
		}
		jsonArray.AddField("actInfos", jsonActInfos);

		json.AddField("obj", jsonArray);

		return json;
	}

	/// <summary>
	/// Import.
	/// </summary>
	public override bool Import(IDictionary json)
	{
		// The table is read only if the base class import succeeds.
		if (base.Import(json) == false)
			return false;

		// Assumes "obj" is present; the Contains calls below run on the dictionary returned here.
		IDictionary instJson = MiniJSONUtil.GetSafeDictionary(json, "obj");
		m_StartActGrpId = MiniJSONUtil.GetSafeInt(instJson, "startGrp", 0);

		if (instJson.Contains("actGrps"))
		{
			IList actGrpList = MiniJSONUtil.GetSafeList(instJson, "actGrps");
			if (actGrpList != null && actGrpList.Count > 0)
			{
				// Old groups are replaced only when the incoming list is non-empty, and their
				// probability selectors are released first. A missing or empty list keeps the
				// current table.
				if (m_ActionGroupTbl != null && m_ActionGroupTbl.Count > 0)
				{
					// 解放処理
					foreach (sysActionGroup actGrp in m_ActionGroupTbl)
					{
						actGrp.ReleaseProbSelect();
					}
					m_ActionGroupTbl.Clear();
				}
				
				for (int i = 0; i < actGrpList.Count; ++i)
				{
					// The current count is passed as the id, so the groups get actId values 1, 2,
					// 3 and so on in list order.
					sysActionGroup actGrp = new sysActionGroup(m_ActionGroupTbl.Count);
					actGrp.Import((IDictionary)actGrpList[i]);
					m_ActionGroupTbl.Add(actGrp);
				}
			}
		}

		if (instJson.Contains("intrpts"))
		{
			IList intrptsList = MiniJSONUtil.GetSafeList(instJson, "intrpts");
			if (intrptsList != null && intrptsList.Count > 0)
			{
				if (m_InterruptActGroupTbl != null && m_InterruptActGroupTbl.Count > 0)
				{
					// 解放処理
					foreach (sysActionGroup actGrp in m_InterruptActGroupTbl)
					{
						actGrp.ReleaseProbSelect();
					}
					m_InterruptActGroupTbl.Clear();
				}

				// Interrupt groups are numbered separately, also starting from actId 1.
				for (int i = 0; i < intrptsList.Count; ++i)
				{
					sysActionGroup actGrp = new sysActionGroup(m_InterruptActGroupTbl.Count);
					actGrp.Import((IDictionary)intrptsList[i]);
					m_InterruptActGroupTbl.Add(actGrp);
				}
			}
		}

		if (instJson.Contains("actGrps"))
		{
			// This table is read only when "actGrps" is present, and it is replaced only by a
			// non-empty "actInfos" list.
			IList actGrpList = MiniJSONUtil.GetSafeList(instJson, "actInfos");
			if (actGrpList != null && actGrpList.Count > 0)
			{
				if (m_ActionInfoTbl != null && m_ActionInfoTbl.Count > 0)
				{
					m_ActionInfoTbl.Clear();
				}

				// Records how many action info entries were imported.
				m_ActionInfoNum = actGrpList.Count;
				for (int i = 0; i < m_ActionInfoNum; ++i)
				{
					sysActionGroupActInfo actGrp = new sysActionGroupActInfo();
					actGrp.Import((IDictionary)actGrpList[i]);
					m_ActionInfoTbl.Add(actGrp);
				}
			}
		}
		
		return true;
	}
}
