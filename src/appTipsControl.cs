/*
 * Shows tips as a title, a text and a banner sprite under a root object. Initialize binds the
 * labels by fixed child names and shows a first tip. With auto update, Update cycles through the
 * table at a fixed interval; otherwise a single random tip stays on screen.
 */
using UnityEngine;

/// <summary>
/// Describes behaviour for displaying Tips.
/// </summary>
[AddComponentMenu("Scripts/Ui/appTipsControl")]
public class appTipsControl
{
    private float m_Elapse = 0.0f;

    private float m_OneTipsTime = 5.0f;

    private appTipsParam[] m_ParamTbl = null;

    private int m_Idx = -1;

    private UILabel m_LabelTitle = null;

    private UILabel m_LabelText = null;

    private UISprite m_Bannar = null;

    private appMessageParam.CategoryTable m_MsgTbl = null;

    private bool m_IsAutoUpdate;

    /// <summary>
    /// Reads the UI category table once; SetTipsParam does nothing if it is null.
    /// </summary>
    public appTipsControl()
    {
        m_MsgTbl = appLocalMessageParam.GetCategoryTable(appLocalMessageParam.Category.UI);
    }

    /// <summary>
    /// Without auto update the first tip is random: Random.Range with int bounds excludes the upper
    /// one, so the index is 0..Length-1. With auto update it starts at entry 0, matching m_Idx.
    /// </summary>
    public void Initialize(UnityEngine.GameObject rootObj, appTipsParam[] paramTbl, bool isAutoUpdate)
    {
        m_ParamTbl = paramTbl;

        m_Idx = 0;

        m_LabelTitle = NGUIUtil.FindChildComponentAll<UILabel>(rootObj, "labelTipTitle");

        m_LabelText = NGUIUtil.FindChildComponentAll<UILabel>(rootObj, "labelTipText");

        m_Bannar = NGUIUtil.FindChildComponentAll<UISprite>(rootObj, "Banner");

        m_IsAutoUpdate = isAutoUpdate;

        int index = 0;
        if (!isAutoUpdate)
        {
            index = UnityEngine.Random.Range(0, paramTbl.Length);
        }

        SetTipsParam(paramTbl[index]);
    }

    public void Release()
    {
        m_LabelText = null;
        m_LabelTitle = null;
        m_Bannar = null;
    }

    public void Update()
    {
        if (!m_IsAutoUpdate)
        {
            return;
        }

        m_Elapse += sysTimerManager.DeltaTime;
        if (m_Elapse >= m_OneTipsTime)
        {
            m_Elapse = 0.0f;

            // Pre-increment, then wrap. Example: index 2 of 3 tips becomes 3 % 3 = 0.
            m_Idx = (++m_Idx) % m_ParamTbl.Length;

            SetTipsParam(m_ParamTbl[m_Idx]);
        }
    }

    /// <summary>
    /// Looks up the Tips message set by msgKey and fills the title and message labels; a missing
    /// set or message leaves that label as it was. An empty bannarName keeps the current sprite.
    /// </summary>
    public void SetTipsParam(appTipsParam param)
    {
        if (param == null)
        {
            return;
        }

        if (m_MsgTbl == null)
        {
            return;
        }

        appMessageParam.MessageSet set = m_MsgTbl.GetMessageSet("Tips", param.msgKey);
        if (set != null)
        {
            if (m_LabelTitle != null)
            {
                appMessageParam.Message message = set.GetMessage("title");
                if (message != null)
                {
                    m_LabelTitle.text = message.GetString();
                }
            }

            if (m_LabelText != null)
            {
                appMessageParam.Message message = set.GetMessage("message");
                if (message != null)
                {
                    m_LabelText.text = message.GetString();
                }
            }
        }

        if (m_Bannar != null && !string.IsNullOrEmpty(param.bannarName))
        {
            m_Bannar.spriteName = param.bannarName;
        }
    }

    private enum Phase
    {
        Open = 0,
        Disp = 1,
        Close = 2
    }

    public class appTipsParam
    {
        public string msgKey = string.Empty;

        public string bannarName = string.Empty;

        public appTipsParam(string msgKey, string bannar)
        {
            this.msgKey = msgKey;
            this.bannarName = bannar;
        }
    }
}
