//---------------------------------------------------------------------------
// システムデバッグメニュー
//---------------------------------------------------------------------------
using UnityEngine;

//---------------------------------------------------------------------------
// システムデバッグメニュー
//---------------------------------------------------------------------------
public class appDebugMenu : sysDebugMenu
{
    // ログ登録
    // @param	log	ログの内容
    // @return	なし
    public new static void Log(string log)
    {
    }

	// 警告ログ登録
	// @param	log	ログの内容
	// @return	なし
	public new static void LogWarning(string log)
	{
	}

    // エラーログ登録
    // @param	log	ログの内容
    // @return	なし
    public new static void LogError(string log)
    {
    }

    // スタート登録
    // @param	log	ログの内容
    // @return	なし
    public new static void LogStart(string log)
    {
    }

    // エンド登録
    // @param	log	ログの内容
    // @return	なし
    public new static void LogEnd(string log)
    {
    }
}
