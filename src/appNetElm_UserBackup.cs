/*
 * Registers an account_hash with /user/backup while ignoring the maintenance count. There is no
 * Response type and no OnParseResponse override, so only appNetworkElement handles the reply.
 */
using UnityEngine;

// /user/backup
public class appNetElm_UserBackup : appNetworkElement
{
	#region class
	public class Request
	{
		public string account_hash;              // アカウント引継ぎ用文字列

		public sysJson ToJson()
		{
			sysJson json = new sysJson();
			json.AddField( "account_hash", account_hash );
			return json;
		}
	}
	#endregion

	public appNetElm_UserBackup( Request req ) : base( ConnectType.POST )
	{
		SetMaintenanceCountProc( MaintenanceCountProc.Ignore ); // リストアでメンテナンスカウントが増えるのを防ぐ
		SetParamDefault( req.ToJson() );
	}

	protected override string ApiName
	{
		get
		{
			return "/user/backup";
		}
	}
}
