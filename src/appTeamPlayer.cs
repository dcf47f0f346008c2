/*
 * Models one player's party for a side-scrolling battle. A four-slot lineup of character data
 * (Desc and its Param slots) can be encoded to and decoded from JSON and converted into a server
 * send list. The outer class builds runtime Member wrappers from the lineup's valid slots in
 * CreateElement. SetupGroup sorts those members into three range groups chained SHORT > MIDDLE >
 * LONG and places them in formation, and Instantiate spawns them. Operation turns touch input into
 * action types that are pushed to every spawned character. When a Photon connection exists, state,
 * life and the master flag come from the network player; otherwise local fields are used.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

using ExitGames.Client.Photon.LoadBalancing;

/// <summary>
/// パーティのプレイヤー
/// </summary>
public class appTeamPlayer
{
	/// <summary>
	/// プレイヤーの状態
	/// </summary>
	public enum State
	{
		NONE = 0,
		DISCONNECT,    // 未接続
		ENTRY,         // ロビーへの参加依頼
		TOGAME,        // ゲームへ移行
		CALL_PREPARE_API,  // クエストの所持スタミナ判定API
		CALL_START_API,    // クエストのAPI発行
		LOADED,        // ゲームシーンのロード完了
		SETUP,         // ゲームオブジェのセットアップ
		GAMING,        // ゲーム中
		BACKHOME,      // ホームへ戻る
		GAMECLEAR,     // ゲームクリアした
		CALL_FINISH_API,   // クエストのAPI発行
		RETIRE,        // リタイアした
		GAMEOVER,      // ゲームオーバーになった
		CONTINUE,      // コンティニューした
		REVIVE,        // 復活した
		DEAD,          // 死亡している
		/// <summary>
		/// These aliases share the numeric value of CALL_START_API and GAMECLEAR, so a state
		/// comparison cannot tell an alias from its target, and one switch cannot list both as case
		/// labels.
		/// </summary>
		LOADED_API_Q_P = CALL_START_API,  // クエスト準備API完了
		GAME_CLEARED = GAMECLEAR,         // ゲームクリアした
	}

	/// <summary>
	/// プレイヤー詳細データ
	/// </summary>
	[Serializable]
	public class Desc
	{
		/// <summary>
		/// One party slot: character level, id, server data id, leader and friend markers, and luck
		/// and extend stats that the constructors look up from locally saved data.
		/// </summary>
		[Serializable]
		public class Param
		{
			// キャラデータ
			public bool valid = false;
			public bool leader = false;	// リーダーならtrue
			public int lv = 0;	// レベル
			public string _id = string.Empty;	// キャラクターID
			public long friend = 0;
			public long _dataId = 0;	// ユニークなキャラクターデータID
			/// <summary>
			/// Starts at 1, so a slot whose lookup finds no saved character reports luck 1 with all
			/// extend stats 0.
			/// </summary>
			private int _luck = 1;	// 運 (これはマスター値から取得してるので常に 0>)
			/// <summary>
			/// ObscuredInt converts implicitly to and from int, so the properties, encoders and
			/// Decode handle these fields like plain ints.
			/// </summary>
			public ObscuredInt _extendLuck = 0;	// 追加運 (プレイヤー毎の実際の運は「運+追加運」の足し算になる)
			public ObscuredInt _extendHp = 0;	// 追加HP
			public ObscuredInt _extendAtk = 0;	// 追加攻撃力
			public ObscuredInt _extendSpd = 0;	// 追加移動速度

			// コンストラクタ
			public Param() { }
			/// <summary>
			/// Marks the slot valid and stores level, id and data id. If that data id is found
			/// among the player's own saved characters, luck becomes base luck plus bonus luck and
			/// the four extend stats are copied. Otherwise the defaults stay in place.
			/// </summary>
			public Param( int _lv, string _lid, long _sid )
			{
				this.valid = true;
				this.lv = _lv;
				this._id = _lid;
				this._dataId = _sid;
				appNetworkElement.DataChara charaData;
				// dataId reads _dataId, so _dataId has to be assigned above this lookup or the
				// lookup would search with 0.
				if( appPlayerPrefs.TryGetCharaData( dataId, out charaData ) )	// 自分のキャラ
				{
					this._luck = charaData.luck + charaData.bonus_luck;
					this._extendLuck = charaData.extend_luck;
					this._extendHp = charaData.extend_hp;
					this._extendAtk = charaData.extend_attack;
					this._extendSpd = charaData.extend_speed;
				}
			}
			public Param(int _lv, string _lid, long _sid, bool isLeader) : this(_lv,_lid,_sid)
			{
				this.leader = isLeader;
			}
			/// <summary>
			/// Unlike the overload that also takes a leader flag, this one does no buddy lookup, so
			/// stats come only from the player's own saved characters.
			/// </summary>
			public Param(int _lv, string _lid, long _sid, long frid) : this(_lv,_lid,_sid)
			{
				this.friend = frid;
			}
			/// <summary>
			/// Runs the own-character lookup first, then looks the friend id up in buddy data. On a
			/// hit, the buddy's leader character stats overwrite whatever the first lookup set, so
			/// friend slots carry the friend's numbers.
			/// </summary>
			public Param(int _lv, string _lid, long _sid, bool isLeader, long frid) : this(_lv,_lid,_sid)
			{
				this.leader = isLeader;
				this.friend = frid;

				// メンバー詳細 or フレンズセットアップ詳細
				appPlayerPrefs.BuddyInfo friendInfo;
				if( appPlayerPrefs.TryGetBuddyData( this.friend, out friendInfo ) )
				{
					appNetworkElement.DataChara roomLeaderCharaData = friendInfo.data.friend_user.leader_user_char;
					this._luck = roomLeaderCharaData.luck + roomLeaderCharaData.bonus_luck;
					this._extendLuck = roomLeaderCharaData.extend_luck;
					this._extendHp = roomLeaderCharaData.extend_hp;
					this._extendAtk = roomLeaderCharaData.extend_attack;
					this._extendSpd = roomLeaderCharaData.extend_speed;
				}
			}
			/// <summary>
			/// Copies valid, lv, id, dataId, leader, friend, luck and the extend stats.
			/// </summary>
			public Param(appTeamPlayer.Desc.Param src)
			{
				this.valid = src.valid;
				this.lv = src.lv;
				this._id = src._id;
				this._dataId = src._dataId;
				this.leader = src.leader;
				this.friend = src.friend;
				this._luck = src._luck;
				this._extendLuck = src._extendLuck;
				this._extendHp = src._extendHp;
				this._extendAtk = src._extendAtk;
				this._extendSpd = src._extendSpd;
            }

            // プロパティ
            public bool isValid { get{ return this.valid && this.lv > 0 && !string.IsNullOrEmpty( this.id ); } }
            /// <summary>
            /// Whether the slot belongs to a friend is decided only by whether the friend field
            /// passes appNetworkUtil.IsValidServerId.
            /// </summary>
            public bool isFriend { get { return appNetworkUtil.IsValidServerId(this.friend);} }
            /// <summary>
            /// Returns the text after the first '/', or the whole string if there is none:
            /// "abc/123" gives "123". isValid tests this stripped value, so "abc/" counts as an
            /// empty id and makes the slot invalid.
            /// </summary>
            public string		id		{ get{ var pos = this._id.IndexOf("/"); if(pos != -1){ return this._id.Substring(pos+1, this._id.Length-(pos+1));} return this._id; } }
            public long			dataId	{ get{ return this._dataId; } }
            /// <summary>
            /// Scales extendHp by 0.001 and truncates toward zero: 2500 gives 2, 999 gives 0.
            /// </summary>
            public int			life	{ get{ return (int)(this._extendHp * 0.001f); } }
            public int			luck	{ get{ return this._luck; } }
            public int			extendLuck	{ get{ return this._extendLuck; } }
            public int			extendHp	{ get{ return this._extendHp; } }
            public int			extendAtk	{ get{ return this._extendAtk; } }
            public int			extendSpd	{ get{ return this._extendSpd; } }
            
			// MiniJSON serializer
			public MiniJSONUtil.Serializer EncodeMiniJson()
			{
				// Writes the same keys as Encode below. "id" is taken from the stripped id
				// property, so any prefix before '/' does not survive an encode and decode round
				// trip.
				var serializer = new MiniJSONUtil.Serializer( MiniJSONUtil.Serializer.Type.OBJECT);
				serializer.AddField( "leader", this.leader );
				serializer.AddField( "lv", this.lv );
				serializer.AddField( "id", this.id );
				serializer.AddField( "dataid", this.dataId );
				serializer.AddField( "friend", this.friend );
				serializer.AddField( "luck", this._luck );
				serializer.AddField( "extLuck", this._extendLuck );
				serializer.AddField( "extHp", this._extendHp );
				serializer.AddField( "extAtk", this._extendAtk );
				serializer.AddField( "extSpd", this._extendSpd );
				return serializer;
			}
			// Json
			public sysJson Encode()
			{
				var json = new sysJson( sysJson.Type.OBJECT );

				json.AddField( "leader", this.leader );
				json.AddField( "lv", this.lv );
				json.AddField( "id", this.id );
				json.AddField( "dataid", this.dataId );
				json.AddField( "friend", this.friend );
				json.AddField( "luck", this._luck );
				json.AddField( "extLuck", this._extendLuck );
				json.AddField( "extHp", this._extendHp );
				json.AddField( "extAtk", this._extendAtk );
				json.AddField( "extSpd", this._extendSpd );
				return json;
			}

			// デコード
			public void Decode(sysJson jsonParam)
			{
				// Validity is set unconditionally. Whether the decoded slot counts is left to
				// isValid, which needs lv > 0 and a non-empty id.
				valid = true;
				leader = jsonParam.GetFieldBool( "leader" );
				lv = jsonParam.GetFieldInt( "lv" );
				_id = jsonParam.GetFieldString( "id" );
				_dataId = jsonParam.GetFieldLong( "dataid" );
				friend = jsonParam.GetFieldLong( "friend" );
				_luck = jsonParam.GetFieldInt( "luck" );
				_extendLuck = jsonParam.GetFieldInt( "extLuck" );
				_extendHp = jsonParam.GetFieldInt( "extHp" );
				_extendAtk = jsonParam.GetFieldInt( "extAtk" );
				_extendSpd = jsonParam.GetFieldInt( "extSpd" );
			}
		};

		// メンバ
		public Param[] list = new Param[4];	// パーティリスト

		// コンストラクタ
		public Desc() { }
		/// <summary>
		/// A null json leaves every slot null.
		/// </summary>
		public Desc( sysJson json ){ if( json != null ){ Decode( json ); } }

		// プロパティ
		public Param this[int index] { get{ return this.list[index]; } }
		/// <summary>
		/// The array length (four), not the number of filled slots; GetValidMemberCount gives that.
		/// </summary>
		public int count{ get{ return this.list.Length; } }
        
		public void Clear() { for (int i = 0; i < this.list.Length; i++) { this.list[i] = null; } }

		// データ追加
		public void Add( int index, int lv, string id, long sid )
		{
			// Each Add overload logs and returns without changing anything when the index is out
			// of range.
			if( index < 0 || index >= this.list.Length )
			{
				Debug.LogError( "インデックスがリストサイズを超えています > index="+index );
				return ;
			}
			this.list[index] = new Param(lv,id,sid);
		}
		public void Add(int index, int lv, string id, long sid, bool isleader)
		{
			if (index < 0 || index >= this.list.Length)
			{
				Debug.LogError("インデックスがリストサイズを超えています > index=" + index);
				return;
			}
			this.list[index] = new Param(lv, id, sid, isleader);
        }
		public void Add( int index, Param param )
        {
            if( index < 0 || index >= this.list.Length )
            {
                Debug.LogError( "インデックスがリストサイズを超えています > index="+index );
                return ;
            }
            // Stores a copy made by the copy constructor, so later edits to the source Param do
            // not reach this Desc; Copy relies on this.
            this.list[index] = new Param( param );
        }
		public void Add(int index, appNetworkElement.DataChara charaData, bool isLeader)
        {
            if( index < 0 || index >= this.list.Length )
            {
                Debug.LogError( "インデックスがリストサイズを超えています > index="+index );
                return ;
            }
			// Builds the slot from server character data, with char_id turned into the string id
			// and the record id used as dataId.
			this.list[index] = new Param( charaData.level, charaData.char_id.ToString(), charaData.id, isLeader );
        }
		public void AddArrange( int index, int lv, string id, long sid )
		{
			// Passes -1 as the friend id; whether that counts as a friend depends on
			// IsValidServerId.
			AddArrange( index, lv, id, sid, -1 );
		}



		public void Add( int index, int lv, string id, long sid, long frid )
		{
			if( index < 0 || index >= this.list.Length )
			{
				Debug.LogError( "インデックスがリストサイズを超えています > index="+index );
				return ;
			}
			this.list[index] = new Param(lv,id,sid,frid);
		}

		public void Add( int index, int lv, string id, long sid, bool isleader, long frid )
		{
			if( index < 0 || index >= this.list.Length )
			{
				Debug.LogError( "インデックスがリストサイズを超えています > index="+index );
				return ;
			}
			this.list[index] = new Param(lv,id,sid,isleader,frid);
		}

		// データ追加(指定箇所に追加し、指定箇所より降順で迫出し処理を行う)
		public void AddArrange( int index, int lv, string id, long sid, long frid )
		{
			if( index < 0 || index >= this.list.Length )
			{
				Debug.LogError( "インデックスがリストサイズを超えています > index="+index );
				return ;
			}
			// The loop walks backwards so each slot is moved before it is overwritten.
			for( int i=this.list.Length-2;i>=index;i-- )
			{
				this.list[i+1] = this.list[i];
			}
			this.list[index] = new Param(lv,id,sid,frid);
		}

		// データ取り除き
		public void Remove( int index )
		{
			if( index < 0 || index >= this.list.Length )
			{
				Debug.LogError( "インデックスがリストサイズを超えています > index="+index );
				return ;
			}
			this.list[index] = null;
		}

		// データ取り除き(取り除いた箇所以移行へ降順で詰める処理を行う)
		public void RemoveArrange( int index )
		{
			if( index < 0 || index >= this.list.Length )
			{
				Debug.LogError( "インデックスがリストサイズを超えています > index="+index );
				return ;
			}
			this.list[index] = null;
			for( int i=index;i<this.list.Length-1;i++ )
			{
				this.list[i] = this.list[i+1];
				// Nulling the source after each move leaves the last slot null once the shift
				// ends.
				this.list[i+1] = null;
			}
		}

		// リーダーのリセット
		public void ClearLeader()
		{
			for( int i=0;i<this.list.Length;i++ )
			{
				if( this.list[i] != null )
				{
					this.list[i].leader = false;
				}
			}
		}
        
		// リーダーの設定
		public void SetLeader( int index )
		{
			if( index < 0 || index >= this.list.Length )
			{
				Debug.LogError( "インデックスがリストサイズを超えています > index="+index );
				return ;
			}
			if( this.list[index] == null || this.list[index].isValid == false )
			{
				Debug.LogWarning( "無効なメンバーをリーダーにはできません" );
				return ;
			}
			for( int i=0;i<this.list.Length;i++ )
			{
				if( this.list[i] != null )
				{
					this.list[i].leader = false;
				}
			}
			this.list[index].leader = true;	// 指定スロットをリーダーに設定
		}

		// リーダー情報の取得
		public appTeamPlayer.Desc.Param	GetLeader()
		{
			// Returns the first valid slot flagged as leader, or null if none is flagged.
			appTeamPlayer.Desc.Param ret = null;
			for( int i=0;i<this.list.Length;i++ )
			{
				if( this.list[i] != null && this.list[i].isValid && this.list[i].leader )
				{
					ret = this.list[i];
					break;
				}
			}
			return ret;
		}
		public int GetLeaderIndex()
		{
			for( int i=0;i<this.list.Length;i++ )
			{
				if( this.list[i] != null && this.list[i].isValid && this.list[i].leader )
				{
					return i;
				}
			}
			// Returns 0 when no leader is found, which looks the same as slot 0 being the leader.
			return 0;
		}

		// 指定箇所のデータを取得
		public appTeamPlayer.Desc.Param GetParam( int index )
		{
			if( index < 0 || index >= this.list.Length )
			{
				Debug.LogError( "インデックスがリストサイズを超えています > index="+index );
				return null;
			}
			return this.list[index];
		}

		// 編成してる数
		public int GetValidMemberCount()
		{
			int cnt=0;
			for( int i=0;i<this.count;i++ )
			{
				if( this.list[i] != null && this.list[i].isValid )
				{
					cnt++;
				}
			}
			return cnt;
		}

		// 編成複製
		public appTeamPlayer.Desc Copy()
        {
            // Null slots stay null, and non-null slots are copied even when invalid, so slot
            // positions are kept.
            appTeamPlayer.Desc team = new appTeamPlayer.Desc();
            for( int i=0;i<this.count;i++ )
			{
				appTeamPlayer.Desc.Param param = this.GetParam(i);
				if( param != null )
				{
					team.Add( i, param );
				}
			}
			return team;
		}

		// 配列に変換
		public appTeamPlayer.Desc.Param[] ToArray()
		{
			// The result shares the Param objects with this Desc, so a Member built from them sees
			// later leader flag changes made through SetLeader.
			List<appTeamPlayer.Desc.Param> list = new List<Param>();
			for( int i=0;i<this.list.Length;i++ )
			{
				if( this.list[i] != null && this.list[i].isValid )
				{
					list.Add( this.list[i] );
				}
			}
			return list.ToArray();
		}


		/// <summary>
		/// Builds the server party list from valid slots. Friend slots are keyed by the friend id
		/// with dataId as friend data, and own slots by the local user id with dataId as character
		/// data. The leader is then moved to the front.
		/// </summary>
		public appNetworkElement.DataSendPartyChara[] ConvertServerData()
		{
			List<appNetworkElement.DataSendPartyChara> list = new List<appNetworkElement.DataSendPartyChara>();

			int startIndex = -1;
			for( int i=0;i<this.list.Length;i++ )
			{
				Param param = this.list[i];
				if( param != null )
				{
					if( param.isValid )
					{
						if( param.leader )
						{
							// Records the leader's position in the compacted list, not its slot
							// number. If several slots are flagged, the last one wins.
							startIndex = list.Count;
						}
						if( param.isFriend )
						{
							appNetworkElement.DataSendPartyChara data = new appNetworkElement.DataSendPartyChara( param.friend );
							data.SetFriendData( param.dataId );
							list.Add( data );
						}
						else
						{
							appNetworkElement.DataSendPartyChara data = new appNetworkElement.DataSendPartyChara( appPlayerPrefs.GetUserId() );
							data.SetCharaData( param.dataId );
							list.Add( data );
						}
					}
				}
			}

			// Swaps only the leader and the first entry. Valid slots [A, B(leader), C] give [B, A,
			// C]. A value of 0 or -1 (leader already first, or no leader) leaves the order
			// unchanged.
			if( startIndex > 0 )
			{
				appNetworkElement.DataSendPartyChara tmp = list[0];
				list[0] = list[startIndex];
				list[startIndex] = tmp;
			}

			return list.ToArray();
		}

		// パーティの最も高い運を返す
		public int	GetTeamLuck()
		{
			int ret = 0;
			for( int i=0;i<this.list.Length;i++ )
			{
				if( this.list[i] != null && this.list[i].isValid && this.list[i].isFriend == false )	// フレンドは運加算の対象外
				{
					// Friends are already filtered out by the outer test, so this conditional
					// always adds extendLuck.
					if( ret < this.list[i].luck + ((this.list[i].isFriend == false)? this.list[i].extendLuck : 0) )
					{
						ret = this.list[i].luck + ((this.list[i].isFriend == false)? this.list[i].extendLuck : 0);	// 運に加算
					}
				}
			}
			return ret;
		}

		// デコード
		public void Decode( sysJson json )
		{
			// Fills slots from 0 in the dictionary's enumeration order, skipping null values.
			// Slots beyond the decoded ones keep their old contents. The number of non-null
			// entries must not exceed the slot count.
			if( json != null && json.count > 0 )
			{
				int index = 0;
				foreach( var pair in json.dict )
				{
					var jsonParam = pair.Value;	// Json形式でのParam
					if( jsonParam != null )
					{
						appTeamPlayer.Desc.Param param = new appTeamPlayer.Desc.Param();
						param.Decode( jsonParam );
						this.list[index++] = param; 
					}
				}
			}
		}

		// MiniJSON serializer
		public MiniJSONUtil.Serializer EncodeMiniJson()
		{
			// Only valid slots are written and they are packed together, so decoding the result
			// fills the first slots in that order.
			var serializer = new MiniJSONUtil.Serializer( MiniJSONUtil.Serializer.Type.ARRAY);
			for( int i=0;i<this.list.Length;i++ )
			{
				if( this.list[i] != null && this.list[i].isValid )
				{
					serializer.Add( this.list[i].EncodeMiniJson() );
				}
			}
			return serializer;
		}

		// Json
		public sysJson Encode()
		{
			var json = new sysJson( sysJson.Type.ARRAY );
			for( int i=0;i<this.list.Length;i++ )
			{
				if( this.list[i] != null && this.list[i].isValid )
				{
					json.Add( this.list[i].Encode() );
				}
			}
			return json;
		}
	}


	/// <summary>
	/// グループ
	/// 擬似的な階層構造 Primary > Secondary > Tertiary の射程の優先度
	/// </summary>
	public class Group
	{
		// メンバ
		private Group m_Parent = null;
		/// <summary>
		/// Insertion order of members, which is also their formation order: index 0 is the group's
		/// front.
		/// </summary>
		private List<Member> m_Members = new List<Member>();
		/// <summary>
		/// Holds the same elements as m_Members, kept sorted by render depth for draw ordering.
		/// </summary>
		private List<appObjectElement> m_DepthList = new List<appObjectElement>();
		private float m_MoveSpeed = 0f;

		// コンストラクタ
		public Group()
		{
		}

		/// <summary>
		/// Spacing along x between neighbouring members of a group, and the extra gap between the
		/// end of one group and the start of the next.
		/// </summary>
		private static float GROUP_CHARADIST = 1.0f;	// グループ内でキャラクター間の距離
		private static float GROUP_DIST = 1.5f;		// グループ間での距離

		// 初期化
		public void Initialize()
		{
		}

		// 親を設定する
		public void SetParent( appTeamPlayer.Group parent )
		{
			this.m_Parent = parent;
		}

		// 親を返す
		public appTeamPlayer.Group GetParent()
		{
			return this.m_Parent;
		}

		// 数を返す
		public int GetCount()
		{
			return this.m_Members.Count;
		}

		// 追加
		public void Add( appTeamPlayer.Member member )
		{
			// The group index is the count before adding. Remove does not renumber the others, so
			// positions are computed by list search through GetIndex, not from this stored number.
			member.SetGroup( this, this.m_Members.Count );
			this.m_Members.Add( member );
			this.m_DepthList.Add( member.GetElement() );
			this.SortDepthList();
		}

		// 削除
		public void Remove( appTeamPlayer.Member member )
		{
			// Clears the member's group link before removing it from both lists, then re-sorts the
			// depth list.
			member.SetGroup( null, 0 );
			this.m_Members.Remove( member );
			this.m_DepthList.Remove( member.GetElement() );
			this.SortDepthList();
		}

		// 番号チェック
		public bool HasIndex( appCharaElement element )
		{
			for( int i=0;i<this.m_Members.Count;i++ )
			{
				if( this.m_Members[i].GetElement() == element )
				{
					return true;
				}
			}
			return false;
		}

		// 番号を返す
		public int GetIndex( appCharaElement element )
		{
			for( int i=0;i<this.m_Members.Count;i++ )
			{
				if( this.m_Members[i].GetElement() == element )
				{
					return i;
				}
			}
			return 0;
		}

		// 描画順並び替え
		public void SortDepthList()
		{
			// Sorts by render depth, ascending. Depths are truncated to int before comparing, so
			// 1.2 and 1.8 tie, and List.Sort may then put them in either order.
			this.m_DepthList.Sort( delegate( appObjectElement p1, appObjectElement p2 )
			{
				float depth1 = (int)p1.dataBase.GetRenderDepth();
				float depth2 = (int)p2.dataBase.GetRenderDepth();
				return depth1.CompareTo( depth2 );
			} );
		}

		// チーム描画順番号を返す
		public int GetDepthListIndex( appCharaElement element )
		{
			for( int i=0;i<this.m_DepthList.Count;i++ )
			{
				if( this.m_DepthList[i] == element )
				{
					return i;
				}
			}
			return 0;
		}

		// グループ先頭を返す
		public appTeamPlayer.Member GetTopMember( bool isRightDirc, bool fromParent )
		{
			appTeamPlayer.Member pos = null;
			if( fromParent && this.m_Parent != null )
			{
				pos = this.m_Parent.GetTopMember( isRightDirc, fromParent );
			}
			if( pos == null && this.m_Members.Count > 0 )
			{
				pos = this.m_Members[0];
			}
			return pos;
		}
		/// <summary>
		/// With fromParent, returns the root-most front position. Without it, returns where the
		/// parent group ends, which is where this group starts. Vector3.zero is treated as "no
		/// result", so a member standing exactly at the origin is also skipped.
		/// </summary>
		public Vector3 GetTopPos( bool isRightDirc, bool fromParent )
		{
			Vector3 pos = Vector3.zero;
			if( this.m_Parent != null )
			{
				if( fromParent )
				{
					pos = this.m_Parent.GetTopPos( isRightDirc, fromParent );
				}
				else
				{
					pos = this.m_Parent.GetEndPos( isRightDirc );
				}
			}
			if( pos == Vector3.zero && this.m_Members.Count > 0 )
			{
				pos = this.m_Members[0].GetElement().GetPos();
			}
			return pos;
		}

		// グループ取得
		public appTeamPlayer.Member GetEndMember( bool isRightDirc )
		{
			appTeamPlayer.Member m = null;
			if( this.m_Parent != null )
			{
				m = this.m_Parent.GetEndMember( isRightDirc );
			}
			if( m == null && this.m_Members.Count > 0 )
			{
				m = this.m_Members[this.m_Members.Count-1];
			}
			return m;
		}
		/// <summary>
		/// Starts from the parent's end (or from its own first member when that gives zero), then
		/// steps back by its own length plus GROUP_DIST against the facing. Example: SHORT with 3
		/// members, first at x=10, facing right: 10-(2+1.5)=6.5.
		/// </summary>
		public Vector3 GetEndPos( bool isRightDirc )
		{
			Vector3 pos = Vector3.zero;
			if( this.m_Parent != null )
			{
				pos = this.m_Parent.GetEndPos( isRightDirc );
			}
			if( pos == Vector3.zero && this.m_Members.Count > 0 )
			{
				pos = this.m_Members[0].GetElement().GetPos();
			}
			// An empty group adds no offset, so it passes its parent's end through unchanged and
			// takes up no space in the chain.
			if( this.m_Members.Count > 0 )
			{
				if( isRightDirc )
				{
					pos.x -= this.GetRange() + GROUP_DIST;
				}
				else
				{
					pos.x += this.GetRange() + GROUP_DIST;
				}
			}
			return pos;
		}

		// グループの長さ
		public float GetRange()
		{
			// An empty group yields -1; GetEndPos skips empty groups, so this value is not used
			// there.
			return (this.m_Members.Count-1) * GROUP_CHARADIST;
		}

		// ポジション取得
		public Vector3 GetPos( appCharaElement element )
		{
			// Allies are laid out as facing right, so later members sit at lower x; other sides
			// spread toward higher x.
			bool isRight = element.isAlly;
			// For the root group this is its own first member's position; for a child group it is
			// the parent's end. Example: MIDDLE after a SHORT ending at 6.5 puts its member index
			// 2 at x=4.5.
			Vector3 pos = this.GetTopPos( isRight, false );
			int index = this.GetIndex( element );
			if( isRight )
			{
				pos.x -= index * GROUP_CHARADIST;
			}
			else
			{
				pos.x += index * GROUP_CHARADIST;
			}
			return pos;
		}

		// グループの移動速度を設定
		public void SetMoveSpeed( float speed )
		{
			this.m_MoveSpeed = speed;
		}
		// グループの移動速度を取得
		public float GetMoveSpeed()
		{
			return this.m_MoveSpeed;
		}
	}

	/// <summary>
	/// チームメンバ
	/// </summary>
	public class Member
	{
		// メンバ
        private appTeamPlayer		m_Player = null;		// プレイヤー
		/// <summary>
		/// The same Param object held by the lineup, so later changes to it are visible through
		/// IsLeader and the stat getters.
		/// </summary>
		private appTeamPlayer.Desc.Param	m_PlayerDesc = null;	// プレイヤー詳細
		/// <summary>
		/// Index into the compacted valid-slot array passed to CreateElement, not the lineup slot
		/// number.
		/// </summary>
		private int					m_Index = 0;			// メンバ番号
		private appCharaElement		m_Element = null;		// Element
		private appUIIngameCharaIcon m_Button = null;		// ボタン
		private appTeamPlayer.Group	m_Group = null;			// 所属グループ
		/// <summary>
		/// Set when added to a group and reset to 0 on removal; it is not updated when other
		/// members leave.
		/// </summary>
		private int					m_GroupIndex = 0;		// グループ内番号

		// コンストラクタ
		public Member( appTeamPlayer player, int index, appTeamPlayer.Desc.Param playerDesc, appCharaElement element )
        {
            this.m_Player		= player;
			this.m_PlayerDesc	= playerDesc;
			this.m_Index		= index;
            this.m_Element      = element;
        }

		// 生成されているかどうか取得
		public bool	IsCreate()
		{
			// True once the element has a spawned owner object; GetObject returns that owner.
			return this.m_Element.hasOwner;
		}

		// 死んでいるかどうか
		public bool IsDead()
		{
			return this.m_Element.isDead;
		}

		// リーダーかどうか
		public bool IsLeader()
		{
			return this.m_PlayerDesc.leader;
		}

		// オトモ所持数
		public bool HasKobun()
		{
			return false;
		}

		// オトモリスト取得
		public appCharaElement[] GetKobuns()
		{
			return null;
		}

		// ID
		public long GetId() { return this.m_PlayerDesc.dataId; }

		// 運
		public int GetLuck() { return this.m_PlayerDesc.luck; }

		// 追加運
		public int GetExtendLuck() { return this.m_PlayerDesc.extendLuck; }

		// 追加 Life
		public int GetExtendLife() { return this.m_PlayerDesc.extendHp; }
    
		// 追加 攻撃力
		public int GetExtendAtk() { return this.m_PlayerDesc.extendAtk; }

		// 追加 スピード
		public int GetExtendSpd() { return this.m_PlayerDesc.extendSpd; }


		// 追加 Life
		public float GetRealExtendLife() { return this.GetExtendLife() * 0.001f; }
    
		// 追加 攻撃力
		public float GetRealExtendAtk() { return this.GetExtendAtk() * 0.001f; }

		// 追加 スピード
		public float GetRealExtendSpd() { return this.GetExtendSpd() * 0.001f; }


		// 初期化
		public void Initialize()
		{
		}

		// 生成
		public void Instantiate( bool ctrl )
		{
			// Does nothing without an element. After spawning, a multiplayer character's move
			// point is set to its own base object-layer position.
			if (this.m_Element == null) return;
			var chara = m_Element.Instantiate( ctrl ) as appChara;

			var multiPlayer = chara as appCharaMultiPlayer;
			if( multiPlayer != null )
			{
				multiPlayer.SetMovePoint( multiPlayer.GetBaseObjectLayerPos() );
			}
		}
        
		// 番号取得
		public int	GetIndex()
		{
			return this.m_Index;
		}

		// プレイヤー取得
		public appTeamPlayer GetPlayer()
		{
			return this.m_Player;
		}

		// 生成済みEelement取得
		public appCharaElement GetElement()
		{
			return this.m_Element;
		}

		// 生成済みキャラ取得
		public appObject GetObject()
		{
			return this.m_Element.GetOwner();
		}

		// 位置取得
		public Vector3 GetPos()
		{
			return this.m_Element.GetPos();
		}

		// ボタン設定
		public void SetButton( appUIIngameCharaIcon button )
		{
			this.m_Button = button;
		}
		// ボタン取得
		public appUIIngameCharaIcon GetButton()
		{
			return this.m_Button;
		}

		// グループ設定
		public void SetGroup( appTeamPlayer.Group group, int groupIndex )
		{
			this.m_Group = group;
			this.m_GroupIndex = groupIndex;
		}
		// グループ取得
		public appTeamPlayer.Group GetGroup()
		{
			return this.m_Group;
		}
		// グループ内番号取得
		public int GetGroupIndex()
		{
			return this.m_GroupIndex;
		}
	}

	/// <summary>
	/// 操作
	/// </summary>
	public class Operation
	{
		// パラメータ
		public static int WEAPON_LV_MAX = 4;
		/// <summary>
		/// Upper cap applied by ResetWeaponLv and AddWeaponLv.
		/// </summary>
		public static int WEAPON_LV_SPECIAL = 5;

		// メンバ
		private appTeamPlayer				m_Player = null;
		/// <summary>
		/// The current action, pushed to each spawned character on every change and reset to STOP
		/// by Initialize.
		/// </summary>
		private appObject.OperationType		m_OperationType = appObject.OperationType.STOP;	// 現在の行動
		/// <summary>
		/// Set on each applied change and cleared by Update once m_Elapse exceeds
		/// sysTimerManager.Fps.
		/// </summary>
		private bool						m_OperationUpdate = false;	// 行動中のアップデート
		private appCommonParam.WeaponType	m_WeaponType = appCommonParam.WeaponType.NONE;	// 選択武器
		private int							m_WeaponLv = 1;				// 選択武器のレベル
		/// <summary>
		/// Time since the last applied change; the guard timeout, backstep timeout and OnClick's
		/// delay all measure from it.
		/// </summary>
		private float						m_Elapse = 0f;				// 経過時間
		/// <summary>
		/// Loaded from game constants by UpdateConst, so Initialize must run before a guard can
		/// expire as intended.
		/// </summary>
		private float						m_GuardTime = 0f;			// ガード継続時間

		// コンストラクタ
		public Operation( appTeamPlayer player )
		{
			this.m_Player = player;
		}

		// 初期化
		public void Initialize()
		{
			this.m_OperationType = appObject.OperationType.STOP;
			this.m_OperationUpdate = false;
			this.m_Elapse = 0f;

			this.UpdateConst();
		}

		// パラメータ更新
		private void UpdateConst()
		{
			this.m_GuardTime = appCommonParam.GetConstFloat( appCommonParam.Category.GAME, appCommonParam.GUARD_TIME );
		}

		// 更新
		public void Update()
		{
			// Adds this frame's delta to the elapsed time, then applies the timed transitions:
			// GUARD falls back to STOP after the guard time, and BACKSTEP turns into ATTACK_1
			// after sysTimerManager.Fps. The same delta is then passed to every spawned appChara.
			float timer = sysTimerManager.DeltaTime;
			this.m_Elapse += timer;

			switch( this.m_OperationType )
			{
				// 移動   
				case appObject.OperationType.MOVE_LEFT   : break;   
				case appObject.OperationType.DASH_LEFT   : break;   
				case appObject.OperationType.MOVE_RIGHT  : break;   
				case appObject.OperationType.DASH_RIGHT  : break;   
				case appObject.OperationType.JUMP        : break;        
				// 特殊
				case appObject.OperationType.GUARD       :	// ガード
					if( this.m_Elapse > this.m_GuardTime )
					{
						this.OnChangeOperationType( true, appObject.OperationType.STOP );
					}
					break;
				case appObject.OperationType.BACKSTEP    :	// バックステップ
					if( this.m_Elapse > sysTimerManager.Fps )
					{
						this.OnChangeOperationType( true, appObject.OperationType.ATTACK_1 );
					}
					break;
				// 攻撃
				case appObject.OperationType.ATTACK_1    : break;   
				case appObject.OperationType.CHARGE      : break; 
			}

			this.m_Player.CallObject( ( obj )=>
			{
				appChara c = obj as appChara;
				if( c != null )
				{
					c.UpdateOperationTime( timer );
				}
			} );

			// Clears the update flag only after the same threshold used for BACKSTEP.
			if( this.m_Elapse > sysTimerManager.Fps )
			{
				this.m_OperationUpdate = false;
			}
		}

		// 現在の操作を返す
		public appObject.OperationType GetOperationType()
		{ 
			return this.m_OperationType;
		}

		// 行動変更(行動中ならガード継続、それ以外なら何もしない)
		public void ContinueGuard()
		{
			// Restarts the guard timer only while guarding, which extends the guard; in any other
			// state this does nothing.
			if( this.m_OperationType == appObject.OperationType.GUARD )
			{
				this.m_Elapse = 0;
			}
		}

		// Operation反映
		public void SetOperationType( bool same, appObject.OperationType opeType )
		{
			// With same=true, an unchanged type is still re-applied: the timer restarts and the
			// type is resent. With same=false, a repeat is ignored. So pressing up twice resends
			// JUMP twice, while holding twice does not restart CHARGE.
			if( same || this.m_OperationType != opeType )
			{
				if( this.m_OperationType != opeType )
				{
					this.m_OperationType = opeType;
				}
				this.m_OperationUpdate = true;
				this.m_Elapse = 0f;

				this.m_Player.CallObject<appChara>( ( obj )=>
				{
					obj.SetOperationType( opeType );
				} );
			}
		}

		// 武器レベルリセット
		public void ResetWeaponLv( appCommonParam.WeaponType type, int lv )
		{
			// Caps the level at WEAPON_LV_MAX but sets no lower bound.
			this.m_WeaponType = type;
			this.m_WeaponLv = lv;
			if( this.m_WeaponLv > WEAPON_LV_MAX ) this.m_WeaponLv = WEAPON_LV_MAX;
		}

		// 武器レベル上昇
		public bool	AddWeaponLv( appCommonParam.WeaponType type, int value ) 
		{
			// For the same weapon type, value is added to the level; for a new type, the level
			// becomes value+1. Returns true only when the cap is hit. Example: level 3 plus 2
			// becomes 5, is capped to 4 and returns true; a new type with value 1 gives level 2
			// and returns false.
			bool addLv = false;
			if( this.m_WeaponType == type )
			{
				this.m_WeaponLv += value;
				if( this.m_WeaponLv > WEAPON_LV_MAX ) { this.m_WeaponLv = WEAPON_LV_MAX; addLv = true; }
			}
			else
			{
				this.m_WeaponType = type;
				this.m_WeaponLv = value+1;
				if( this.m_WeaponLv > WEAPON_LV_MAX ) { this.m_WeaponLv = WEAPON_LV_MAX; addLv = true; }
			}
			return addLv;
		}

		// 武器レベル下降
		public void	SubWeaponLv( appCommonParam.WeaponType type, int value ) 
		{
			if( this.m_WeaponType == type )
			{
				// Never goes below 1. Switching to another type resets the level to 1 instead of
				// subtracting.
				this.m_WeaponLv = Mathf.Max( this.m_WeaponLv - value, 1 );
			}
			else
			{
				this.m_WeaponType = type;
				this.m_WeaponLv = 1;
			}
		}

		// 武器タイプ取得
		public appCommonParam.WeaponType GetWeaponType()
		{
			return this.m_WeaponType;
		}

		// 武器レベル取得
		public int GetWeaponLv( appCommonParam.WeaponType type )
		{
			if( type == this.m_WeaponType )
			{
				return this.m_WeaponLv;
			}
			// A type other than the selected one reports level 1.
			return 1;
		}

		// 武器レベル取得
		public int GetWeaponLv()
		{
			return this.m_WeaponLv;
		}

		// 操作中かどうか
		public bool	IsOperationUpdate()
		{
			return this.m_OperationUpdate;
		}

		// 操作開始
		public void OnChangeOperationType( bool same, appObject.OperationType opeType )
		{
			// OnOperationUpdate is sent to each spawned appChara even when SetOperationType
			// ignored a repeated type.
			this.SetOperationType( same, opeType );
			this.m_Player.CallObject<appChara>( ( obj )=>
			{
				obj.OnOperationUpdate();
			} );
		}

		// 操作開始
		public void OnLeft()
		{
			// Every input handler below returns early while input is disabled.
			if( sysInputManager.isEnable == false ) return ;
			// Uses same=false, so repeated left input does not restart a running backstep; Update
			// turns it into ATTACK_1 after the timeout.
			this.OnChangeOperationType( false, appObject.OperationType.BACKSTEP );
		}

		// 操作開始
		public void OnRight()
		{
			if( sysInputManager.isEnable == false ) return ;
			this.OnChangeOperationType( true, appObject.OperationType.MOVE_RIGHT );
		}

		// 操作開始
		public void OnUp()
		{
			if( sysInputManager.isEnable == false ) return ;
			this.OnChangeOperationType( true, appObject.OperationType.JUMP );
		}

		// 操作開始
		public void OnDown()
		{
			if( sysInputManager.isEnable == false ) return ;
			this.OnChangeOperationType( true, appObject.OperationType.GUARD );
		}

		// 操作開始
		public void OnClick()
		{
			if( sysInputManager.isEnable == false ) return ;
			
			bool clickAction = true;
			// A click within the first second of MOVE_RIGHT is ignored instead of starting an
			// attack.
			if( this.GetOperationType() == appObject.OperationType.MOVE_RIGHT && this.m_Elapse < 1f )
			{
				return ;
			}
			if( clickAction )
			{
				this.OnChangeOperationType( true, appObject.OperationType.ATTACK_1 );
			}
		}

		// 操作開始
		public void OnHold()
		{
			if( sysInputManager.isEnable == false ) return ;
			// CHARGE is applied only on a change, but OnOperationHold reaches the spawned
			// characters on every call.
			this.OnChangeOperationType( false, appObject.OperationType.CHARGE );
			this.m_Player.CallObject( ( obj )=>
			{
				appChara c = obj as appChara;
				if( c != null )
				{
					c.OnOperationHold();
				}
			} );
		}

		// 操作開始
		public void OnReleaseTouch()
		{
			if( sysInputManager.isEnable == false ) return ;
			// Releasing after MOVE_RIGHT, CHARGE or the operation whose value is 0 starts
			// ATTACK_1; any other action is left running.
			if( this.m_OperationType == appObject.OperationType.MOVE_RIGHT ||
				this.m_OperationType == 0 ||
				this.m_OperationType == appObject.OperationType.CHARGE )
			{
				this.OnChangeOperationType( true, appObject.OperationType.ATTACK_1 );
			}
		}
	}


    /// <summary>
    /// チーム
    /// </summary>
    // メンバ
    private appTeamPlayer.State m_State = appTeamPlayer.State.NONE;

    /// <summary>
    /// Used as the key for looking up this player's Photon player and battle results, and for
    /// comparing against the last attacker.
    /// </summary>
    private int m_Id = -1;							// ユーザID
    private string m_Name = string.Empty;			// 名前

    private appTeam m_Team = null;					// パーティ

    private appTeamPlayer.Desc m_PlayerDesc = null;	// プレイヤー詳細

    private appTeamPlayer.Operation m_Operation = null;	//	操作

	private long m_UserId = 0;

    private GameObject m_Balloon = null;	// みんなの様子(ホームのみ)

	/// <summary>
	/// Team HP shared by all members. It is filled by CreateElement, clamped by SetLife, and
	/// overwritten from network properties for remote players in Update.
	/// </summary>
	private ObscuredFloat m_Life = 0f;		// 生存HP
	private ObscuredFloat m_LifeMax = 0f;	// 最大HP

	/// <summary>
	/// Recomputed on every Update; it keeps its previous value when there are no elements.
	/// </summary>
	private appObjectElement m_ObjectMostRight = null;	// 最も右にいるObject

	/// <summary>
	/// Sized to the area count by CreateElement; before that, the score methods return 0 or do
	/// nothing.
	/// </summary>
	private float[] m_Scores = null;					// スコア(エリアごと)

	/// <summary>
	/// Guard level, kept between 1 and 3 by AddGuardLevel.
	/// </summary>
	private int m_GuardLv = 1;
	/// <summary>
	/// 0 means no request, 1 a normal guard request, 2 a just-guard request. Update handles a
	/// request and then resets it to 0.
	/// </summary>
	private int m_GuardBuffReq = 0;

	/// <summary>
	/// Filled by CreateElement in lineup order; the index of each entry matches its Member index.
	/// </summary>
	private List<appTeamPlayer.Member> m_Members = new List<Member>();	// 全キャラクター(生成は順番通りに行う)

	/// <summary>
	/// Null until SetupGroup runs; the group queries return defaults such as 0, null or the
	/// element's own position until then.
	/// </summary>
	private Dictionary<appCommonParam.RangeType,appTeamPlayer.Group> m_Groups = null;		// 描画順優先度 参照はさせるが インスタンスはGroup自身が保持する

	// コンストラクタ
    public appTeamPlayer( appTeam team, string name, int id, long userId, appTeamPlayer.Desc playerDesc )
    {
        this.m_State = appTeamPlayer.State.NONE;

        this.m_Team = team;

		this.m_Id = id;
		this.m_Name = name;
		this.m_UserId = userId;

        this.m_PlayerDesc = playerDesc;

		// Operation keeps this back-reference to broadcast actions to this player's characters
		// through CallObject.
		this.m_Operation = new appTeamPlayer.Operation( this );
    }

	// プロパティ
	public appTeamPlayer.Desc	desc { get{ return this.m_PlayerDesc; } set{ this.m_PlayerDesc = value; } }

	// 操作
	public appTeamPlayer.Operation	operation { get{ return this.m_Operation; } }

	// ローカルなプレイヤーかどうか
	public bool		isLocal { get{ return (appTeamManager.localPlayer == this)? true : false; } }

	// みんな
	public bool		isMulti { get{ return !isLocal && !isCom && !isClone;  } }

	// みんなのクローン(ホーム上に配色するやつ)
	public bool		isClone { get; set; }

    // Comかどうか
    public bool     isCom { get; set; }

	// MasterClientならtrue
	public bool		isMasterClient { get
	{
		// When connected, the Photon master flag is used, and a player not found there is false.
		// Offline, only the local player counts as master.
		if( appPhotonManager.IsConnected() )
		{
			ExitGames.Client.Photon.LoadBalancing.Player player = appPhotonManager.instance.GetPlayer( this.m_Id );
			if( player != null )
			{
				return player.IsMasterClient;
			}
			return false;
		}
		return isLocal;
	} }


    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize()
    {
		if (this.m_Operation != null)
		{
			this.m_Operation.Initialize();
		}

		this.m_GuardBuffReq = 0;
		// Resets the guard level and drops any pending guard request.
		this.m_GuardLv = 1;
	}

    /// <summary>
    /// 解放
    /// </summary>
    public void Release()
    {
    }

	/// <summary>
	/// 更新
	/// </summary>
	public void Update()
	{
		// 自分自身の編成の中で最も右側にいるキャラを算出しておく
		float right = float.MinValue;
		// Starting from float.MinValue, a strict greater-than keeps the earlier element on equal
		// x.
		for( int i=0;i<this.m_Members.Count;i++ )
		{
			var o = this.m_Members[i].GetElement();
			if (o != null)
			{
				if (o.GetPos().x > right)
				{
					right = o.GetPos().x;
					this.m_ObjectMostRight = o;
				}
			}
		}

		// 次回アップデートに反映
		if( this.m_GuardBuffReq > 0 )
		{
			// Request 2 raises the level. Request 1 keeps the level if a guard buff is already
			// active and otherwise drops it to 1. The recomputed level is then pushed to the
			// characters as a condition.
			this.m_GuardLv = this.AddGuardLevel( this.m_GuardLv, (this.m_GuardBuffReq == 2), true );
			this.UpdateGuardBuff();
			this.m_GuardBuffReq = 0;
		}

		// Team Life
		if( this.isMulti )
		{
			// Remote players do not simulate their own HP here; it is read from their Photon
			// properties every frame.
			var netPlayer = this.GetNetworkPlayer();
			if( netPlayer != null )
			{
				this.m_Life = appPhotonUtil.GetLife( netPlayer );
				this.m_LifeMax = appPhotonUtil.GetLifeMax( netPlayer );
			}
		}
	}


    /// <summary>
    /// オブジェクト生成
    /// </summary>
	public void CreateElement(appObjectLayer layer, Vector3 pos, int areaNum)
    {
		// Appends to m_Members without clearing it first, and does nothing without a lineup.
		if( this.m_PlayerDesc == null ) return ;

		appTeamPlayer.Desc.Param[] aryParam = this.m_PlayerDesc.ToArray();
		for( int i=0;i<aryParam.Length;i++ )
		{
			// Every character is created at the same pos; SetupGroup moves them into formation
			// afterwards.
			appCharaElement element = appCharaManager.instance.CreateElement( null, layer, appObject.Side.ALLY, aryParam[i].lv, aryParam[i].id, pos );
			if( element != null )
			{
				element.SetMember( new Member( this, i, aryParam[i], element ) );
				element.Setup(null);
				m_Members.Add( element.GetMember() );
			}
		}

		// Max HP is the sum of each member's base life plus extendHp*0.001. Example: 100 + 5
		// (extendHp 5000) and 80 + 0 give 185. Life starts full.
		this.m_LifeMax = 0f;
		for( int i=0;i<this.m_Members.Count;i++ )
		{
			appCharaElement element = this.m_Members[i].GetElement();
			if( element != null )
			{
				this.m_LifeMax = this.m_LifeMax + (element.param.GetLife() + this.m_Members[i].GetRealExtendLife());
            }
		}
		this.m_Life = this.m_LifeMax;

		this.m_Scores = new float[areaNum];
	}

	// 編成される各キャラを生成 (ゲーム開始時に呼ばれる)
	public void Instantiate()
	{
		for( int i=0;i<this.m_Members.Count;i++ )
		{
			// Spawns in member order, which is the same order CreateElement used.
			this.m_Members[i].Instantiate( false );
		}
	}

	// 戦闘オブジェクトレイヤー取得
	public appObjectLayer GetObjectLayer()
	{
		return this.m_Team.GetObjectLayer();
	}

	// このプレイヤーの状態を返す
	public appTeamPlayer.State	GetState()
	{
		// Connected players report the network state. Offline, remote players mirror the local
		// player's state, and everyone else uses the local field.
		var player = this.GetNetworkPlayer();
		if( player != null )
		{
			return appPhotonUtil.GetState( player );
		}

		if( isMulti )
		{
			// 実際は境界となるMasterClientの状態に依存する
			return appTeamManager.localPlayer.GetState();
		}

		return this.m_State;
	}
    
	// このプレイヤーの状態を設定
	public void SetState( appTeamPlayer.State state )
	{
		// Only the local player writes to network properties; the local field is always updated as
		// well.
		if( isLocal )
		{
			var player = this.GetNetworkPlayer();
			if( player != null )
			{
				appPhotonUtil.SetState( player, state );
			}
		}
		this.m_State = state;
	}

	// チーム取得
	public appTeam	GetTeam()
	{
		return this.m_Team;
	}

	// プレイヤーのキャラクターリストを返す
	public List<appObject>	GetObjectList()
	{
		// Only members whose element has already spawned an owner object are included.
		List<appObject> list = new List<appObject>();
		if( this.m_Members == null || this.m_Members.Count == 0 )
			return list;
		for( int i=0;i<this.m_Members.Count;i++ )
		{
			appTeamPlayer.Member member = this.m_Members[i];
			if( member != null )
			{
				appCharaElement element = member.GetElement();
				if (element.hasOwner)
				{
					list.Add(element.GetOwner());
				}
			}
		}
		return list;
	}

	// ID
	public int		GetId() {
		return this.m_Id;
	}
	public long 	GetUserId() {
		return this.m_UserId;
	}
    
	// 名前
	public string	GetName() {
		return this.m_Name;
	}

	// エリアスコア取得
	public float	GetScore( int areaIndex )
	{
		// An out-of-range area index or missing score array gives 0; the setters below ignore such
		// calls.
		if( this.m_Scores != null && areaIndex >= 0 && areaIndex < this.m_Scores.Length )
		{
			return this.m_Scores[areaIndex];
		}
		return 0;
	}

	// エリアスコア(全合計)
	public float	GetScoreSum()
	{
		if( this.m_Scores != null )
		{
			float sum = 0f;
			foreach( float v in this.m_Scores ){ sum += v; }
			return sum;
		}
		return 0;
	}
    
	// エリアスコア変更
	public void SetScore( int areaIndex, float score )
	{ 
		if( this.m_Scores != null && areaIndex >= 0 && areaIndex < this.m_Scores.Length )
		{
			this.m_Scores[areaIndex] = score;
		}
	}
    
	// エリアスコア変更
	public void AddScore( int areaIndex, float score )
	{ 
		if( this.m_Scores != null && areaIndex >= 0 && areaIndex < this.m_Scores.Length )
		{
			this.m_Scores[areaIndex] += score;
		}
	}

	// エリアスコア変更(現在のエリアへ追加)
	public void AddScoreInCurrentArea( float score )
	{
		if( this.m_Team != null )
		{
			var setting = this.m_Team.GetStageSetting();
			if( setting != null )
			{
				// Does nothing when there is no team or no stage setting.
				this.AddScore( setting.GetCurrentAreaIndex(), score );
			}
		}
	}

	// 貢献度ランク取得
	public int	GetContributeRank( appStageParam.QuestData quest )
	{
		// Discards the highest value for callers that need only the rank.
		int biggest = 0;
		return this.GetContributeRank( quest, ref biggest );
	}
	public int	GetContributeRank( appStageParam.QuestData quest, ref int heighest )
	{
		// Ranks by contribution from highest to lowest, and equal values share the better rank.
		// Example: [30,50,30] sorts to [50,30,30], so each 30 gets rank 2. Solo play returns 1 and
		// leaves heighest unchanged. This player must be in the player list.
		var players = appTeamManager.instance.GetPlayerList();
		var contList = new List<int>();
		if( players == null || players.Count <= 1 )
		{
			// 単独プレイの場合は1位
			return 1;
		}

		for( int i=0;i<players.Count;i++ )
		{
			contList.Add( players[i].GetContribute( quest ) );
		}
		int index = players.FindIndex( ( appTeamPlayer p )=>{ return p.GetId() == this.m_Id; } );
		int ownCont = contList[index];

		contList.Sort( ( int a, int b ) => { return b.CompareTo( a ); } );
		heighest = contList[0];	// 一番高い値
		return contList.FindIndex( ( int o )=> { return o == ownCont;} ) + 1;
	}

	// 貢献度取得(サーバー送信用)
	public int	GetContribute( appStageParam.QuestData quest )
	{
		// Adds up rank bonuses for non-boss areas, this player's share of boss-area score, a
		// no-death bonus and a last-attack bonus. Returns 0 without battle info or a result for
		// this player.
		var battleInfo = appCommon.instance.battleInfo;
		if( battleInfo == null )
			return 0;

		appGameParam.BattleInfo.PlayerResult result = battleInfo.GetPlayerResult( this.m_Id );
		if( result == null )
			return 0;

		// ウェーブボーナスの集計
		int waveBonus = 0;
		var areaResults = result.areas;
		var setting = appTeamManager.localTeam.GetAreaInfos();
		for( int i=0;areaResults != null && i<areaResults.Length;i++ )
		{
			// The area settings are indexed like the per-area results, so the settings array must
			// be at least as long as the results.
			if( setting[i] == null ) continue;
			if( setting[i].GetBossElement() != null ) continue;

			var rank = areaResults[i].rank;

			appCommonParam.Category cat = appCommonParam.Category.GAME;
			switch( rank )
			{
				// Ranks other than 1 to 3 add no wave bonus.
				case 1 : waveBonus += appCommonParam.GetConstInt( cat, "wave_first" ); break;	// 1位
				case 2 : waveBonus += appCommonParam.GetConstInt( cat, "wave_second" ); break;	// 2位
				case 3 : waveBonus += appCommonParam.GetConstInt( cat, "wave_third" ); break;	// 3位
			}
		}

		// ボスに貢献したエリアに対しての貢献度計算用へ
		long totalPlayerScore = 0;
		long bossScore = 0;

		var players = appTeamManager.instance.GetPlayerList();
		// The total covers every listed player across all areas, boss areas included.
		for( int i=0;players != null && i<players.Count;i++ )
		{
			var tpl = battleInfo.GetPlayerResult( players[i].GetId() );
			if( tpl == null ) continue;

			areaResults = tpl.areas;
			for( int j=0;areaResults != null && j<areaResults.Length;j++ ) 
			{
				totalPlayerScore += (long)areaResults[j].score;
			}
		}
		areaResults = result.areas;
		for( int j=0;areaResults != null && j<areaResults.Length;j++ )
		{
			if( setting[j] == null ) continue;
			if( setting[j].GetBossElement() != null ) 
			{
				bossScore += (long)areaResults[j].score;
			}
		}
		// Adds the floor of the percentage: boss score 300 out of a total of 1200 adds 25. Because
		// the total includes this player's own boss score, it is at least bossScore whenever this
		// player is listed, so it cannot be 0 here.
		if( bossScore > 10 )
		{
			waveBonus += Mathf.FloorToInt( (float)bossScore / (float)totalPlayerScore * 100f );
		}


		// ノーデスボーナス
		// クエスト失敗の場合ボーナスが付与されない
		if( result.dead <= 0 && quest != null )
		{
			waveBonus += quest.GetNoDeathBonus();
		}

		// トドメ
		if( this.m_Id == battleInfo.GetLastAttacker() )
		{
			waveBonus += appCommonParam.GetConstInt( appCommonParam.Category.GAME, "last_attack" );
		}

		return waveBonus;
	}

	// Team Life
	public void		SetLife( float life )
	{
		// Clamps to [0, LifeMax]: with a max of 185, 200 becomes 185 and -5 becomes 0. The value
		// is not sent to the network; SendLife does that.
		this.m_Life = life;
		if( this.m_Life < 0 )
		{
			this.m_Life = 0;
		}
		else if( this.m_Life > this.m_LifeMax )
		{
			this.m_Life = this.m_LifeMax; 
		}
	}
	public float	GetLife()
	{
		return (float)this.m_Life;
	}
	public float	GetLifeMax()
	{
		return (float)this.m_LifeMax;
	}

	// 編成平均移動速度
	public float	GetAverageMoveSpeed()
	{
		// Sums base move speed plus extendSpd*0.001 per element but divides by the full member
		// count. With no members this is 0/0, which gives NaN.
		float spd = 0;
		for( int i=0;i<this.m_Members.Count;i++ )
		{
			var member = this.m_Members[i];
			if( member != null )
			{
				var element = member.GetElement();
				if( element != null )
				{
					spd = spd + element.paramBase.GetMoveSpeed() + member.GetRealExtendSpd();
				}
			}
		}
		spd = spd / this.m_Members.Count;
		return spd;
	}

	// Team右側にいるキャラ
	public appObjectElement GetObjectMostRight()
	{
		return this.m_ObjectMostRight;
	}

	// みんなの様子 設定
	public void	SetBalloon( GameObject balloon )
	{
		this.m_Balloon = balloon;
	}

	// みんなの様子 取得
	public GameObject GetBalloon()
	{
		return this.m_Balloon;
	}

	// PhotonPlayer
	public Player GetNetworkPlayer()
	{
		// Returns null when not connected, which the callers treat as standalone play.
		if( appPhotonManager.IsConnected() )
		{
			return appPhotonManager.instance.GetPlayer( this.m_Id );
		}
		else
		{
			// スタンドアローンで動いている場合は存在しない
			return null;
		}
	}

	// HP更新
	public void SendLife()
	{
		var player = this.GetNetworkPlayer();
		if( player != null )
		{
			appPhotonUtil.SetLife( player, this.GetLife() );
		}
	}
	public void SendLifeMax()
	{
		var player = this.GetNetworkPlayer();
		if( player != null )
		{
			// Sends the max as the current life too, so remote readers see full HP.
			appPhotonUtil.SetLife( player, this.GetLifeMax() );
			appPhotonUtil.SetLifeMax( player, this.GetLifeMax() );
		}
	}

	// 指定GUIDのチームオブジェを取得
	public appObjectElement	FindElement( string guid )
	{
        // Matches by comparing the string's hash code with each element's GUID hash.
        int hashId = guid.GetHashCode();
        if( this.m_Members == null || this.m_Members.Count == 0 )
            return null;
        for( int i=0;i<this.m_Members.Count;i++ )
        {
            appTeamPlayer.Member member = this.m_Members[i];
            if( member != null )
            {
                appCharaElement element = member.GetElement();
                if( element != null && element.GetGuidHash() == hashId )
                {
                    return element;
                }
            }
        }
		return null;
    }

	// 指定Indexのチームオブジェを取得
	public appObjectElement	FindElement( int index )
	{
        if( this.m_Members == null || this.m_Members.Count == 0 )
            return null;
        for( int i=0;i<this.m_Members.Count;i++ )
        {
            appTeamPlayer.Member member = this.m_Members[i];
            if( member != null )
            {
                appCharaElement element = member.GetElement();
                // Compares the element's own index, not its position in m_Members.
                if( element != null && element.GetIndex() == index )
                {
                    return element;
                }
            }
        }
		return null;
    }

	// ローカルの状態を確認
	public bool IsState( appTeamPlayer.State state )
	{
		return (this.GetState() == state);
	}

	// つながってるかどうか判定
	public bool	IsConnected()
	{
		if( appPhotonManager.IsConnected() &&
			appPhotonManager.instance.GetPlayer( this.m_Id ) != null )
		{
			return true;
		}
		return false;
	}

	// 自分がリーダーかどうか判定
	public bool	IsLeader()
	{
		// The first connected player in the team list leads. If no player is connected, every
		// player counts as leader; a one-player list is always its own leader.
		List<appTeamPlayer> list = this.m_Team.GetPlayerList();
		if( list.Count == 1 )// 単体
			return true;

		// つながっている中でリスト先頭のプレイヤーがリーダー
		appTeamPlayer leader = null;
		for( int i=0;i<list.Count;i++ )
		{
			if( list[i].IsConnected() ){ leader = list[i]; break; }
		}
		
		if( leader == null || leader.GetId() == this.m_Id )
			return true;

		return false;
	}

	// ガードバフ処理要求
	public void	RequestGuardBuff()
	{
		// A pending just-guard request (2) is not downgraded to a normal one.
		if( this.m_GuardBuffReq == 0 )
		{
			this.m_GuardBuffReq = 1;
		}
	}
	public int	RequestJustGuardBuff()
	{
		// Always replaces any pending request, and returns the level that would result without
		// playing effects.
		this.m_GuardBuffReq = 2;
		return this.AddGuardLevel( this.m_GuardLv, true, false );
	}

	// ガードレベルを計算
	public int	AddGuardLevel( int lv, bool lvup, bool effect )
	{
		// Checks whether any living object already has the guard buff. If so, a level-up adds one.
		// If not, a level-up gives 2 and anything else gives 1. The result is capped at 3.
		// Example: an active buff at level 3 plus a level-up stays 3. With effect and level-up,
		// each living object plays the sound and gets the just-guard effect unless it already has
		// it.
		bool hasType = false;
		this.CallObject( ( obj )=>{
			hasType |= obj.condition.HasType( appCondition.Type.GUARD_ACTION );
			if( effect && lvup )
			{
				appSoundManager.instance.PlaySE( "cExAction" );
				
				if( obj.HasEffect(appObject.Effect.JUSTGUARD) == false )
				{
					obj.CreateEffect_JustGuard( "Eff_action_justguard", null, obj.GetDispDirc() );
				}
			}
		}, (obj)=>{
			return obj.IsAlive();
		} );

		if( hasType )
		{
			if( lvup ) lv++;
		}
		else
		{
			if( lvup )	lv = 2;
			else		lv = 1;
		}
		if( lv > 3 ) lv = 3;

		return lv;
	}

	// ガードレベルを取得
	public int	GetGuardLv()
	{
		return this.m_GuardLv;
	}

	// ガード行動バフ更新
	public void UpdateGuardBuff()
	{
		// Builds a guard condition whose value equals the level and whose duration comes from that
		// level's constant.
		appCondition.ParamInfo param = new appCondition.ParamInfo();
		param.mode	 = appCondition.AddMode.MULTIPLE;
		param.type	 = appCondition.Type.GUARD_ACTION;
		param.interval = 0f;

		// ガードLvごとの情報
		if( this.m_GuardLv == 1 )
		{
			param.time	 = appCommonParam.GUARD_LV1_TIME;
			param.value  = 1f;
		}
		else if( this.m_GuardLv == 2 )
		{
			param.time	 = appCommonParam.GUARD_LV2_TIME;
			param.value  = 2f;
		}
 		else if( this.m_GuardLv == 3 )
		{
			param.time	 = appCommonParam.GUARD_LV3_TIME;
			param.value  = 3f;
		}

		// For each living object, an existing guard condition with a different value is removed
		// first, and the level-up effect is shown only when the value goes up. The new condition
		// is then added.
		this.CallObject( ( obj )=>{
			appCondition.Param p = obj.condition.GetParam( appCondition.Type.GUARD_ACTION );
			if( p != null && p.value != param.value )
			{
				obj.condition.Remove( appCondition.Type.GUARD_ACTION );
				if( p.value < param.value && obj.HasEffect(appObject.Effect.GUARD_LVUP) == false )
				{
					obj.CreateEffect_GuardLvUp( null, obj.GetDispDirc() );
				}
			}
			obj.condition.Add( appCondition.SENDER_GUARDACTION, param );
		}, (obj)=>{
			return obj.IsAlive();
		} );
	}





	/// <summary>
	/// パーティ生成オブジェ数を取得
	/// </summary>
	public int GetMemberCount()
	{
		return (this.m_Members != null) ? this.m_Members.Count : 0;
	}

	/// <summary>
	/// パーティ生成オブジェを取得
	/// </summary>
	public appTeamPlayer.Member GetMember( int index )
	{
		// An out-of-range index returns null.
		if( index >= 0 && index < this.m_Members.Count )
		{
			return this.m_Members[index];
		}
		return null;
	}

	/// <summary>
	/// リーダーメンバーを取得
	/// </summary>
	public appTeamPlayer.Member GetLeaderMember()
	{
		for( int i=0;i<this.m_Members.Count;i++ )
		{
			// Tests only the Param's leader flag, not whether the slot is valid.
			if( this.m_Members[i].IsLeader() ) return this.m_Members[i];
		}
		return null;
	}




	// メンバーグループ設定
	public void	SetupGroup()
	{
		// Builds the three groups with SHORT as the root and LONG as the deepest child. Every
		// member is first placed at the area base position and grouped by range type; range types
		// without a group stay ungrouped. A second pass computes each member's formation position,
		// snaps it to the floor and applies it. All members then share the average move speed.
		var area = this.m_Team.stageSetting.GetCurrentArea();
		this.m_Groups = new Dictionary<appCommonParam.RangeType, appTeamPlayer.Group>{
			{ appCommonParam.RangeType.SHORT, new Group() },
			{ appCommonParam.RangeType.MIDDLE, new Group() },
			{ appCommonParam.RangeType.LONG, new Group() }
		};
		this.m_Groups[appCommonParam.RangeType.SHORT].SetParent( null );
		this.m_Groups[appCommonParam.RangeType.MIDDLE].SetParent( this.m_Groups[appCommonParam.RangeType.SHORT] );
		this.m_Groups[appCommonParam.RangeType.LONG].SetParent( this.m_Groups[appCommonParam.RangeType.MIDDLE] );
		var layerPos = this.m_Team.GetObjectLayerOffset();
		for( int i=0;i<this.m_Members.Count;i++ )
		{
			var member = this.m_Members[i];
			if( member != null )
			{
				var element = member.GetElement();
				if( element != null )
				{
					// Giving everyone the same start puts the chain anchor (SHORT's first member)
					// at the base position, which the formation pass then measures from.
					element.SetPos( new Vector3( area.GetBasePos(), 0f, 0f ) + layerPos );
					this.AddGroup( member );
				}
			}
		}

		// TopMemberを先に決めて位置設定
		for( int i=0;i<this.m_Members.Count;i++ )
		{
			var member = this.m_Members[i];
			if( member != null )
			{
				var element = member.GetElement();
				// The root group's first member resolves to its own position, so the anchor keeps
				// its x; later members are laid out from positions already updated in this loop.
				var pos = this.GetGroupPos( element );
				var outPos = pos;
				// Adjusts the computed position against the floor before it is applied.
				area.CheckHitFloor( ref outPos, pos );
				element.SetPos( outPos );
			}
		}

		// グループ移動速度設定
		float avgMoveSpeed = this.GetAverageMoveSpeed();
		foreach( var pair in this.m_Groups )
		{
			pair.Value.SetMoveSpeed( avgMoveSpeed );
		}
	}

	// メンバーグループ取得
	public appTeamPlayer.Group GetGroup( appCommonParam.RangeType rangeType )
	{
		if( this.m_Groups != null && this.m_Groups.ContainsKey( rangeType ) )
		{
			return this.m_Groups[rangeType];
		}
		return null;
	}

	// メンバーグループ管理に追加
	public void AddGroup( appTeamPlayer.Member member )
	{
		if( this.m_Groups != null )
		{
			appCommonParam.RangeType rangeType = member.GetElement().GetRangeType();
			if( this.m_Groups.ContainsKey( rangeType ) )
			{
				this.m_Groups[rangeType].Add( member );
			}
		}
	}

	// メンバーグループ管理から除外
	public void RemoveGroup( appTeamPlayer.Member member )
	{
		// Removes the member only while it has a spawned object; otherwise the call has no effect.
		if( this.m_Groups != null && member.GetObject() != null )
		{
			appCommonParam.RangeType rangeType = member.GetElement().GetRangeType();
			if( this.m_Groups.ContainsKey( rangeType ) )
			{
				this.m_Groups[rangeType].Remove( member );
			}
		}
	}

	// チーム描画順番号を返す
	public int GetDepthIndex( appCharaElement element )
	{
		// Adds up the member counts of the groups enumerated before the element's group, then adds
		// its index in that group's depth list. Example: with 2 members enumerated before MIDDLE
		// and the element at depth 1 there, the result is 3.
		if( this.m_Groups == null )	return 0;
		appTeamPlayer.Member member = element.GetMember();
		if( member == null )	return 0;
		appTeamPlayer.Group group = member.GetGroup();
		if( group == null )	return 0;

		int index = 0;
		foreach( var pair in this.m_Groups )
		{
			if( group == pair.Value )
			{
				index += group.GetDepthListIndex( element );
				break;
			}
			else
			{
				index += pair.Value.GetCount();
			}
		}
		return index;
	}

	// グループ位置番号取得
	public int GetGroupPosIndex( appCharaElement element )
	{
		// Same accumulation as GetDepthIndex, but uses formation order instead of depth order, and
		// finds the group by membership search.
		if( this.m_Groups == null )	return 0;
		int index = 0;
		foreach( var pair in this.m_Groups )
		{
			if( pair.Value.HasIndex( element ) )
			{
				index += pair.Value.GetIndex( element );
				break;
			}
			else
			{
				index += pair.Value.GetCount();
			}
		}
		return index;
	}

	// 指定したキャラクターのグループの位置を返す
	public Vector3 GetGroupPos( appCharaElement element, Vector3 pos )
	{
		// Moves the chain's front member to pos for a moment, computes the element's formation
		// spot from there, then puts the front member back. This previews the formation for a
		// given front position without moving anyone.
		if( this.m_Groups == null ) return pos;
		appCommonParam.RangeType rangeType = element.GetRangeType();
		if( this.m_Groups.ContainsKey( rangeType ) )
		{
			var topMember = this.GetGroupTopMember();
			if( topMember == null )
			{
				return pos;
			}
			Vector3 topPos = topMember.GetElement().GetPos();
			topMember.GetElement().SetPos( pos );	// ここでポジションを設定することでTopの位置に依存した場所を求められる
			Vector3 outPos = this.m_Groups[rangeType].GetPos( element );
			topMember.GetElement().SetPos( topPos );
			return outPos;
		}
		return pos;
	}

	// 指定したキャラクターのグループの位置を返す
	public Vector3 GetGroupPos( appCharaElement element )
	{
		if( this.m_Groups == null ) return element.GetPos();
		appCommonParam.RangeType rangeType = element.GetRangeType();
		if( this.m_Groups.ContainsKey( rangeType ) )
		{
			return this.m_Groups[rangeType].GetPos( element );
		}
		return element.GetPos();
	}

	// 指定したキャラクターのグループの位置を返す
	public float GetGroupPosX( appCharaElement element )
	{
		return this.GetGroupPos( element ).x;
	}

	// グループトップメンバーのオブジェクトを取得
	public appObject GetGroupTopObject()
	{
		// LONG is the deepest group, so walking up its parents returns the front member of the
		// whole formation.
		if( this.m_Groups == null ) return null;
		appTeamPlayer.Group group = null;
		appTeamPlayer.Member member = null;
		if( this.m_Groups.TryGetValue( appCommonParam.RangeType.LONG, out group ) )
		{
			member = group.GetTopMember( true, true );
		}
		if( member != null )
			return member.GetObject();
		return null;
	}
	// グループトップメンバーを取得
	public appTeamPlayer.Member GetGroupTopMember()
	{
		if( this.m_Groups == null ) return null;
		appTeamPlayer.Group group = null;
		appTeamPlayer.Member member = null;
		if( this.m_Groups.TryGetValue( appCommonParam.RangeType.LONG, out group ) )
		{
			member = group.GetTopMember( true, true );
		}
		return member;
	}
	// グループトップメンバーの位置を取得
	public Vector3 GetGroupTopPos( bool withParent )
	{
		// Returns Vector3.zero before SetupGroup has run or when no group yields a position.
		if( this.m_Groups == null ) return Vector3.zero;
		appTeamPlayer.Group group = null;
		Vector3 pos = Vector3.zero;
		if( this.m_Groups.TryGetValue( appCommonParam.RangeType.LONG, out group ) )
		{
			pos = group.GetTopPos( true, withParent );
		}
		return pos;
	}

	// メンバーリスト
	public void CallMember( System.Action<appTeamPlayer.Member> callback, System.Func<appTeamPlayer.Member,bool> comparison )
	{
		if( this.m_Members == null || this.m_Members.Count == 0 )
			return;

		for( int i=0;i<this.m_Members.Count;i++ )
		{
			var m = this.m_Members[i];
			// Null members are skipped, and a null comparison lets every remaining member through.
			if(m==null){continue;}
			if(comparison==null || comparison(m))
			{
				callback( m );
			}
		}
	}
	public void CallMember( System.Action<appTeamPlayer.Member> callback )
	{
		this.CallMember( callback, null );
	}

	// Elementリスト
	public void CallElement( System.Action<appCharaElement> callback, System.Func<appCharaElement,bool> comparison )
	{
		if( this.m_Members == null || this.m_Members.Count == 0 )
			return;

		for( int i=0;i<this.m_Members.Count;i++ )
		{
			var m = this.m_Members[i];
			if(m==null) continue;
			var e = m.GetElement();
			if(comparison==null || comparison(e))
			{
				callback( e );
			}
		}
	}
	public void CallElement( System.Action<appCharaElement> callback )
	{
		this.CallElement( callback, null );
	}

	// Objectリスト
	public void CallObject( System.Action<appObject> callback, System.Func<appObject,bool> comparison )
	{
		if( this.m_Members == null || this.m_Members.Count == 0 )
			return;

		for( int i=0;i<this.m_Members.Count;i++ )
		{
			var m = this.m_Members[i];
			if (m == null) continue;
			// Members whose element has no spawned owner are skipped; the filter receives the
			// owner object, not the element.
			var e = m.GetElement();
			if (e.hasOwner)
			{ 
				if (comparison == null || comparison(e.GetOwner()))
				{
					callback(e.GetOwner());
				}
			}
		}
	}
	public void CallObject( System.Action<appObject> callback )
	{
		this.CallObject( callback, null );
	}
	public void CallObject<T>( System.Action<T> callback, System.Func<T,bool> comparison ) where T : appObject
	{
		if( this.m_Members == null || this.m_Members.Count == 0 )
			return;

		for( int i=0;i<this.m_Members.Count;i++ )
		{
			var m = this.m_Members[i];
			if (m == null) continue;
			var e = m.GetElement();
			if (e.hasOwner)
			{
				// Owners that are not a T are skipped silently, so, for example, SetOperationType
				// reaches only appChara objects.
				T t = e.GetOwner() as T;
				if (t != null)
				{
					if (comparison == null || comparison(t))
					{
						callback(t);
					}
				}
			}
		}
	}
	public void CallObject<T>( System.Action<T> callback ) where T : appObject
	{
		this.CallObject<T>( callback, null );
	}
}
