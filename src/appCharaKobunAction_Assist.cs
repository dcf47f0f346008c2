//----------------------------------------
// 子分アクション「アサイン」.
//----------------------------------------
public class appCharaKobunAction_Assist : appCharaKobunAction
{
    public appCharaKobunAction_Assist( appChara owner ) : base( "assist", Type.ASSIST, owner )
	{
	}

    // 初期化.
    public override bool Initialize( sysActionController controller )
	{
        if( !base.Initialize( controller ) )
		{
			return	false;
		}

		return	true;
	}

	// 解放.
	public override void Release()
	{
		base.Release();
	}

	//-------------------------------.
	public override void OnBegin()
	{
		base.OnBegin();

		// Hides the owner and makes it ignore gravity for the whole assist.
		m_Owner.SetDisp( false );
		m_Owner.SetIgnoreGrv( true );
	}

	//-------------------------------.
	public override void OnEnd()
	{
		base.OnEnd();

		// Restores display and gravity so the follower is shown and affected by gravity again once
		// the assist ends.
		m_Owner.SetDisp( true );
		m_Owner.SetIgnoreGrv( false );
	}
};
