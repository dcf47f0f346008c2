/*
 * Component holding one long value used as a sort key. Other code writes it through SetParamValue
 * and reads it through paramValue; it starts at 0.
 */
using UnityEngine;

/// <summary>
/// ソート用パラメータ.
/// </summary>
[AddComponentMenu("Scripts/Ui/appSortParameter")]
public class appSortParameter : MonoBehaviour
{
    //----------------------------------
    // パラメータ.
    //----------------------------------
    private long m_ParamValue = 0;      //パラメータ値.
    public long paramValue          //ソートパラメータ.
    {
        get { return m_ParamValue; }
    }

    //-----------------------------------
    // 関数.
    //-----------------------------------
    /// <summary>
    /// ソート用パラメータを設定.
    /// </summary>
    /// <param name="val"></param>
    public void SetParamValue( long val )
    {
        m_ParamValue = val;
    }
}
