/*
 * Shows a short-lived text label at a world position. Create takes a cached instance by key and
 * opens it. Awake moves the instance under the 3D anchor and finds the first UILabel under the
 * Default child. It then registers that label for color changes, applies a fixed 2D offset and
 * opens it. Open installs a callback that releases the instance as soon as opening finishes.
 * NameText writes the label text, and Update reapplies the stored position every frame.
 */
using UnityEngine;

/// <summary>
/// フェードテキスト
/// </summary>
[AddComponentMenu("Scripts/Ui/appUIFadeText")]
public class appUIFadeText : appUI3D {

	public static string key { get { return "FadeText"; } }
	public static string loadPath { get { return "Prefabs/UI/GamePlay/" + key; } }

	// デフォルト.
	GameObject	m_DefaultObj = null;
	UILabel		m_DefLabel = null;

    // 座標.
    Vector3     m_Pos = Vector3.zero;

    /// <summary>
    /// 名前テキスト
    /// </summary>
    public string NameText
    {
        // Ignored when Awake found no label.
        set{ if( m_DefLabel != null ){ m_DefLabel.text = value; } }
    }


	//---------------------------------------------.
	// Monobihavior.
	//---------------------------------------------.
	protected override void Awake () {
		
		base.Awake ();

		// NGUIアンカーと親子付け.
		NGUIUtil.ChangeParentNGUI( trans, appUIRootContainer.Anchor3D );

		// デフォルトのオブジェクト.
		m_DefaultObj = NGUIUtil.FindChildAll (gameObject, "Default");
		if(m_DefaultObj != null){
			// ラベル.
			m_DefLabel = m_DefaultObj.GetComponentInChildren< UILabel >();
			// 変更カラー対象.
			ChangeColorWidget = m_DefLabel;
		}

        // Applied once in Awake, so every instance gets the same offset from its position.
        SetOffset2D(new Vector3(50.0f, -50.0f));

		// 初期化.
		Open(  );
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
        // text moves on this frame.
        m_Pos = pos;
        SetPos3D (pos);
    }

	//---------------------------------------------.
	// 表示・非表示切り替え.
	//---------------------------------------------.
	public override void Open(){

		// フェードアップ停止後は消すので、コールバックをセットする
		OpenCloseCtrl.OpenedEvent = delegate() {
			// フェードアップ停止後は消す
			ImmediateRelease();
		};

		// Each call replaces the callback with a new one that does the same release.
		OpenCloseCtrl.Open();
	}
	
	//---------------------------------------------.
	//  生成 
	//---------------------------------------------.
	public static appUIFadeText Create(  ){
		
		GameObject objRes  = appUIRootContainer.instance.GetCacheAlloc( key );
		if( objRes == null ){
			Debug.LogError( "ゲームオブジェクトインスタンス化エラー > " + loadPath );
			return null;
		}
		
		// 初期化.
		appUIFadeText ret = objRes.GetComponent< appUIFadeText >();
		if( ret != null ){
			// Open runs here again after Awake, and reassigns the same release callback.
			ret.Open();
		}

		return ret;
    }

}
