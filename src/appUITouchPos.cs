using UnityEngine;

/// <summary>
/// タップエフェクト表示.
/// </summary>
[AddComponentMenu("Scripts/Ui/appUITouchPos")]
public class appUITouchPos : appUI3D
{
	/// <summary>
	/// 管理用キー
	/// </summary>
	/// <value>The key.</value>
	public static string key
	{
		get { return "UITouchIcon"; }
	}

	/// <summary>
	/// 読み込み元.
	/// </summary>
	/// <value>The load path.</value>
	public static string loadPath
	{
		get { return "Prefabs/UI/GamePlay/" + key; }
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

        // NGUI親設定.
        NGUIUtil.ChangeParentNGUI(this.trans, appUIRootContainer.Anchor3D);

		// Opening at once starts the close run with auto release, so the icon removes itself.
		this.Open();
	}

	/// <summary>
	/// Update
	/// </summary>
	private void Update()
	{
	}

	/// <summary>
	/// 開く.
	/// </summary>
	public override void Open()
	{
		// 自動回収設定はオープン.
		this.SetAutoRelease();
		// Auto release is set before Close so that this closing run is also collected.
		this.Close();
	}

	/// <summary>
	/// 生成.
	/// </summary>
	public static appUITouchPos Create()
	{
		// キャッシュから生成.
		GameObject obj = appUIRootContainer.instance.GetCacheAlloc(key);

		if(obj == null)
		{
			Debug.LogError("ゲームオブジェクトインスタンス化エラー > " + loadPath);
			return null;
		}

		return obj.GetComponent<appUITouchPos>();
	}

	/// <summary>
	/// 座標指定で生成.
	/// </summary>
	public static appUITouchPos Create(Vector3 pos2D)
	{
		appUITouchPos create = appUITouchPos.Create();
		if(create != null)
		{
			// スクリーン座標を.
			create.SetScrPos(pos2D);
			// Opened again after SetScrPos, so the run plays at the given screen position.
			create.Open();
		}

		return create;
	}

	/// <summary>
	/// キークリックエフェクト呼び出し.
	/// </summary>
	public static void CreateEffect(Vector3 pos2D)
	{
		// 2D座標を変換す
		pos2D.x = Screen.width*0.5f + (Screen.width*0.5f - pos2D.x);
		pos2D.y = Screen.height*0.5f + (Screen.height*0.5f - pos2D.y);
		pos2D.z = Camera.main.transform.position.z;
		Vector3 pos3D = Camera.main.ScreenToWorldPoint(pos2D);
		// Depth is taken from the camera only for the conversion, and the effect is then placed at
		// z -1.
		pos3D.z = -1f;
		appEffectFactory.Create("eff_tap_pipple", pos3D);
	}
}
