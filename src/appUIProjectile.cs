/*
 * Provides a pooled UI marker that follows a 3D position. Create takes an instance from the root
 * container's cache and opens it. Awake moves the marker under the 3D anchor, and Update reapplies
 * the stored position every frame unless the open/close tween reports a pause.
 */
using UnityEngine;


[AddComponentMenu("Scripts/Ui/appUIProjectile")]
public class appUIProjectile : appUI3D
{
	public bool IsActive { get { return gameObject.activeSelf; } }

	public static string key { get { return "UIProjectile"; } }
	public static string loadPath { get { return "Prefabs/UI/GamePlay/"+key; } }
	
	protected override void Awake()
	{
		base.Awake();
		NGUIUtil.ChangeParentNGUI(trans, appUIRootContainer.Anchor3D);
	}
	
	void Update()
	{
		// While TweenPause returns true, the stored position is not reapplied.
		if( OpenCloseCtrl.TweenPause(isPaused) ) return;
		SetPos3D(m_Pos);
	}
	
	private Vector3 m_Pos = Vector3.zero;
	
	public void SetPos(Vector3 pos)
	{
		m_Pos = pos;
		SetPos3D(pos);
	}



	public override void Open()
	{
		OpenCloseCtrl.OpenedEvent = new appUiOpenCloseController.EventCallback( OnOpened );
		OpenCloseCtrl.Open();
	}
	
	private void OnOpened()
	{
	}

	public static appUIProjectile Create()
	{
		GameObject poolObj = appUIRootContainer.instance.GetCacheAlloc(key);
		// An empty cache is logged with the prefab path, and Create then returns null.
		if( poolObj == null ) 
		{
			Debug.LogError( "ゲームオブジェクトインスタンス化エラー > " + loadPath );
			return null;
		}
		
		appUIProjectile result = poolObj.GetComponent<appUIProjectile>();
		if( result != null ) result.Open();
		return result;
	}
	
}
