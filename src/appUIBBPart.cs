/*
 * Shows a 3D-anchored UI part taken from the UI root container's cache and opened on creation.
 * Create fetches and opens it, SetPos stores and applies a position, and Update re-applies that
 * stored position each frame unless the open/close control reports a pause.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Ui/appUIBBPart")]
public class appUIBBPart : appUI3D
{
	private Vector3 m_Pos = Vector3.zero;

	public bool IsActive { get { return gameObject.activeSelf; } }

	public static string key { get { return "UIBBPart"; } }
	public static string loadPath { get { return "Prefabs/UI/GamePlay/" + key; } }
	
	protected override void Awake()
	{
		base.Awake();
		// Moves the part under the container's 3D anchor before any position is applied.
		NGUIUtil.ChangeParentNGUI(trans, appUIRootContainer.Anchor3D );
	}

	void Update()
	{
		if( OpenCloseCtrl.TweenPause( isPaused ) ) return;
		SetPos3D( m_Pos );
	}
	
	public void SetPos( Vector3 pos )
	{
		m_Pos = pos;
		SetPos3D( pos );
	}

	public void SetSprite( string spriteName )
	{
		UISprite uiSprite = GetComponentInChildren<UISprite>();
		if( uiSprite != null ){
			uiSprite.spriteName = spriteName;
		}
	}
	
	public override void Open()
	{
		OpenCloseCtrl.OpenedEvent = OnOpened;
		OpenCloseCtrl.Open();
	}
	
	private void OnOpened()
	{
	}

	public static appUIBBPart Create()
	{
		// オブジェクト生成補助になる
		GameObject go = appUIRootContainer.instance.GetCacheAlloc( appUIBBPart.key );
		
		// A null from the cache is logged with loadPath, which is built from the same key used for
		// the lookup.
		if ( go == null )
		{
			Debug.LogError( "ゲームオブジェクトインスタンス化エラー > " + loadPath );
			return null;
		}
		
		appUIBBPart ui = go.GetComponent<appUIBBPart>();
		if ( ui != null )
		{
			ui.Open();
		}

		return ui;
	}
}
