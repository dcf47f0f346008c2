using UnityEngine;
using System;
using System.Collections.Generic;

//アプリの通信に使用するラッパークラス

[AddComponentMenu("Scripts/System/Network/sysNetwork")]
public class sysNetwork : sysMonoSingleton<sysNetwork>
{
	/// <summary>
	/// The request in progress. It stays in m_ConnectRequestList while it runs and is removed at
	/// End, on cancel or when a chained request replaces it.
	/// </summary>
	protected sysNetworkElement m_CurrentRequest;
	/// <summary>
	/// Disposed and cleared by ParamInitialize and before a chained request starts.
	/// </summary>
	protected WWW m_WWW;
	/// <summary>
	/// Cleared each time a connection starts and set only by SetSlept.
	/// </summary>
	private bool m_IsSlept;

	/// <summary>
	/// FIFO queue. Index 0 is the next request to start, and while a request runs it remains at
	/// index 0.
	/// </summary>
	protected List<sysNetworkElement> m_ConnectRequestList = new List<sysNetworkElement>();    
    protected enum UpdateState
    {
        Null = -1,

        Wait,
        Connecting,
        Error_Begin,
        Error_Main,
        Error_End,

        End,

        Num,
    }
    /// <summary>
    /// Starts as Null. Awake calls Reset, which sets Wait; a Null reached later falls into the
    /// default case of Update and resets everything.
    /// </summary>
    protected UpdateState m_UpdateState = UpdateState.Null;

    /// <summary>
    /// 通信状態.
    /// </summary>
    public bool IsConnecting { get { return (m_UpdateState != UpdateState.Wait); } }
    /// <summary>
    /// Returns an empty string whenever no request is current, including after End has run
    /// ParamInitialize.
    /// </summary>
    public string ResultSuccess
    {
        get { return m_CurrentRequest != null && !String.IsNullOrEmpty(m_CurrentRequest.ResultSuccess) ? m_CurrentRequest.ResultSuccess : string.Empty; }
    }
    /// <summary>
    /// リクエストがあるかどうか
    /// </summary>
    public bool HasRequest { get { return m_ConnectRequestList.Count != 0; } }

	/// <summary>
	/// スリープ時に true になる
	/// </summary>
	public bool isSlept
	{
		get {
			return m_IsSlept;
		}
	}

    /// <summary>
    /// Empties the queue and clears the current request's callbacks, but lets the request already
    /// in flight finish. Returns false until the state machine is back in Wait, so callers must ask
    /// again on a later frame.
    /// </summary>
    public bool OnSceneChange()
    {
        RequestCancelAll();
        if( this.IsConnecting ) return false;
        return true;
    }

    public override void OnSceneLoaded( int level )
	{
	}

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

	/// <summary>
	/// Reset runs first so the state is Wait and the queue is empty before a derived OnAwake sees
	/// them.
	/// </summary>
	void Awake()
	{
        Reset();
        OnAwake();
	}

	public override void Initialize()
	{
		base.Initialize();
    }

    /// <summary>
    /// Drops the connection and the current request, but does not change the queue or
    /// m_UpdateState.
    /// </summary>
    private void ParamInitialize()
    {
        if (m_WWW != null)
        {
            m_WWW.Dispose();
            m_WWW = null;
        }
        m_CurrentRequest = null;

        OnParamInitialize();
    }
	/// <summary>
	/// 初期化
	/// </summary>
	public override void Reset()
	{
        // Any WWW in flight is disposed and the whole queue is discarded without calling any
        // completion callbacks.
        m_UpdateState = UpdateState.Wait;

        ParamInitialize();
        m_ConnectRequestList.Clear();

        OnReset();
    }

	public override void Release()
	{
	}

	protected override void Update()
	{
		base.Update();

        // A cancelled current request is dropped before the switch. It is removed from the list
        // by reference, wherever it is.
        if (m_CurrentRequest != null && m_CurrentRequest.IsCancel)
        {
            sysNetworkElement cancelledRequest = m_CurrentRequest;
            m_CurrentRequest = null;

            if (m_ConnectRequestList != null && m_ConnectRequestList.Count > 0)
                m_ConnectRequestList.Remove(cancelledRequest);

            // Disposing the WWW aborts the transfer. The cancelled request gets no OnComplete.
            ParamInitialize();
            m_UpdateState = UpdateState.Wait;
        }

		switch( m_UpdateState )
		{
            case UpdateState.Wait:
                // Cancelled requests are skipped only when they reach the head, so they are never
                // started; a cancelled request further back stays in the list until then.
                while (m_ConnectRequestList != null && m_ConnectRequestList.Count > 0 && m_ConnectRequestList[0].IsCancel)
                {
                    m_ConnectRequestList.RemoveAt(0);
                }

                if (m_ConnectRequestList != null && m_ConnectRequestList.Count > 0)
                {
                    m_CurrentRequest = m_ConnectRequestList[0];
                    m_WWW = m_CurrentRequest.StartConnect();
					m_IsSlept = false;
                    m_UpdateState = UpdateState.Connecting;
                }
				break;

        	case UpdateState.Connecting:
				{
                    // With no current request, the state becomes Null, and on the next frame the
                    // default case calls Reset, which drops the queue.
                    if (m_CurrentRequest == null)
                    {
                        m_UpdateState = UpdateState.Null;
                        break;
                    }

                    // 完了したか判定.
					if( ( m_WWW != null ) && m_WWW.isDone )
					{
						// Runs before the error check, whether the transfer succeeded or failed.
						m_CurrentRequest.OnConnectEnd();

						// エラー判定.
						m_CurrentRequest.ResultError = m_WWW.error;

                        if (!String.IsNullOrEmpty(m_CurrentRequest.ResultError))
						{
                            m_CurrentRequest.StateError();
                            m_UpdateState = UpdateState.Error_Begin;
						}
						else
						{
							m_CurrentRequest.ResultSuccess = m_WWW.text;
							m_CurrentRequest.ResultBytes = m_WWW.bytes;

                            // OnCheckError comes first and short-circuits, so OnParseResponse is
                            // not called for a response that OnCheckError rejects.
                            if (OnCheckError(m_CurrentRequest) || ! m_CurrentRequest.OnParseResponse())
                            {
                                m_CurrentRequest.StateError();
                                m_UpdateState = UpdateState.Error_Begin;
                            }
                            else
                            {
                                // A request cancelled while its response was parsed never reaches
                                // End: on the next frame the cancel check at the top of Update
                                // drops it and returns to Wait, so StateSuccess and OnComplete are
                                // skipped.
                                if (m_CurrentRequest.IsCancel)
                                {
                                    m_UpdateState = UpdateState.End;
                                    break;
                                }

                                m_CurrentRequest.StateSuccess();

                                // Chaining keeps the state in Connecting. For example, when A with
                                // NextRequest B succeeds, OnComplete(A) runs, A leaves the queue
                                // and B starts at once. B itself is not in the list, so the Remove
                                // at End does nothing for it.
                                if (m_CurrentRequest.NextRequest != null)
                                {
                                    m_CurrentRequest.OnComplete();
                                    if (m_WWW != null)
                                    {
                                        m_WWW.Dispose();
                                        m_WWW = null;
                                    }
                                    sysNetworkElement lastRequest = m_CurrentRequest;
                                    m_CurrentRequest = m_CurrentRequest.NextRequest;
                                    m_ConnectRequestList.Remove(lastRequest);
                                    m_IsSlept = false;
                                    m_WWW = m_CurrentRequest.StartConnect();                                   
                                    break;
                                }
                                m_UpdateState = UpdateState.End;
                            }
						}
					}
				}
				break;

			// Calls the request's hook and then the network's hook, both within one frame.
			case UpdateState.Error_Begin:
				if( m_CurrentRequest != null ) {
					m_CurrentRequest.OnErrorBegin();
				}
                OnErrorBegin(m_CurrentRequest);
                m_UpdateState = UpdateState.Error_Main;
				break;

			case UpdateState.Error_Main:
                // Error_Main is polled every frame until OnErrorMain returns true. The default
                // returns true at once.
                if (OnErrorMain(m_CurrentRequest))
                    m_UpdateState = UpdateState.Error_End;
				break;

			// The request is retried only if one of the error hooks called StateRetry. Otherwise
			// it is still in the Error state and goes to End.
			case UpdateState.Error_End:
				OnErrorEnd( m_CurrentRequest );
				if( m_CurrentRequest.IsRetry ) {
					// The Contains check avoids duplicating a request that is still queued. A
					// chained request, which was never in the list, is inserted here so it runs
					// again before the others.
					if( !m_ConnectRequestList.Contains( m_CurrentRequest ) ) {
						m_ConnectRequestList.Insert( 0, m_CurrentRequest );
					}
					m_UpdateState = UpdateState.Wait;
					m_CurrentRequest.OnRetry();
				}
				else {
					m_UpdateState = UpdateState.End;
				}
				break;

			// OnComplete runs for successful requests and for failed requests that were not
			// retried.
			case UpdateState.End:
				m_CurrentRequest.OnComplete();
				m_ConnectRequestList.Remove( m_CurrentRequest );
                ParamInitialize();
				m_UpdateState = UpdateState.Wait;
				break;

			// Null or any other state discards the whole queue through Reset.
			default:
                Reset();
                m_UpdateState = UpdateState.Wait;
				break;
		}
	}

    /// <summary>
    /// A null request is ignored. When the state is Wait, the head of the queue is started right
    /// away instead of on the next Update.
    /// </summary>
    public virtual void RequestAdd(sysNetworkElement request)
    {
        if (request == null)
            return ;

		m_ConnectRequestList.Add( request );

        if (!this.IsConnecting && m_ConnectRequestList != null && m_ConnectRequestList.Count > 0)
        {
            m_CurrentRequest = m_ConnectRequestList[0];
            m_WWW = m_CurrentRequest.StartConnect();
			m_IsSlept = false;
            m_UpdateState = UpdateState.Connecting;
        }
	}
    /// <summary>
    /// Only marks the request as cancelled. Update drops it on a later frame, aborting the WWW if
    /// this is the current request.
    /// </summary>
    public void RequestCancel(sysNetworkElement request)
    {
        if (request == null)
            return;
        request.StateCancel();
    }
    /// <summary>
    /// The current request keeps running after this call. Only its callbacks are reset, and the
    /// Remove at End then finds nothing to remove.
    /// </summary>
    public void RequestCancelAll()
    {
        this.m_ConnectRequestList.Clear();
        if (m_CurrentRequest != null)
            this.m_CurrentRequest.ResetCallback();
    }
    /// <summary>
    /// Returns a copy, so changing the array does not change the queue.
    /// </summary>
    public sysNetworkElement[] GetRequests() {
        return this.m_ConnectRequestList.ToArray();
    }

	/// <summary>
	/// Sets a flag only. The next connection that starts clears it again.
	/// </summary>
	public void SetSlept()
	{
		appDebugMenu.LogWarning( "slept" );
		m_IsSlept = true;
	}

    #region 派生クラス実装

    /// <summary>
    /// The defaults do nothing. OnErrorMain returning true finishes an error in one frame, and
    /// OnCheckError returning false adds no error checks of its own.
    /// </summary>
    protected virtual void OnAwake() { }
    protected virtual void OnReset() { }
    protected virtual void OnParamInitialize() { }
    protected virtual void OnErrorBegin(sysNetworkElement req) { }
    protected virtual bool OnErrorMain(sysNetworkElement req) { return true; }
	protected virtual void OnErrorEnd(sysNetworkElement req) { }
	protected virtual bool OnCheckError(sysNetworkElement req) { return false; }

    #endregion 派生クラス実装
}
