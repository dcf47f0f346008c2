/*
 * Removes a follower: OnBegin hides the owner and destroys its element, and updates run only the
 * base logic.
 */
using UnityEngine;

//----------------------------------------
// 子分アクション「消去」.
//----------------------------------------
public class appCharaKobunAction_Erase : appCharaKobunAction
{
    public appCharaKobunAction_Erase( appChara owner ) : base( "erase", Type.ERASE, owner )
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

	// 更新.
	public override void Update()
	{
		base.Update();
	}

	//-------------------------------.
	public override void OnBegin()
	{
		base.OnBegin();

		m_Owner.SetDisp( false );
		// m_Owner.element must be non-null here; the owner is hidden before its element is
		// destroyed.
		m_Owner.element.Destroy();
	}

	//-------------------------------.
	public override void OnEnd()
	{
		base.OnEnd();
	}
};
