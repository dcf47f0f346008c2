/**
 *  @file       appEventParam.cs
 *  @brief			イベントステージ情報
 *  @date  2015/12/06
 */

using System;
using System.Collections.Generic;
using System.Linq;
using DataQuest = appNetworkElement.DataQuest;
using DataStageEvent = appNetworkElement.DataStageEvent;
using DataBestClearTime = appNetworkElement.DataBestClearTime;

//--------------------------------------------------------------
/// <summary>
/// App event stage parameter class
/// </summary>
//--------------------------------------------------------------
static public class appEventParam
{
  // game global parameter
  static Dictionary<long, EventInfo>	m_NormalDatas = new Dictionary<long, EventInfo>();
  /// <summary>
  /// Each of these four maps is keyed by stage id and holds that stage's events, and Decode decides
  /// which map a stage's events go to from its stage category.
  /// </summary>
  static Dictionary<long, EventInfo>	m_EventDatas = new Dictionary<long, EventInfo>();
  static Dictionary<long, EventInfo>	m_TicketDatas = new Dictionary<long, EventInfo>();
  static Dictionary<long, EventInfo>	m_HardDatas = new Dictionary<long, EventInfo>();

  /// <summary>
  /// Clear state for every normal and hard stage, keyed by stage id. CreateStageClearGraph rebuilds
  /// it and SetStageClearData updates it, and every IsStageOpen, GetClear* and IsQuestClear query
  /// reads it.
  /// </summary>
  static Dictionary<long, ClearInfo> m_ClearInfos = new Dictionary<long, ClearInfo>();
  /// <summary>
  /// A stage with no unlock prerequisites. GetLatestQuestId starts its walk through the unlock
  /// graph here.
  /// </summary>
  static ClearInfo m_Head = null;

	//--------------------------------------------------------------
	/// <summary>
	/// ステージのデータを元にクリア情報の構築を行う
	/// </summary>
	//--------------------------------------------------------------
  public static void CreateStageClearGraph(DataQuest[] datas)
  {
    // The map is emptied first, so if either master list below is missing the method returns with
    // no stages, and every open or clear query then answers false or a default.
    m_ClearInfos.Clear();
    appStageParam.Data[] normal = appStageParam.GetDatas(appCommonParam.StageCategory.NORMAL);
    if(normal == null || normal.Length == 0){
      appDebugMenu.LogWarning("normal data none");
      return;
    }
    appStageParam.Data[] hard = appStageParam.GetDatas(appCommonParam.StageCategory.HARD);
    if(hard == null || hard.Length == 0){
      appDebugMenu.LogWarning("hard data none");
      return;
    }
    // Stage ids must be unique across the normal and hard lists, because Dictionary.Add throws on
    // a key that is already present.
    foreach(appStageParam.Data data in normal){
      var stageId = data.GetIdToLong();
      m_ClearInfos.Add(stageId, new ClearInfo(appCommonParam.StageCategory.NORMAL, stageId));
    }
    foreach(appStageParam.Data data in hard){
      var stageId = data.GetIdToLong();
      m_ClearInfos.Add(stageId, new ClearInfo(appCommonParam.StageCategory.HARD, stageId));
    }
    // Links can be made only after every node exists, because CreateLink looks its prerequisite
    // stages up in m_ClearInfos.
    if(m_ClearInfos.Count > 0){
      foreach(var data in m_ClearInfos){
        // Each node fills its own prerequisite array and adds itself to the successor list of each
        // prerequisite, which gives a two-way graph.
        data.Value.CreateLink();
      }
      // Server clear records are applied after the links exist. A record whose stage is in neither
      // master list creates an extra NORMAL node that has no links.
      if(datas != null && datas.Length > 0){
        foreach(DataQuest data in datas){
          SetStageClearData(data);
        }
      }
      // If several nodes have no prerequisites, the one reached last in the dictionary's
      // enumeration becomes the head.
      foreach(var data in m_ClearInfos)
      {
        // This also matches nodes that SetStageClearData added without links, because their
        // prerequisite count is zero.
        if(data.Value.preCondCount == 0){
          m_Head = data.Value;
        }
      }
    }
  }

  public static void SetStageClearData(DataQuest data)
  {
    // Updating an existing node keeps its links; a stage that is not known yet gets a fresh NORMAL
    // node that has no prerequisites and is therefore always open.
    if(m_ClearInfos.ContainsKey(data.stage_id))
    {
      m_ClearInfos[data.stage_id].UpdateInfo(data);
    }
    else
    {
      m_ClearInfos.Add(data.stage_id, new ClearInfo(appCommonParam.StageCategory.NORMAL, data.stage_id));
      m_ClearInfos[data.stage_id].UpdateInfo(data);
    }
  }

  public static bool IsStageOpen(long stageId)
  {
    // An unknown stage id counts as closed rather than open.
    if(m_ClearInfos.ContainsKey(stageId))
    {
      return m_ClearInfos[stageId].IsOpen();
    }
    return false;
  }

  /// <summary>
  /// true=表示可能, clearData=ステージのクリア情報取得
  /// </summary>
  /// <returns><c>true</c>, if clear datas was gotten, <c>false</c> otherwise.</returns>
  /// <param name="stageId">Stage identifier.</param>
  /// <param name="clearData">Clear data.</param>
  public static bool GetClearDatas(long stageId, out DataQuest clearData)
  {
    // clearData is filled whenever the stage is known, even when the return value says the stage
    // is not open, so callers can still read its records.
    clearData = default(DataQuest);
    if(m_ClearInfos.ContainsKey(stageId))
    {
      ClearInfo info = m_ClearInfos[stageId];
      clearData = info.clearData;
      // The result is the open state, not whether any clear data exists.
      return info.IsOpen();
    }
    return false;
  }

  public static ClearInfo.RecordTimes GetClearTimes(long stageId)
  {
    if(m_ClearInfos.ContainsKey(stageId))
    {
      return m_ClearInfos[stageId].recordTimes;
    }
    return null;
  }

  public static float GetClearTime(long stageId, long questId, bool isMulti)
  {
    // A stage with no clear node gives the same 999 placeholder as a quest that has no recorded
    // time.
    ClearInfo.RecordTimes recordTimes = GetClearTimes(stageId);
    if(recordTimes == null)
    {
      return ClearInfo.RecordTimes.CLEAR_TIME_DEFAULT;
    }
    else
    {
      if(isMulti)
      {
        return recordTimes.GetClearTimeMulti(questId);
      }
      return recordTimes.GetClearTimeSingle(questId);
    }
  }

  public static bool IsQuestClear(long questId)
  {
    // The quest is mapped back to its stage. Its position in that stage's quest list is the bit
    // index used by the stage's clear flags.
    var info = appStageParam.GetDataFromQuestId(questId.ToString());
    DataQuest clearData;
    if(info != null && GetClearDatas(info.GetIdToLong(), out clearData)){
      var quests = info.GetQuests();
      if(quests != null && quests.Length > 0){
        // The loop looks for the quest's index. For example, if the quest is third in the list, i
        // is 2 and bit 2 of the clear data decides the result.
        for(int i = 0; i < quests.Length; ++ i){
          if(quests[i] != null && quests[i].GetIdToLong() == questId){
            // This is only reached when GetClearDatas reported the stage open; a closed stage
            // returns false even if its flags are set.
            if(clearData.IsClear(i)){
              return true;
            }
          }
        }
      }
    }
    return false;
  }

  public static long GetLatestQuestId()
  {
    // -1 means that no clear graph has been built.
    if(m_ClearInfos.Count == 0){
      return - 1;
    }else if(m_Head == null){
      // Keys.ToArray keeps the dictionary's enumeration order, so this returns the first
      // enumerated stage id and not the smallest one.
      var sorted = m_ClearInfos.Keys.ToArray();
      if(sorted != null && sorted.Length > 0){
        return sorted[0];
      }
      return - 1;
    }
    // The walk moves forward while the current stage is fully cleared and stops at the first stage
    // not fully cleared, or at a stage with no non-hard successor. For example, if A is fully
    // cleared and its successors are [hard H, B], the walk moves to B, and returns B if B is not
    // fully cleared.
    ClearInfo info = m_Head;
    while(info != null)
    {
      if(info.postConds.Count == 0){
        break;
      }
      // Bonus quests count here, unlike in IsOpen, so a stage with one bonus quest left stops the
      // walk.
      if(!info.IsClearAll()){
        break;
      }

      ClearInfo next = null;
      // Hard successors are skipped and the first non-hard one in list order is taken.
      for(int i = 0; i < info.postConds.Count; i ++){
        if(info.postConds[i].category != appCommonParam.StageCategory.HARD){
          next = info.postConds[i];
          break;
        }
      }
      if(next == null){
        break;
      }
      info = next;
    }
    // info cannot be null here, because the loop only leaves through a break while info still
    // points at a node.
    return info.stageId;
  }

  public static bool IsClearAllNormalQuest()
  {
    if(m_ClearInfos.Count == 0 || m_ClearInfos == null){
      return false;
    }
    // Nodes that SetStageClearData added with the NORMAL category are checked as well. If there
    // are no normal nodes at all, the result is true.
    foreach(KeyValuePair<long, ClearInfo> kvp in m_ClearInfos)
    {
      if(kvp.Value != null){
        if(kvp.Value.category == appCommonParam.StageCategory.NORMAL){
          if(!kvp.Value.IsClearAll()){
            return false;
          }
        }
      }
    }
    return true;
  }

  /// <summary>
  /// Gets the valid.
  /// </summary>
  /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
  public static bool isValid
  {
    // True when at least one event of any category has been loaded.
    get { return m_NormalDatas.Count > 0 || m_EventDatas.Count > 0 || m_TicketDatas.Count > 0 || m_HardDatas.Count > 0; }
  }

  /// <summary>
  /// Gets the normal datas.
  /// </summary>
  /// <value>The normal datas.</value>
  public static Dictionary<long, EventInfo> normalDatas
  {
    get{ return m_NormalDatas;}
  }
  /// <summary>
  /// Gets the event datas.
  /// </summary>
  /// <value>The event datas.</value>
  public static Dictionary<long, EventInfo> eventDatas
  {
    get{ return m_EventDatas;}
  }

  /// <summary>
  /// Gets the ticket datas.
  /// </summary>
  /// <value>The ticket datas.</value>
  public static Dictionary<long, EventInfo> ticketData
  {
    get{ return m_TicketDatas;}
  }

  /// <summary>
  /// Gets the hard datas.
  /// </summary>
  /// <value>The hard datas.</value>
  public static Dictionary<long, EventInfo> hardData
  {
    get{ return m_HardDatas;}
  }

	//--------------------------------------------------------------
	/// <summary>
	/// 初期化
	/// </summary>
	//--------------------------------------------------------------
	public static void Initialize()
	{
    m_NormalDatas.Clear ();
    m_EventDatas.Clear();
    m_TicketDatas.Clear();
    m_HardDatas.Clear();
  }

  //--------------------------------------------------------------
  /// <summary>
  /// ロード
  /// </summary>
  //--------------------------------------------------------------
  public static void Load(DataStageEvent[] eventDatas)
  {
    // The bool from Decode is dropped, so with an empty input the previous event maps stay as they
    // were.
    Decode(eventDatas);
  }

  public static int GetNormalDataNum()
  {
    if(m_NormalDatas != null)
    {
      return m_NormalDatas.Count;
    }
    return 0;
  }

  public static int GetEventDataNum()
  {
    if(m_EventDatas != null)
    {
      return m_EventDatas.Count;
    }
    return 0;
  }

  public static int GetTicketDataNum()
  {
    if(m_TicketDatas != null)
    {
      return m_TicketDatas.Count;
    }
    return 0;
  }

  public static int GetHardDataNum()
  {
    if(m_HardDatas != null)
    {
      return m_HardDatas.Count;
    }
    return 0;
  }

  public static EventInfo GetNormalValue(int stageId)
  {
    EventInfo param = null;
    // The int argument is widened to long to match the map's keys.
    if(m_NormalDatas.TryGetValue (stageId, out param))
    {
      return param;
    }
    return null;
  }

  public static EventInfo GetEventValue(int stageId)
  {
    EventInfo param = null;
    if(m_EventDatas.TryGetValue(stageId, out param))
    {
      return param;
    }
    return null;
  }

  public static EventInfo GetTicketValue(int stageId)
  {
    EventInfo param = null;
    if(m_TicketDatas.TryGetValue (stageId, out param))
    {
      return param;
    }
    return null;
  }

  public static EventInfo GetHardValue(int stageId)
  {
    EventInfo param = null;
    if(m_HardDatas.TryGetValue (stageId, out param))
    {
      return param;
    }
    return null;
  }

  public static Data[] GetNormalDatas(int stageId)
  {
    if(m_NormalDatas.ContainsKey(stageId))
    {
      var datas = m_NormalDatas[stageId];
      if(datas.datas != null)
      {
        // A new array is returned on each call, so changing it does not change the stored list.
        return datas.datas.ToArray ();
      }
    }
    return null;
  }

  public static Data[] GetEventDatas(int stageId)
  {
    if(m_EventDatas.ContainsKey(stageId))
    {
      var datas = m_EventDatas[stageId];
      if(datas.datas != null)
      {
        return datas.datas.ToArray ();
      }
    }
    return null;
  }

  public static Data[] GetTicketDatas(int stageId)
  {
    if(m_TicketDatas.ContainsKey(stageId))
    {
      var datas = m_TicketDatas[stageId];
      if(datas.datas != null)
      {
        return datas.datas.ToArray ();
      }
    }
    return null;
  }

  public static Data[] GetHardDatas(int stageId)
  {
    if(m_HardDatas.ContainsKey(stageId))
    {
      var datas = m_HardDatas[stageId];
      if(datas.datas != null)
      {
        return datas.datas.ToArray ();
      }
    }
    return null;
  }

	//--------------------------------------------------------------
	/// <summary>
	/// 送信用にEncode
	/// </summary>
	//--------------------------------------------------------------
	public static sysJson Encode()
	{
    return null;
	}

	//--------------------------------------------------------------
	/// <summary>
	/// ロード用にDecode
	/// </summary>
	//--------------------------------------------------------------
	static bool Decode(DataStageEvent[] eventDatas)
	{
    // An empty or null input returns before the maps are cleared, so earlier data survives.
    if(eventDatas == null || eventDatas.Length == 0)
    {
      return false;
    }

    // A successful load replaces the old event data instead of adding to it.
    m_NormalDatas.Clear();
    m_EventDatas.Clear();
    m_TicketDatas.Clear();
    m_HardDatas.Clear();

    for(int i  = 0; i < eventDatas.Length; i ++)
    {
      var json = eventDatas[i];
      int stageId = (int)json.stage_id;
      var stageData = appStageParam.GetData (stageId.ToString());
      Dictionary<long, EventInfo> dict = null;
      // Events whose stage is not in the stage master are filed as normal events.
      if(stageData == null){
        dict = m_NormalDatas;
      }else{
        var category = stageData.GetCategory();
        switch(category){
        case appCommonParam.StageCategory.NORMAL:
          dict = m_NormalDatas;
          break;
        case appCommonParam.StageCategory.EVENT:
          dict = m_EventDatas;
          break;
        case appCommonParam.StageCategory.TICKET:
          dict = m_TicketDatas;
          break;
        case appCommonParam.StageCategory.HARD:
          dict = m_HardDatas;
          break;
        }
      }
      // A category outside these four leaves dict null, and the event is skipped.
      if(dict == null){
        continue;
      }

      // index is the number of distinct stages already in the chosen map, and the key is the
      // event's position in the input array.
      var data = new Data(dict.Count, i.ToString ());
      data.SetParam (json);
      long id = data.GetStageId();
      EventInfo info = null;
      // Events that share a stage id are grouped into one EventInfo, in input order.
      if(!dict.ContainsKey(id))
      {
        info = new EventInfo(id);
        dict.Add(id, info);
      }
      else
      {
        info = dict[stageId];
      }
      // Adding an event of type OPEN also marks this stage as having an open event.
      info.AddData(data);
    }

    return true;
	}

	/// <summary>
	/// All events loaded for one stage, with filters that sort them by the current server time.
	/// </summary>
	public class EventInfo
	{
		public long stageId;
		public List<Data> datas;
		/// <summary>
		/// This only changes from false to true, when AddData receives an OPEN event; Release does
		/// not reset it.
		/// </summary>
		private bool m_IsHaveOpen = false;

		public EventInfo(long stageId)
		{
			this.stageId = stageId;
			this.datas = new List<appEventParam.Data> ();
		}

		public bool isHaveOpen
		{
			get{ return m_IsHaveOpen;}
		}


		/// <summary>
		/// After Release, datas is null, so the outer GetXDatas methods return null for this stage.
		/// </summary>
		public void Release()
		{
			this.stageId = 0;
			if(this.datas != null)
			{
				this.datas.Clear();
				this.datas = null;
			}
		}

		public void AddData(Data data)
		{
			if(data == null) return;
			this.datas.Add(data);
			// One OPEN-type entry anywhere in the list is enough to set the flag.
			if(data.isTypeOpen)
			{
				m_IsHaveOpen = true;
			}
		}

		/// <summary>
		/// Each of these three properties reads the current time on every access, so a result can
		/// change between two calls.
		/// </summary>
		public Data[] willOpenEvents
		{
			get { return this.datas.FindAll(o => o.WillOpenEvent()).ToArray();}
		}

		public Data[] openEvents
		{
			get { return this.datas.FindAll(o => o.IsOpenEvent()).ToArray();}
		}

		public Data[] endEvents
		{
			get { return this.datas.FindAll(o => o.IsEndEvent()).ToArray();}
		}
	}

  /// <summary>
  /// One stage's node in the unlock graph, holding its last clear record, its quest count, its
  /// bonus-quest mask and its best times.
  /// </summary>
  public class ClearInfo
  {
    private appCommonParam.StageCategory m_Category;
    private long m_StageId;
    private int m_QuestNum;
    /// <summary>
    /// Bit i is set when quest i of the stage is a bonus quest. The bonus-insensitive clear check
    /// uses this mask to ignore those quests.
    /// </summary>
    private int m_BonusQuestBit;
    private DataQuest m_ClearData;
    /// <summary>
    /// Stays null until CreateLink runs, and also when the stage has no prerequisites, so
    /// preCondCount is 0 in both cases.
    /// </summary>
    private ClearInfo[] m_PreConds;
    /// <summary>
    /// Filled by the CreateLink calls of other nodes, which add themselves here when this stage is
    /// one of their prerequisites.
    /// </summary>
    private List<ClearInfo> m_PostConds;
    private RecordTimes m_RecordTimes = new RecordTimes();

    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="category">Category.</param>
    /// <param name="stageId">Stage identifier.</param>
    public ClearInfo(appCommonParam.StageCategory category, long stageId)
    {
      m_Category = category;
      m_StageId = stageId;
      // If the stage is missing from the master data, the quest count and bonus mask stay 0.
      appStageParam.Data data = appStageParam.GetData((int)m_StageId);
      if(data != null)
      {
        m_QuestNum = data.GetQuestNum();
        m_BonusQuestBit = 0;
        for(int i = 0; i < m_QuestNum; ++ i){
          var quest = data.GetQuest(i);
          if(quest != null){
            if(quest.IsBonus()){
              // The index is masked to 0–31 so the shift stays inside an int. For example, if
              // quests 0 to 3 exist and quest 2 is a bonus quest, the mask becomes 4.
              m_BonusQuestBit |= 1 << (i & 0x1f);
            }
          }
        }
      }
      
      m_PreConds = null;
      m_PostConds = new List<ClearInfo>();
    }

    /// <summary>
    /// 難易度を取得
    /// </summary>
    /// <value>The category.</value>
    public appCommonParam.StageCategory category
    {
      get { return m_Category; }
    }

    /// <summary>
    /// ステージIDを取得
    /// </summary>
    /// <value>The stage identifier.</value>
    public long stageId
    {
      get { return m_StageId; }
    }

    /// <summary>
    /// DataQuestデータを取得
    /// </summary>
    /// <value>The clear data.</value>
    public DataQuest clearData
    {
      get { return m_ClearData; }
    }

    /// <summary>
    /// 開放条件のステージデータリスト取得
    /// </summary>
    /// <value>The post conditions.</value>
    public List<ClearInfo> postConds
    {
      get { return m_PostConds; }
    }

    /// <summary>
    /// 開放条件のステージ数を取得
    /// </summary>
    /// <value>The pre conditions num.</value>
    public int preCondCount
    {
      get
      {
        if(m_PreConds != null){
          return m_PreConds.Length;
        }
        return 0;
      }
    }

    public RecordTimes recordTimes
    {
      get{ return m_RecordTimes; }
    }

    public void UpdateInfo(DataQuest clearData)
    {
      // The clear record is replaced as a whole, but best times are merged per quest, so quests
      // missing from this update keep their earlier times.
      m_ClearData = clearData;

      var clearTimes = clearData.best_clear_times;
      if(clearTimes != null && clearTimes.Length > 0)
      {
        for(int i = 0, imax = clearTimes.Length; i < imax; i ++)
        {
          m_RecordTimes.UpdateTime(clearTimes[i]);
        }
      }
    }

    /// <summary>
    /// 前提条件、開放条件のリンク作成
    /// </summary>
    public void CreateLink()
    {
      // Clearing first lets the method be called again without keeping a stale array when the
      // stage has no prerequisites.
      m_PreConds = null;
      appStageParam.Data data = appStageParam.GetData(m_StageId.ToString());
      if(data != null)
      {
        var conds = data.GetOpenCondtions();
        if(conds != null && conds.Length > 0)
        {
          // A first condition of 0 means the stage has no prerequisites, so the array stays null
          // and the stage is always open.
          if(conds[0] == 0)
          {
            return;
          }
          m_PreConds = new ClearInfo[conds.Length];
          for(int i= 0; i < m_PreConds.Length; ++ i)
          {
            m_PreConds[i] = null;
            int stageId = (int)conds[i];
            ClearInfo info = null;
            // Prerequisite ids that are not in the graph leave a null slot, and IsOpen skips null
            // slots.
            if(appEventParam.m_ClearInfos.TryGetValue(stageId, out info))
            {
              m_PreConds[i] = info;
              // The Contains check stops a second call from adding this node twice to a
              // prerequisite's successor list.
              if(info.postConds != null && !info.postConds.Contains(this)){
                info.postConds.Add(this);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// A stage is open when it has no prerequisites, when it already has clear flags, or when every
    /// linked prerequisite is cleared without counting its bonus quests.
    /// </summary>
    public bool IsOpen()
    {
      if(m_PreConds == null || m_PreConds.Length == 0){
        return true;
      }
      // Once the stage has any clear flag it stays open, whatever its prerequisites show.
      if(clearData.clear_flags != 0){
        return true;
      }
      for(int i = 0; i < m_PreConds.Length; i ++)
      {
        if(m_PreConds[i] == null){
          continue;
        }
        if(!m_PreConds[i].IsClearAllWithoutBonus()){
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Uses the quest count that the constructor read from the stage master.
    /// </summary>
    public bool IsClearAll()
    {
      return clearData.IsClearAll(m_QuestNum);
    }

    public bool IsClearAllWithoutBonus()
    {
      return clearData.IsClearAllWithoutBonus(m_QuestNum, m_BonusQuestBit);
    }

    /// <summary>
    /// Best times per quest id. Each quest has one slot for single play and one for multi play, and
    /// 999 stands for no record.
    /// </summary>
    public class RecordTimes
    {
      public const float CLEAR_TIME_DEFAULT = 999.0f;
      /// <summary>
      /// Two slots, one per play mode: slot 0 holds the single-play time and slot 1 the multi-play
      /// time.
      /// </summary>
      private const int CLEAR_TIME_BUF = 2;
      private Dictionary<long, RecordTime> m_Dict = new Dictionary<long, RecordTime>();

      public RecordTimes(){}

      public void UpdateTime(DataBestClearTime clearTime)
      {
        long questId = clearTime.quest_id;
        // A slot pair is created the first time a quest id appears, so the TryGetValue below
        // always succeeds.
        if(!m_Dict.ContainsKey(questId)){
          m_Dict.Add(questId, new RecordTime());
        }
        RecordTime time = null;
        if(m_Dict.TryGetValue(questId, out time))
        {
          time.UpdateTime(clearTime.type, clearTime.clear_time);
        }
      }

      public float GetClearTimeSingle(long questId)
      {
        RecordTime time = null;
        if(m_Dict.TryGetValue(questId, out time))
        {
          return time.singleTime;
        }
        return CLEAR_TIME_DEFAULT;
      }

      public float GetClearTimeMulti(long questId)
      {
        RecordTime time = null;
        if(m_Dict.TryGetValue(questId, out time))
        {
          return time.multiTime;
        }
        return CLEAR_TIME_DEFAULT;
      }

      /// <summary>
      /// 値が不正な値かチェック
      /// </summary>
      /// <returns><c>true</c>, if the time is not a valid clear time, <c>false</c> otherwise.</returns>
      /// <param name="time">Time.</param>
      public static bool IsNotClear(float time)
      {
        // Times of 0 or less, and times at or above the 999 placeholder, both count as not
        // cleared, so a default slot reports not cleared.
        if(time <= 0.0f){
          return true;
        }else if(time >= CLEAR_TIME_DEFAULT){
          return true;
        }
        return false;
      }

      class RecordTime
      {
        float[] times = new float[CLEAR_TIME_BUF];

        public RecordTime()
        {
          for(int i = 0; i < CLEAR_TIME_BUF; i ++)
          {
            times[i] = CLEAR_TIME_DEFAULT;
          }
        }

        public float singleTime
        {
          // The getters read fixed slots: singleTime reads slot 0 and multiTime reads slot 1.
          get { if(times != null && times.Length > 0){return times[0];} return CLEAR_TIME_DEFAULT; }
        }
        public float multiTime
        {
          get { if(times != null && times.Length > 0){return times[1];} return CLEAR_TIME_DEFAULT; }
        }

        /// <summary>
        /// クリア時間を更新
        /// </summary>
        /// <param name="questType">Quest type.</param>
        /// <param name="newTime">New time.</param>
        public void UpdateTime(DataBestClearTime.QuestType questType, float newTime)
        {
          // The quest type is used directly as the slot index, so its value must be 0 or 1. The
          // new time overwrites the slot even when it is slower.
          times[(int)questType] = newTime;
        }

      }

    }
  }


  /// <summary>
  /// データクラス
  /// </summary>
	public class Data : appParamData
	{
    /// <summary>
    /// One event entry. SetParam fills it from a network record and Decode fills it from JSON.
    /// </summary>
    protected appCommonParam.EventTypeId m_EventType;
    protected int               m_TypeValue;
    protected long              m_StageId;
    protected long              m_StartAt;
    protected long              m_EndAt;
    protected string            m_Text = string.Empty;   // 内部テキスト

		public Data(int index, string key) : base ( index ,key)
    {}

    /// <summary>
    /// start_at and end_at are copied as they arrive and compared directly with
    /// appNetworkElement.GetCurrentTime.
    /// </summary>
    public void SetParam(DataStageEvent param)
    {
      m_EventType = param.type_id;
      m_TypeValue = param.value;
      m_Text = param.text;
      m_StageId = param.stage_id;
      m_StartAt = param.start_at;
      m_EndAt = param.end_at;
    }

/// <summary>
/// Gets a value indicating whether this is type open.
/// </summary>
/// <value><c>true</c> if is type open; otherwise, <c>false</c>.</value>
    public bool isTypeOpen
    {
      get{ return m_EventType == appCommonParam.EventTypeId.OPEN; }
    }

/// <summary>
/// Gets a value indicating whether this is type weather.
/// </summary>
/// <value><c>true</c> if is type weather; otherwise, <c>false</c>.</value>
    public bool isTypeWeather
    {
      get{ return m_EventType == appCommonParam.EventTypeId.WEATHER; }
    }

/// <summary>
/// Gets a value indicating whether this is type text.
/// </summary>
/// <value><c>true</c> if is type text; otherwise, <c>false</c>.</value>
    public bool isTypeText
    {
      get { return m_EventType == appCommonParam.EventTypeId.TEXT; }
    }

/// <summary>
/// Gets a value indicating whether this is type exp double.
/// </summary>
/// <value><c>true</c> if is type exp double; otherwise, <c>false</c>.</value>
    public bool isTypeExpDouble
    {
      get { return m_EventType == appCommonParam.EventTypeId.EXP_DOUBLE; }
    }

/// <summary>
/// Gets a value indicating whether this is type gold double.
/// </summary>
/// <value><c>true</c> if is type gold double; otherwise, <c>false</c>.</value>
    public bool isTypeGoldDouble
    {
      get { return m_EventType == appCommonParam.EventTypeId.GOLD_DOUBLE; }
    }

/// <summary>
/// Gets a value indicating whether this is type drop triple.
/// </summary>
/// <value><c>true</c> if is type drop triple; otherwise, <c>false</c>.</value>
    public bool isTypeDropTriple
    {
      get { return m_EventType == appCommonParam.EventTypeId.DROP_TRIPLE; }
    }

/// <summary>
/// Gets a value indicating whether this is type stamina half.
/// </summary>
/// <value><c>true</c> if is type stamina half; otherwise, <c>false</c>.</value>
    public bool isTypeStaminaHalf
    {
      get { return m_EventType == appCommonParam.EventTypeId.STAMINA_HALF; }
    }

/// <summary>
/// Gets a value indicating whether this is type drop double.
/// </summary>
/// <value><c>true</c> if is type drop double; otherwise, <c>false</c>.</value>
    public bool isTypeDropDouble
    {
      get { return m_EventType == appCommonParam.EventTypeId.DROP_DOUBLE; }
    }

    public appCommonParam.EventTypeId GetEventType()
    {
      return m_EventType;
    }

    public int GetTypeValue()
    {
      return m_TypeValue;
    }

    public string GetText()
    {
      return m_Text;
    }

    public long GetStageId()
    {
      return m_StageId;
    }

    public long GetStartAt()
    {
      return m_StartAt;
    }

    public long GetEndAt()
    {
      return m_EndAt;
    }

    /// <summary>
    /// 天気値取得
    /// </summary>
    /// <returns>The weather type.</returns>
    public appCommonParam.WeatherPatternId GetWeatherType()
    {
      // For the WEATHER type, the type value holds the weather pattern; every other type falls
      // back to PAT_A.
      if(m_EventType == appCommonParam.EventTypeId.WEATHER){
        return (appCommonParam.WeatherPatternId)m_TypeValue;
      }
      return appCommonParam.WeatherPatternId.PAT_A;
    }


/// <summary>
/// Determines whether this instance is end event.
/// </summary>
/// <returns><c>true</c> if this instance is end event; otherwise, <c>false</c>.</returns>
    public bool IsEndEvent()
    {
      // An event ends only when the end time is strictly earlier than now.
      long currentTime = appNetworkElement.GetCurrentTime();
      return m_EndAt < currentTime;
    }

/// <summary>
/// Determines whether this instance is open event.
/// </summary>
/// <returns><c>true</c> if this instance is open event; otherwise, <c>false</c>.</returns>
    public bool IsOpenEvent()
    {
      long currentTime = appNetworkElement.GetCurrentTime();
      // Both bounds are inclusive. With start 100, end 200 and now 200, the event is open and not
      // yet ended.
      return (m_StartAt <= currentTime && !(currentTime > m_EndAt));
    }

/// <summary>
/// Wills the open event.
/// </summary>
/// <returns><c>true</c> if will open event; otherwise, <c>false</c>.</returns>
    public bool WillOpenEvent()
    {
      long currentTime = appNetworkElement.GetCurrentTime();
      // Only strictly before the start time; at now equal to the start time, IsOpenEvent is
      // already true.
      return (currentTime < m_StartAt );
    }
    
		//--------------------------------------------------------------
		/// <summary>
		/// 送信用にEncode
		/// </summary>
		//--------------------------------------------------------------
		public override sysJson Encode()
		{
			return base.Encode();
		}

		//--------------------------------------------------------------
		/// <summary>
		/// ロード用にDecode
		/// </summary>
		//--------------------------------------------------------------
		public override bool Decode(sysJson json)
		{
			if(!base.Decode(json))
				return false;
			
      m_EventType = (appCommonParam.EventTypeId)json.GetFieldInt("type");
      m_TypeValue = json.GetFieldInt("typeVal");
      m_Text      = json.GetFieldStringSafe("text");
      m_StageId   = (int)json.GetFieldLong("stage");

      // The Unix epoch is used as the base, so both timestamps become seconds since then, the same
      // form that SetParam receives.
      DateTime utcBaseTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);//standard UTC basic daytime

      string time = json.GetFieldString("start_at");
      // The text must match this pattern exactly or ParseExact throws. A null provider means the
      // current culture is used.
      DateTime start_at = DateTime.ParseExact (time, "yyyy/MM/dd HH:mm", null);//string to DateTime data format
      // The parsed value has no time-zone kind, so ToUniversalTime treats it as local device time.
      // For example, 09:00 on a UTC+9 device becomes 00:00 UTC.
      start_at = start_at.ToUniversalTime();//timeZone change
      TimeSpan ts = start_at - utcBaseTime;//calculate seconds from standard time
      m_StartAt = (long)ts.TotalSeconds;

      time = json.GetFieldString("end_at");
      DateTime end_at = DateTime.ParseExact (time, "yyyy/MM/dd HH:mm", null);//string to DateTime data format
      end_at = end_at.ToUniversalTime();//timeZone change
      ts = end_at - utcBaseTime;//calculate seconds from standard time
      m_EndAt = (long)ts.TotalSeconds;
			
			return true;
		}
	}
}
