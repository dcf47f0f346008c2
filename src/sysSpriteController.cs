using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スプライトボード管理クラス.
/// </summary>
[AddComponentMenu("Scripts/System/Sprite/sysSpriteController")]
public class sysSpriteController : sysMonoBehaviour
{
	public bool m_SettingEnable;
	
	/// <summary>
	///  Screen sync.
	/// 
	/// サイズと画面サイズ連動改良
	/// </summary>
	public ScreenSync m_ScreenSync = ScreenSync.NONE;
	
	/// <summary>
	/// The m_ scree n_ W.
	/// </summary>
	public float m_ScreenWidth = 1136;
	
	/// <summary>
	/// The m_ scree n_ H.
	/// </summary>
	public float m_ScreenHeight = 640;
	protected float m_Aspect    = 1.0f;
	protected float m_WidthRate = 1.0f;
	protected float m_HeightRate= 1.0f;

	private bool m_TexWidthUpdate = false;
	/// <summary>
	/// Texture size in pixels, used for UV conversion and for texture-sized sprites. Zero means it
	/// is read from _MainTex in Awake.
	/// </summary>
	public float m_TexWidth = default(float);

	private bool m_TexHeightUpdate = false;
	public float m_TexHeight = default(float);
	
	
	/// <summary>
	/// The m_ opacity.
	/// </summary>
	public float        m_Opacity = 1.0f;
	public int     m_RenderQueue;
	public Material m_Material;
	public int     m_AllocBlockSize;
	public SpritePlane m_Plane = SpritePlane.XY;
	public WindingOrder m_Winding = WindingOrder.CCW;
	/// <summary>
	/// When set, every vertex upload also recalculates bounds. Otherwise bounds change only through
	/// UpdateBounds or a full rebuild.
	/// </summary>
	public bool        m_AutoUpdateBounds;
	/// <summary>
	/// These dirty flags are consumed once per frame in LateUpdate, so many edits in one frame cost
	/// a single upload.
	/// </summary>
	protected bool            m_VertsChanged;
	protected bool            m_UvsChanged;
	protected bool            m_ColorsChanged;
	protected bool            m_VertCountChanged;
	protected bool            m_UpdateBounds;
	
	/// <summary>
	/// The m_ sprites.
	/// </summary>
	protected Sprite[]  m_Sprites;
	
	/// <summary>
	/// The m_ available blocks.
	/// </summary>
	protected ArrayList m_AvailableBlocks = new ArrayList();
	
	/// <summary>
	/// The m_ active blocks.
	/// </summary>
	protected ArrayList m_ActiveBlocks    = new ArrayList();
	
	/// <summary>
	/// The m_ active billboards.
	/// </summary>
	protected ArrayList m_ActiveBillboards= new ArrayList();
	protected ArrayList m_PlayingAnimations= new ArrayList();
	/// <summary>
	/// Holds every pooled sprite, in use or not. Its order is the order of the triangle slots.
	/// </summary>
	protected ArrayList m_SpriteDrawOrder= new ArrayList();
	protected SpriteDrawLayerComparer m_DrawOrderComparer= new SpriteDrawLayerComparer();
	protected float m_BoundUpdateInterval;
	protected MeshFilter     m_MeshFilter;
	protected MeshRenderer   m_MeshRenderer;
	protected Mesh           m_Mesh;
	protected Vector3[] m_Vertices;
	protected int[]     m_TriIndices;
	protected Vector2[] m_Uvs;
	protected Color[]   m_Colors;
	
	public ScreenSync screenSync{
		get{
			return	m_ScreenSync;
		}
	}

	public float screenWidth{
		get{
			return	m_ScreenWidth;
		}
	}
	
	public float screenHeight{
		get{
			return	m_ScreenHeight;
		}
	}

	public float texWidth{
		get{
			return m_TexWidth;
		}
	}

	public float texHeight{
		get{
			return m_TexHeight;
		}
	}

	protected virtual void Awake()
	{
		// When set, the design size and sync mode come from sysSpriteSetting and the inspector
		// values are ignored.
		if(m_SettingEnable) {
			//----------------------------------------------------
			// 設定ファイルからスプライトの制御を行う
			//----------------------------------------------------
			m_ScreenSync   = sysSpriteSetting.screenSync;
			m_ScreenWidth  = sysSpriteSetting.screenWidth;
			m_ScreenHeight = sysSpriteSetting.screenHeight;

			
		}else{
			//----------------------------------------------------
			// 設定値が入っていなければ初期値を設定
			//----------------------------------------------------
			if( m_ScreenWidth == 0 ) {
				// A zero design size falls back to the device size in pixels.
				m_ScreenWidth = Screen.width;
			}
			if( m_ScreenHeight == 0 ) {
				m_ScreenHeight = Screen.height;
			}
			switch(m_ScreenSync) {
			case ScreenSync.HORIZONTAL:
				// HORIZONTAL keeps the design height and sets the width from the device aspect. A
				// 640-high design on a 2048 × 1536 device becomes 853.3 wide.
				float w = (float)Screen.width / (float)Screen.height;
				m_ScreenWidth = m_ScreenHeight * w;
				break;
			case ScreenSync.VERTICAL:
				// VERTICAL keeps the design width instead. A 1136-wide design on 2048 × 1536
				// becomes 852 high.
				float h = (float)Screen.height / (float)Screen.width;
				m_ScreenHeight = m_ScreenWidth * h;
				break;
			}
			
		}



		if( m_Material != null ) {
			// A non-zero queue is pushed onto the material; zero adopts the material's own queue.
			if( m_RenderQueue != 0 ) {
				SetRenderQueue( m_RenderQueue );
			} else {
				m_RenderQueue = m_Material.renderQueue;
			}


			Texture texture = m_Material.GetTexture("_MainTex");

			// A zero size means the size is read from the texture. The flag lets SetMaterial
			// refresh it later, while a size set in the inspector is kept.
			if( m_TexWidth == 0 ) {
				m_TexWidthUpdate= true;
				m_TexWidth = texture.width;
			}
			if( m_TexHeight == 0 ) {
				m_TexHeightUpdate = true;
				m_TexHeight=texture.height;
			}

		}

		// This runs after the screen-sync adjustment above so the rates use the final design size.
		m_Aspect     = (float)Screen.width / (float)Screen.height;
		// The screen height maps to 2 scene units and the width to 2 × aspect, so these rates turn
		// design pixels into scene units. With a 1136 × 640 design on a 1136 × 640 device, aspect
		// is 1.775 and both rates are 0.003125, so a 128-pixel width becomes 0.4 units.
		m_WidthRate  = 1.0f / m_ScreenWidth * 2.0f * m_Aspect;
		m_HeightRate = 1.0f / m_ScreenHeight * 2.0f;
		
		gameObject.AddComponent<MeshFilter>();
		gameObject.AddComponent<MeshRenderer>();
		
		m_MeshFilter   = (MeshFilter)gameObject.GetComponent( typeof(MeshFilter) );
		m_MeshRenderer = (MeshRenderer)gameObject.GetComponent( typeof(MeshRenderer) );
		m_MeshRenderer.GetComponent<Renderer>().material = m_Material;

		m_Mesh = m_MeshFilter.mesh;
		
		// The pool size is fixed here. AddSprite never grows it and returns null once every block
		// is taken, so m_AllocBlockSize must be at least 1.
		EnlargeArrays( m_AllocBlockSize );
	}
	
	// Use this for initialization
	protected virtual void Start ()
	{
		Initialize();
	}
	
	// Update is called once per frame
	public virtual void Update ()
	{
		if( m_ActiveBlocks.Count == 0
		   && m_ActiveBillboards.Count == 0 ) {
			// With nothing active every quad is collapsed, so the renderer is switched off rather
			// than drawing an empty mesh.
			m_MeshRenderer.enabled = false;
		}else{
			m_MeshRenderer.enabled = true;
		}
	}
	
	public virtual void LateUpdate()
	{
		if( m_VertCountChanged ) {
			m_VertCountChanged = false;
			m_VertsChanged     = false;
			m_ColorsChanged    = false;
			m_UvsChanged       = false;
			m_UpdateBounds     = false;
			// Clear comes first because Unity rejects a vertex array shorter than the indices the
			// mesh still holds. Triangles are assigned last so every index already has its vertex.
			// Assigning triangles also recalculates bounds, so the bounds flag is simply dropped
			// on this path.
			m_Mesh.Clear();
			m_Mesh.vertices  = m_Vertices;
			m_Mesh.uv        = m_Uvs;
			m_Mesh.colors    = m_Colors;
			m_Mesh.triangles = m_TriIndices;
		} else {
			if( m_VertsChanged ) {
				m_VertsChanged = false;
				if( m_AutoUpdateBounds ) {
					m_UpdateBounds = true;
				}
				
				m_Mesh.vertices = m_Vertices;
			}
			// Vertices are uploaded before the bounds are recalculated so the bounds fit the new
			// positions.
			if( m_UpdateBounds ) {
				m_Mesh.RecalculateBounds();
				m_UpdateBounds = false;
			}
			
			if( m_ColorsChanged ) {
				m_ColorsChanged = false;
				m_Mesh.colors = m_Colors;
			}
			
			if( m_UvsChanged ) {
				m_UvsChanged = false;
				m_Mesh.uv = m_Uvs;
			}
		}
	}
	
	/// <summary>
	/// Inits the arrays.
	/// </summary>
	protected void InitArrays() {
		m_Sprites    = new Sprite[ 1 ];
		m_Sprites[0] = new Sprite();
		m_Vertices   = new Vector3[ 4 ];
		m_Uvs        = new Vector2[ 4 ];
		m_Colors     = new Color[ 4 ];
		m_TriIndices = new int[ 6 ];
	}
	
	/// <summary>
	/// Enlarges the arrays to hold more sprites.
	/// </summary>
	/// <returns>
	/// The index of the first sprite that was added.
	/// </returns>
	/// <param name='count'>
	/// Count.
	/// </param>
	protected int EnlargeArrays( int count ) {
		if( count == 0 ) {
			Debug.LogError( "プール配列値がゼロです" );
		}
		int offset;
		if( m_Sprites == null ) {
			InitArrays();
			offset = 0;
			// InitArrays already made one slot, so one fewer is added. The placeholder sprite at
			// slot 0 is replaced by the loop below, which starts at offset 0. For count 100 this
			// yields 100 sprites, 400 vertices and 600 indices.
			count--;
		} else {
			offset = m_Sprites.Length;
		}
		
		// extend and copy the sprite array	
		Sprite[] tmpSprites = m_Sprites;
		m_Sprites           = new Sprite[ m_Sprites.Length + count ];
		tmpSprites.CopyTo( m_Sprites, 0 );
		// extend and copy the vertice array
		Vector3[] tmpVerts = m_Vertices;
		m_Vertices         = new Vector3[ m_Vertices.Length + ( count * 4 ) ];
		tmpVerts.CopyTo( m_Vertices, 0 );
		// extend and copy the uv array
		Vector2[] tmpUv = m_Uvs;
		m_Uvs           = new Vector2[ m_Uvs.Length + ( count * 4 ) ];
		tmpUv.CopyTo( m_Uvs, 0 );
		// extend and copy the color array
		Color[] tmpColors = m_Colors;
		m_Colors          = new Color[ m_Colors.Length + ( count * 4 ) ];
		tmpColors.CopyTo( m_Colors, 0 );
		// extend and copy the triindice array
		int[] tmpTriIndices = m_TriIndices;
		m_TriIndices        = new int[ m_TriIndices.Length + ( count * 6 ) ];
		tmpTriIndices.CopyTo( m_TriIndices, 0 );
		// set v, uv, c, nv values in each sprite, and
		// bind the pooled values
		for( int i = 0; i < offset; i++ ) {
			// Sprites write straight into the pool's vertex and UV arrays. Every existing sprite
			// must be rebound to the new, larger arrays, or its later writes would land in the
			// discarded copies.
			m_Sprites[ i ].SetBuffers( m_Vertices, m_Uvs );
		}
		
		for( int i = offset; i < m_Sprites.Length; i++ ) {
			m_Sprites[ i ]        = new Sprite();
			m_Sprites[ i ].Pool   = this;
			m_Sprites[ i ].index  = i;
			m_Sprites[ i ].SetBuffers( m_Vertices, m_Uvs );
			m_Sprites[ i ].mv1    = ( i * 4 );
			m_Sprites[ i ].mv2    = ( i * 4 ) + 1;
			m_Sprites[ i ].mv3    = ( i * 4 ) + 2;
			m_Sprites[ i ].mv4    = ( i * 4 ) + 3;
			m_Sprites[ i ].uv1    = ( i * 4 );
			m_Sprites[ i ].uv2    = ( i * 4 ) + 1;
			m_Sprites[ i ].uv3    = ( i * 4 ) + 2;
			m_Sprites[ i ].uv4    = ( i * 4 ) + 3;
			m_Sprites[ i ].cv1    = ( i * 4 );
			m_Sprites[ i ].cv2    = ( i * 4 ) + 1;
			m_Sprites[ i ].cv3    = ( i * 4 ) + 2;
			m_Sprites[ i ].cv4    = ( i * 4 ) + 3;
			m_Sprites[ i ].nv1    = ( i * 4 );
			m_Sprites[ i ].nv2    = ( i * 4 ) + 1;
			m_Sprites[ i ].nv3    = ( i * 4 ) + 2;
			m_Sprites[ i ].nv4    = ( i * 4 ) + 3;
			m_Sprites[i].SetColor(Color.white);
			m_AvailableBlocks.Add( m_Sprites[ i ] );
			if( this.m_Winding == WindingOrder.CCW ) {
				// Corners run top-left, bottom-left, bottom-right, top-right, so the quad is split
				// along the v2 to v4 diagonal. For slot 2 (vertices 8 to 11) CCW writes indices 12
				// to 17 as 8, 9, 11, 11, 9, 10.
				m_TriIndices[ i * 6 ]       = ( i * 4 );
				m_TriIndices[ ( i * 6 ) + 1 ] = ( i * 4 ) + 1;
				m_TriIndices[ ( i * 6 ) + 2 ] = ( i * 4 ) + 3;
				
				m_TriIndices[ ( i * 6 ) + 3 ] = ( i * 4 ) + 3;
				m_TriIndices[ ( i * 6 ) + 4 ] = ( i * 4 ) + 1;
				m_TriIndices[ ( i * 6 ) + 5 ] = ( i * 4 ) + 2;
			} else {
				// These are the same two triangles with the second and third vertex swapped, which
				// reverses their facing.
				m_TriIndices[ i * 6 ]       = ( i * 4 );
				m_TriIndices[ ( i * 6 ) + 1 ] = ( i * 4 ) + 3;
				m_TriIndices[ ( i * 6 ) + 2 ] = ( i * 4 ) + 1;
				
				m_TriIndices[ ( i * 6 ) + 3 ] = ( i * 4 ) + 3;
				m_TriIndices[ ( i * 6 ) + 4 ] = ( i * 4 ) + 2;
				m_TriIndices[ ( i * 6 ) + 5 ] = ( i * 4 ) + 1;
			}
			
			m_SpriteDrawOrder.Add( m_Sprites[ i ] );
		}
		m_VertsChanged     = true;
		m_UvsChanged       = true;
		m_ColorsChanged    = true;
		// A changed vertex count makes LateUpdate take the full rebuild path.
		m_VertCountChanged = true;
		
		return offset;
	}


	public virtual Sprite Create( GameObject client )
	{
		// Makes a 5 × 5 unit quad showing the 128 × 128 texel block at the texture's top-left.
		return AddSprite(client,5,5,0,0,128,128,Vector3.zero,false);
	}
	
	public virtual void Remove( Sprite obj ) {
		RemoveSprite( obj );
	}
	
	/// <summary>
	/// Gets the scene position from a position in design screen coordinates.
	/// </summary>
	/// <returns>The scene position.</returns>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="z">The z coordinate.</param>
	public Vector3 GetScreenPosFix( float x, float y, float z )
	{
		Vector3 pos = Vector3.zero;
		// Design pixels have their origin at the top-left with y down. Scene x spans ±aspect and
		// scene y spans ±1. With a 1136 × 640 design, (568, 320) maps to (0, 0) and (0, 0) maps to
		// (−aspect, 1).
		pos.x = ( x / m_ScreenWidth - 0.5f ) * 2.0f * m_Aspect;
		pos.y = -( y / m_ScreenHeight - 0.5f ) * 2.0f;
		pos.z = z;
		return pos;
	}
	
	/// <summary>
	/// Gets the scene position from a position in device screen coordinates.
	/// </summary>
	/// <returns>The scene position.</returns>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="z">The z coordinate.</param>
	public Vector3 GetScreenPos( float x, float y, float z )
	{
		Vector3 pos = Vector3.zero;
		// This is the same mapping, measured in device pixels.
		pos.x = ( x / Screen.width - 0.5f ) * 2.0f * m_Aspect;
		pos.y = -( y / Screen.height - 0.5f ) * 2.0f;
		pos.z = z;
		return pos;
	}
	
	/// <summary>
	/// Adds the sprite fix.
	/// </summary>
	/// <param name='client'>
	/// Client.
	/// </param>
	/// <param name='billboarded'>
	/// Billboarded.
	/// </param>
	/// <returns>
	/// The sprite fix.
	/// </returns>
	public Sprite AddSpriteFix( GameObject client, bool billboarded)
	{
		// The quad is texture-sized in design pixels and shows the whole texture. UV (0, 1) is the
		// top-left corner and (1, 1) is the full span.
		return AddSprite(
		    client,
		    m_TexWidth * m_WidthRate, m_TexHeight * m_HeightRate,
		    new Vector2(0,1),Vector2.one,
			Vector3.zero,
			billboarded);
	}
	
	
	/// <summary>
	/// Adds the sprite fix.
	/// </summary>
	/// <param name='client'>
	/// Client.
	/// </param>
	/// <param name='width'>
	/// Width.
	/// </param>
	/// <param name='height'>
	/// Height.
	/// </param>
	/// <param name='billboarded'>
	/// Billboarded.
	/// </param>
	/// <returns>
	/// The sprite fix.
	/// </returns>
	public Sprite AddSpriteFix( GameObject client, float width, float height, bool billboarded)
	{
		return AddSprite(
			client,
		    width * m_WidthRate, height * m_HeightRate,
		    new Vector2(0,1),Vector2.one,
			Vector3.zero,
			billboarded);
	}


	/// <summary>
	/// Adds the sprite fix.
	/// </summary>
	/// <param name='client'>
	/// Client.
	/// </param>
	/// <param name='width'>
	/// Width.
	/// </param>
	/// <param name='height'>
	/// Height.
	/// </param>
	/// <param name='leftPixelX'>
	/// Left pixel X.
	/// </param>
	/// <param name='bottomPixelY'>
	/// Bottom pixel Y.
	/// </param>
	/// <param name='pixelWidth'>
	/// Pixel width.
	/// </param>
	/// <param name='pixelHeight'>
	/// Pixel height.
	/// </param>
	/// <param name='billboarded'>
	/// Billboarded.
	/// </param>
	/// <returns>
	/// The sprite fix.
	/// </returns>
	public Sprite AddSpriteFix( GameObject client, float width, float height,
	                             int leftPixelX, int bottomPixelY, int pixelWidth, int pixelHeight,
	                             bool billboarded)
	{
		return AddSprite(
			client,
			width * m_WidthRate,height * m_HeightRate,
			PixelCoordToUVCoord( leftPixelX, bottomPixelY ),
			PixelSpaceToUVSpace( pixelWidth,pixelHeight ),
			Vector3.zero,
			billboarded );
	}
	/// <summary>
	/// Adds the spriteex.
	/// </summary>
	/// <param name='client'>
	/// Client.
	/// </param>
	/// <param name='width'>
	/// Width.
	/// </param>
	/// <param name='height'>
	/// Height.
	/// </param>
	/// <param name='leftPixelX'>
	/// Left pixel X.
	/// </param>
	/// <param name='bottomPixelY'>
	/// Bottom pixel Y.
	/// </param>
	/// <param name='pixelWidth'>
	/// Pixel width.
	/// </param>
	/// <param name='pixelHeight'>
	/// Pixel height.
	/// </param>
	/// <param name='billboarded'>
	/// Billboarded.
	/// </param>
	/// <returns>
	/// The spriteex.
	/// </returns>
	public Sprite AddSpriteEx( GameObject client, float width, float height,
	                             int leftPixelX, int bottomPixelY, int pixelWidth, int pixelHeight,
	                             bool billboarded)
	{
		// Width and height are taken in device pixels rather than design pixels.
		return AddSprite(
			client,
			width / Screen.width*2.0f*m_Aspect,height / Screen.height*2.0f,
			PixelCoordToUVCoord( leftPixelX, bottomPixelY ),
			PixelSpaceToUVSpace( pixelWidth,pixelHeight ),
			Vector3.zero,
			billboarded );
	}

	/// <summary>
	/// Adds the sprite.
	/// </summary>
	/// <param name='client'>
	/// Client.
	/// </param>
	/// <param name='screenWidht'>
	/// Screen widht.
	/// </param>
	/// <param name='screenHeight'>
	/// Screen height.
	/// </param>
	/// <param name='billboarded'>
	/// Billboarded.
	/// </param>
	/// <returns>
	/// The sprite.
	/// </returns>
	public Sprite AddSprite( GameObject client 
	                        ,float screenWidht, float screenHeight, bool billboarded )
	{
		// The aspect cancels the width, so both sides are 2 × texture size / screenHeight. A 256 ×
		// 128 texture with screenHeight 640 gives 0.8 × 0.4 units.
		float aspect = screenWidht / screenHeight;
		return AddSprite(
			client,
			m_TexWidth/screenWidht*2.0f*aspect, m_TexHeight/screenHeight*2.0f,
		    Vector2.zero, Vector2.one,
			Vector3.zero,
			billboarded);
	}
	
	/// <summary>
	/// Adds the sprite.
	/// </summary>
	/// <param name='client'>
	/// Client.
	/// </param>
	/// <param name='billboarded'>
	/// Billboarded.
	/// </param>
	/// <returns>
	/// The sprite.
	/// </returns>
	public Sprite AddSprite( GameObject client, bool billboarded)
	{
		// This is the same relation, using the device height.
		float aspect = ((float)Screen.width / (float)Screen.height);
		return AddSprite(
			client,
			m_TexWidth/Screen.width*2.0f*aspect, m_TexHeight/Screen.height*2.0f,
		    Vector2.zero, Vector2.one,
			Vector3.zero,
			billboarded);
	}
	
	
	/// <summary>
	/// Adds the sprite.
	/// </summary>
	/// <param name='client'>
	/// Client.
	/// </param>
	/// <param name='width'>
	/// Width.
	/// </param>
	/// <param name='height'>
	/// Height.
	/// </param>
	/// <param name='leftPixelX'>
	/// Left pixel X.
	/// </param>
	/// <param name='bottomPixelY'>
	/// Bottom pixel Y.
	/// </param>
	/// <param name='pixelWidth'>
	/// Pixel width.
	/// </param>
	/// <param name='pixelHeight'>
	/// Pixel height.
	/// </param>
	/// <param name='billboarded'>
	/// Billboarded.
	/// </param>
	/// <returns>
	/// The sprite.
	/// </returns>
	public Sprite AddSprite( GameObject client, float width, float height,
	                             int leftPixelX, int bottomPixelY, int pixelWidth, int pixelHeight,
	                             bool billboarded)
	{
		return AddSprite(
			client,
			width, height,
			PixelCoordToUVCoord( leftPixelX, bottomPixelY ),
			PixelSpaceToUVSpace( pixelWidth,pixelHeight ),
			Vector3.zero,
			billboarded );
	}

	/// <summary>
	/// Adds the sprite.
	/// </summary>
	/// <param name='client'>
	/// Client.
	/// </param>
	/// <param name='width'>
	/// Width.
	/// </param>
	/// <param name='height'>
	/// Height.
	/// </param>
	/// <param name='leftPixelX'>
	/// Left pixel X.
	/// </param>
	/// <param name='bottomPixelY'>
	/// Bottom pixel Y.
	/// </param>
	/// <param name='pixelWidth'>
	/// Pixel width.
	/// </param>
	/// <param name='pixelHeight'>
	/// Pixel height.
	/// </param>
	/// <param name='offset'>
	/// Offset.
	/// </param>
	/// <param name='billboarded'>
	/// Billboarded.
	/// </param>
	/// <returns>
	/// The sprite.
	/// </returns>
	public Sprite AddSprite( GameObject client, float width, float height,
	                             int leftPixelX, int bottomPixelY, int pixelWidth, int pixelHeight,
								Vector3 offset,
	                             bool billboarded)
	{
		return AddSprite(
			client,
			width, height,
			PixelCoordToUVCoord( leftPixelX, bottomPixelY ),
			PixelSpaceToUVSpace( pixelWidth,pixelHeight ),
			offset,
			billboarded );
	}
	
	
	/// <summary>
	/// Adds the sprite.
	/// </summary>
	/// <param name='client'>
	/// Client.
	/// </param>
	/// <param name='width'>
	/// Width.
	/// </param>
	/// <param name='height'>
	/// Height.
	/// </param>
	/// <param name='lowerLeftUV'>
	/// Lower left UV.
	/// </param>
	/// <param name='UVDimensions'>
	/// UV dimensions.
	/// </param>
	/// <param name='offset'>
	/// Offset.
	/// </param>
	/// <param name='billboarded'>
	/// Billboarded.
	/// </param>
	/// <returns>
	/// The sprite.
	/// </returns>
	public Sprite AddSprite( GameObject client, float width, float height,
	                             Vector2 lowerLeftUV, Vector2 UVDimensions,
								Vector3 offset,
	                             bool billboarded )
	{
		// When every block is in use this warns and returns null, so callers must check the
		// result.
		if( m_AvailableBlocks.Count < 1 ) {
			Debug.LogWarning( "スプライトブロックが不足しています" );
			return null;
		}
		
		// Free blocks are taken from the front and RemoveSprite appends to the back, so slots are
		// reused in release order.
		int i = ( (Sprite)( m_AvailableBlocks[ 0 ] ) ).index;
		m_AvailableBlocks.RemoveAt( 0 );
		Sprite s = m_Sprites[ i ];
		// Client and offset are set before the size because SetSize bakes the offset into the
		// corners and places them through the client's transform.
		s.client          = client;
		s.offset = offset;
		// Each UV setter rewrites the pooled UVs at once; after the second write both values are
		// applied.
		s.lowerLeftUV     = lowerLeftUV;
		s.uvDimensions    = UVDimensions;
		switch( m_Plane ) {
		case SpritePlane.XY:
			s.SetSizeXY( width, height );
			break;
		case SpritePlane.XZ:
			s.SetSizeXZ( width, height );
			break;
		case SpritePlane.YZ:
			s.SetSizeYZ( width, height );
			break;
		default:
			s.SetSizeXY( width, height );
			break;
		}
		if( billboarded ) {
			s.billboarded = true;
			m_ActiveBillboards.Add( s );
		} else {
			m_ActiveBlocks.Add( s );
		}
		s.Transform();
		m_VertsChanged = true;
		m_UvsChanged   = true;
		return s;
	}



	/// <summary>
	/// Removes the sprite.
	/// </summary>
	/// <param name='sprite'>
	/// Sprite.
	/// </param>
	public void RemoveSprite( Sprite[] sprite ) {
		for( int i = 0; i < sprite.Length; i++ ) {
			RemoveSprite( sprite[ i ] );
		}
	}
	
	/// <summary>
	/// Removes the sprite.
	/// </summary>
	/// <param name='sprite'>
	/// Sprite.
	/// </param>
	public void RemoveSprite( Sprite sprite ) {
		// The zero size collapses the corners. They are then zeroed and written straight to the
		// pool, so the quad is degenerate at the origin whatever its matrix.
		sprite.SetSizeXY( 0, 0 );
		sprite.v1 = Vector3.zero;
		sprite.v2 = Vector3.zero;
		sprite.v3 = Vector3.zero;
		sprite.v4 = Vector3.zero;
		m_Vertices[ sprite.mv1 ] = sprite.v1;
		m_Vertices[ sprite.mv2 ] = sprite.v2;
		m_Vertices[ sprite.mv3 ] = sprite.v3;
		m_Vertices[ sprite.mv4 ] = sprite.v4;
		if( sprite.billboarded ) {
			m_ActiveBillboards.Remove( sprite );
		} else {
			m_ActiveBlocks.Remove( sprite );
		}
		sprite.Clear();
		// The sprite stays in the draw order, so its triangle slot is kept for the block's next
		// user.
		m_AvailableBlocks.Add( sprite );
		m_VertsChanged = true;
	}
	
	/// <summary>
	/// Sets the render queue.
	/// </summary>
	/// <param name='renderQueue'>
	/// Render queue.
	/// </param>
	public void SetRenderQueue( int renderQueue ) {
		this.m_RenderQueue    = renderQueue;
		this.m_Material.renderQueue = renderQueue;
	}
	
	/// <summary>
	/// Gets the index of the material queue.
	/// </summary>
	/// <returns>
	/// The material queue.
	/// </returns>
	public int GetRenderQueue() {
		return this.m_RenderQueue;
	}
	
	/// <summary>
	/// Materials the clone.
	/// </summary>
	public void MaterialClone() {
		// Later render-queue changes go to this material object itself. Cloning first keeps them
		// from reaching other renderers that share the original.
		Material newMat    = new Material( m_Material );
		this.m_Material = newMat;
		m_MeshRenderer.GetComponent<Renderer>().material = m_Material;
	}
	
	/// <summary>
	/// Sets the material.
	/// </summary>
	/// <param name='material'>
	/// Material.
	/// </param>
	public void SetMaterial( Material material ) {
		m_Material = material;
		m_MeshRenderer.GetComponent<Renderer>().material = m_Material;
		SetRenderQueue( m_RenderQueue );
		// The queue is reapplied because it lives on the material. The texture size is refreshed
		// only if Awake read it from the texture.
		Texture texture = material.GetTexture("_MainTex");
		if( m_TexWidthUpdate ) {
			m_TexWidth  = texture.width;
		}
		if( m_TexHeightUpdate ) {
			m_TexHeight = texture.height;
		}
	}

	public Material GetMaterial() {
		return m_Material;
	}

	/// <summary>
	/// Sets the billboarded.
	/// </summary>
	/// <param name='sprite'>
	/// Sprite.
	/// </param>
	public void SetBillboarded( Sprite sprite) {
		// Moves the sprite between the active lists without changing its billboarded flag. The
		// IndexOf check prevents a double entry.
		m_ActiveBlocks.Remove(sprite);
		if( m_ActiveBillboards.IndexOf( sprite )<0 ) {
			m_ActiveBillboards.Add( sprite );
		}
	}
	
	
	/// <summary>
	/// Hides the sprite.
	/// </summary>
	/// <param name='sprite'>
	/// Sprite.
	/// </param>
	public void HideSprite( Sprite sprite ) {
		if( sprite.billboarded ) {
			m_ActiveBillboards.Remove( sprite );
		} else {
			m_ActiveBlocks.Remove( sprite );
		}
		// Corner data v1 to v4 is kept so ShowSprite can restore the quad; only the pooled
		// vertices are zeroed.
		sprite.m_hidden___DoNotAccessExternally = true;
		m_Vertices[ sprite.mv1 ] = Vector3.zero;
		m_Vertices[ sprite.mv2 ] = Vector3.zero;
		m_Vertices[ sprite.mv3 ] = Vector3.zero;
		m_Vertices[ sprite.mv4 ] = Vector3.zero;
		m_VertsChanged = true;
	}
	
	/// <summary>
	/// Shows the sprite.
	/// </summary>
	/// <param name='sprite'>
	/// Sprite.
	/// </param>
	public void ShowSprite( Sprite sprite ) {
		// Returning early for a visible sprite keeps it from being added to an active list twice.
		if( !sprite.m_hidden___DoNotAccessExternally ) {
			return;
		}
		sprite.m_hidden___DoNotAccessExternally = false;
		sprite.Transform();
		if( sprite.billboarded ) {
			m_ActiveBillboards.Add( sprite );
		} else {
			m_ActiveBlocks.Add( sprite );
		}
		m_VertsChanged = true;
	}
	
	/// <summary>
	/// Transforms the sprite.
	/// </summary>
	/// <param name='sprite'>
	/// Sprite.
	/// </param>
	public void Transform( Sprite sprite ) {
		sprite.Transform();
	}

	/// <summary>
	/// Transforms the billboarded.
	/// </summary>
	/// <param name='sprite'>
	/// Sprite.
	/// </param>
	public void TransformBillboarded( Sprite sprite ) {
		sprite.TransformBillboarded( Camera.main.transform );
	}
	
	/// <summary>
	/// Updates the positions.
	/// </summary>
	public void UpdatePositions() {
		m_VertsChanged = true;
	}




	/// <summary>
	/// Updates the UV.
	/// </summary>
	/// <param name='sprite'>
	/// Sprite.
	/// </param>
	public void UpdateUV( Sprite sprite ) {
		// The stored lowerLeftUV is the UV for v1, the top-left corner, and the region's height is
		// subtracted downward from it. With lowerLeftUV (0.25, 0.75) and dimensions (0.125,
		// 0.125), v2 gets (0.25, 0.625), v3 gets (0.375, 0.625) and v4 gets (0.375, 0.75).
		m_Uvs[ sprite.uv1 ]   = sprite.lowerLeftUV;
		m_Uvs[ sprite.uv2 ].x = sprite.lowerLeftUV.x;
		m_Uvs[ sprite.uv2 ].y = sprite.lowerLeftUV.y - sprite.uvDimensions.y;
		m_Uvs[ sprite.uv3 ].x = sprite.lowerLeftUV.x + sprite.uvDimensions.x;
		m_Uvs[ sprite.uv3 ].y = sprite.lowerLeftUV.y - sprite.uvDimensions.y;
		m_Uvs[ sprite.uv4 ].x = m_Uvs[ sprite.uv3 ].x;
		m_Uvs[ sprite.uv4 ].y = m_Uvs[ sprite.uv1 ].y;
		m_UvsChanged          = true;
	}
	
	/// <summary>
	/// Updates the colors.
	/// </summary>
	/// <param name='sprite'>
	/// Sprite.
	/// </param>
	public void UpdateColors( Sprite sprite ) {
		m_Colors[ sprite.cv1 ] = sprite.color;
		m_Colors[ sprite.cv2 ] = sprite.color;
		m_Colors[ sprite.cv3 ] = sprite.color;
		m_Colors[ sprite.cv4 ] = sprite.color;
		m_ColorsChanged        = true;
	}
	
	/// <summary>
	/// Updates the opacity.
	/// </summary>
	public void UpdateOpacity() {
		Sprite s;
		// Only non-billboarded active sprites are scaled. Each uses its own colour's alpha, so
		// repeated calls do not compound. A later UpdateColors on a sprite writes its plain colour
		// back without the factor.
		for( int i = 0; i < m_ActiveBlocks.Count; i++ ) {
			s                = (Sprite)m_ActiveBlocks[ i ];
			m_Colors[ s.cv1 ].a = s.color.a * m_Opacity;
			m_Colors[ s.cv2 ].a = s.color.a * m_Opacity;
			m_Colors[ s.cv3 ].a = s.color.a * m_Opacity;
			m_Colors[ s.cv4 ].a = s.color.a * m_Opacity;
		}
		m_ColorsChanged = true;
	}
	
	/// <summary>
	/// Updates the bounds.
	/// </summary>
	public void UpdateBounds() {
		m_UpdateBounds = true;
	}
	
	/// <summary>
	///  Sorts the drawing order.
	/// Calculate position order of triangle.
	/// </summary>
	public void SortDrawingOrder() {
		// Only the index buffer is reordered. Each sprite keeps its four vertices, and triangle
		// slot i draws the i-th sprite in layer order, so lower drawLayer values are drawn first.
		// ArrayList.Sort is not stable, so sprites sharing a layer may swap places between sorts.
		m_SpriteDrawOrder.Sort( m_DrawOrderComparer );
		Sprite s;
		if( this.m_Winding == WindingOrder.CCW ) {
			for( int i = 0; i < m_SpriteDrawOrder.Count; i++ ) {
				s                     = (Sprite)m_SpriteDrawOrder[ i ];
				m_TriIndices[ i * 6 ]       = s.mv1;
				m_TriIndices[ ( i * 6 ) + 1 ] = s.mv2;
				m_TriIndices[ ( i * 6 ) + 2 ] = s.mv4;
				
				m_TriIndices[ ( i * 6 ) + 3 ] = s.mv4;
				m_TriIndices[ ( i * 6 ) + 4 ] = s.mv2;
				m_TriIndices[ ( i * 6 ) + 5 ] = s.mv3;
			}
		} else {
			for( int i = 0; i < m_SpriteDrawOrder.Count; i++ ) {
				s                     = (Sprite)m_SpriteDrawOrder[ i ];
				m_TriIndices[ i * 6 ]       = s.mv1;
				m_TriIndices[ ( i * 6 ) + 1 ] = s.mv4;
				m_TriIndices[ ( i * 6 ) + 2 ] = s.mv2;
				
				m_TriIndices[ ( i * 6 ) + 3 ] = s.mv4;
				m_TriIndices[ ( i * 6 ) + 4 ] = s.mv3;
				m_TriIndices[ ( i * 6 ) + 5 ] = s.mv2;
			}
		}
		// The partial path in LateUpdate never uploads triangles, so the new order reaches the
		// mesh only through the full rebuild.
		m_VertCountChanged = true;
	}
	
	/// <summary>
	/// Remakes the size.
	/// </summary>
	/// <param name='sprite'>
	/// Sprite.
	/// </param>
	/// <param name='width'>
	/// Width.
	/// </param>
	/// <param name='height'>
	/// Height.
	/// </param>
	public void RemakeSize( Sprite sprite, float width, float height) {
		// Width and height are design pixels, converted with the rates from Awake.
		float w = width  * m_WidthRate;
		float h = height * m_HeightRate;
		
		switch( m_Plane ) {
		case SpritePlane.XY:
			 sprite.SetSizeXY( w, h );
			 break;
		case SpritePlane.XZ:
			 sprite.SetSizeXZ( w, h );
			 break;
		case SpritePlane.YZ:
			 sprite.SetSizeYZ( w, h );
			 break;
		default:
			 sprite.SetSizeXY( w, h );
			 break;
		}
	}
	
	/// <summary>
	/// Remakes the size of the sprite.
	/// </summary>
	/// <param name='sprite'>Sprite.</param>
	/// <param name="width">Width.</param>
	/// <param name="height">Height.</param>
	/// <param name="offx">Offx.</param>
	/// <param name="offy">Offy.</param>
	public void RemakeSize( Sprite sprite, float width, float height,
							float offx,float offy)
	{
		float w = width  * m_WidthRate;
		float h = height * m_HeightRate;
		
		// The offset is set before the size because SetSize bakes it into the corners. The
		// offset's z is left as it was.
		float x = offx * m_WidthRate;
		float y = offy * m_HeightRate;
		sprite.offset.x = x;
		sprite.offset.y = y;
		
		switch( m_Plane ) {
		case SpritePlane.XY:
			 sprite.SetSizeXY( w, h );
			 break;
		case SpritePlane.XZ:
			 sprite.SetSizeXZ( w, h );
			 break;
		case SpritePlane.YZ:
			 sprite.SetSizeYZ( w, h );
			 break;
		default:
			 sprite.SetSizeXY( w, h );
			 break;
		}
	}

	/// <summary>
	/// Remakes the offset.
	/// </summary>
	/// <param name='sprite'>Sprite.</param>
	public void RemakeOffset( Sprite sprite,float offx,float offy) 
	{
		float x = offx * m_WidthRate;
		float y = offy * m_HeightRate;
		
		sprite.offset.x = x;
		sprite.offset.y = y;
		// Re-running SetSize with the current size is what applies the new offset to the corners.
		switch( m_Plane ) {
		case SpritePlane.XY:
			 sprite.SetSizeXY( sprite.width, sprite.height );
			 break;
		case SpritePlane.XZ:
			 sprite.SetSizeXZ( sprite.width, sprite.height );
			 break;
		case SpritePlane.YZ:
			 sprite.SetSizeYZ( sprite.width, sprite.height );
			 break;
		default:
			 sprite.SetSizeXY( sprite.width, sprite.height );
			 break;
		}
	}

	/// <summary>
	/// Remakes the UV.
	/// </summary>
	/// <param name='sprite'>
	/// Sprite.
	/// </param>
	/// <param name='leftPixelX'>
	/// Left coordinate x
	/// </param>
	/// <param name='bottomPixelY'>
	/// Bottom coordinate y.
	/// </param>
	/// <param name='pixelWidth'>
	/// Width.
	/// </param>
	/// <param name='pixelHeight'>
	/// Height.
	/// </param>
	public void RemakeUv( Sprite sprite,
	                          int leftPixelX, int bottomPixelY, int pixelWidth, int pixelHeight ) {
		// Each setter rewrites the pooled UVs immediately.
		sprite.lowerLeftUV = PixelCoordToUVCoord( leftPixelX, bottomPixelY );
		sprite.uvDimensions    = PixelSpaceToUVSpace( pixelWidth, pixelHeight );
	}
	
	/// <summary>
	/// Remakes the UV.
	/// </summary>
	/// <param name='sprite'>
	/// Sprite.
	/// </param>
	/// <param name='leftPixelX'>
	/// Left pixel X.
	/// </param>
	/// <param name='bottomPixelY'>
	/// Bottom pixel Y.
	/// </param>
	public void RemakeUv( Sprite sprite, int leftPixelX, int bottomPixelY ) {
		// Moves the region's top-left and keeps its size; animation keys go through this.
		sprite.lowerLeftUV = PixelCoordToUVCoord( leftPixelX, bottomPixelY );
	}

	/// <summary>
	/// Gets the size of the screen range from camera screen range.
	/// </summary>
	/// <returns>The screen range from camera screen range.</returns>
	/// <param name="cam">Cam.</param>
	/// <param name="range">Range.</param>
	public virtual float GetScreenRangeFromCameraScreenRange(Camera cam, float range )
	{
		// Only the width ratio is used. 568 design units on a 1136 design with a 2048-pixel camera
		// give 1024.
		float rangeX = range/m_ScreenWidth;
		return rangeX * cam.pixelWidth;
	}

	/// <summary>
	/// Gets the size of the screen pos from camera screen pos.
	/// </summary>
	/// <returns>The screen pos from camera screen pos.</returns>
	/// <param name="cam">Cam.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	public virtual Vector2 GetScreenPosFromCameraScreenPos( Camera cam,
	                                          float x,float y)
	{
		Vector2 pos = Vector2.zero;
		float nX      = x / m_ScreenWidth;
		// Design y runs down while camera pixel y runs up, hence the flip. Design (0, 0) lands at
		// (0, pixelHeight).
		float nY      = 1.0f-(y / m_ScreenHeight);

		pos.x = nX * cam.pixelWidth;
		pos.y = nY * cam.pixelHeight;
		return pos;
	}
	public virtual Vector2 GetScreenPosFromCameraScreenPos( 
	                                          float x,float y)
	{
		Vector2 pos = Vector2.zero;
		float nX      = x / m_ScreenWidth;
		float nY      = 1.0f-(y / m_ScreenHeight);

		// Same conversion, against the full screen instead of one camera's pixel rect.
		pos.x = nX * Screen.width;
		pos.y = nY * Screen.height;
		return pos;
	}

	/// <summary>
	/// Gets the size of the camera screen pos to screen pos.
	/// </summary>
	/// <returns>The camera screen pos to screen pos.</returns>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	public virtual Vector2 GetScreenPosFromCameraScreen(int x,int y)
	{
		Vector2 pos = Vector2.zero;

		// The reverse direction: device pixels with y up become design pixels with y down. On a
		// 2048 × 1536 screen with a 1136 × 640 design, (1024, 0) becomes (568, 640).
		float nX = (float)x / Screen.width;
		float nY = 1.0f - ((float)y / Screen.height);


		pos.x    = nX * m_ScreenWidth;
		pos.y    = nY * m_ScreenHeight;
		return pos;
	}
	
	/// <summary>
	/// Gets the size of the camera screen to screen pos.
	/// </summary>
	/// <returns>The camera screen to screen pos.</returns>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	public  virtual Vector2 GetScreenPosFromCameraScreen(float x,float y)
	{
		Vector2 pos = Vector2.zero;

		// Input is in −1 to 1 with y up. (0, 0) maps to the design centre and (−1, 1) maps to the
		// design's (0, 0).
		float nX = x*0.5f+0.5f;
		float nY = y*-0.5f+0.5f;
		
		pos.x    = nX * m_ScreenWidth;
		pos.y    = nY * m_ScreenHeight;
		return pos;
	}

	/// <summary>
	/// Pixels the space to UVS pace.
	/// </summary>
	/// <returns>
	/// The space to UVS pace.
	/// </returns>
	/// <param name='xy'>
	/// Xy.
	/// </param>
	private Vector2 PixelSpaceToUVSpace( Vector2 xy ) {
		// Divides by the texture size taken in Awake or SetMaterial, so a 64-pixel span on a 512
		// texture is 0.125. A zero texture size gives infinities.
		return new Vector2( xy.x / m_TexWidth, xy.y / m_TexHeight );
	}






	/// <summary>
	/// Pixels the space to UVS pace.
	/// </summary>
	/// <returns>
	/// The space to UVS pace.
	/// </returns>
	/// <param name='x'>
	/// The x coordinate.
	/// </param>
	/// <param name='y'>
	/// The y coordinate.
	/// </param>
	private Vector2 PixelSpaceToUVSpace( int x, int y ) {
		return PixelSpaceToUVSpace( new Vector2( x, y ) );
	}
	
	/// <summary>
	/// Pixels the coord to UVC oord.
	/// </summary>
	/// <returns>
	/// The coord to UVC oord.
	/// </returns>
	/// <param name='xy'>
	/// Xy.
	/// </param>
	private Vector2 PixelCoordToUVCoord( Vector2 xy ) {
		Vector2 uv = PixelSpaceToUVSpace( xy );
		// The pixel y is counted down from the texture's top row and flipped into UV space, where
		// v grows upward. On a 512-pixel-high texture, y = 128 gives 0.75.
		uv.y = 1.0f - uv.y;
		return uv;
	}
	
	/// <summary>
	/// Pixels the coord to UVC oord.
	/// </summary>
	/// <returns>
	/// The coord to UVC oord.
	/// </returns>
	/// <param name='x'>
	/// The x coordinate.
	/// </param>
	/// <param name='y'>
	/// The y coordinate.
	/// </param>
	private Vector2 PixelCoordToUVCoord( int x, int y ) {
		return PixelCoordToUVCoord( new Vector2( x, y ) );
	}
	
	/// <summary>
	/// Calculates the normal.
	/// We copied this from the mesh class, because
	/// Mesh gets the triangle array as copy, but we need a real reference
	/// </summary>
	/// <returns>
	/// The normal.
	/// </returns>
	/// <param name='sprite'>
	/// Sprite.
	/// </param>
	private Vector3 CalculateNormal( Sprite sprite ) {
		int[] tri = new int[ 3 ];
		// The sprite's position in the draw order selects its triangle, so the result follows the
		// last sort. A sprite missing from that list gives a zero vector. The sign of the normal
		// follows the winding order.
		int index = m_SpriteDrawOrder.IndexOf(sprite );
		if(index<0){
			return Vector3.zero;
		}
		tri[0] = m_TriIndices[index * 6];
		tri[1] = m_TriIndices[index * 6 + 1];
		tri[2] = m_TriIndices[index * 6 + 2];
		Vector3 lhs = this.m_Vertices[tri[1]] - this.m_Vertices[tri[0]];
		Vector3 rhs = this.m_Vertices[tri[2]] - this.m_Vertices[tri[0]];
		Vector3 vector3 = Vector3.Cross(lhs, rhs);
		vector3.Normalize();
		return vector3;
	}





/*######################################################################*/
/* SpriteAnimState														*/
	/// <summary>
	/// Sprite anim state.
	/// </summary>
	public class SpriteAnimState {

		/// <summary>
		/// One animated channel. Its keys must be in time order, which maxTime ensures when Refresh
		/// reads it.
		/// </summary>
		public class KeyState {
			public enum KeyType {
				UV,
			}
			public KeyType keyType;

			public enum InterpType {
				STEP,
				LINEAR,
				SIN,
			}
			public InterpType interpType;
			public List<Key> keys;
			public Vector3     value = Vector3.zero;

			public KeyState( KeyType _keyType ) {
				keyType    = _keyType;
				keys       = new List<Key>();
			}

			public float maxTime {
				get {
					// Sorts the keys by frame on every read, which also leaves them ordered for
					// Update. An empty key list throws here.
					keys.Sort();
					return  keys[keys.Count-1].time;
				}
			}
			public void AddKey( Key key ) {
				keys.Add( key );
			}


			public Vector3 Update( float time ) {

				// A single key is held for the whole clip; no keys at all throws.
				if( keys.Count < 2 ) {
					value = keys[0].value;
					return value;
				}


				int index = 1;
				// Finds the first key later than the given time, stopping at the last key. With
				// keys at 0, 0.1 and 0.2 s and time 0.15, before is 0.1, after is 0.2 and t is
				// 0.5.
				while(time >= keys[index].time) {
					if( index+1 >= keys.Count) {
						break;
					}
					index++;
				}

				Key before = keys[index-1];
				Key after  = keys[index  ];

				if( time == before.time ) {
					value = before.value;
					return value;
				}
				if( time == after.time ) {
					value = after.value;
					return value;
				}

				float t      = (time - before.time) / ( after.time - before.time);

				// Past the last key, t exceeds 1 and the last value is held.
				if( t > 1.0f ) {
					value = after.value;
					return value;
				}

				switch(interpType) {
				// STEP holds the earlier key until the next key time, so UV frames switch without
				// blending.
				case KeyState.InterpType.STEP:
					value = before.value;
					break;
				case KeyState.InterpType.LINEAR:
					value = before.value + (after.value-before.value) * t;
					break;
				case KeyState.InterpType.SIN:
					// Eases out: t = 0.5 becomes about 0.707.
					t = Mathf.Sin(t * 90.0f * Mathf.Deg2Rad);
					value = before.value + (after.value-before.value) * t;
					break;

				}
				return value;
			}
		}

		public class Key:IComparable {

			public int     frame;
			public float   time;
			public Vector3 value;

			public Key( int _frame, Vector3 _value ) {
				frame   = _frame;
				value   = _value;
				// The time is fixed at construction from the target frame rate. Changing that rate
				// later does not retime existing keys unless SetFps is called.
				SetFps( Application.targetFrameRate );
			}

			public void SetFps( float _frameRate ) {
				// Unity's −1 platform-default value is taken as 60, so frame 30 becomes 0.5 s.
				if( _frameRate == -1 ) {
					_frameRate = 60;
				}
				time    = ( (1.0f/(float)_frameRate)) * frame;
			}


			/// <summary>
			/// Orders keys by frame; a comparison with a non-Key counts as equal.
			/// </summary>
			public int CompareTo( object obj ) {
				if( obj is Key ) {
					Key tgt = (Key)obj;
					return frame.CompareTo( tgt.frame );
				}
				return 0;
			}

		}
		/// <summary>
		/// A named clip whose length is set only by Refresh, so Refresh must be called after adding
		/// keys. With length 0, every Update reports the end at once.
		/// </summary>
		protected string                  m_Id;
		protected List<KeyState>          m_KeyStates;

		protected bool       m_Loop;
		protected float      m_Time;
		protected float      m_Length;
		protected bool       m_AnimEnd;
		protected bool       m_LoopEnd;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="SpriteAnimState"/> class.
		/// </summary>
		/// <param name='id'>
		/// Identifier.
		/// </param>
		public SpriteAnimState( string id ) {
			m_Id         = id;
			m_KeyStates  = new List<KeyState>();
		}

		/// <summary>
		/// Gets the identifier.
		/// </summary>
		/// <value>
		/// The identifier.
		/// </value>
		public string id {
			get {
				return this.m_Id;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="SpriteAnimState"/> loop.
		/// </summary>
		/// <value>
		/// <c>true</c> if loop; otherwise, <c>false</c>.
		/// </value>
		public bool loop {
			get {
				return this.m_Loop;
			}
			set {
				this.m_Loop = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the time.
		/// </summary>
		/// <value>
		/// The time.
		/// </value>
		public float time {
			get {
				return this.m_Time;
			}
			set {
				this.m_Time = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the length.
		/// </summary>
		/// <value>
		/// The length.
		/// </value>
		public float length {
			get {
				return this.m_Length;
			}
			set {
				this.m_Length = value;
			}
		}
		
		
		/// <summary>
		/// Gets a value indicating whether this <see cref="SpriteAnimState"/> is end.
		/// </summary>
		/// <value>
		/// <c>true</c> if is end; otherwise, <c>false</c>.
		/// </value>
		public bool isEnd {
			get {
				return this.m_AnimEnd;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="SpriteAnimState"/> is loop end.
		/// </summary>
		/// <value>
		/// <c>true</c> if is loop end; otherwise, <c>false</c>.
		/// </value>
		public bool isLoopEnd {
			get {
				return this.m_LoopEnd;
			}
		}
		
		/// <summary>
		/// Reset this instance.
		/// </summary>
		public void Reset() {
			this.m_Time    = 0.0f;
			this.m_AnimEnd = false;
			this.m_LoopEnd = false;
		}


		/// <summary>
		/// Resets this instance and takes the length from the last key time.
		/// </summary>
		public void Refresh() {
			// The length becomes the latest key time across all channels.
			this.m_Length      = 0.0f;
			Reset();
			foreach ( KeyState key in m_KeyStates) {
				if (key!=null) {
					float maxTime  = key.maxTime;
					if( this.m_Length < maxTime ) {
						this.m_Length = maxTime;
					}
				}
			}
		}


		/// <summary>
		/// Adds the key state.
		/// </summary>
		/// <returns>
		/// The key state.
		/// </returns>
		/// <param name='type'>
		/// Type.
		/// </param>
		private KeyState AddKeyState( KeyState.KeyType type ) {
			KeyState state = new KeyState( type );
			m_KeyStates.Add( state );
			return state;
		}

		public KeyState GetKeyState( KeyState.KeyType type ) {
			for(int i = 0;i < m_KeyStates.Count; i++) {
				if( m_KeyStates[i].keyType == type ) {
					return m_KeyStates[i];
				}
			}
			return null;
		}

		public void AddKeyUv( int frame,Vector2 uv ) {
			KeyState state = GetKeyState( SpriteAnimState.KeyState.KeyType.UV );
			if( state == null ) {
				state = AddKeyState( KeyState.KeyType.UV );
				// The UV channel is created on its first key and steps between frames.
				state.interpType = KeyState.InterpType.STEP;
			}
            state.AddKey( new SpriteAnimState.Key( frame, uv ) );
		}

		/// <summary>
		/// Advances the time and applies the keys to the owner.
		/// </summary>
		/// <param name='deltaTime'>
		/// Delta time.
		/// </param>
		/// <param name='owner'>
		/// Owner.
		/// </param>
		public void Update( float deltaTime, Sprite owner ) {
			// LoopEnd is true only for the update that crossed the end, while AnimEnd stays set
			// until Reset.
			this.m_LoopEnd = false;
			this.m_Time   += deltaTime;
			if( this.m_Time >= this.m_Length ) {
				this.m_AnimEnd = true;
				this.m_LoopEnd = true;
				if( this.m_Loop ) {
					// A loop subtracts one length and keeps the overshoot, so time 2.1 in a 2.0 s
					// clip restarts at 0.1. A non-looping clip holds its last frame.
					this.m_Time   -= this.m_Length;
				}else{
					this.m_Time = this.m_Length;
				}
			}
			if( m_KeyStates!=null ) {
				foreach(SpriteAnimState.KeyState key in m_KeyStates) {
					if(key!=null) {
						key.Update( m_Time );


						if( owner != null) {
							switch( key.keyType ) {
							case SpriteAnimState.KeyState.KeyType.UV:
								// UV key values are pixel coordinates truncated to int, and only
								// the region's top-left moves.
								owner.Pool.RemakeUv( owner,(int)key.value.x,(int)key.value.y);
								break;
							} 
						}
					}
				}
			}
		}
	}//!SpriteAnimState
	
	
	/// <summary>
	/// Sprite anim.
	/// </summary>
	public class SpriteAnim {
		
		private Sprite                           m_Owner;
		/// <summary>
		/// Plays one clip at a time for its owner sprite.
		/// </summary>
		private List<SpriteAnimState>  m_Animations = new List<SpriteAnimState>();
		private SpriteAnimState        m_AnimState;
		private string           m_AnimCurrent = string.Empty;
		private float            m_AnimSpeed   = 1.0f;
		private bool             m_SysFrameMode;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="SpriteAnim"/> class.
		/// </summary>
		public SpriteAnim() {
		}
		
		/// <summary>
		/// Uses the system delta time.
		/// </summary>
		public void EnableSysFrameMode() {
			m_SysFrameMode = true;
		}
		public void DisableSysFrameMode() {
			m_SysFrameMode = false;
		}
		/// <summary>
		/// Sets the owner.
		/// </summary>
		/// <param name='owner'>
		/// Owner.
		/// </param>
		public void SetOwner( Sprite owner ) {
			m_Owner = owner;
		}
		public Sprite GetOwner() {
			return m_Owner;
		}
		
		/// <summary>
		/// Update this instance.
		/// </summary>
		public void Update() {
			if( m_AnimState != null ) {
				float delta = 0;
				if( m_SysFrameMode ) {
					// The flag picks sysTimerManager.DeltaTimeSystem over DeltaTime, and the speed
					// scales either one.
					delta = m_AnimSpeed * sysTimerManager.DeltaTimeSystem;
				}else{
					delta = m_AnimSpeed * sysTimerManager.DeltaTime;
				}

				m_AnimState.Update( delta,m_Owner );
			}
		}

		public SpriteAnimState AddAnimState( string id ) {
			SpriteAnimState state = new SpriteAnimState( id );
			m_Animations.Add( state );
			return state;
		}
		public  SpriteAnimState GetAnimState( string id ) {
			foreach( SpriteAnimState state in m_Animations ) {
				if( state.id == id ) {
					return state;
				}
			}
			return null;
		}

		/// <summary>
		/// Stops the anim.
		/// </summary>
		public void StopAnim() {
			if( m_AnimState != null ) {
				// Resetting here means the clip starts from zero when it is set again.
				m_AnimState.Reset();
			}
			m_AnimState = null;
			m_AnimCurrent = string.Empty;
		}

		/// <summary>
		/// Sets the anim.
		/// </summary>
		/// <param name='id'>
		/// Identifier.
		/// </param>
		public void SetAnim( string id ) {
			SpriteAnimState state = GetAnimState( id );
			// An unknown id leaves the current clip playing.
			if( state != null ) {
				m_AnimState = state;
				m_AnimCurrent = id;
				m_AnimState.Reset();
			}
		}
		
		/// <summary>
		/// Gets the anim.
		/// </summary>
		/// <returns>
		/// The anim.
		/// </returns>
		public string GetAnim() {
			return m_AnimCurrent;
		}
		
		/// <summary>
		/// Sets the max time.
		/// </summary>
		/// <param name='maxTime'>
		/// Max time.
		/// </param>
		public void SetSpeedRate( float maxTime ) {
			if( m_AnimState != null ) {
				// Sets the speed so the clip plays in maxTime seconds: a 2 s clip with maxTime 0.5
				// plays at speed 4. This needs an active clip, and the speed stays for later
				// clips.
				m_AnimSpeed = m_AnimState.length / maxTime;
			}
		}
		
		/// <summary>
		/// Sets the speed.
		/// </summary>
		/// <param name='speed'>
		/// Speed.
		/// </param>
		public void SetSpeed( float speed ) {
			m_AnimSpeed = speed;
		}
		
		/// <summary>
		/// Gets the speed.
		/// </summary>
		/// <returns>
		/// The speed.
		/// </returns>
		public float GetSpeed() {
			return m_AnimSpeed;
		}
		
		/// <summary>
		/// Gets the max time.
		/// </summary>
		/// <returns>
		/// The max time.
		/// </returns>
		public float GetMaxTime() {
			if( m_AnimState != null ) {
				return m_AnimState.length;
			}
			return 0;
		}
		
		public float GetMaxFrame() {
			if( m_AnimState != null ) {
				float frameRate = Application.targetFrameRate;
				if( frameRate == -1) {
					frameRate = 60;
				}
				// Returns the length in frames; −1 counts as 60.
				return m_AnimState.length * frameRate;
			}
			return 0;
		}
		
		/// <summary>
		/// Sets the time.
		/// </summary>
		/// <param name='time'>
		/// Time.
		/// </param>
		public void SetTime( float time ) {
			if( m_AnimState != null ) {
				// Only the upper bound is clamped.
				if( time >= m_AnimState.length ) {
					time = m_AnimState.length;
				}
				m_AnimState.time = time;
			}
		}
		
		/// <summary>
		/// Gets the time.
		/// </summary>
		/// <returns>
		/// The time.
		/// </returns>
		public float GetTime() {
			if( m_AnimState != null ) {
				return m_AnimState.time;
			}
			return 0;
		}
		
		/// <summary>
		/// Determines whether this instance is play.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is play; otherwise, <c>false</c>.
		/// </returns>
		public bool IsPlay() {
			if( m_AnimState != null ) {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Determines whether this instance is play the specified name.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is play the specified name; otherwise, <c>false</c>.
		/// </returns>
		/// <param name='name'>
		/// Name.
		/// </param>
		public bool IsPlay( string name ) {
			if( m_AnimCurrent == name ) {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Determines whether this instance is end.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is end; otherwise, <c>false</c>.
		/// </returns>
		public bool IsEnd() {
			if( m_AnimState != null ) {
				return m_AnimState.isEnd;
			}
			// With no clip playing, both IsEnd and IsLoopEnd report true.
			return true;
		}
		
		
		/// <summary>
		/// Determines whether this instance is loop end.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is loop end; otherwise, <c>false</c>.
		/// </returns>
		public bool IsLoopEnd() {
			if( m_AnimState != null ) {
				return m_AnimState.isLoopEnd;
			}
			return true;
		}
	}//!SpriteAnim

/*######################################################################*/
/* Sprite																*/
/*######################################################################*/

	public class Sprite {
		/// <summary>
		/// One quad in the pool. v1 to v4 are its corners in local space with the offset included.
		/// The mv, uv, cv and nv fields index its four entries in the pool arrays and are fixed
		/// when the pool is built.
		/// </summary>
		protected float      m_Width;
		protected float      m_Height;
		protected Vector2    m_LowerLeftUV;
		protected Vector2    m_UvDimensions;
		protected GameObject     m_Client;
		protected sysSpriteController  m_Pool;
		protected bool       m_Billboarded;
		/// <summary>
		/// Set through hidden or through the pool's HideSprite and ShowSprite so the active lists
		/// stay in step.
		/// </summary>
		public    bool       m_hidden___DoNotAccessExternally;
		protected Vector3[]  m_MeshVerts;
		protected Vector2[]   m_Uvs;
		protected SpriteAnim      m_Animation;

		public Transform clientTransform;
		public Vector3 offset = new Vector3();
		
		public Vector3  v1   = new Vector3();
		public Vector3  v2   = new Vector3();
		public Vector3  v3   = new Vector3();
		public Vector3  v4   = new Vector3();
		public Color    color;
		
		public int index;
		public int drawLayer;
		
		public Matrix4x4 matrix;
		
		public int mv1;
		public int mv2;
		public int mv3;
		public int mv4;
		public int uv1;
		public int uv2;
		public int uv3;
		public int uv4;
		public int cv1;
		public int cv2;
		public int cv3;
		public int cv4;
		public int nv1;
		public int nv2;
		public int nv3;
		public int nv4;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Sprite"/> class.
		/// </summary>
		public Sprite() {
			m_Width           = 0.0f;
			m_Height          = 0.0f;
			m_Client             = null;
			m_Pool            = null;
			m_Animation           = null;
			clientTransform   = null;
			offset = Vector3.zero;
			color             = Color.white;
			
			index             = 0;
			drawLayer         = 0;
			
			matrix            = Matrix4x4.identity;

		}
		
		public sysSpriteController Pool{
			get {
				return m_Pool;
			}
			set {
				m_Pool = value;
			}
		}
		
		/// <summary>
		/// Gets the animation.
		/// </summary>
		/// <value>
		/// The animation.
		/// </value>
		public SpriteAnim Animation {
			get {
				return this.m_Animation;
			}
		}
		
		
		
		/// <summary>
		/// Gets or sets the client.
		/// </summary>
		/// <value>
		/// The client.
		/// </value>
		public GameObject client {
			get {
				return this.m_Client;
			}
			set {
				this.m_Client         = value;
				if( this.m_Client != null ) {
					// Caches the transform for Transform; setting null also clears the cache.
					this.clientTransform = this.m_Client.transform;
				} else {
					this.clientTransform = null;
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the lower left U.
		/// </summary>
		/// <value>
		/// The lower left U.
		/// </value>
		public Vector2 lowerLeftUV {
			get {
				return this.m_LowerLeftUV;
			}
			set {
				this.m_LowerLeftUV = value;
				// Requires Pool to be set, because the pooled UVs are rewritten at once.
				this.m_Pool.UpdateUV( this );
			}
		}
		
		/// <summary>
		/// Gets or sets the U vdimensions.
		/// </summary>
		/// <value>
		/// The U vdimensions.
		/// </value>
		public Vector2 uvDimensions {
			get {
				return this.m_UvDimensions;
			}
			set {
				this.m_UvDimensions = value;
				this.m_Pool.UpdateUV( this );
			}
		}
		
		
		/// <summary>
		/// Gets the width.
		/// </summary>
		/// <value>
		/// The width.
		/// </value>
		public float width {
			get {
				return this.m_Width;
			}
		}
		
		/// <summary>
		/// Gets the height.
		/// </summary>
		/// <value>
		/// The height.
		/// </value>
		public float height {
			get {
				return this.m_Height;
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Sprite"/> billboarded.
		/// </summary>
		/// <value>
		/// <c>true</c> if billboarded; otherwise, <c>false</c>.
		/// </value>
		public bool billboarded {
			get {
				return this.m_Billboarded;
			}
			set {
				this.m_Billboarded = value;
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Sprite"/> hidden.
		/// </summary>
		/// <value>
		/// <c>true</c> if hidden; otherwise, <c>false</c>.
		/// </value>
		public bool hidden {
			get {
				return this.m_hidden___DoNotAccessExternally;
			}
			set {
				if( value == this.m_hidden___DoNotAccessExternally ) {
					return;
				}
				// Routes through the pool so the active lists and the pooled vertices change
				// together.
				if( value) {
					this.m_Pool.HideSprite( this );
				} else {
					this.m_Pool.ShowSprite( this );
				}
			}
		}
		
		
		/// <summary>
		/// Clear this instance.
		/// </summary>
		public void Clear() {
			this.m_Animation           = null;
			this.m_Client             = null;
			this.m_Billboarded        = false;
			this.m_hidden___DoNotAccessExternally = false;
			this.SetColor( Color.white );
			offset = Vector3.zero;
		}
		
		/// <summary>
		/// Creates the animation.
		/// </summary>
		public void CreateAnim() {
			m_Animation = new SpriteAnim();
			m_Animation.SetOwner(this);
		}
		
		/// <summary>
		/// Transforms the vertices, billboarded toward the main camera if set.
		/// </summary>
		public virtual void Update() {
			if( this.billboarded ) {
				// Needs a camera tagged as main.
				this.TransformBillboarded( Camera.main.transform );
			} else {
				this.Transform();
			}
		}
		
		public virtual void UpdateAnim() {

			if( m_Animation != null ) {
				m_Animation.Update();
			}
		}
		
		public void SetMatrix( Vector3 pos, Quaternion q, Vector3 s ) {
			matrix.SetTRS( pos, q, s );
		}
		
		public void SetMatrix( Vector3 pos ) {
			// Writes only the translation column and keeps the rotation and scale.
			matrix.m03 = pos.x;
			matrix.m13 = pos.y;
			matrix.m23 = pos.z;
			matrix.m33 = 1;
		}
		
		public void SetMatrix( Matrix4x4 m ) {
			matrix = m;
		}
		
		/// <summary>
		/// Sets the buffer.
		/// </summary>
		/// <param name='v'>
		/// V.
		/// </param>
		/// <param name='uv'>
		/// Uv.
		/// </param>
		public void SetBuffers( Vector3[] v, Vector2[] uv ) {
			// Holds references, not copies, so the sprite writes straight into the pool's arrays.
			m_MeshVerts = v;
			m_Uvs   = uv;
		}
		
		/// <summary>
		/// Sets the size x.
		/// </summary>
		/// <param name='width'>
		/// Width.
		/// </param>
		/// <param name='height'>
		/// Height.
		/// </param>
		public void SetSizeXY( float width, float height ) {
			m_Width  = width;
			m_Height = height;
			
			// Corners run top-left, bottom-left, bottom-right, top-right, matching the UV and
			// index order. A 2 × 1 quad with zero offset has v1 at (−1, 0.5, 0).
			v1 = offset + new Vector3( -( m_Width / 2.0f ), ( m_Height / 2.0f ),  0.0f );
			v2 = offset + new Vector3( -( m_Width / 2.0f ), -( m_Height / 2.0f ), 0.0f );
			v3 = offset + new Vector3( ( m_Width / 2.0f ), -( m_Height / 2.0f ), 0.0f );
			v4 = offset + new Vector3( ( m_Width / 2.0f ), ( m_Height / 2.0f ),  0.0f );
			Transform();
		}
		
		/// <summary>
		/// Sets the size x.
		/// </summary>
		/// <param name='width'>
		/// Width.
		/// </param>
		/// <param name='depth'>
		/// Depth.
		/// </param>
		public void SetSizeXZ( float width, float depth ) {
			m_Width  = width;
			m_Height = depth;
			
			// Height becomes depth along z, with the same corner order.
			v1 = offset + new Vector3( -( m_Width / 2.0f ), 0.0f, ( m_Height / 2.0f ) );
			v2 = offset + new Vector3( -( m_Width / 2.0f ), 0.0f, -( m_Height / 2.0f ) );
			v3 = offset + new Vector3( ( m_Width / 2.0f ), 0.0f, -( m_Height / 2.0f ) );
			v4 = offset + new Vector3( ( m_Width / 2.0f ), 0.0f, ( m_Height / 2.0f ) );
			Transform();
		}
		
		/// <summary>
		/// Sets the size yz.
		/// </summary>
		/// <param name='width'>
		/// Width.
		/// </param>
		/// <param name='height'>
		/// Height.
		/// </param>
		public void SetSizeYZ( float width, float height ) {
			m_Width  = width;
			m_Height = height;
			
			v1 = offset + new Vector3( 0.0f, ( m_Height / 2.0f ), -( m_Width / 2.0f ) );
			v2 = offset + new Vector3( 0.0f, -( m_Height / 2.0f ), -( m_Width / 2.0f ) );
			v3 = offset + new Vector3( 0.0f, -( m_Height / 2.0f ), ( m_Width / 2.0f ) );
			v4 = offset + new Vector3( 0.0f, ( m_Height / 2.0f ), ( m_Width / 2.0f ) );
			Transform();
		}
		
		/// <summary>
		/// Transform this instance.
		/// </summary>
		public void Transform() {
			if( this.clientTransform != null ) {
				// The sprite matrix is applied inside the client's space. The result is stored as
				// mesh-local coordinates of the controller's object, so it matches world position
				// only while that object has an identity transform.
				Matrix4x4 m = this.clientTransform.localToWorldMatrix * this.matrix;
				this.m_MeshVerts[ this.mv1 ] = m.MultiplyPoint3x4( this.v1 );
				this.m_MeshVerts[ this.mv2 ] = m.MultiplyPoint3x4( this.v2 );
				this.m_MeshVerts[ this.mv3 ] = m.MultiplyPoint3x4( this.v3 );
				this.m_MeshVerts[ this.mv4 ] = m.MultiplyPoint3x4( this.v4 );
			} else {
				this.m_MeshVerts[ this.mv1 ] = this.matrix.MultiplyPoint3x4( this.v1 );
				this.m_MeshVerts[ this.mv2 ] = this.matrix.MultiplyPoint3x4( this.v2 );
				this.m_MeshVerts[ this.mv3 ] = this.matrix.MultiplyPoint3x4( this.v3 );
				this.m_MeshVerts[ this.mv4 ] = this.matrix.MultiplyPoint3x4( this.v4 );
			}
			this.m_Pool.UpdatePositions();
		}
		
		/// <summary>
		/// Transforms the billboarded.
		/// </summary>
		/// <param name='t'>
		/// T.
		/// </param>
		public void TransformBillboarded( Transform t ) {
			if( this.clientTransform != null ) {
				Matrix4x4 m = this.clientTransform.localToWorldMatrix * this.matrix;
				// TransformDirection applies only the camera's rotation, so the quad turns with
				// the camera about the mesh origin.
				this.m_MeshVerts[this.mv1] = t.TransformDirection( m.MultiplyPoint3x4( this.v1 ) );
				this.m_MeshVerts[this.mv2] = t.TransformDirection( m.MultiplyPoint3x4( this.v2 ) );
				this.m_MeshVerts[this.mv3] = t.TransformDirection( m.MultiplyPoint3x4( this.v3 ) );
				this.m_MeshVerts[this.mv4] = t.TransformDirection( m.MultiplyPoint3x4( this.v4 ) );
			} else {
				this.m_MeshVerts[this.mv1] = t.TransformDirection( this.matrix.MultiplyPoint3x4( this.v1 ) );
				this.m_MeshVerts[this.mv2] = t.TransformDirection( this.matrix.MultiplyPoint3x4( this.v2 ) );
				this.m_MeshVerts[this.mv3] = t.TransformDirection( this.matrix.MultiplyPoint3x4( this.v3 ) );
				this.m_MeshVerts[this.mv4] = t.TransformDirection( this.matrix.MultiplyPoint3x4( this.v4 ) );
			}
			this.m_Pool.UpdatePositions();
		}
		
		/// <summary>
		/// Sets the color.
		/// </summary>
		/// <param name='c'>
		/// C.
		/// </param>
		public void SetColor( Color c ) {
			this.color = c;
			this.m_Pool.UpdateColors( this );
		}
		
		/// <summary>
		/// Gets the color.
		/// </summary>
		/// <returns>
		/// The color.
		/// </returns>
		public Color GetColor() {
			return this.color;
		}
		
		/// <summary>
		/// Sets the opacity.
		/// </summary>
		/// <param name='opacity'>
		/// Opacity.
		/// </param>
		public void SetOpacity( float opacity ) {
			// Only alpha changes, and the pooled colour of all four corners is rewritten.
			this.color.a = opacity;
			this.m_Pool.UpdateColors( this );
		}
		
		/// <summary>
		/// Gets the opacity.
		/// </summary>
		/// <returns>
		/// The opacity.
		/// </returns>
		public float GetOpacity() {
			return this.color.a;
		}
	}
	
/*######################################################################*/
/* SpriteDrawLayerComparer												*/
/*######################################################################*/
	public class SpriteDrawLayerComparer: IComparer {
		private static Sprite s1;
		private static Sprite s2;
		int IComparer.Compare( object a, object b) {
			s1 = (Sprite)a;
			s2 = (Sprite)b;
			
			// Sorts ascending by drawLayer.
			if( s1.drawLayer > s2.drawLayer) {
				return 1;
			} else if( s1.drawLayer < s2.drawLayer) {
				return -1;
			} else {
				return 0;
			}
		}
	}
	
/*######################################################################*/
/* ENUM																	*/
/*######################################################################*/
	public enum ScreenSync {
		/// <summary>
		/// Read by Awake only when m_SettingEnable is false. HORIZONTAL recomputes the design width
		/// and VERTICAL the design height from the device aspect.
		/// </summary>
		NONE,
		HORIZONTAL,
		VERTICAL,
	}
	
	public enum SpritePlane {
		XY,
		XZ,
		YZ,
	}
	public enum WindingOrder {
		CCW,
		CW,
	}
}
/*######################################################################*/
/* EOF 																	*/
/*######################################################################*/
