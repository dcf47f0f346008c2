/*
 * Groups views that open and close together as one entry of the controller's stack. Open, Close,
 * Start, End and Update are passed to every view in list order. Each state query is true only when
 * all views agree.
 */
using UnityEngine;
using System.Collections.Generic;

// 表示レイヤー
public class sysViewLayer
{
	protected sysViewController		m_Controller;

	private bool					m_Active;
	private int						m_Depth;
	private string					m_Id	= string.Empty;
	private List<sysViewBase>		m_Views	= new List<sysViewBase>();


	public sysViewLayer( string id ){
		m_Id = id;
	}


	public bool isActive{
		get	{ return m_Active; }
	}


	public sysViewController viewController{
		get	{ return m_Controller; }
	}

	public sysViewBase[] views{
		// Returns a new array on every read, so callers can iterate over it while the list
		// changes.
		get	{ return m_Views.ToArray(); }
	}


	public bool isInput{
		get {
			for( int i=0; i<m_Views.Count; i++ ){
				if( m_Views[i].isInput == false ){
					return false;
				}
			}
			return true;
		}
	}

	public bool isOpen{
		get {
			for( int i=0; i<m_Views.Count; i++ ){
				if( m_Views[i].isOpen == false ){
					return false;
				}
			}
			return true;
		}
	}

	public bool isOpened{
		get {
			for( int i=0; i<m_Views.Count; i++ ){
				if( m_Views[i].isOpened == false ){
					return false;
				}
			}
			return true;
		}
	}

	public bool isClose{
		get {
			for( int i=0; i<m_Views.Count; i++ ){
				if( m_Views[i].isClose == false ){
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// With no views every state query returns true, so an empty layer counts as both opened and
	/// closed.
	/// </summary>
	public bool isClosed{
		get {
			for( int i=0; i<m_Views.Count; i++ ){
				if( m_Views[i].isClosed == false ){
					return false;
				}
			}
			return true;
		}
	}


	public override string ToString(){
		return m_Id;
	}

	// 初期化
	public void Initialize( sysViewController controller ){
		m_Controller	= controller;
		m_Active	= false;
		m_Views.Clear();
	}

	// 解放
	public virtual void Release(){
		foreach( sysViewBase view in m_Views ){
			view.Release();
		}

		// Reinitializing empties the view list but keeps the controller, so the layer can be
		// filled again.
		Initialize( m_Controller );
	}


	// イベント更新
	public virtual void UpdateEvent(){
		if( m_Controller == null ){
			return;
		}

		// Stops partway through once the controller has pending requests, so views after one that
		// pushed or popped get no events this frame.
		for( int i=0; m_Controller.isBusy==false && i<m_Views.Count; i++ ){
			m_Views[i].UpdateEvent();
		}
	}

	// 通常更新
	public virtual void Update(){
		if( m_Controller == null ){
			return;
		}

		foreach( sysViewBase view in m_Views ){
			view.Update();
		}
	}


	// レイヤーのID取得
	public string GetId(){
		return m_Id;
	}


	// レイヤーを使用状態に変更
	public void SetActive( bool sw ){
		m_Active = sw;
		if( m_Active == true ){
			// Views that their own isActive already reports in the requested state are not
			// notified.
			foreach( sysViewBase view in m_Views ){
				if( view.isActive == false ){
					view.OnActiveEnable();
				}
			}
		}else{
			foreach( sysViewBase view in m_Views ){
				if( view.isActive == true ){
					view.OnActiveDisable();
				}
			}
		}
	}


	// 深度をセット
	public void SetDepth( int depth ){
		m_Depth = depth;
	}

	// 深度を取得
	public int GetDepth(){
		return m_Depth;
	}


	// 開く
	public void Open(){
		foreach( sysViewBase view in m_Views ){
			view.Open();
		}
	}

	// 閉じる
	public void Close(){
		foreach( sysViewBase view in m_Views ){
			view.Close();
		}
	}

	// 開始
	public void Start(){
		foreach( sysViewBase view in m_Views ){
			view.Start();
		}
	}

	// 終了
	public void End(){
		foreach( sysViewBase view in m_Views ){
			view.End();
		}
	}


	public sysViewBase GetView( int n ){
		// Out-of-range indexes, including any index on an empty layer, return null.
		if( n >= 0 && n < m_Views.Count ){
			return m_Views[n];
		}
		return null;
	}

	public sysViewBase GetView( string id ){
		for( int i=0; i<m_Views.Count; i++ ){
			if( m_Views[i].GetId() == id ){
				return m_Views[i];
			}
		}
		return null;
	}

	public T GetView<T>() where T : sysViewBase {
		for( int i=0; i<m_Views.Count; i++ ){
			// The match needs the exact runtime type, so subclasses of T are not found. The
			// controller's IsCurrentView<T> uses this match too.
			if( m_Views[i].GetType() == typeof(T) ){
				return m_Views[i] as T;
			}
		}
		return null;
	}


	public void Add( sysViewBase view ){
		// The view receives this layer's controller, which is null unless Initialize has run
		// first.
		view.Initialize( m_Controller );
		m_Views.Add( view );
	}
}
