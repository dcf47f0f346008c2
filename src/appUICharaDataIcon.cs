/*
 * Drives one character icon in the UI from one of several data sources: the player's own unit, a
 * friend, a received friend request, a buddy, or a bare character parameter or dummy record. The
 * constructor picks a battle or list icon, and the optional child visuals are then wired one by
 * one through the name or reference setters; every later step skips a visual that was never wired.
 * Each data setter records which id is live and sets m_ParamType, which in turn steers isValid,
 * GetCharaData and where ChangeDispType reads stats from. ChangeDispType shows at most one overlay
 * (level, luck, HP, attack, speed, rarity or number), and SetLevel repeats its level-cap rule.
 * Visuals wired after data is assigned stay stale until ChangeDispType or SetLevel runs again.
 */
using UnityEngine;

public class appUICharaDataIcon
{
	private GameObject m_Root;

	private appUICharaIcon m_Icon;

	private UILabel m_Level;

	private GameObject m_LvMax;

	private GameObject m_LvMaxWithTas;

	/// <summary>
	/// Level last passed to SetLevel; used for the cap checks and to pick the per-level stat block.
	/// </summary>
	private int m_LevelValue;

	private appUILuckIcon m_LuckIcon;

	private UILabel m_HP;

	private UILabel m_Attack;

	private UILabel m_Speed;

	private UILabel m_Rarity;

	private UILabel m_Number;

	private GameObject m_New;

	private GameObject m_Friend;

	private GameObject m_Using;

	private GameObject m_Lock;

	private GameObject m_Select;

	private appUICharaDataIcon.DispType m_DispType;

	private appUICharaDataIcon.ParamType m_ParamType;

	private long m_CharaDataId;

	private long m_FriendDataId;

	private long m_FriendCharaDataId;

	/// <summary>
	/// Sum of base, bonus and extended luck as written by SetLuck; SetEmpty resets it to 0.
	/// </summary>
	private int m_Luck = 1;

	/// <summary>
	/// Stays -1 until SetCharaParamId runs while an icon exists.
	/// </summary>
	private int m_CharaParamId = -1;

	private appCharaParam.Data m_ParamData;

	/// <summary>
	/// Record supplied by SetCharaDataDummy; the PARAM branch of ChangeDispType reads its stats
	/// when its char_id is a valid server id.
	/// </summary>
	private appNetworkElement.DataChara m_CharaDataDummy;

	/// <summary>
	/// Tweens found under the root; group 2 is played whenever the icon frame reports rainbow.
	/// </summary>
	private NGUITweenList m_Tweens;

	private static readonly string LEVEL_PREFIX = "Lv.";

	private static readonly string NUMBER_PREFIX = "No.";

	public bool isValid
	{
		// Each source type has its own validity test: UNIT needs a valid unit id, the three friend
		// kinds need a valid friend id, PARAM needs loaded parameter data, and NONE is never
		// valid.
		get
		{
			switch (this.m_ParamType)
			{
			case appUICharaDataIcon.ParamType.UNIT:
				return appNetworkUtil.IsValidServerId(this.m_CharaDataId);
			case appUICharaDataIcon.ParamType.FRIEND:
			case appUICharaDataIcon.ParamType.RECIEVE_FRIEND:
			case appUICharaDataIcon.ParamType.BUDDY:
				return appNetworkUtil.IsValidServerId(this.m_FriendDataId);
			case appUICharaDataIcon.ParamType.PARAM:
				return this.m_ParamData != null;
			}
			return false;
		}
	}

	public bool isFriend
	{
		get
		{
			return this.m_ParamType == appUICharaDataIcon.ParamType.FRIEND || this.m_ParamType == appUICharaDataIcon.ParamType.RECIEVE_FRIEND || this.m_ParamType == appUICharaDataIcon.ParamType.BUDDY;
		}
	}

	public bool isActive
	{
		get
		{
			return this.m_Root != null && this.m_Root.activeSelf;
		}
	}

	public appUICharaIcon charaIcon
	{
		get
		{
			return this.m_Icon;
		}
	}

	public appCharaParam.Data paramData
	{
		get
		{
			return this.m_ParamData;
		}
	}

	public appCharaParam.Data.Param levelParam
	{
		get
		{
			if (this.m_ParamData != null)
			{
				return this.m_ParamData.GetParam(this.m_LevelValue);
			}
			return null;
		}
	}

	public appUICharaDataIcon.ParamType paramType
	{
		get
		{
			return this.m_ParamType;
		}
	}

	public appUICharaDataIcon.DispType Disp
	{
		get
		{
			return this.m_DispType;
		}
	}

	public bool isLevelMax
	{
		get
		{
			// False when no parameter data is loaded, whatever the level.
			return (this.paramData != null) ? (this.level >= this.paramData.GetLvMax()) : false;
		}
	}

	public bool isLock
	{
		get
		{
			// Reads the lock flag by the unit id, which the friend and buddy setters reset to 0.
			return appPlayerPrefs.IsLockUnit(this.m_CharaDataId);
		}
	}

	public bool isNew
	{
		get
		{
			return this.m_New != null && this.m_New.activeSelf;
		}
	}

	public bool isEmpty
	{
		get
		{
			// An icon that was never created, or was released, counts as empty.
			return (this.m_Icon == null) ? true : this.m_Icon.IsEmpty;
		}
	}

	public bool isIconLoading
	{
		get
		{
			if (this.m_Icon != null)
			{
				return this.m_Icon.isLoading;
			}
			return false;
		}
	}

	public bool isIconLoaded
	{
		get
		{
			if (this.m_Icon != null)
			{
				return this.m_Icon.isLoaded;
			}
			return false;
		}
	}

	public bool isIconSetuped
	{
		get
		{
			if (this.m_Icon != null)
			{
				return this.m_Icon.isSetuped;
			}
			return false;
		}
	}

	public long dataId
	{
		get
		{
			return this.m_CharaDataId;
		}
	}

	public int paramId
	{
		get
		{
			return this.m_CharaParamId;
		}
	}

	public long friendId
	{
		get
		{
			return this.m_FriendDataId;
		}
	}

	public long friendCharaId
	{
		get
		{
			return this.m_FriendCharaDataId;
		}
	}

	public int level
	{
		get
		{
			return this.m_LevelValue;
		}
	}

	public int luck
	{
		get
		{
			return this.m_Luck;
		}
	}

	public GameObject rootObject
	{
		get
		{
			return this.m_Root;
		}
	}

	public appUICharaDataIcon(GameObject root, appUICharaDataIcon.IconType iconType)
	{
		this.Initialize(root, iconType);
	}

	/// <summary>
	/// An IconType outside the two cases leaves m_Icon as it was, which is null on first
	/// construction. The ChangeDispType call applies the current display type, LEVEL by default;
	/// since nothing is wired and no data is loaded yet, it can only switch off the icon flash.
	/// </summary>
	public void Initialize(GameObject root, appUICharaDataIcon.IconType iconType)
	{
		this.m_Root = root;
		switch (iconType)
		{
		case appUICharaDataIcon.IconType.BATTLE:
			this.m_Icon = new appUICharaBattleIcon(root);
			break;
		case appUICharaDataIcon.IconType.LIST:
			this.m_Icon = new appUICharaListIcon(root);
			break;
		}
		this.ChangeDispType(this.m_DispType);
		this.m_Tweens = new NGUITweenList();
		if (this.m_Tweens != null)
		{
			this.m_Tweens.Initialize(root, true);
		}
	}

	/// <summary>
	/// Only the icon is released and cleared; afterwards Update, SetActive and the data setters
	/// leave the icon out, while the root and the tweens stay in place.
	/// </summary>
	public void Release()
	{
		if (this.m_Icon != null)
		{
			this.m_Icon.Release();
			this.m_Icon = null;
		}
	}

	public void Update()
	{
		if (this.charaIcon != null)
		{
			this.charaIcon.Update();
		}
	}

	public void Activate()
	{
		this.SetActive(true);
	}

	public void Deactivate()
	{
		this.SetActive(false);
	}

	/// <summary>
	/// The root and the icon are toggled together so the icon's own state follows the GameObject.
	/// </summary>
	public void SetActive(bool isActive)
	{
		if (this.m_Root != null)
		{
			this.m_Root.SetActive(isActive);
		}
		if (this.m_Icon != null)
		{
			this.m_Icon.SetActive(isActive);
		}
	}

	/// <summary>
	/// Shows the New badge from the stored flag and hides the Friend badge. Luck, level and
	/// parameters change only when a stored record exists for the id; otherwise the previous values
	/// stay shown.
	/// </summary>
	public void SetCharaDataId(long id)
	{
		this.m_CharaDataId = id;
		this.m_FriendDataId = 0L;
		bool disp = appPlayerPrefs.IsCharaFlagNew(id);
		this.SetNewDisp(disp);
		this.SetFriendDisp(false);
		appNetworkElement.DataChara d;
		if (appPlayerPrefs.TryGetCharaData(this.m_CharaDataId, out d))
		{
			this.SetLuck(d.luck, d.bonus_luck, d.extend_luck);
			this.SetCharaParamId(d.char_id, (int)d.level, true);
		}
		if (this.charaIcon != null && this.m_Tweens != null && this.charaIcon.IsFrameRainbow)
		{
			NGUITweenList.Group group = this.m_Tweens.GetGroup(2);
			if (group != null)
			{
				group.Play(true);
			}
		}
		// Written after SetCharaParamId, which sets PARAM, so UNIT is what remains.
		this.m_ParamType = appUICharaDataIcon.ParamType.UNIT;
	}

	/// <summary>
	/// Stores the record first so the ChangeDispType run inside SetCharaParamId can read the
	/// dummy's stats.
	/// </summary>
	public void SetCharaDataDummy(appNetworkElement.DataChara dummy, bool isLoad)
	{
		this.m_CharaDataDummy = dummy;
		this.SetCharaParamId(dummy.char_id, (int)dummy.level, isLoad);
	}

	/// <summary>
	/// Uses level 1.
	/// </summary>
	public void SetCharaParamId(int id, bool isLoad)
	{
		this.SetCharaParamId(id, 1, isLoad);
	}

	/// <summary>
	/// Nothing is loaded when there is no icon. When GetData returns null, m_ParamData becomes null
	/// and the level is not updated, so the level visuals fall back to the no-data branch of
	/// ChangeDispType. Any caller that is not showing a bare parameter sets m_ParamType again after
	/// this returns.
	/// </summary>
	public void SetCharaParamId(int id, int level, bool isLoad)
	{
		if (this.m_Icon != null)
		{
			this.m_CharaParamId = id;
			this.m_ParamData = appCharaParam.GetData(id);
			if (this.m_ParamData != null)
			{
				this.m_Icon.SetCharaParamId(this.m_ParamData, isLoad);
				this.SetLevel(level);
			}
			this.ChangeDispType(this.m_DispType);
		}
		if (this.charaIcon != null && this.m_Tweens != null && this.charaIcon.IsFrameRainbow)
		{
			NGUITweenList.Group group = this.m_Tweens.GetGroup(2);
			if (group != null)
			{
				group.Play(true);
			}
		}
		this.m_ParamType = appUICharaDataIcon.ParamType.PARAM;
	}

	/// <summary>
	/// Shows the friend's leader character. If no stored friend record matches the id, the friend
	/// character id and the parameters keep their previous values but the type still becomes
	/// FRIEND.
	/// </summary>
	public void SetFriendParamId(long id)
	{
		this.m_CharaDataId = 0L;
		this.m_FriendDataId = id;
		bool disp = false;
		this.SetNewDisp(disp);
		this.SetFriendDisp(true);
		appNetworkElement.DataFriend f;
		if (appPlayerPrefs.TryGetFriendData(id, out f))
		{
			appNetworkElement.DataChara leader_user_char = f.friend_user.leader_user_char;
			this.m_FriendCharaDataId = leader_user_char.id;
			this.SetCharaParamId(leader_user_char.char_id, (int)leader_user_char.level, true);
		}
		this.m_ParamType = appUICharaDataIcon.ParamType.FRIEND;
	}

	/// <summary>
	/// Takes the record directly, so unlike the id-based variant it always loads the leader
	/// character.
	/// </summary>
	public void SetFriendParam(appNetworkElement.DataFriend friend)
	{
		this.m_CharaDataId = 0L;
		this.m_FriendDataId = friend.friend_user.id;
		bool disp = false;
		this.SetNewDisp(disp);
		this.SetFriendDisp(true);
		appNetworkElement.DataChara leader_user_char = friend.friend_user.leader_user_char;
		this.m_FriendCharaDataId = leader_user_char.id;
		this.SetCharaParamId(leader_user_char.char_id, (int)leader_user_char.level, true);
		this.m_ParamType = appUICharaDataIcon.ParamType.FRIEND;
	}

	/// <summary>
	/// Same as SetFriendParamId but looks the id up among received friend data.
	/// </summary>
	public void SetFriendRecieveParamId(long id)
	{
		this.m_CharaDataId = 0L;
		this.m_FriendDataId = id;
		bool disp = false;
		this.SetNewDisp(disp);
		this.SetFriendDisp(true);
		appNetworkElement.DataFriend f;
		if (appPlayerPrefs.TryGetReceivedFriendData(id, out f))
		{
			appNetworkElement.DataChara leader_user_char = f.friend_user.leader_user_char;
			this.m_FriendCharaDataId = leader_user_char.id;
			this.SetCharaParamId(leader_user_char.char_id, (int)leader_user_char.level, true);
		}
		this.m_ParamType = appUICharaDataIcon.ParamType.RECIEVE_FRIEND;
	}

	public void SetFriendRecieveParam(appNetworkElement.DataFriend friend)
	{
		this.m_CharaDataId = 0L;
		this.m_FriendDataId = friend.friend_user.id;
		bool disp = false;
		this.SetNewDisp(disp);
		this.SetFriendDisp(true);
		appNetworkElement.DataChara leader_user_char = friend.friend_user.leader_user_char;
		this.m_FriendCharaDataId = leader_user_char.id;
		this.SetCharaParamId(leader_user_char.char_id, (int)leader_user_char.level, true);
		this.m_ParamType = appUICharaDataIcon.ParamType.RECIEVE_FRIEND;
	}

	/// <summary>
	/// Same as SetFriendParamId but looks the id up among buddy data.
	/// </summary>
	public void SetBuddyParamId(long id)
	{
		this.m_CharaDataId = 0L;
		this.m_FriendDataId = id;
		bool disp = false;
		this.SetNewDisp(disp);
		this.SetFriendDisp(true);
		appNetworkElement.DataFriend buddy;
		if (appPlayerPrefs.TryGetBuddyData(id, out buddy))
		{
			appNetworkElement.DataChara leader_user_char = buddy.friend_user.leader_user_char;
			this.m_FriendCharaDataId = leader_user_char.id;
			this.SetCharaParamId(leader_user_char.char_id, (int)leader_user_char.level, true);
		}
		this.m_ParamType = appUICharaDataIcon.ParamType.BUDDY;
	}

	public void SetBuddyParam(appPlayerPrefs.BuddyInfo buddy)
	{
		this.m_CharaDataId = 0L;
		this.m_FriendDataId = buddy.data.friend_user.id;
		bool disp = false;
		this.SetNewDisp(disp);
		this.SetFriendDisp(true);
		appNetworkElement.DataChara leader_user_char = buddy.data.friend_user.leader_user_char;
		this.m_FriendCharaDataId = leader_user_char.id;
		this.SetCharaParamId(leader_user_char.char_id, (int)leader_user_char.level, true);
		this.m_ParamType = appUICharaDataIcon.ParamType.BUDDY;
	}

	/// <summary>
	/// With parameter data and the LEVEL type, the badge choice depends on level versus the level
	/// cap and on whether every extended stat has reached its own cap. Without parameter data, only
	/// the plain level label can appear. The chosen type is stored at the end, so calls made during
	/// this method still see the old type.
	/// </summary>
	public void ChangeDispType(appUICharaDataIcon.DispType type)
	{
		bool flag = true;
		if (this.paramData != null)
		{
			if (type == appUICharaDataIcon.DispType.LEVEL)
			{
				// Example: caps of 50, 30 and 0 with extend values of 50, 30 and 0 give false,
				// because a cap below 1 never counts as reached; the plain max badge is shown.
				bool extMaxReached = true;
				appNetworkElement.DataChara charaData = this.GetCharaData();
				// Extended stats count only for a record with a valid owner id; others never get
				// the extended badge.
				if (appNetworkUtil.IsValidServerId(charaData.user_id))
				{
					float extLifeMax = this.paramData.GetExtLifeMax();
					float extAtkMax = this.paramData.GetExtAtkMax();
					float extSpdMax = this.paramData.GetExtSpdMax();
					extMaxReached = true;
					// The stored extend values are cast to int before comparison, so any fraction
					// is dropped.
					extMaxReached &= ((int)charaData.extend_hp >= extLifeMax && extLifeMax >= 1f);
					extMaxReached &= ((int)charaData.extend_attack >= extAtkMax && extAtkMax >= 1f);
					extMaxReached &= ((int)charaData.extend_speed >= extSpdMax && extSpdMax >= 1f);
				}
				else
				{
					extMaxReached = false;
				}
				int lvMax = this.paramData.GetLvMax();
				if (this.m_Level != null)
				{
					// Exactly one of the three level visuals is shown: the plain label below the
					// cap, otherwise either the plain max badge or the extended max badge, chosen
					// by extMaxReached.
					this.m_Level.gameObject.SetActive(this.level < lvMax);
				}
				if (this.m_LvMax != null)
				{
					this.m_LvMax.SetActive(this.level >= lvMax && !extMaxReached);
				}
				if (this.m_LvMaxWithTas != null)
				{
					// flag is always true here, so this is the same as showing the badge when
					// level >= lvMax and extMaxReached is true.
					this.m_LvMaxWithTas.SetActive(this.level >= lvMax && extMaxReached == flag);
				}
				if (this.m_Icon != null)
				{
					// The flash follows the level cap alone, whatever the extended stats are.
					this.m_Icon.SetActivateFlash(this.level >= lvMax);
				}
			}
			else
			{
				if (this.m_Level != null)
				{
					this.m_Level.gameObject.SetActive(false);
				}
				if (this.m_LvMax != null)
				{
					this.m_LvMax.SetActive(false);
				}
				if (this.m_LvMaxWithTas != null)
				{
					this.m_LvMaxWithTas.SetActive(false);
				}
				if (this.m_Icon != null)
				{
					this.m_Icon.SetActivateFlash(false);
				}
			}
		}
		else
		{
			if (this.m_Level != null)
			{
				this.m_Level.gameObject.SetActive(type == appUICharaDataIcon.DispType.LEVEL);
			}
			if (this.m_LvMax != null)
			{
				this.m_LvMax.SetActive(false);
			}
			if (this.m_LvMaxWithTas != null)
			{
				this.m_LvMaxWithTas.SetActive(false);
			}
			if (this.m_Icon != null)
			{
				this.m_Icon.SetActivateFlash(false);
			}
		}
		// Each stat label is shown only for its own type, so MAX or any other type hides every
		// overlay.
		if (this.m_LuckIcon != null)
		{
			this.m_LuckIcon.Root.SetActive(type == appUICharaDataIcon.DispType.LUCK);
		}
		if (this.m_HP != null)
		{
			this.m_HP.gameObject.SetActive(type == appUICharaDataIcon.DispType.HP);
		}
		if (this.m_Attack != null)
		{
			this.m_Attack.gameObject.SetActive(type == appUICharaDataIcon.DispType.ATTACK);
		}
		if (this.m_Speed != null)
		{
			this.m_Speed.gameObject.SetActive(type == appUICharaDataIcon.DispType.SPEED);
		}
		if (this.m_Rarity != null)
		{
			this.m_Rarity.gameObject.SetActive(type == appUICharaDataIcon.DispType.RARITY);
		}
		if (this.m_Number != null)
		{
			this.m_Number.gameObject.SetActive(type == appUICharaDataIcon.DispType.NUMBER);
		}
		// Groups 3 and 10 of the icon's tweens restart on every display change once parameter data
		// is loaded.
		if (this.m_Icon != null && this.paramData != null && this.m_Icon.Tweens != null)
		{
			NGUITweenList.Group group = this.m_Icon.Tweens.GetGroup(3);
			if (group != null)
			{
				group.Play(true);
			}
			group = this.m_Icon.Tweens.GetGroup(10);
			if (group != null)
			{
				group.Play(true);
			}
		}
		// Only UNIT and PARAM sources fill the HP, attack and speed labels; for the friend kinds
		// these labels keep their earlier text.
		switch (this.m_ParamType)
		{
		case appUICharaDataIcon.ParamType.UNIT:
		{
			appNetworkElement.DataChara chara;
			if (appPlayerPrefs.TryGetCharaData(this.m_CharaDataId, out chara))
			{
				this.SetupCharaParams(chara, type);
			}
			break;
		}
		case appUICharaDataIcon.ParamType.PARAM:
			if (appNetworkUtil.IsValidServerId(this.m_CharaDataDummy.char_id))
			{
				this.SetupCharaParams(this.m_CharaDataDummy, type);
			}
			else
			{
				// Without a usable dummy, a record is built from the parameter id and the
				// per-level stat block; its extended-stat fields keep their default values.
				appNetworkElement.DataChara chara4 = default(appNetworkElement.DataChara);
				chara4.id = 0L;
				chara4.char_id = this.m_CharaParamId;
				chara4.param = ((this.m_ParamData != null) ? this.m_ParamData.GetParam(this.m_LevelValue) : null);
				this.SetupCharaParams(chara4, type);
			}
			break;
		}
		if (type == appUICharaDataIcon.DispType.RARITY && this.paramData != null && this.m_Rarity != null)
		{
			this.m_Rarity.text = "★" + this.paramData.GetRarity();
		}
		// The number label stays hidden when no collection entry exists or its number is 0 or
		// less; this overrides the visibility set above.
		if (type == appUICharaDataIcon.DispType.NUMBER)
		{
			string text = string.Empty;
			appCollectionParam.Data data = appCollectionParam.GetData(this.paramId);
			if (data != null)
			{
				int no = data.GetNo();
				if (no > 0)
				{
					text = no.ToString();
				}
			}
			if (this.m_Number != null)
			{
				this.m_Number.text = appUICharaDataIcon.NUMBER_PREFIX + text;
				this.m_Number.gameObject.SetActive(!string.IsNullOrEmpty(text));
			}
		}
		this.m_DispType = type;
	}

	/// <summary>
	/// The label text is always updated, but visibility is recomputed only under the LEVEL type
	/// with data loaded. Unlike ChangeDispType, this does not change the icon flash.
	/// </summary>
	public void SetLevel(int lv)
	{
		bool flag = true;
		if (this.m_Level != null)
		{
			this.m_Level.text = appUICharaDataIcon.LEVEL_PREFIX + lv.ToString();
		}
		this.m_LevelValue = lv;
		if (this.m_DispType == appUICharaDataIcon.DispType.LEVEL && this.paramData != null)
		{
			bool extMaxReached = true;
			appNetworkElement.DataChara charaData = this.GetCharaData();
			if (appNetworkUtil.IsValidServerId(charaData.user_id))
			{
				float extLifeMax = this.paramData.GetExtLifeMax();
				float extAtkMax = this.paramData.GetExtAtkMax();
				float extSpdMax = this.paramData.GetExtSpdMax();
				extMaxReached = true;
				extMaxReached &= ((int)charaData.extend_hp >= extLifeMax && extLifeMax >= 1f);
				extMaxReached &= ((int)charaData.extend_attack >= extAtkMax && extAtkMax >= 1f);
				extMaxReached &= ((int)charaData.extend_speed >= extSpdMax && extSpdMax >= 1f);
			}
			else
			{
				extMaxReached = false;
			}
			int lvMax = this.paramData.GetLvMax();
			if (this.m_Level != null)
			{
				this.m_Level.gameObject.SetActive(lv < lvMax);
			}
			if (this.m_LvMax != null)
			{
				this.m_LvMax.SetActive(lv >= lvMax && !extMaxReached);
			}
			if (this.m_LvMaxWithTas != null)
			{
				this.m_LvMaxWithTas.SetActive(lv >= lvMax && extMaxReached == flag);
			}
		}
	}

	public void SetLuck(int luck, int bonus, int ext)
	{
		if (this.m_LuckIcon != null)
		{
			this.m_LuckIcon.SetLuckValue(luck, bonus, ext);
		}
		// Example: luck 10, bonus 5 and ext 3 store 18.
		this.m_Luck = luck + bonus + ext;
	}

	/// <summary>
	/// Clears ids, level and luck, and hides the level, luck, stat and badge visuals. m_ParamData
	/// and m_CharaParamId are left as they were, but isValid reports false because the type is
	/// NONE.
	/// </summary>
	public void SetEmpty()
	{
		this.m_ParamType = appUICharaDataIcon.ParamType.NONE;
		this.m_CharaDataId = 0L;
		this.m_FriendDataId = 0L;
		this.m_LevelValue = 0;
		this.m_Luck = 0;
		if (this.m_Level != null)
		{
			this.m_Level.gameObject.SetActive(false);
		}
		if (this.m_LvMax != null)
		{
			this.m_LvMax.SetActive(false);
		}
		if (this.m_LvMaxWithTas != null)
		{
			this.m_LvMaxWithTas.SetActive(false);
		}
		if (this.m_LuckIcon != null)
		{
			this.m_LuckIcon.Root.SetActive(false);
		}
		if (this.m_HP != null)
		{
			this.m_HP.gameObject.SetActive(false);
		}
		if (this.m_Attack != null)
		{
			this.m_Attack.gameObject.SetActive(false);
		}
		if (this.m_Speed != null)
		{
			this.m_Speed.gameObject.SetActive(false);
		}
		if (this.m_Rarity != null)
		{
			this.m_Rarity.gameObject.SetActive(false);
		}
		if (this.m_Icon != null)
		{
			this.m_Icon.SetEmpty();
		}
		this.SetNewDisp(false);
		this.SetFriendDisp(false);
	}

	/// <summary>
	/// Assigns only when a child is found, so an earlier label survives a failed search.
	/// </summary>
	public void SetLevelLabel(string name)
	{
		GameObject gameObject = NGUIUtil.FindChildAll(this.m_Root, name, true);
		if (gameObject != null)
		{
			this.SetLevelLabel(gameObject.GetComponent<UILabel>());
		}
	}

	public void SetLevelLabel(UILabel label)
	{
		this.m_Level = label;
	}

	/// <summary>
	/// Unlike SetLevelLabel, the search result is stored whatever it is, replacing any earlier
	/// object.
	/// </summary>
	public void SetLvMaxObject(string name)
	{
		this.SetLvMaxObject(NGUIUtil.FindChildAll(this.m_Root, name, true));
	}

	public void SetLvMaxObject(GameObject obj)
	{
		this.m_LvMax = obj;
	}

	public void SetLvMaxWithTas(string name)
	{
		this.SetLvMaxWithTas(NGUIUtil.FindChildAll(this.m_Root, name, true));
	}

	public void SetLvMaxWithTas(GameObject obj)
	{
		this.m_LvMaxWithTas = obj;
	}

	/// <summary>
	/// Passes an empty name for the bonus luck label.
	/// </summary>
	public void SetLuckObjects(string root, string back, string backMax, string label, string max, string ext)
	{
		this.SetLuckObjects(root, back, backMax, label, max, string.Empty, ext);
	}

	/// <summary>
	/// The luck icon is created only on the first call, so later calls rebind its parts under the
	/// first root and ignore the root name.
	/// </summary>
	public void SetLuckObjects(string root, string back, string backMax, string label, string max, string bonus, string ext)
	{
		if (this.m_LuckIcon == null)
		{
			this.m_LuckIcon = new appUILuckIcon(NGUIUtil.FindChildAll(this.m_Root, root, true), false);
		}
		if (this.m_LuckIcon != null)
		{
			this.m_LuckIcon.SetBack(back);
			this.m_LuckIcon.SetBackMax(backMax);
			this.m_LuckIcon.SetLuckLabel(label);
			this.m_LuckIcon.SetLuckMax(max);
			this.m_LuckIcon.SetBonusLuckLabel(bonus);
			this.m_LuckIcon.SetExtLuckLabel(ext);
		}
	}

	public void SetHPLabel(string name)
	{
		this.SetHPLabel(NGUIUtil.FindChildComponentAll<UILabel>(this.m_Root, name, true));
	}

	public void SetHPLabel(UILabel label)
	{
		this.m_HP = label;
	}

	public void SetAttackLabel(string name)
	{
		this.SetAttackLabel(NGUIUtil.FindChildComponentAll<UILabel>(this.m_Root, name, true));
	}

	public void SetAttackLabel(UILabel label)
	{
		this.m_Attack = label;
	}

	public void SetSpeedLabel(string name)
	{
		this.SetSpeedLabel(NGUIUtil.FindChildComponentAll<UILabel>(this.m_Root, name, true));
	}

	public void SetSpeedLabel(UILabel label)
	{
		this.m_Speed = label;
	}

	public void SetRarityLabel(string name)
	{
		this.SetRarityLabel(NGUIUtil.FindChildComponentAll<UILabel>(this.m_Root, name, true));
	}

	public void SetRarityLabel(UILabel label)
	{
		this.m_Rarity = label;
	}

	public void SetNumberLabel(string name)
	{
		this.SetNumberLabel(NGUIUtil.FindChildComponentAll<UILabel>(this.m_Root, name, true));
	}

	public void SetNumberLabel(UILabel label)
	{
		this.m_Number = label;
	}

	public void SetNew(string name)
	{
		this.SetNew(NGUIUtil.FindChildAll(this.m_Root, name, true));
	}

	public void SetNew(GameObject obj)
	{
		this.m_New = obj;
	}

	public void SetNewDisp(bool isDisp)
	{
		if (this.m_New != null)
		{
			this.m_New.SetActive(isDisp);
		}
	}

	public void SetFriend(string name)
	{
		this.SetFriend(NGUIUtil.FindChildAll(this.m_Root, name, true));
	}

	public void SetFriend(GameObject obj)
	{
		this.m_Friend = obj;
	}

	public void SetFriendDisp(bool isDisp)
	{
		if (this.m_Friend != null)
		{
			this.m_Friend.SetActive(isDisp);
		}
	}

	public void SetUsing(string name)
	{
		this.SetUsing(NGUIUtil.FindChildAll(this.m_Root, name, true));
	}

	public void SetUsing(GameObject obj)
	{
		this.m_Using = obj;
	}

	/// <summary>
	/// Using and Select are mutually exclusive: showing one hides the other. The nested call passes
	/// false, so it never recurses again.
	/// </summary>
	public void SetUsingDisp(bool isDisp)
	{
		// The object is toggled only when its state differs.
		if (this.m_Using != null && this.m_Using.activeSelf != isDisp)
		{
			this.m_Using.SetActive(isDisp);
		}
		if (isDisp)
		{
			this.SetSelectDisp(false);
		}
	}

	public void SetLock(string name)
	{
		this.SetLock(NGUIUtil.FindChildAll(this.m_Root, name, true));
	}

	public void SetLock(GameObject obj)
	{
		this.m_Lock = obj;
	}

	public void SetLockDisp(bool isDisp)
	{
		if (this.m_Lock != null && this.m_Lock.activeSelf != isDisp)
		{
			this.m_Lock.SetActive(isDisp);
		}
	}

	public void SetSelect(string name)
	{
		this.SetSelect(NGUIUtil.FindChildAll(this.m_Root, name, true));
	}

	public void SetSelect(GameObject obj)
	{
		this.m_Select = obj;
	}

	public void SetSelectDisp(bool isDisp)
	{
		if (this.m_Select != null && this.m_Select.activeSelf != isDisp)
		{
			this.m_Select.SetActive(isDisp);
		}
		if (isDisp)
		{
			this.SetUsingDisp(false);
		}
	}

	/// <summary>
	/// Uses the supplied extended values instead of stored data, with no int truncation. It
	/// switches to the extended badge only under the LEVEL type at or above the level cap with
	/// every cap reached, and returns whether it switched. Example: caps of 20, 20 and 20 with
	/// values 20, 20 and 19.5 return false and change nothing. On false it never hides a badge that
	/// is already shown.
	/// </summary>
	public bool CheckAndActivateLvMaxWithTas(float extHp, float extAtk, float extSpd)
	{
		if (this.m_ParamData == null)
		{
			return false;
		}
		if (this.m_DispType != appUICharaDataIcon.DispType.LEVEL)
		{
			return false;
		}
		int lvMax = this.m_ParamData.GetLvMax();
		if (this.m_LevelValue < lvMax)
		{
			return false;
		}
		float extLifeMax = this.paramData.GetExtLifeMax();
		float extAtkMax = this.paramData.GetExtAtkMax();
		float extSpdMax = this.paramData.GetExtSpdMax();
		bool extMaxReached = true;
		extMaxReached &= (extHp >= extLifeMax && extLifeMax >= 1f);
		extMaxReached &= (extAtk >= extAtkMax && extAtkMax >= 1f);
		extMaxReached &= (extSpd >= extSpdMax && extSpdMax >= 1f);
		if (!extMaxReached)
		{
			return false;
		}
		if (this.m_LvMax != null)
		{
			this.m_LvMax.SetActive(false);
		}
		if (this.m_LvMaxWithTas != null)
		{
			this.m_LvMaxWithTas.SetActive(true);
		}
		return true;
	}

	/// <summary>
	/// Returns NONE when there is no icon.
	/// </summary>
	public appCommonParam.RangeType GetRangeType()
	{
		if (this.m_Icon != null)
		{
			return this.m_Icon.GetRangeType();
		}
		return appCommonParam.RangeType.NONE;
	}

	/// <summary>
	/// Fetches the record behind the current source type. For NONE, PARAM or a lookup that fails,
	/// it returns a default struct whose user_id is the default value. ChangeDispType and SetLevel
	/// pass that user_id to IsValidServerId.
	/// </summary>
	private appNetworkElement.DataChara GetCharaData()
	{
		appNetworkElement.DataChara empty = default(appNetworkElement.DataChara);
		switch (this.m_ParamType)
		{
		case appUICharaDataIcon.ParamType.UNIT:
			appPlayerPrefs.TryGetCharaData(this.m_CharaDataId, out empty);
			break;
		case appUICharaDataIcon.ParamType.FRIEND:
		{
			appNetworkElement.DataFriend f;
			if (appPlayerPrefs.TryGetFriendData(this.m_FriendDataId, out f))
			{
				empty = f.friend_user.leader_user_char;
			}
			break;
		}
		case appUICharaDataIcon.ParamType.RECIEVE_FRIEND:
		{
			appNetworkElement.DataFriend f2;
			if (appPlayerPrefs.TryGetReceivedFriendData(this.m_FriendDataId, out f2))
			{
				empty = f2.friend_user.leader_user_char;
			}
			break;
		}
		case appUICharaDataIcon.ParamType.BUDDY:
		{
			appPlayerPrefs.BuddyInfo buddyInfo = null;
			if (appPlayerPrefs.TryGetBuddyData(this.m_FriendDataId, out buddyInfo))
			{
				empty = buddyInfo.data.friend_user.leader_user_char;
			}
			break;
		}
		}
		return empty;
	}

	/// <summary>
	/// Each shown value is the base stat of the per-level block, or 0 when there is none, plus the
	/// record's extended value. Types other than HP, ATTACK and SPEED change nothing here.
	/// </summary>
	private void SetupCharaParams(appNetworkElement.DataChara chara, appUICharaDataIcon.DispType type)
	{
		switch (type)
		{
		case appUICharaDataIcon.DispType.HP:
			if (this.m_HP != null)
			{
				float life = (chara.param != null) ? chara.param.GetLife() : 0f;
				life += chara.realExtHp;
				this.m_HP.text = life.ToString();
			}
			break;
		case appUICharaDataIcon.DispType.ATTACK:
			if (this.m_Attack != null)
			{
				float attack = (chara.param != null) ? chara.param.GetAtk() : 0f;
				attack += chara.realExtAtk;
				this.m_Attack.text = attack.ToString();
			}
			break;
		case appUICharaDataIcon.DispType.SPEED:
			if (this.m_Speed != null)
			{
				float speed = (chara.param != null) ? chara.param.GetMoveSpeed() : 0f;
				speed += chara.realExtSpd;
				this.m_Speed.text = speed.ToString();
			}
			break;
		}
	}

	/// <summary>
	/// MAX has no overlay of its own; passing it to ChangeDispType hides all of them.
	/// </summary>
	public enum DispType
	{
		LEVEL,
		LUCK,
		HP,
		ATTACK,
		SPEED,
		RARITY,
		NUMBER,
		MAX
	}

	public enum IconType
	{
		BATTLE,
		LIST
	}

	/// <summary>
	/// NONE is set only by SetEmpty and is also the initial value.
	/// </summary>
	public enum ParamType
	{
		NONE,
		UNIT,
		FRIEND,
		RECIEVE_FRIEND,
		BUDDY,
		PARAM
	}
}
