/*
 * Shows an animated loading icon at the centre of the screen through the assigned sprite
 * controller. DispOn builds the sprite on first use and afterwards only calls DispOn on it.
 * DispOff removes the sprite and drops the reference, so the next DispOn builds a new one. IsDraw
 * reports whether a sprite exists and is not hidden.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

[AddComponentMenu("Scripts/System/File/LoadingIcon/sysLoadingIcon")]
public class sysLoadingIcon : sysMonoSingleton<sysLoadingIcon>
{
	[SerializeField] private sysSpriteControllerKeyAnm m_SpriteController = null;
	private sysSpriteControllerKeyAnm.AnimObject m_Sprite = null;


	//------------------------------.
	//	初期化.
	//------------------------------.
	public override void Initialize()
	{
		if (isInitialized) return;
		base.Initialize();
	}
	
	void Update()
	{
	}
	
	void LateUpdate()
	{
	}
	
	//-------------------------------------------.
	//  スプライトを生成する.
	//-------------------------------------------.
	private sysSpriteControllerKeyAnm.AnimObject Create()
	{
		// Without a controller this returns null, and DispOn tries again on its next call.
		if ( m_SpriteController == null ) {
			return ( null );
		}
		{
			// Converts the centre of the screen in pixels into a position for the sprite
			// controller.
			Vector3 pos = m_SpriteController.GetScreenPosFromCameraScreen( Screen.width/2, Screen.height/2 );
			sysSpriteControllerKeyAnm.AnimObject so = m_SpriteController.Create("normal", pos, 0.0f, Vector2.one);
			so.Owner.CreateAnim();
			{
				// 数珠のアニメーション.
				sysSpriteController.SpriteAnimState state;
				state = so.Owner.Animation.AddAnimState("nut");
				// The UV steps through a grid of 48-unit cells, four columns by two rows, with a
				// key every 4 time units. The key at 32 returns to the first cell, so the loop
				// wraps back to its start.
				state.AddKeyUv(0, new Vector2(48.0f * 0, 48.0f * 0));
				state.AddKeyUv(4, new Vector2(48.0f * 1, 48.0f * 0));
				state.AddKeyUv(8, new Vector2(48.0f * 2, 48.0f * 0));
				state.AddKeyUv(12, new Vector2(48.0f * 3, 48.0f * 0));
				state.AddKeyUv(16, new Vector2(48.0f * 0, 48.0f * 1));
				state.AddKeyUv(20, new Vector2(48.0f * 1, 48.0f * 1));
				state.AddKeyUv(24, new Vector2(48.0f * 2, 48.0f * 1));
				state.AddKeyUv(28, new Vector2(48.0f * 3, 48.0f * 1));
				state.AddKeyUv(32, new Vector2(48.0f * 0, 48.0f * 0));

				state.loop = true;

				state.Refresh();
				
				so.Owner.Animation.SetAnim( "nut");
				// Starts the animation at a random time between 0 and its total length.
				so.Owner.Animation.SetTime( UnityEngine.Random.Range( 0.0f, so.Owner.Animation.GetMaxTime() ) );
			}
			
			return ( so );
		}
	}

	//-------------------------------------------.
	//  表示開始.
	//-------------------------------------------.
	public void DispOn()
	{
		if( m_Sprite == null ){
			m_Sprite = Create();
		}else{
			m_Sprite.DispOn();
		}
	}
	//-------------------------------------------.
	//  表示終了.
	//-------------------------------------------.
	public void DispOff()
	{
		if( m_Sprite != null ){
			m_Sprite.Remove();
			m_Sprite = null;
		}
	}
	//-------------------------------------------.
	//  表示.
	//-------------------------------------------.
	public bool IsDraw()
	{
		// False when no sprite exists, or when its Owner is null.
		return (m_Sprite != null && m_Sprite.Owner != null) ? (!m_Sprite.Owner.hidden) : (false);
	}
}
