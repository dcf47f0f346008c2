/*
 * One HTTP request run by sysNetwork. It holds the URL, body and headers, builds the WWW that
 * sends them, stores the results that sysNetwork writes back, and tracks its own State. sysNetwork
 * reads that State through the Is* properties to decide on cancel, retry and completion. Derived
 * classes override the virtual hooks to parse responses and react to errors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class sysNetworkElement
{
    public enum State
    {
        Null = -1,

        Wait,
        Connecting,
        Success,
        Error,
        Cancel,
        Retry,

        Num,
    }
    
    protected string m_URL = string.Empty;
    protected byte[] m_PostBytes;
    protected Dictionary<string, string> m_Headers;
    
    public string ResultSuccess = string.Empty;
    public byte[] ResultBytes;
    public string ResultError = string.Empty;
    /// <summary>
    /// Holds -1 until something sets it, and OnRetry sets it back to -1.
    /// </summary>
    public int StatusCode = -1;
    
    protected bool m_IsIgnoreError;
    
    /// <summary>
    /// Started by sysNetwork directly after this request succeeds, without going through the queue.
    /// </summary>
    public sysNetworkElement NextRequest;
    protected appNetwork.ResultStatus m_DefaultWWWErrorStatus = appNetwork.ResultStatus.DefaultWWWErrorRetryTitle;
    
    /// <summary>
    /// Starts as Wait. StartConnect sets Connecting, and sysNetwork and the error hooks set it to
    /// Success, Error, Cancel or Retry.
    /// </summary>
    protected State m_State;

    public sysNetworkElement()
    {
        m_URL = String.Empty;
        m_PostBytes = null;
        m_Headers = null;
        ResultSuccess = String.Empty;
        ResultBytes = null;
        ResultError = String.Empty;
        StatusCode = -1;

        NextRequest = null;
        m_State = State.Wait;
    }

	#region プロパティ
    public string URL { get { return this.m_URL; } }
    public byte[] PostBytes { get { return this.m_PostBytes; } }
    public Dictionary<string, string> Headers { get { return this.m_Headers; } }
	
    public bool IsWait { get { return m_State == State.Wait; } }
    public bool IsConnecting { get { return m_State == State.Connecting; } }
    public bool IsSuccess { get { return m_State == State.Success; } }
    public bool IsError { get { return m_State == State.Error; } }
    public bool IsCancel { get { return m_State == State.Cancel; } }
    public bool IsRetry { get { return m_State == State.Retry; } }
    public bool isIgnoreError { get { return this.m_IsIgnoreError; } }
    public appNetwork.ResultStatus defaultWWWError { get { return this.m_DefaultWWWErrorStatus; } }
	#endregion
	#region 派生クラス実装
	public virtual string GetApiName() {
		return string.Empty;
	}
	#endregion

    /// <summary>
    /// Builds a new WWW on every call, so each retry sends the request again. Unity's WWW starts
    /// the transfer when it is constructed.
    /// </summary>
    public WWW StartConnect()
    {
        this.StateConnect();
        return new WWW(URL, PostBytes, Headers);
    }

	#region RequestStates

	private void StateConnect()
	{
        this.m_State = State.Connecting;
	}

	public void StateSuccess()
	{
		m_State = State.Success;
	}

	/// <summary>
	/// キャンセル申請.
	/// </summary>
    public void StateCancel()
    {
        m_State = State.Cancel;
    }

    /// <summary>
    /// Has to be called from an error hook for sysNetwork to queue the request again; otherwise it
    /// ends in Error.
    /// </summary>
    public void StateRetry()
    {
        m_State = State.Retry;
    }

	/// <summary>
	/// 未初期化状態に戻す.
	/// </summary>
    public void StateEndAll()
    {
        m_State = State.Null;
    }

	public void StateError()
	{
        m_State = State.Error;
	}
	#endregion
	#region callbacks
    
/// <summary>
/// Called by sysNetwork.RequestCancelAll on the current request. The default does nothing.
/// </summary>
public virtual void ResetCallback()
{
    
}
	#endregion
	#region public
    public void SetHeaders(Dictionary<string, string> headers)
    {
        m_Headers = headers;
    }
    /// <summary>
    /// A null or empty postData leaves m_PostBytes as it was. The headers are replaced, so any
    /// SetHeaders call must come after this one.
    /// </summary>
    public void SetParamDefault(string url, string postData)
    {
        m_URL = url;
        if (!String.IsNullOrEmpty(postData))
        {
            m_PostBytes = System.Text.Encoding.UTF8.GetBytes(postData);
        }
        m_Headers = new Dictionary<String, String>();
        m_Headers.Add("Content-Type", "application/json; charset=utf-8");
    }
    /// <summary>
    /// Like SetParamDefault, this replaces any headers set earlier.
    /// </summary>
    public void SetParamBytes(string url, byte[] postBytes)
    {
        m_URL = url;
        m_PostBytes = postBytes;
        m_Headers = new Dictionary<String, String>();
        m_Headers.Add("Content-Type", "application/octet-stream; charset=utf-8");
    }
    #endregion
    #region オーバーライドする関数

    /// <summary>
    /// リトライ用に初期化
    /// </summary>
public virtual void OnRetry()
{
    this.StatusCode = -1;
    this.ResultBytes = null;
    this.ResultError = string.Empty;
    this.ResultSuccess = string.Empty;
}

public virtual void OnConnectEnd()
{
    
}
public virtual void OnErrorBegin()
{
    
}
/// <summary>
/// Returning false sends the request down sysNetwork's error path.
/// </summary>
public virtual bool OnParseResponse()
{
    return true;
}

/// <summary>
/// Called when sysNetwork finishes with this request, including a failure that is not retried and a
/// success that hands over to NextRequest.
/// </summary>
public virtual void OnComplete()
{
    
}
#endregion
}
