/*
 * Fills one event message item from a DataEventMessage: the category and date labels, a grid of
 * parsed summary or full text, and an importance icon. The child names come from the label-name
 * properties, which have to be set before SetParam. Any lookup that finds nothing is skipped, so a
 * missing child leaves that part untouched.
 */
using UnityEngine;

/// <summary>
/// Describes behaviour for the event message.
/// </summary>
[AddComponentMenu("Scripts/Ui/appEventMessageController")]
public class appEventMessageController : MonoBehaviour
{
    private appNetworkElement.DataEventMessage m_MsgParam;

    /// <summary>
    /// These child names can be set publicly but read only by subclasses.
    /// </summary>
    public string categoryLabelName
    {
        protected get;
        set;
    }

    public string dayLabelName
    {
        protected get;
        set;
    }

    public string summaryLabelName
    {
        protected get;
        set;
    }

    public string messageLabelName
    {
        protected get;
        set;
    }

    public string importantSpriteName
    {
        protected get;
        set;
    }

    public appNetworkElement.DataEventMessage msgParam
    {
        get
        {
            return m_MsgParam;
        }
    }

    /// <summary>
    /// Stores the entry for msgParam, then looks up each child by name. The category text is the UI
    /// Information/Category message keyed by type_id as a string, and isSummary chooses whether
    /// param.summary or param.message is parsed into the grid.
    /// </summary>
    public void SetParam(appNetworkElement.DataEventMessage param, bool isSummary)
    {
        m_MsgParam = param;

        UILabel label = NGUIUtil.FindChildComponentAll<UILabel>(this.gameObject, categoryLabelName, true);
        if (label != null)
        {
            appMessageParam.Message message = appMessageParam.GetMessage(appMessageParam.Category.UI, "Information", "Category", param.type_id.ToString());
            if (message != null)
            {
                label.text = message.GetString();
            }
        }

        label = NGUIUtil.FindChildComponentAll<UILabel>(this.gameObject, dayLabelName, true);
        if (label != null)
        {
            label.text = param.released_text;
        }

        UIGridArrange gridarr = NGUIUtil.FindChildComponentAll<UIGridArrange>(this.gameObject, "grid", true);
        if (gridarr != null)
        {
            if (isSummary)
            {
                appUiEventMessageParse.ParseExt(param.summary, gridarr);
            }
            else
            {
                appUiEventMessageParse.ParseExt(param.message, gridarr);
            }
        }

        UISprite icon = NGUIUtil.FindChildComponentAll<UISprite>(this.gameObject, importantSpriteName, true);
        if (icon != null)
        {
            icon.gameObject.SetActive(param.important);
        }
    }
}
