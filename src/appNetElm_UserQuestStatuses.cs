/*
 * Fetches all user quest groups from /user/quest_statuses with an empty parameter set and decodes
 * them into an array of DataQuest. The constructor changes no base settings, and a Response is
 * appended to m_Responses only after the base parse succeeds.
 */
using UnityEngine;
using System.Collections.Generic;

// /user/quest_statuses
public class appNetElm_UserQuestStatuses : appNetworkElement
{
	#region class
	public class Response : IResponse
	{
		public DataQuest[] user_quest_groups;   // ユーザークエスト

		public Response()
		{
		}

		public void Reset()
		{
			user_quest_groups = null;
		}

		public void Decode( sysJson json )
		{
			if( json != null )
			{
				sysJson jsonUserQuestGroups = json.GetFieldSafe( "user_quest_groups" );
				// The array is sized by count and filled in the dict's enumeration order. A
				// missing or empty field leaves the array unchanged, which is null after Reset.
				if( jsonUserQuestGroups != null && jsonUserQuestGroups.count > 0 )
				{
					user_quest_groups = new DataQuest[ jsonUserQuestGroups.count ];
					int i = 0;
					foreach( KeyValuePair<string, sysJson> pair in jsonUserQuestGroups.dict )
					{
						DataQuest data = new DataQuest();
						data.Parse(  pair.Value );
						user_quest_groups[i] = data;
						++i;
					}
				}
			}
			else
			{
				throw new sysJsonException( GetType().ToString() + " Decode() >>  json is None" );
			}
		}
	}
	#endregion

	public appNetElm_UserQuestStatuses() : base( ConnectType.POST )
	{
		SetParamDefault();
	}

	protected override string ApiName
	{
		get
		{
			return "/user/quest_statuses";
		}
	}

	public override bool OnParseResponse()
	{
		if( !base.OnParseResponse() )
		{
			return false;
		}

		Response res = ResponseParse<Response>( ResultSuccess );
		if( res == null )
		{
			ResultError = UNKNOWN_RESPONSE;
			return false;
		}
		m_Responses.Add( res );

		return true;
	}
}
