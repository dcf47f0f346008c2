/*
 * Manages a list of separately positioned sprites. Each sprite is wrapped in an AnimObject that
 * holds its own position, rotation, scale, colour and opacity, plus dirty flags. Create builds an
 * AnimObject whose sprite has size m_WH and adds it to m_AnimObjects. Update advances each visible
 * sprite's animation, and LateUpdate's CalcPos combines each rooted object's transform with the
 * root's m_ScreenPos, m_ScreenRot and m_ScreenScl, then passes the result to AnimObject.Update,
 * which pushes changed values into the sprite. The base single-sprite array is never built because
 * Make is overridden empty.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// キーアニメーション用コントローラ
/// </summary>
[AddComponentMenu("Scripts/System/Sprite/sysSpriteControllerKeyAnm")]
public class sysSpriteControllerKeyAnm : sysSpriteControllerAnm
{
    /* ***** ***** ***** ***** ***** ***** ***** */
    /* AnimObject													 */
    /* ***** ***** ***** ***** ***** ***** ***** */
    public class AnimObject
    {
        /// <summary>
        /// Not unique: Create does not check it, and Remove(string) removes every object that
        /// shares it.
        /// </summary>
        private string          m_Id;       // ID
        private sysSpriteControllerKeyAnm m_Controller;     // 又持ちコントローラ


        private Color m_Color;
        private Vector3 m_Pos;
        private float m_Rot;
        private Vector2 m_Scl;

        private float m_Opacity;

        private sysSpriteController.Sprite m_Sprite = null;     // スプライト

        /// <summary>
        /// Rooted objects add the controller's position and rotation, multiply by its scale and
        /// take its opacity in CalcPos, and their matrix is rewritten on every Update.
        /// </summary>
        private bool rootChildren;   // ルートコントローラに従うかどうか(座標、角度、拡縮等)
        /// <summary>
        /// Dirty flags are set by the setters and the constructor, and cleared once
        /// AnimObject.Update has pushed the value into the sprite.
        /// </summary>
        private bool updateMtx;
        private bool updateColor;       // カラー更新
        private bool updateOpacity;     // 不透明度更新


        /* ***** ***** ***** ***** ***** */
        /* アクセサ								 */
        /* ***** ***** ***** ***** ***** */
        // コントローラ
        public sysSpriteControllerKeyAnm Controller
        {
            get { return m_Controller; }
        }
        // Id
        public string Id
        {
            get { return m_Id; }
        }
        // スプライト
        public sysSpriteController.Sprite Owner
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }
		// アニメーション
		public sysSpriteController.SpriteAnim Animation
		{
			// Like isHidden, SetLayer and GetLayer, this reads through m_Sprite and throws once
			// Remove has set it to null.
			get { return m_Sprite.Animation; }
		}

        public bool isRootChildren
        {
            get { return rootChildren; }
        }
        // 非表示かどうか
        public bool isHidden
        {
            get { return m_Sprite.hidden; }
        }
        public bool isUpdateMtx
        {
            get { return updateMtx; }
        }
        public bool isUpdateColor
        {
            get { return updateColor; }
        }
        public bool isUpdateOpacity
        {
            get { return updateOpacity; }
        }

        /* ***** ***** ***** ***** ***** */
        /* public												 */
        /* ***** ***** ***** ***** ***** */
        // 消去
        public void Remove()
        {
            // Returns the sprite to the controller but leaves this object in the controller's
            // m_AnimObjects; CalcPos and UpdateAnim then skip it because Owner is null. The
            // controller's Remove drops both.
            if (m_Controller != null) {
                m_Controller.RemoveSprite(m_Sprite);
                m_Sprite = null;
            }
        }

        // ディスプレイオン
        public void DispOn()
        {
            if (m_Controller != null) {
                m_Controller.ShowSprite(m_Sprite);
            }
        }
        // ディスプレイオフ
        public void DispOff()
        {
            if (m_Controller != null)
            {
                m_Controller.HideSprite(m_Sprite);
            }
        }

        // ルートへの従属
        public void RootChildrenOn()
        {
            rootChildren = true;
        }
        // ルートへの従属を解除
        public void RootChildrenOff()
        {
            rootChildren = false;
        }

        // サイズをセットする
        public void SetSize(float w, float h)
        {
            if (m_Controller != null) {
                m_Controller.RemakeSize(m_Sprite, w, h);
            }
        }
        public void SetSize(float w, float h, float ox, float oy)
        {
            if (m_Controller != null) {
                m_Controller.RemakeSize(m_Sprite, w, h, ox, oy);
            }
        }

        // UVをセットする
        public void SetUv(int t, int b, int u, int v)
        {
            if (m_Controller != null) {
                m_Controller.RemakeUv(m_Sprite, t, b, u, v);
            }
        }

        // 座標をセットする
        public void SetPos(float x, float y)
        {
            // Marks the matrix dirty, so the next Update rewrites it even for an object that is
            // not rooted.
            updateMtx = true;
            m_Pos.x = x;
            m_Pos.y = y;
        }
        // 座標をセットする
        public void SetPos(Vector2 pos)
        {
            updateMtx = true;
            // Assigning a Vector2 sets z to 0, and GetPos returns only x and y.
            m_Pos = pos;
        }
        // 座標を取得する
        public Vector2 GetPos()
        {
            return m_Pos;
        }

        // オフセットをセットする
        public void SetOffset(Vector2 offset)
        {
        }

        // 角度をセットする
        public void SetRot(float rot)
        {
            updateMtx = true;
            m_Rot = rot;
        }
        // 角度を取得する
        public float GetRot()
        {
            return m_Rot;
        }

        // 拡縮をセットする
        public void SetScl(float x, float y)
        {
            updateMtx = true;
            m_Scl.x = x;
            m_Scl.y = y;
        }
        // 拡縮をセットする
        public void SetScl(float s)
        {
            updateMtx = true;
            m_Scl.x = s;
            m_Scl.y = s;
        }
        // 拡縮をセットする
        public void SetScl(Vector3 scl)
        {
            updateMtx = true;
            // The z component is dropped, so GetScl returns (x, y, 0).
            m_Scl = (Vector2)scl;
        }
        // 拡縮を取得する
        public Vector3 GetScl()
        {
            return m_Scl;
        }

        // カラーセットする
        public void SetColor(Color col)
        {
            updateColor = true;
            m_Color = col;
        }
        // カラー取得する
        public Color GetColor()
        {
            return m_Color;
        }

        // 不透明度をセットする
        public void SetOpacity(float opacity)
        {
            // With opacityAnim on, opacity is reapplied every frame anyway; with it off, this flag
            // decides whether it is applied.
            updateOpacity = true;
            m_Opacity = opacity;
        }
        // 不透明度を取得する
        public float GetOpacity()
        {
            return m_Opacity;
        }

        // レイヤーをセットする
        public void SetLayer(int layer)
        {
            // The layer goes straight to the sprite, with no dirty flag.
            m_Sprite.drawLayer = layer;
        }
        // レイヤーを取得する
        public int GetLayer()
        {
            return m_Sprite.drawLayer;
        }


        /* ***** ***** ***** ***** ***** */
        /* メンバ関数							 */
        /* ***** ***** ***** ***** ***** */
        // コンストラクタ
        public AnimObject(sysSpriteControllerKeyAnm controller, string id, Vector2 pos, float rot, Vector3 scl)
        {
            // Every dirty flag starts true, so the first Update pushes colour, opacity and matrix
            // even if no setter was called.
            m_Controller = controller;
            m_Id = id;
            m_Color = Color.white;
            m_Pos = pos;
            m_Rot = rot;
            m_Scl = scl;
            m_Opacity = 1.0f;
            m_Sprite = null;
            rootChildren = true;
            updateMtx = true;
            updateColor = true;
            updateOpacity = true;
        }

        // 更新
        public void Update(Vector3 p, Quaternion q, Vector3 s, float opacity)
        {
            if (updateColor)
            {
                m_Sprite.SetColor(m_Color);
                updateColor = false;
            }
            // The root opacity is multiplied in on every call, e.g. own 0.5 with root 0.8 gives
            // 0.4; m_Opacity itself is never changed, so the product does not build up over
            // frames.
            m_Sprite.SetOpacity(m_Opacity * opacity);
            updateOpacity = false;
            // The matrix is applied when this object changed, and every call for a rooted child so
            // it follows the root.
            if (updateMtx || rootChildren)
            {
                m_Sprite.SetMatrix(p, q, s);
                m_Sprite.Update();
                // The flag is cleared only after the matrix has been applied.
                updateMtx = false;
            }
        }
        public void Update(Vector3 p, Quaternion q, Vector3 s)
        {
            if (updateColor)
            {
                m_Sprite.SetColor(m_Color);
                updateColor = false;
            }
            // Only the object's own opacity is used here, and only when it has changed; the root
            // opacity plays no part.
            if (updateOpacity)
            {
                m_Sprite.SetOpacity(m_Opacity);
                updateOpacity = false;
            }
            if (updateMtx || rootChildren)
            {
                m_Sprite.SetMatrix(p, q, s);
                m_Sprite.Update();
                updateMtx = false;
            }
        }
    };


    /* メンバ変数 */
    [SerializeField]
    protected Vector2 m_WH;
    /// <summary>
    /// m_UV is passed with each object's own u and v to AddSpriteFix, and m_WH above sets each new
    /// sprite's size; both are read only when a sprite is made, so changing them affects only
    /// sprites created later.
    /// </summary>
    [SerializeField]
    protected VectorI m_UV;

    /// <summary>
    /// Created at declaration, so CalcPos and UpdateAnim need no null check; null entries are
    /// skipped.
    /// </summary>
    protected List<AnimObject> m_AnimObjects = new List<AnimObject>();
    

    /* アクセサ */
    public Vector2 wh
    {
        get { return m_WH; }
    }
    public VectorI uv
    {
        get { return m_UV; }
    }
    public float width
    {
        // Example: m_WH (64, 32) with screen scale (2, 0.5) gives width 128 and height 16.
        get { return m_WH.x * m_ScreenScl.x; }
    }
    public float height
    {
        get { return m_WH.y * m_ScreenScl.y; }
    }
    


    /* メンバ関数 */
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }

    // 作成
    public override void Make()
    {
    }

    // 原点を中心に作る
    protected virtual AnimObject Make(string id, Vector3 pos, float rot, Vector2 scl, int uvX, int uvY)
    {
        // Builds the object but does not register it; Create adds it to m_AnimObjects. The z
        // component of pos is dropped when it is passed to the constructor's Vector2 parameter.
        AnimObject anmObj = new AnimObject(this, id, pos, rot, scl);
        anmObj.Owner = AddSpriteFix(null, m_WH.x, m_WH.y, uvX, uvY, m_UV.x, m_UV.y, false);
        return anmObj;
    }

    // クリア
    public override void Clear()
    {
        // base.Clear returns at once, because m_Objects stays null in this class.
        base.Clear();

        for (int i = 0; i < m_AnimObjects.Count; i++)
        {
            AnimObject mo = m_AnimObjects[i];
            if (mo == null) { continue; }
            if (mo.Owner != null) { RemoveSprite(mo.Owner); }
            // RemoveAt followed by i-- keeps the index on the element that slid into this slot;
            // null entries are skipped by the loop and dropped by the Clear that follows.
            m_AnimObjects.RemoveAt(i);
            i--;
        }
        m_AnimObjects.Clear();
    }

    // 更新
    public override void UpdateImpl()
    {
        // Runs from the base Update, so animations stop while paused.
        UpdateAnim();
    }

    // レイトアップデート
    public override void LateUpdateImpl()
    {
        CalcPos();
    }

    // アニメーション更新
    public void UpdateAnim()
    {
        for (int i = 0; i < m_AnimObjects.Count; i++)
        {
            AnimObject mo = m_AnimObjects[i];
            // Hidden sprites do not advance, so they resume from the same frame when shown.
            if (mo != null && mo.Owner != null && !mo.Owner.hidden)
            {
                mo.Owner.UpdateAnim();
            }
        }
    }
    
    // 位置を算出する
    public override void CalcPos()
    {
        // スクリーン座標を求める
        if (m_TransformMode == TransformMode.CAMERA)
        {
            m_ScreenPos = GetScreenPosFromCameraScreen(m_CameraScreenPos.x, m_CameraScreenPos.y);
        }

        // 更新する
        for (int i = 0; i < m_AnimObjects.Count; i++)
        {
            AnimObject mo = m_AnimObjects[i];
            if (mo != null && mo.Owner != null && !mo.Owner.hidden)
            {
                Vector2 pos = mo.GetPos();
                Vector3 rot = new Vector3(0.0f, 0.0f, mo.GetRot());
                Vector3 scl = mo.GetScl();
                float opacity = 1.0f;
                // Composition is a plain sum and product, so the object's offset is not rotated or
                // scaled by the root. Example: offset (10, 0) with the root at (100, 50), rotated
                // 90 and scaled 2, gives position (110, 50), rotation 90 plus the object's own,
                // and double scale.
                if (mo.isRootChildren)
                {
                    pos.x += m_ScreenPos.x;
                    pos.y += m_ScreenPos.y;
                    rot.z += m_ScreenRot;
                    scl.x *= m_ScreenScl.x;
                    scl.y *= m_ScreenScl.y;

                    // Objects that are not rooted use opacity 1, so under opacityAnim they show
                    // only their own opacity.
                    opacity = m_Opacity;
                }

                // opacityAnim chooses the Update overload: the four-argument form reapplies own
                // times root opacity every frame, and the three-argument form applies only the
                // object's own opacity when it changed.
                if (m_OpacityAnim)
                {
                    mo.Update(GetScreenPosFix(pos.x, pos.y, m_Depth),
                              Quaternion.Euler(rot),
                              scl,
                              opacity);
                }
                else
                {
                    mo.Update(GetScreenPosFix(pos.x, pos.y, m_Depth),
                              Quaternion.Euler(rot),
                              scl);
                }
            }
        }
    }

    // 作成
    public AnimObject Create(string id, Vector3 pos, float rot, Vector2 scl)
    {
        // Make here always returns an object; the null check matters only for overrides that
        // return null.
        AnimObject res = Make(id, pos, rot, scl, 0, 0);
        if (res != null) {
            m_AnimObjects.Add(res);
        }
        return res;
    }
    public AnimObject Create(string id, Vector3 pos, float rot, Vector2 scl, int u, int v)
    {
        AnimObject res = Make(id, pos, rot, scl, u, v);
        if (res != null)
        {
            m_AnimObjects.Add(res);
        }
        return res;
    }

    // 削除
    public void Remove(AnimObject obj)
    {
        // obj must not be null; List.Remove drops only the first matching entry.
        if (obj.Owner != null) {
            RemoveSprite(obj.Owner);
        }
        m_AnimObjects.Remove(obj);
    }
    public void Remove(string id)
    {
        for (int i = 0; i < m_AnimObjects.Count; i++)
        {
            AnimObject mo = m_AnimObjects[i];
            // Removes every entry with this id, since ids may repeat.
            if (mo != null && mo.Id == id)
            {
                if (mo.Owner != null)
                {
                    RemoveSprite(mo.Owner);
                }
                m_AnimObjects.RemoveAt(i);
                i--;
            }
        }
    }



    // サイズをセットする
    public void SetWH(float w, float h)
    {
        // Existing sprites keep their size; AnimObject.SetSize resizes those.
        m_WH.x = w;
        m_WH.y = h;
    }
    // サイズを取得する
    public Vector2 GetWH()
    {
        return m_WH;
    }

    public void SetUV(int u, int v)
    {
        m_UV.x = u;
        m_UV.y = v;
    }
    public VectorI GetUV()
    {
        return m_UV;
    }

    /// <summary>
    /// VectorI is a class, so uv and GetUV return the same instance, and writing its fields changes
    /// the value later Create calls use.
    /// </summary>
    [System.Serializable]
    public class VectorI
    {
        public int x;
        public int y;
    }
}
