/*
 * Holds the shared state of the home screen as one scene singleton: the selected id, a list of
 * material ids, quest and deck selection, build-up items, found friends, buddy data and a
 * first-in, first-out queue of input events. Create builds the holder on a new GameObject and
 * records the main view. Awake registers the instance and attaches a camera component. Release
 * destroys the holder and clears both statics, so Instance and mainView are null outside a
 * Create/Release pair. A static table of exchange groups is kept alongside, and each entry in it
 * points back to its group.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class appHomeParams : MonoBehaviour
{
	/// <summary>
	/// Groups exchange entries that share the same luck requirements. The constructor links each
	/// entry back to this group so entries can report those values. The param array must not be
	/// null, since its Length is read.
	/// </summary>
	public class ExchangeGroup
	{
		private int m_NeedLuckSum;
		private int m_NeedLuckOne;
		private appHomeParams.ExchangeGroup.Params[] m_Params = new appHomeParams.ExchangeGroup.Params[0];
		public appHomeParams.ExchangeGroup.Params[] Param
		{
			get
			{
				return this.m_Params;
			}
		}
		public int NeedLuckSum
		{
			get
			{
				return this.m_NeedLuckSum;
			}
		}
		public int NeedLuckOne
		{
			get
			{
				return this.m_NeedLuckOne;
			}
		}
		public ExchangeGroup(appHomeParams.ExchangeGroup.Params[] param, int needLuckSum, int needLuckOne)
		{
			this.m_Params = param;
			this.m_NeedLuckSum = needLuckSum;
			this.m_NeedLuckOne = needLuckOne;
			// SetParentGroup overwrites the link, so an entry passed to a later group reports that
			// group's values instead.
			for (int i = 0; i < param.Length; i++)
			{
				appHomeParams.ExchangeGroup.Params params2 = param[i];
				params2.SetParentGroup(this);
			}
		}
		public class Params
		{
			/// <summary>
			/// Shared counter for PatternId: each constructed Params takes the current value and
			/// increments it, so ids start at 1 and follow construction order across all groups.
			/// </summary>
			private static int sId = 1;
			private appHomeParams.ExchangeGroup m_Group;
			private int m_ParamId;
			private int m_RewardId;
			private int m_RewardNum;
			private int m_ExcLimit;
			private int m_NeedRarity;
			private string m_Message = string.Empty;
			/// <summary>
			/// Reads through the parent group; an entry never attached to a group reports 0 for
			/// both luck values.
			/// </summary>
			public int NeedLuckSum
			{
				get
				{
					if (this.m_Group != null)
					{
						return this.m_Group.NeedLuckSum;
					}
					return 0;
				}
			}
			public int NeedLuckOne
			{
				get
				{
					if (this.m_Group != null)
					{
						return this.m_Group.NeedLuckOne;
					}
					return 0;
				}
			}
			public int PatternId
			{
				get
				{
					return this.m_ParamId;
				}
			}
			public int RewardId
			{
				get
				{
					return this.m_RewardId;
				}
			}
			public int RewardNum
			{
				get
				{
					return this.m_RewardNum;
				}
			}
			public int ExcLimit
			{
				get
				{
					return this.m_ExcLimit;
				}
			}
			public int NeedRarity
			{
				get
				{
					return this.m_NeedRarity;
				}
			}
			public string Message
			{
				get
				{
					return this.m_Message;
				}
			}
			public Params(int rewardId, int rewardNum, int excLimit, int needRarity, string message)
			{
				this.m_ParamId = appHomeParams.ExchangeGroup.Params.sId++;
				this.m_RewardId = rewardId;
				this.m_RewardNum = rewardNum;
				this.m_ExcLimit = excLimit;
				this.m_NeedRarity = needRarity;
				this.m_Message = message;
			}
			public void SetParentGroup(appHomeParams.ExchangeGroup grp)
			{
				this.m_Group = grp;
			}
		}
	}
	public class HomeInputQueue
	{
		public string viewName = string.Empty;
		public string strValue = string.Empty;
		public int touchEvent;
		public long lValue;
	}
	/// <summary>
	/// Built once, when the class is first used. If no Params were built earlier, the first entry
	/// gets PatternId 1 and the second gets 2. The groups require luck sum 30 with one 1, and luck
	/// sum 90 with one 40.
	/// </summary>
	public static readonly appHomeParams.ExchangeGroup[] ExchangeParams = new appHomeParams.ExchangeGroup[]
	{
		new appHomeParams.ExchangeGroup(new appHomeParams.ExchangeGroup.Params[]
		{
			new appHomeParams.ExchangeGroup.Params(11900206, 5, 5, 1, "サンプル引き換え１")
		}, 30, 1),
		new appHomeParams.ExchangeGroup(new appHomeParams.ExchangeGroup.Params[]
		{
			new appHomeParams.ExchangeGroup.Params(11900206, 13, 2, 3, "サンプル引き換え２")
		}, 90, 40)
	};
	/// <summary>
	/// Both statics are set by Create and Awake and cleared by Release.
	/// </summary>
	private static appHomeParams m_Instance = null;
	private static appHomeMainView m_MainViewInstance = null;
	private long m_Selected;
	/// <summary>
	/// Ids picked as materials; Materials returns this list itself, so callers add and remove
	/// entries directly.
	/// </summary>
	private List<long> m_Materials = new List<long>();
	private bool m_IsQuest;
	private appCommonParam.StageCategory m_StageCategory;
	private string m_QuestId = string.Empty;
	private long m_SelectIdInDeck;
	private int m_SelectIdxInDeck;
	private int m_DeckIndex;
	private bool m_IsDeckInHistory;
	private appNetworkElement.DataSendBuildupItem[] m_CompositeItems = new appNetworkElement.DataSendBuildupItem[0];
	private appNetworkElement.DataUserSummary[] m_FoundFriends;
	private appPlayerPrefs.BuddyInfo m_BuddyData;
	private appHomeCamera m_HomeCamera;
	/// <summary>
	/// Pending input events, consumed oldest first by DequeueInput.
	/// </summary>
	private Queue<appHomeParams.HomeInputQueue> m_InputQueue = new Queue<appHomeParams.HomeInputQueue>();
	public static appHomeParams Instance
	{
		get
		{
			return appHomeParams.m_Instance;
		}
	}
	public static appHomeMainView mainView
	{
		get
		{
			return appHomeParams.m_MainViewInstance;
		}
	}
	public long Selected
	{
		get
		{
			return this.m_Selected;
		}
	}
	public List<long> Materials
	{
		get
		{
			return this.m_Materials;
		}
	}
	public bool IsQuest
	{
		get
		{
			return this.m_IsQuest;
		}
		set
		{
			this.m_IsQuest = value;
		}
	}
	public appCommonParam.StageCategory StageCategory
	{
		get
		{
			return this.m_StageCategory;
		}
	}
	public string QuestId
	{
		get
		{
			return this.m_QuestId;
		}
	}
	public long SelectIdInDeck
	{
		get
		{
			return this.m_SelectIdInDeck;
		}
		set
		{
			this.m_SelectIdInDeck = value;
		}
	}
	public int SelectIdxInDeck
	{
		get
		{
			return this.m_SelectIdxInDeck;
		}
		set
		{
			this.m_SelectIdxInDeck = value;
		}
	}
	public int DeckIndex
	{
		get
		{
			return this.m_DeckIndex;
		}
		set
		{
			this.m_DeckIndex = value;
		}
	}
	public bool IsDeckInHistory
	{
		get
		{
			return this.m_IsDeckInHistory;
		}
		set
		{
			this.m_IsDeckInHistory = value;
		}
	}
	public appPlayerPrefs.BuddyInfo BuddyData
	{
		get
		{
			return this.m_BuddyData;
		}
		set
		{
			this.m_BuddyData = value;
		}
	}
	public appHomeCamera HomeCamera
	{
		get
		{
			return this.m_HomeCamera;
		}
	}
	/// <summary>
	/// Unity runs Awake inside the AddComponent call in Create, so Instance is already set by the
	/// time Create assigns it. The home camera is attached only when a main camera exists;
	/// otherwise HomeCamera stays null.
	/// </summary>
	private void Awake()
	{
		appHomeParams.m_Instance = this;
		base.name = "HomeParams";
		Camera main = Camera.main;
		if (main != null)
		{
			this.m_HomeCamera = main.gameObject.AddComponent<appHomeCamera>();
		}
	}
	/// <summary>
	/// An id is free when it is neither the selected id nor in the materials list. Example: with
	/// selected 5 and materials [7, 9], IsFree(7) and IsFree(5) are false and IsFree(3) is true.
	/// Because ResetSelected stores 0, IsFree(0) is false while nothing is selected.
	/// </summary>
	public bool IsFree(long id)
	{
		if (this.m_Selected == id)
		{
			return false;
		}
		for (int i = 0; i < this.m_Materials.Count; i++)
		{
			if (this.m_Materials[i] == id)
			{
				return false;
			}
		}
		return true;
	}
	public appNetworkElement.DataSendBuildupItem[] GetCompositeItems()
	{
		return this.m_CompositeItems;
	}
	public appNetworkElement.DataUserSummary[] GetFoundFriends()
	{
		return this.m_FoundFriends;
	}
	/// <summary>
	/// Keeps an id from being both selected and a material; only the first matching material entry
	/// is removed.
	/// </summary>
	public void SetSelected(long id)
	{
		this.m_Selected = id;
		int num = this.m_Materials.FindIndex((long o) => o == id);
		if (num >= 0)
		{
			this.m_Materials.RemoveAt(num);
		}
	}
	public void ResetSelected()
	{
		this.m_Selected = 0L;
	}
	public void SetStageCategory(appCommonParam.StageCategory category)
	{
		this.m_StageCategory = category;
	}
	public void SetQuestId(string id)
	{
		this.m_QuestId = id;
	}
	public void SetCompositeItems(appNetworkElement.DataSendBuildupItem[] items)
	{
		this.m_CompositeItems = items;
	}
	/// <summary>
	/// Wraps a single result in a one-element array, so GetFoundFriends returns an array once
	/// either overload has run; before that it returns null.
	/// </summary>
	public void SetFoundFriend(appNetworkElement.DataUserSummary found)
	{
		this.m_FoundFriends = new appNetworkElement.DataUserSummary[]
		{
			found
		};
	}
	public void SetFoundFriend(appNetworkElement.DataUserSummary[] founds)
	{
		this.m_FoundFriends = founds;
	}
	/// <summary>
	/// Reuses an existing instance, but the main view is replaced on every call.
	/// </summary>
	public static void Create(appHomeMainView mainView)
	{
		if (appHomeParams.m_Instance == null)
		{
			GameObject gameObject = new GameObject();
			if (gameObject != null)
			{
				appHomeParams.m_Instance = gameObject.AddComponent<appHomeParams>();
			}
		}
		appHomeParams.m_MainViewInstance = mainView;
	}
	public static void Release()
	{
		if (appHomeParams.m_Instance != null)
		{
			// The GameObject is destroyed at once rather than at the end of the frame, and the
			// static is cleared so Instance reads null afterwards.
			UnityEngine.Object.DestroyImmediate(appHomeParams.m_Instance.gameObject);
			appHomeParams.m_Instance = null;
		}
		appHomeParams.m_MainViewInstance = null;
	}
	public void EnqueueInput(string viewName, int touchEvent)
	{
		// Short form that stores an empty string value and 0 as the long value.
		this.EnqueueInput(viewName, touchEvent, string.Empty, 0L);
	}
	public void EnqueueInput(string viewName, int touchEvent, string val1, long val2)
	{
		appHomeParams.HomeInputQueue item = new appHomeParams.HomeInputQueue
		{
			viewName = viewName,
			touchEvent = touchEvent,
			strValue = val1,
			lValue = val2
		};
		this.m_InputQueue.Enqueue(item);
	}
	/// <summary>
	/// Returns null instead of throwing when the queue is empty. GetTopQueue does the same but
	/// leaves the item queued.
	/// </summary>
	public appHomeParams.HomeInputQueue DequeueInput()
	{
		if (this.m_InputQueue.Count > 0)
		{
			return this.m_InputQueue.Dequeue();
		}
		return null;
	}
	public int GetInputQueueNum()
	{
		return this.m_InputQueue.Count;
	}
	public appHomeParams.HomeInputQueue GetTopQueue()
	{
		if (this.m_InputQueue.Count > 0)
		{
			return this.m_InputQueue.Peek();
		}
		return null;
	}
}
