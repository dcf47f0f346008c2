/*
 * Keeps a stack of view layers, with the base at index 0 and the current layer at the end. Push,
 * Pop, ClosePush, PopAll and Rollback become pending open, close and pop requests. Update works
 * these off across frames: popped layers finish closing and are released, and the head close
 * request is closed and then awaited. Only when neither kind is pending are queued layers opened
 * and the top layer made the sole active one. Event updates run only when unpaused and with no
 * request pending.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class sysViewController
{
	private bool	m_SystemLock;

	/// <summary>
	/// Starts true and is reset to true by Initialize and Release, so UpdateEvent does nothing
	/// until eventPause is set to false.
	/// </summary>
	protected bool						m_EventPause		= true;
	protected List<sysViewLayer>		m_OpenRequests		= new List<sysViewLayer>();
	protected List<sysViewLayer>		m_CloseRequests		= new List<sysViewLayer>();
	protected List<sysViewLayer>		m_PopRequests		= new List<sysViewLayer>();
	protected List<sysViewLayer>		m_Layers			= new List<sysViewLayer>();		// Layer配列
	private sysValueList				m_ValueList			= new sysValueList();


	public sysViewController(){
	}


	public bool eventPause{
		set	{ m_EventPause = value; }
	}


	public bool isBusy{
		get	{ return (m_PopRequests.Count > 0 || m_OpenRequests.Count > 0 || m_CloseRequests.Count > 0); }
	}

	public bool isClosed{
		// Ignores open requests; true once no layer is waiting to close or be popped.
		get	{ return (m_PopRequests.Count == 0 && m_CloseRequests.Count == 0); }
	}


	public sysValueList valueList{
		get	{ return m_ValueList; }
	}


	// 初期化
	public virtual void Initialize(){
		m_EventPause = true;
		m_OpenRequests.Clear();
		m_CloseRequests.Clear();
		m_PopRequests.Clear();
		m_Layers.Clear();
		m_ValueList.Clear();

		sysEventController.AddGroup( "view" );
	}

	// 解放
	public virtual void Release(){
		// While set, Push, Pop, PopAll, ClosePush and Rollback are refused, so calls made by
		// layers during their release cannot add new requests.
		m_SystemLock = true;

		// Viewの起動待ちが行われているかもしれないので、リクエストより先に解放する
		while( m_PopRequests.Count > 0 ){
			sysViewLayer layer = m_PopRequests[0];
			m_PopRequests.RemoveAt( 0 );
			if( layer != null ){
				layer.Release();
			}
		}
		while( m_Layers.Count > 0 ){
			sysViewLayer layer = m_Layers[m_Layers.Count-1];
			m_Layers.RemoveAt( m_Layers.Count-1 );
			if( layer != null ){
				layer.Release();
			}
		}

		m_SystemLock = false;

		m_EventPause = true;
		m_OpenRequests.Clear();
		m_CloseRequests.Clear();
		m_PopRequests.Clear();
		m_Layers.Clear();
		m_ValueList.Clear();

		sysEventController.RemoveGroup( "view" );
	}


	// イベント更新
	public virtual void UpdateEvent(){
		if( m_EventPause == true ){
			return;
		}
		if( isBusy == true ){
			return;
		}

		// The busy check is repeated for each layer, so once a layer's events push or pop, the
		// layers after it get no events this frame.
		for( int i=0; isBusy==false && i<m_Layers.Count; i++ ){
			m_Layers[ i ].UpdateEvent();
		}
	}

	// 通常更新
	public virtual void Update(){
		if( m_PopRequests.Count > 0 ){
			// All popped layers are updated each frame so their closing can progress. Only the
			// head request is released per frame, and only once it reports closed.
			sysViewLayer[] layers = m_PopRequests.ToArray();
			for( int i=0; i<layers.Length; i++ ){
				layers[i].Update();
			}

			sysViewLayer request = m_PopRequests[0];
			if( request.isClosed == true ){
				ReleaseLayer( request );

				m_PopRequests.RemoveAt( 0 );
			}

			if( m_PopRequests.Count == 0 && m_OpenRequests.Count == 0 ){
				// When the last pop finishes and nothing waits to open, the new top layer is
				// reactivated here.
				Activate( GetCurrentLayer() );
			}
		}

		if( m_CloseRequests.Count > 0 ){
			sysViewLayer request = m_CloseRequests[0];

			// Close requests are handled one at a time. Close is called once, while the layer has
			// not begun closing, and the request is dropped when the layer reports closed.
			if( request.isClose == false ){
				request.Close();
			}else if( request.isClosed == true ){
				m_CloseRequests.RemoveAt( 0 );
			}
		}

		// 閉じるリクエスト・表示リクエストがなくなるまで動作しない
		if( m_PopRequests.Count == 0 && m_CloseRequests.Count == 0 ){
			if( m_OpenRequests.Count > 0 ){
				// Openings wait until every pop and close has finished, so a new layer does not
				// open while an old one is still closing.
				for( int i=0; i<m_OpenRequests.Count; i++ ){
					m_OpenRequests[i].Open();
				}
				m_OpenRequests.Clear();
			}

			sysViewLayer layer = GetCurrentLayer();
			if( layer != null ){
				if( layer.isOpen == false ){	// 開いてなければ開く
					layer.Open();
				}
				Activate( layer );
			}
		}

		// Viewを更新
		sysViewLayer[] list = m_Layers.ToArray();
		for( int i=0; i<list.Length; i++ ){
			if( list[i] != null ){
				list[i].Update();
			}
		}
	}

	// レイヤーのアクティブ状態を変更する
	private void Activate( sysViewLayer activate ){
		foreach( sysViewLayer layer in m_Layers ){
			if( layer != activate && layer.isActive == true ){
				layer.SetActive( false );
			}
		}

		if( activate != null && activate.isActive == false ){
			activate.SetActive( true );
		}
	}


	// 指定のIDのレイヤーが現在カレントレイヤー
	public bool IsCurrentView( string viewId ){
		sysViewLayer layer = GetCurrentLayer();
		if( layer != null ){
			return (layer.GetId() == viewId);
		}
		return false;
	}
	// カレントレイヤーが指定の型かチェック
	public bool IsCurrentView<T>() where T : sysViewBase {
		sysViewLayer layer = GetCurrentLayer();
		if( layer != null ){
			if( layer.GetView<T>() != null ){
				return true;
			}
		}
		return false;
	}

	// 指定のIDのViewが登録されているかチェック
	// ※現在登録されていても、終了やローダー解消を待って削除されるが場合がある
	public bool HasView( string viewId ){
		if( GetView(viewId) != null ){
			return true;
		}
		return false;
	}


	// カレントレイヤーを取得
	public sysViewLayer GetCurrentLayer(){
		// The current layer is the last one pushed; null when the stack is empty.
		return (m_Layers.Count > 0) ? m_Layers[m_Layers.Count-1] : null;
	}
	// カレントレイヤーを取得
	public T GetCurrentLayer<T>() where T : sysViewLayer {
		return (T)GetCurrentLayer();
	}
	// カレントレイヤーの後ろを取得
	public sysViewLayer GetCurrentLayerPrev(){
		return (m_Layers.Count > 1) ? m_Layers[m_Layers.Count-2] : null;
	}
	// IDを指定してレイヤーを取得
	// ※現在登録されていても、終了やローダー解消を待って削除されるが場合がある
	public sysViewLayer GetLayer( string layerId ){
		return m_Layers.Find( delegate(sysViewLayer obj){
			if( obj.GetId() == layerId ){
				return true;
			}
			return false;
		});
	}
	// ベースレイヤー(一番奥)を取得
	// ※現在登録されていても、終了やローダー解消を待って削除されるが場合がある
	public sysViewLayer GetLayerTop(){
		if( m_Layers.Count > 0 ){
			return m_Layers[0];
		}
		return null;
	}
	// 指定のIDのレイヤーが登録されているかチェック
	// ※現在登録されていても、終了やローダー解消を待って削除されるが場合がある
	public bool HasLayer( string layerId ){
		return (m_Layers.FindIndex( p => p.GetId() == layerId ) != -1);
	}


	// レイヤーを生成
	private sysViewLayer CreateLayer( string layerId ){
		sysViewLayer layer = new sysViewLayer( layerId );
		layer.Initialize( this );
		return layer;
	}

	// レイヤーを削除
	private void ReleaseLayer( sysViewLayer layer ){
		layer.SetActive( false );
		layer.Release();
	}

	// レイヤーの表示順を更新
	private void RefreshLayerDepth(){
		for( int i=0; i<m_Layers.Count; i++ ){
			m_Layers[i].SetDepth( i );
		}
	}


	// Viewを取得
	public sysViewBase GetView( string viewId ){
		for( int i=0; i<m_Layers.Count; i++ ){
			if( m_Layers[ i ].views != null ){
				for( int k=0; k<m_Layers[ i ].views.Length; k++ ){
					// Layers are searched from base to top, so with duplicate IDs the lowest
					// layer's view is returned.
					if( m_Layers[ i ].views[ k ].GetId() == viewId ){
						return m_Layers[ i ].views[ k ];
					}
				}
			}
		}
		return null;
	}

	// 型名を使用してViewを取得
	public T GetView<T>() where T : sysViewBase {
		for( int i=0; i<m_Layers.Count; i++ ){
			T view = m_Layers[ i ].GetView<T>();
			if( view != null ){
				return view;
			}
		}
		return null;
	}

	// カレントビューを取得
	public sysViewBase GetCurrentView(){
		sysViewLayer layer = GetCurrentLayer();
		return (layer != null) ? layer.GetView( 0 ) : null;
	}

	// カレントビューを取得
	public T GetCurrentView<T>() where T : sysViewBase {
		sysViewLayer layer = GetCurrentLayer();
		return (layer != null) ? layer.GetView<T>() : null;
	}


	// Viewを登録
	public bool Push( string layerId, sysViewBase view ){
		if( m_SystemLock == true ){
			return false;
		}
		if( view == null ){
			return false;
		}

		sysViewLayer layer = CreateLayer( layerId );
		layer.Add( view );

		m_OpenRequests.Add( layer );
		// The layer joins the stack immediately, so GetCurrentLayer returns it before it has
		// opened.
		m_Layers.Add( layer );

		RefreshLayerDepth();

		return true;
	}

	// Viewを登録
	public bool Push( string layerId, sysViewBase[] views ){
		if( m_SystemLock == true ){
			return false;
		}
		if( views == null ){
			return false;
		}

		sysViewLayer layer = CreateLayer( layerId );
		for( int i=0; i<views.Length; i++){
			layer.Add( views[i] );
		}

		m_OpenRequests.Add( layer );
		m_Layers.Add( layer );

		RefreshLayerDepth();

		return true;
	}

	// Viewを閉じてViewを登録
	public bool ClosePush( string layerId, sysViewBase view ){
		if( m_SystemLock == true ){
			return false;
		}
		if( view == null ){
			return false;
		}

		// 開いてるViewを閉じる
		sysViewLayer current = GetCurrentLayer();
		if( current != null ){
			// Removing current from the open requests keeps a layer that has not opened yet from
			// being opened. The layer itself stays on the stack, below the new one.
			m_OpenRequests.Remove( current );
			m_CloseRequests.Add( current );
		}
		// 新しいViewを開く
		return Push( layerId, view );
	}

	// Viewを全て削除
	public void PopAll(){
		if( m_SystemLock == true ){
			return;
		}

		// Every layer is closed and queued for popping in stack order, then the stack is emptied,
		// so Update releases them from the base upward, one per frame.
		for( int i=0; i<m_Layers.Count; i++ ){
			m_Layers[i].Close();
			m_OpenRequests.Remove( m_Layers[i] );
			m_PopRequests.Add( m_Layers[i] );
		}
		m_Layers.Clear();
	}

	// Viewをひとつ削除
	public void Pop(){
		if( m_SystemLock == true ){
			return;
		}

		sysViewLayer layer = GetCurrentLayer();
		if( layer != null ){
			layer.Close();
			m_OpenRequests.Remove( layer );
			m_PopRequests.Add( layer );
			m_Layers.Remove( layer );
			RefreshLayerDepth();
		}
	}

	// ロールバック
	public bool Rollback( string layerId ){
		if( m_SystemLock == true ){
			return false;
		}

		sysViewLayer layer = GetLayer( layerId );
		if( layer != null ){
			// Layers above the target are popped from the top down, and the target itself stays.
			// With layers A, B and C, Rollback of A pops C, then B, and leaves A current.
			for( int i=m_Layers.Count-1; i>=0; i-- ){
				if( m_Layers[i] == layer ){
					break;
				}

				m_Layers[i].Close();
				m_OpenRequests.Remove( m_Layers[i] );
				m_PopRequests.Add( m_Layers[i] );
				m_Layers.Remove( m_Layers[i] );

				RefreshLayerDepth();
			}
			// True whenever the target exists, even if it was already the current layer.
			return true;
		}
		return false;
	}
}
