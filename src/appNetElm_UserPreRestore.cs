/*
 * Sends the old and new uuid, the account hash and the friend code to /user/pre_restore in one
 * POST. Like appNetElm_UserBackup it has no Response type, and unlike appNetElm_UserRestore it
 * leaves maintenance-count handling at its default.
 */
using UnityEngine;

// /user/pre_restore
public class appNetElm_UserPreRestore : appNetworkElement
{
	#region class
	public class Request
	{
		public string old_uuid;
		public string new_uuid;
		public string account_hash;
		public long friend_code;

		public sysJson ToJson()
		{
			sysJson json = new sysJson();
			json.AddField("old_uuid",       old_uuid    );
			json.AddField("new_uuid",       new_uuid    );
			json.AddField("account_hash",   account_hash);
			json.AddField("friend_code",    friend_code  );
			return json;
		}
	}
	#endregion

	public appNetElm_UserPreRestore( Request req ) : base( ConnectType.POST )
	{
		SetParamDefault( req.ToJson() );
	}

	protected override string ApiName
	{
		get
		{
			return "/user/pre_restore";
		}
	}
}
