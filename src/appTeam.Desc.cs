/*
 * Holds a team's member roster as a list of slots (Param), each with a slot index and the members
 * (id, user) placed in it. Both Add overloads refuse a user who is already present, and both sort
 * the list by slot index. Remove renumbers the indices to match list positions before sorting.
 * Decode appends slots read from a json collection of entries with "idx" and "members". Encode
 * writes an array of objects in that same shape.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/*
	チーム_ユーザー
*/
public partial class appTeam
{
	/* =========================================================
	*　構造体
	*/
	public class Desc
	{
		/// <summary>
		/// Slots in ascending index order after Add and Remove. Decode appends to this list without
		/// sorting it and without duplicate-user checks.
		/// </summary>
		public List<Param> list = new List<Param>();

		/*
			初期化
		*/
		public Desc(sysJson json)
		{
			// A null json leaves the roster empty.
			if(json != null)
			{
				Decode(json);
			}
		}
		/*
			数取得
		*/
		public int count {get{return list.Count;}}
		/*
			追加
		*/
		public void Add(int index,int id,long user)
		{
			//既に存在したら追加しない
			if(HasUser(user))
			{
				return;
			}

			//任意のインデックスの位置にいる
			if(index < appTeamManager.TEAM_MAX)
			{
				//すでに要素が存在するなら取得
				Param param = list.Find((Param p) => {return p.index == index;});
				// An index at or above TEAM_MAX is ignored without notice. Otherwise the member
				// joins the slot that already has that index, or a new slot is made. For example,
				// with slots 0 and 2, Add(1, id, user) creates slot 1, and the sort below places
				// it between them.
				if(param == null)
				{
					//要素が存在しないので追加
					list.Add(new Param(index,id,user));
				}
				else
				{
					//要素は存在するので、同じ位置に要素を追加
					param.Add(id,user);
				}
			}
			//インデックス順（昇順）ソート
			list.Sort((Param p1,Param p2) => {return p1.index.CompareTo(p2.index);});
		}
		/*
			追加
		*/
		public void Add(int id,long user)
		{
			//既に存在したら追加しない
			if(HasUser(user))
			{
				return;
			}

			// A slot whose member list has become empty is reused first, in list order. A new slot
			// is made only when none is empty and fewer than TEAM_MAX slots exist; otherwise the
			// user is dropped without notice.
			for(int i = 0; i < list.Count; i++)
			{
				//空きがあったら追加.
				if(list[i].count == 0)
				{
					list[i].Add(id,user);
					return;
				}
			}
			//空きが無ければ末尾に追加
			if(list.Count < appTeamManager.TEAM_MAX)
			{
				// The new slot takes the smallest index not yet used by another slot.
				int newIndex = 0;
				while(list.Exists((Param p) => {return p != null && p.index == newIndex;})) newIndex++;
				list.Add(new Param(newIndex,id,user));
			}
			//インデックス順（昇順）ソート
			list.Sort((Param p1,Param p2) => {return p1.index.CompareTo(p2.index);});
		}
		/*
			削除
		*/
		public void Remove(int id)
		{
			// Removes the first member with this id in slot order, drops that slot if it is now
			// empty, and stops. Null slots met before the match are removed, and i steps back so
			// the following slot is not skipped.
			for(int i = 0; i < list.Count; i++)
			{
				Param param = list[i];
				if(param != null)
				{
					//成功したら終了
					//現在は自分のみIDが割り当てられているので
					//参加しているのは自分だけ
					//削除派所は自分が対象である想定
					if(param.Remove(id))
					{
						if(param.count == 0)
						{
							list.RemoveAt(i);
						}
						break;
					}
				}
				else
				{
					list.RemoveAt(i);
					i--;
				}
			}

			//インデックスをiと一致させる
			for(int i = 0; i < list.Count; i++)
			{
				Param param = list[i];
				if(param != null)
				{
					// Indices become contiguous from 0. With slots 0, 1 and 3, emptying slot 1
					// removes it, and the old slot 3 becomes index 1.
					param.index = i;
				}
			}
			//インデックス順（昇順）ソート
			list.Sort((Param p1,Param p2) => {return p1.index.CompareTo(p2.index);});
		}


		/*
			HashCode取得
		*/
		public int GetHashCode()
		{
			// Joins every slot's ToString in list order, so rosters with the same indices, members
			// and order give the same value.
			string wk = string.Empty;
			for(int i = 0; i < list.Count; i++)
			{
				Param param = list[i];
				if(param != null)
				{
					wk += param.ToString();
				}
			}
			return wk.GetHashCode();
		}
		/*
			情報取得
		*/
		public Param GetParam(int index)
		{
			// Returns null when no slot has that index.
			return list.Find((Param p) => {return p.index == index;});
		}
		/*
			情報取得
		*/
		public Param GetParamFromPlayerId(int id,long user)
		{
			for(int i = 0; i < list.Count; i++)
			{
				Param param = list[i];
				if(param != null)
				{
					// The id and the user must both match the same member.
					if(param.members.FindIndex((Member p) => {return p.id == id && p.user == user;}) != -1)
					{
						return param;
					}
				}
			}
			return null;
		}
		/*
			ユーザーが存在するか.
		*/
		public bool HasUser( long _user )
		{
			for( int i = 0; i < list.Count; i++ )
			{
				Param param = list[i];
				if( param != null )
				{
					if( param.HasUser( _user ) )
					{
						return true;
					}
				}
			}
			return false;
		}
		/*
			デシリアライズ
		*/
		public void Decode(sysJson json)
		{
			if(json != null && json.count > 0)
			{
				foreach(var pair in json.dict)
				{
					sysJson describe = pair.Value;

					if(describe != null)
					{
						Param param = new Param();

						param.index = describe.GetFieldInt( "idx" );

						//メンバー情報
						sysJson members = describe.GetField( "members" );

						if( members != null && members.count > 0 )
						{
							foreach( var pair_sub in members.dict )
							{
								sysJson member_desc = pair_sub.Value;
								if( member_desc != null )
								{
									//メンバー情報読み込み
									int id = member_desc.GetFieldInt( "id" );
									long user = member_desc.GetFieldLong( "user" );
									param.Add( id, user );
								}
							}
						}
						// Slots are appended after any existing ones, so decoding into a non-empty
						// Desc adds to the roster rather than replacing it.
						list.Add(param);
					}
				}
			}
		}
		/*
			シリアライズ
		*/
		public sysJson Encode()
		{
			sysJson json = new sysJson(sysJson.Type.ARRAY);
			for(int i = 0; i < list.Count; i++)
			{
				sysJson json_lv1 = new sysJson(sysJson.Type.OBJECT);
				sysJson json_members = new sysJson(sysJson.Type.ARRAY);
				for(int j = 0; j < list[i].members.Count; j++)
				{
					sysJson json_lv2 = new sysJson(sysJson.Type.OBJECT);
					json_lv2.AddField("id",list[i].members[j].id);
					json_lv2.AddField("user",list[i].members[j].user);
					json_members.Add(json_lv2);
				}
				// Each slot becomes {idx, members:[{id, user}, ...]} in list order.
				json_lv1.AddField("idx",list[i].index);
				json_lv1.AddField("members",json_members);
				json.Add(json_lv1);
			}
			return json;
		}

		/* =========================================================
		*　構造体
		*/
		public class Param
		{
			/// <summary>
			/// Stays -1 until the three-argument constructor or Decode sets it.
			/// </summary>
			public int				index = -1;
			public List<Member>		members = new List<Member>();

			/*
				初期化
			*/
			public Param(){}
			public Param(int _index,int _id,long _user)
			{
				index = _index;

				Add(_id,_user);
			}
			/*
				数取得
			*/
			public int count{get{return members.Count;}}
			/*
				文字列化
			*/
			public override string ToString()
			{
				// The index is followed by each member with no separator between members. For
				// example, index 0 with member id 5 and user 9 gives "0id:5,user:9".
				string res = index.ToString();
				for(int i = 0; i < members.Count; i++)
				{
					res += "id:" + members[i].id + ",user:" + members[i].user;
				}
				return res;
			}
			/*
				メンバー追加
			*/
			public void Add(int _id,long _user)
			{
				members.Add(new Member(_id,_user));
			}
			/*
				メンバー削除
			*/
			public bool Remove(int _id)
			{
				// Removes only the first member with the id. It returns false when none matched,
				// so Desc.Remove goes on to the next slot.
				for(int i = 0; i < members.Count; i++)
				{
					if(members[i].id == _id)
					{
						members.RemoveAt(i);
						return true;
					}
				}
				return false;
			}
			/*
				ユーザー存在
			*/
			public bool HasUser(long _user)
			{
				for(int i = 0; i < members.Count; i++)
				{
					if( members[i].user == _user) return true;
				}
				return false;
			}
		}
		public class Member
		{
			public int		id;
			public long		user;

			/*
				コンストラクタ
			*/
			public Member(int _id,long _user)
			{
				id		= _id;
				user	= _user;
			}
		}
	}
}
