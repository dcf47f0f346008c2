/*
 * Shows a count as a label pinned to a world position. Create takes a cached instance by key from
 * the root container. Awake moves the instance under the 3D anchor and finds the DefLabel inside
 * the Default child. It also saves that label's color, registers the label for color changes and
 * opens it. SetPos stores a position that Update reapplies every frame, and Release puts the saved
 * color back.
 */
using UnityEngine;

/// <summary>
/// 味方の残数表示.
/// </summary>
[AddComponentMenu("Scripts/Ui/appUICountText")]
public class appUICountText : appUI3D {

	public static string key { get { return "UIAtkCount"; } }
	public static string loadPath { get { return "Prefabs/UI/GamePlay/" + key; } }

	// デフォルト.
	GameObject	m_DefaultObj = null;
	UILabel		m_DefLabel = null;

	// 座標.
	Vector3		m_Pos = Vector3.zero;

	// 初期カラー情報.
	Color		m_OriginalColor = new Color();

	//---------------------------------------------.
	// Monobihavior.
	//---------------------------------------------.
	protected override void Awake () {

		base.Awake ();

		// NGUIアンカーと親子付け.
		NGUIUtil.ChangeParentNGUI( trans, appUIRootContainer.Anchor3D );

		// デフォルトのオブジェクト.
		m_DefaultObj = NGUIUtil.FindChildAll (gameObject, "Default", true);
		if(m_DefaultObj != null){
			// ラベル.
			m_DefLabel = NGUIUtil.FindChildComponentAll< UILabel >(m_DefaultObj, "DefLabel");
			// カラー情報取得.
			m_OriginalColor = m_DefLabel.color;
			// 変更カラー対象.
			ChangeColorWidget = m_DefLabel;
		}

		// 初期化.
		Open(  );
	}

	//---------------------------------------------.
	// 終了.
	//---------------------------------------------.
	public override void Release(  ){

		base.Release();

		// カラー情報を元に戻す.
		m_DefLabel.color = m_OriginalColor;

	}
	
	//---------------------------------------------.
	// 更新.
	//---------------------------------------------.
	void Update () {
		
		// 座標変更.
		SetPos3D( m_Pos );
	}

	/// <summary>
	/// 座標セット.
	/// </summary>
	public void SetPos( Vector3 pos ) {
		
		// Stored so Update keeps reapplying it each frame; SetPos3D is also called here so the
		// label moves on this frame.
		m_Pos = pos;
		SetPos3D (pos);
	}

	/// <summary>
	/// 値セット.
	/// </summary>
	public void SetValue( float value ) {

		if(m_DefLabel != null){
			// The cast truncates toward zero, so a value of 2.9 shows as 2.
			NGUIUtil.SetNumToText( m_DefLabel, (int)value );
		}
	}
	
	//---------------------------------------------.
	// 表示・非表示切り替え.
	//---------------------------------------------.
	public override void Open(){

		OpenCloseCtrl.Open(  );
	}
	
	//---------------------------------------------.
	//  生成 
	//---------------------------------------------.
	public static appUICountText Create(  ){
		
		// On failure this logs loadPath and returns null. Create never calls Open, because Awake
		// already opens the label.
		GameObject  objRes  = appUIRootContainer.instance.GetCacheAlloc( key );
		if( objRes == null ){
			Debug.LogError( "ゲームオブジェクトインスタンス化エラー > " + loadPath );
			return null;
		}
		
		return objRes.GetComponent< appUICountText >();
	}

}
