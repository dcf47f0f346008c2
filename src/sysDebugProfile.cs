/*
 * Profiling hooks whose clear, start and end calls, both plain and Reg-prefixed, all have empty
 * bodies. Calls to them cost only the call itself.
 */
using UnityEngine;

public class sysDebugProfile : MonoBehaviour
{
    //////////////////////////////////////////////////////////////////////
    // 公開
    //////////////////////////////////////////////////////////////////////
    // プロファイルをクリア.
    public static void ProfileClear()
    {
    }

    /// <summary>
    /// The id overloads keep no state, so start and end calls need not be paired.
    /// </summary>
    public static void ProfileClear(string id)
    {
    }

    // プロファイル開始.
    public static void ProfileStart(string id)
    {
    }

    // プロファイル終了.
    public static void ProfileEnd(string id)
    {
    }

    // プロファイルをクリア.
    public static void RegProfileClear()
    {
    }

    public static void RegProfileClear(string id)
    {
    }

    // プロファイル開始.
    public static void RegProfileStart(string id)
    {
    }

    // プロファイル終了.
    public static void RegProfileEnd(string id)
    {
    }
}
