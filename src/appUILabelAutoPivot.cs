/*
 * Switches a UILabel's pivot depending on its text: PivotTo is applied when the text contains any
 * configured marker, otherwise PivotFrom. Update polls the label every frame and calls
 * RefreshPivot only when the text differs from the previous frame.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 文字でPivot切り替え.
/// </summary>
[RequireComponent(typeof(UILabel))]
public class appUILabelAutoPivot : MonoBehaviour
{
    public bool IsEnterCheck = false;

    protected UILabel m_LabelOwner = null;      //ラベルオーナー.
    /// <summary>
    /// Starts null, so the first frame with label text always triggers a refresh.
    /// </summary>
    protected string m_OwnerPreText;

    //------------------------------------
    // AP用開放メンバ.
    //------------------------------------
    public bool IsEnable = true;                //有効転換.
    public string TargetString = string.Empty;  //切り替え文字. "|"区切りで複数切り替え設定ができます.
    public UIWidget.Pivot PivotFrom = UIWidget.Pivot.Center;    //初期Pivot.
    public UIWidget.Pivot PivotTo = UIWidget.Pivot.Center;      //変更したPivot.

    /// <summary>
    /// 更新.
    /// </summary>
    void Update()
    {
        if (m_LabelOwner == null)
        {
            m_LabelOwner = this.gameObject.GetComponent<UILabel>();
        }
        if (m_LabelOwner != null)
        {
            if (m_LabelOwner.text != m_OwnerPreText)
            {
                RefreshPivot();
            }
            m_OwnerPreText = m_LabelOwner.text;
        }
    }


    /// <summary>
    /// Pivotリフレッシュ.
    /// </summary>
    public void RefreshPivot()
    {
        if (m_LabelOwner == null)
        {
            m_LabelOwner = this.gameObject.GetComponent<UILabel>();
        }
        if (m_LabelOwner != null)
        {
            //検索対象リスト作成.
            bool isPivotTo = false;//切り替えフラグ.
            // With IsEnable off, no marker is checked and PivotFrom is always applied.
            if (IsEnable)
            {
                List<string> searchList = new List<string>();
                // For example, "A||B" yields "A", "" and "B". Empty entries are skipped below, so
                // an empty TargetString checks nothing but the optional line break.
                string[] splitStr = TargetString.Split('|');//|区切りで入ってくるので分割.
                foreach (var strData in splitStr)
                {
                    searchList.Add(strData);
                }

                if (IsEnterCheck)
                {
                    // Adds a line break as a marker, so multi-line text also switches to PivotTo.
                    searchList.Add("\n");
                }

                //文字検索チェック.
                foreach( var text in searchList)
                {
                    if (string.IsNullOrEmpty(text))
                    {
                        continue;
                    }
                    if (m_LabelOwner.text.Contains( text ))
                    {
                        // Any single match is enough, and the remaining markers are not checked.
                        isPivotTo = true;
                        break;
                    }
                }

            }

            //Pivot切り替え.
            if (isPivotTo)
            {
                m_LabelOwner.pivot = PivotTo;
            }
            else
            {
                m_LabelOwner.pivot = PivotFrom;
            }
        }
    }
}
