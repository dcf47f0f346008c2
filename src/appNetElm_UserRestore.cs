/*
 * Sends the old and new uuid to /user/restore and has no Response type of its own. It is the only
 * element here that sets maintenance-count handling to Update.
 */
using UnityEngine;

// /user/restore
public class appNetElm_UserRestore : appNetworkElement
{
	#region class
	public class Request
	{
		public string old_uuid;
		public string new_uuid;

		public sysJson ToJson()
		{
			sysJson json = new sysJson();
			json.AddField("old_uuid",       old_uuid    );
			json.AddField("new_uuid",       new_uuid    );
			return json;
		}
	}
	#endregion

	public appNetElm_UserRestore( Request req ) : base( ConnectType.POST )
	{
		SetMaintenanceCountProc( MaintenanceCountProc.Update ); // リストアでメンテナンスカウントのリセットを行う
		SetParamDefault( req.ToJson() );
	}

	protected override string ApiName
	{
		get
		{
			return "/user/restore";
		}
	}
}
