/*
 * Fills a UILabel with localized text looked up by a three-part key (array, set, field) in one of
 * two message tables. The key comes either from the serialized m_Key, which Awake splits, or from
 * SetKey. Both routes end in Refresh, which writes the text and then disables the component.
 */
using UnityEngine;

/// <summary>
///   ラベルコンポーネントが適用されているGameObjectにアタッチすること
///   参照キーを設定するとそのキーでローカライズされ値が反映されるようになっています
/// </summary>
[AddComponentMenu("Scripts/System/NGUI/NGUILocalizeLabel")]
[RequireComponent(typeof(UILabel))]
public class NGUILocalizeLabel : MonoBehaviour
{
  //!	ローカライズ種別
  private enum Localize_Type
  {
    PARAM_MESSAGE,        //!< ParamMessageテーブル
    LOCAL_PARAM_MESSAGE,  //!< Localize/にあるParamMessageテーブル
  }
  [SerializeField]
  private Localize_Type m_LocalizeType;
  [SerializeField]
  private appLocalMessageParam.Category m_Category;

  [SerializeField]
  private string m_Key;	//!< テーブル参照に必要なキー

  private appMessageParam.CategoryTable m_CategoryTbl;
  private UILabel m_Label;

  private string m_ArrayKey = string.Empty;
  private string m_SetKey = string.Empty;
  private string m_FieldKey = string.Empty;

  //! 初期化
  void Awake()
  {
    m_Label = this.GetComponent<UILabel>();

    if (!string.IsNullOrEmpty(m_Key))
    {
      SetKey(m_Key);
    }
  }

  void Update()
  {
  }

  /// <summary>
  /// リフレッシュ
  /// </summary>
	public void Refresh()
	{
    // If any of the three parts is missing, the label is left untouched and the component stays
    // enabled.
    if (string.IsNullOrEmpty(m_ArrayKey) || string.IsNullOrEmpty(m_SetKey) || string.IsNullOrEmpty(m_FieldKey))		// キーがない
    {
      return;
    }

    if (m_Label != null)		// ラベルがある
    {
      // PARAM_MESSAGE always reads the UI category and ignores m_Category. If the chosen table is
      // not yet valid, m_CategoryTbl keeps whatever an earlier Refresh stored.
      if (m_LocalizeType == Localize_Type.PARAM_MESSAGE && appMessageParam.isValid)
      {
        m_CategoryTbl = appMessageParam.GetCategoryTable(appMessageParam.Category.UI);
      }
      else if (m_LocalizeType == Localize_Type.LOCAL_PARAM_MESSAGE && appLocalMessageParam.isValid)
      {
        m_CategoryTbl = appLocalMessageParam.GetCategoryTable(m_Category);
      }

      if (m_CategoryTbl != null)
      {
        string text = m_CategoryTbl.GetString(m_ArrayKey, m_SetKey, m_FieldKey);
        // An empty lookup result leaves the existing label text in place. UILabelExt labels are
        // set through SetTagText instead of plain assignment.
        if(!string.IsNullOrEmpty(text))
        {
          if (m_Label is UILabelExt)
          {
            UILabelExtUtil.SetTagText(m_Label as UILabelExt, text);
          }
          else
          {
            m_Label.text = text;
          }
        }
      }

      // ローカライズ適用済み
      this.enabled = false;
    }
	}

  /// <summary>
  /// AKey@BKey[CKey] というキー列を代入し、
  /// NGUILocalizeLabelのテーブル参照必須キーを自動的に作成する。
  /// </summary>
  public void SetKey(string key)
  {
    m_Key = key;

    string[] arg = m_Key.Split('@');
    // Only a key with exactly one '@' is parsed; otherwise the earlier parts stay and Refresh
    // reuses them. For "A@B[C]", arg[1] is "B[C]", and both helpers receive it along with the
    // bracket characters.
    if (arg.Length == 2)
    {
      m_ArrayKey = arg[0];
      m_SetKey = sysHelper.GetStringRemove(arg[1], "[");
      m_FieldKey = sysHelper.GetStringPickup(arg[1], '[', ']');
    }

    Refresh();
  }

  public void SetKey(string array, string set, string field)
  {
    m_ArrayKey = array;
    m_SetKey = set;
    m_FieldKey = field;

    // Rebuilds m_Key in the same format, so ("A", "B", "C") gives "A@B[C]".
    m_Key = m_ArrayKey + "@" + m_SetKey + "[" + m_FieldKey + "]";

    Refresh();
  }
}
