using UnityEngine;
using System.Collections.Generic;

public class appAssistAllyElement : appCharaElement
{
    //==============================================================================
    // クラス 定義
    //==============================================================================

    //==============================================================================
    // 変数（SerializeField）
    //==============================================================================

    //==============================================================================
    // 変数
    //==============================================================================
    private List<appCharaElement> m_Kobuns = new List<appCharaElement>();

    //==============================================================================
    // 関数
    //==============================================================================
    /*
     * コンストラクタ
     */
    public  appAssistAllyElement(appCharaParam.Data data) : base(data)
    {
    }

    //---------------------------------------------------------------------------
    // 継承関数
    //---------------------------------------------------------------------------
    public override void Initialize(string guid, appObjectLayer objectLayer, appObject.Side side, int lv, string id)
    {
        base.Initialize(guid, objectLayer, side, lv, id);
    }
    public override void Setup(appStageSetting.AreaInfo areaInfo)
    {
        base.Setup(areaInfo);
    }
    public override void Release()
    {
        base.Release();
    }

    /*
     * インスタンス化
     */
    public override appObject Instantiate(bool ctrl)
    {
        //既に存在してた場合、削除
        if (m_Owner != null)
        {
            // Destroys the previous instance first, so an element owns at most one object.
            m_ObjectLayer.Destroy(m_Owner);
        }

        // Control stays off for the element and its followers after a new instance is created.
        SetCtrl(false);

        //インスタンス化
        SetOwner(m_ObjectLayer.CreateChara(this));

        return m_Owner;
    }

    //==============================================================================
    // 関数
    //==============================================================================
    public  void    AddKobun(appCharaElement elm)       { m_Kobuns.Add(elm); }
    /// <summary>
    /// Returns a copy, so callers cannot change the internal list.
    /// </summary>
    public  appCharaElement[]    GetKobuns()            { return m_Kobuns.ToArray(); }
    //------------------------------------------------------------------------------
    public override System.Type     GetClassType()      { return typeof(appAssistAllyObject); }
    public override void            SetCtrl(bool ctrl)
    {
        base.SetCtrl(ctrl);

        // Followers always share the element's control state.
        for(int i = 0; i < m_Kobuns.Count; i++)
        {
            m_Kobuns[i].SetCtrl(ctrl);
        }
    }

    public override void Update()
    {
    }
}
