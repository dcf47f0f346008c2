/*
 * Shows a label that follows a hit object in 3D and takes its color name from the hit object's
 * user data. Create loads and instantiates the prefab, then Attach parses the data and places the
 * label; Update follows the hit object every frame. The m_Active flag and the object's active
 * state are separate: SetActive only stores the flag, and SetDisp shows or hides the object.
 */
using UnityEngine;

/// <summary>
/// ウィークidを表示.
/// </summary>
[AddComponentMenu("Scripts/Ui/appUIWeakLabel")]
public class appUIWeakLabel : appUI3D
{
    // 表示色の名前（符号付き）
    private string[] m_ColorName;
	// 3D位置制御用.
    private sysHitObject m_HitObject;

    // 攻撃の有効判定.
    private bool m_Active;

    protected override void Awake() 
    {
        // 親.
        base.Awake();
        
        // NGUI親設定.
        NGUIUtil.ChangeParentNGUI(this.trans, appUIRootContainer.Anchor3D);

        // Opens as soon as it is created.
        Open();
    }

    // Update is called once per frame
    private void Update()
    {
		if(this.m_HitObject != null)
		{
			// Stays on the hit object while it moves.
			this.SetPos3D(this.m_HitObject.GetPos());
		}
    }

    /// <summary>
    /// なうオブジェクト。
    /// </summary>
    public void SetActive(bool sw)
    {
        m_Active = sw;
    }

    /// <summary>
    /// ディスプレイオブジェクト.
    /// </summary>
    public void SetDisp(bool sw)
    {
        this.gameObject.SetActive(sw);
    }

    /// <summary>
    /// 衝突判定オブジェクトを紐付ける.
    /// </summary>
    public void Attach(sysHitObject hitObject)
    {
        string userData = hitObject.GetUserData();
        // With empty user data no hit object is stored, so the label never follows.
        if(string.IsNullOrEmpty(userData))
        {
            return;
        }

        // Takes the bracketed part of each "|" segment; a later segment replaces an earlier one,
        // so "a|[red,blue]" gives {"red","blue"}.
        string[] split = userData.Split(new[] { '|' });
        for(int i = 0; i < split.Length; i++)
        {
            string temp = sysHelper.GetStringPickup(split[i], '[', ']');
            if(string.IsNullOrEmpty(temp) == false)
            {
                m_ColorName = temp.Split(new[] { ',' });
            }
        }
        for(int i = 0; m_ColorName != null && i < m_ColorName.Length;i++)
        {
            if(m_ColorName[i] == "_gimmick")
            {
                // A "_gimmick" entry becomes empty, so GetColorName can return an empty string.
                m_ColorName[i] = string.Empty;
            }
        }

        // はんていおぶじぇくとのせっと
        this.m_HitObject = hitObject;

        // ポジションの即時更新.
        if(this.m_HitObject != null)
        {
			this.SetPos3D(m_HitObject.GetPos());
        }
    }

    /// <summary>
    /// はんていおぶじぇくとのせっと
    /// </summary>
    public sysHitObject GetAttachObject() { return m_HitObject; }

    /// <summary>
    /// いろのなまえ
    /// </summary>
    public string GetColorName()
    {
        if(null != m_ColorName && 0 < m_ColorName.Length)
        {
            // Only the first name is returned; null when nothing was parsed.
            return m_ColorName[0];
        }
        return null;
    }


    /// <summary>
    /// なうか?
    /// </summary>
    public bool IsActive() { return m_Active;}

    /// <summary>
    /// かくにん.
    /// </summary>
    public bool IsDisp() { return this.gameObject.activeSelf;}

    /// <summary>
    /// ウィーク生成.
    /// </summary>
    public static appUIWeakLabel Create(sysHitObject hitObject)
    {
        string loadPath = "Prefabs/UI/GamePlay/" + "UIWeakLabel";
        UnityEngine.Object obj = Resources.Load(loadPath);
        if(obj == null)
        {
            Debug.LogError("リソースロードエラー > " + loadPath);
            return null;
        }

        GameObject instance = UnityEngine.Object.Instantiate(obj) as GameObject;
        if(instance == null)
        {
            Debug.LogError("ゲームオブジェクトインスタンス化エラー > " + obj.name);
            return null;
        }

        appUIWeakLabel create = instance.GetComponent<appUIWeakLabel>();

        create.Attach(hitObject);

        return create;
    }

    /// <summary>
    /// ウィーク消去.
    /// </summary>
    public static void Destroy(appUIWeakLabel ui)
    {
         // Destroys the whole GameObject, not just this component.
         Object.Destroy(ui.gameObject);
    }
}
