/*
 * Fits a background sprite around a group of widgets by retargeting the sprite's NGUI edge
 * anchors. AdjustWindowSize picks, per axis, the listed widget with the largest local size and
 * points both opposite anchors of the sprite at its transform. It then resets the anchors once if
 * any axis changed. The adjustment runs once in Start and then either every frame or on each
 * enable, as m_UpdateAnchors selects.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Ui/NGUIWindowSizeAdjust")]
public class NGUIWindowSizeAdjust : MonoBehaviour
{
    /// <summary>
    /// AdjustWindowSize skips an axis only when the mode names the other one: ADJUST_X fits width
    /// only, ADJUST_Y fits height only, and ADJUST_XY fits both.
    /// </summary>
    public enum Mode
    {
        ADJUST_X = 0,
        ADJUST_Y,
        ADJUST_XY,
    }
    /// <summary>
    /// Chooses whether the adjustment reruns every frame or on each enable; Start runs it once
    /// either way.
    /// </summary>
    public enum AnchorUpdate
    {
        OnEnable = 0,
        OnUpdate,
    }

    public UISprite        m_BgSprite;
    public UIWidget[]   m_AnchorTargetsW;
    public UIWidget[]   m_AnchorTargetsH;

    public Mode m_UpdateMode;
    public AnchorUpdate m_UpdateAnchors = AnchorUpdate.OnUpdate;

    //---------------------------------------------------------------------------------------------
    // Awake /
    //---------------------------------------------------------------------------------------------
    void Awake()
    {
    }

    //---------------------------------------------------------------------------------------------
    // Start /
    //---------------------------------------------------------------------------------------------
    void Start()
    {
        AdjustWindowSize();
    }

    //---------------------------------------------------------------------------------------------
    // Enable /
    //---------------------------------------------------------------------------------------------
    void OnEnable()
    {
        // On the first activation Unity calls OnEnable before Start, so in this mode the
        // adjustment runs twice at that point.
        if( m_UpdateAnchors == AnchorUpdate.OnEnable )
        {
            AdjustWindowSize();
        }
    }

    //---------------------------------------------------------------------------------------------
    // Update /
    //---------------------------------------------------------------------------------------------
    void Update()
    {
        if( m_UpdateAnchors == AnchorUpdate.OnUpdate )
            AdjustWindowSize();
    }
    //---------------------------------------------------------------------------------------------
    // [Public Function] Adjust Sprite Size    //
    //---------------------------------------------------------------------------------------------
    public void AdjustWindowSize()
    {
        // Without a sprite there is nothing to anchor, so the call does nothing.
        if( m_BgSprite == null )
            return;

        bool bAnchorUpdate = false;

        if( m_UpdateMode != Mode.ADJUST_Y )
        if( m_AnchorTargetsW != null && m_AnchorTargetsW.Length > 0 )
        {
            // The search starts from the first entry and replaces it only on a strictly larger
            // width; widths 100, 240, 240 pick the second entry, and null entries are skipped.
            UIWidget maxObj = m_AnchorTargetsW[0];
            for( int i = 0, max = m_AnchorTargetsW.Length; i < max; ++i )
            {
                UIWidget obj = m_AnchorTargetsW[i];
                if( obj != null )
                {
                    if( maxObj.localSize.x < obj.localSize.x )
                        maxObj = obj;
                }
            }
            // Both horizontal anchors now follow the widest widget, so the sprite's left and right
            // edges track it.
            m_BgSprite.leftAnchor.target = maxObj.cachedTransform;
            m_BgSprite.rightAnchor.target = maxObj.cachedTransform;

            bAnchorUpdate = true;
        }

        if( m_UpdateMode != Mode.ADJUST_X )
        if( m_AnchorTargetsH != null && m_AnchorTargetsH.Length > 0 )
        {
            UIWidget maxObj = m_AnchorTargetsH[0];
            for( int i = 0, max = m_AnchorTargetsH.Length; i < max; ++i )
            {
                UIWidget obj = m_AnchorTargetsH[i];
                if( obj != null )
                {
                    // Same selection by localSize.y for height; ties keep the earlier widget.
                    if( maxObj.localSize.y < obj.localSize.y )
                        maxObj = obj;
                }
            }
            m_BgSprite.topAnchor.target = maxObj.cachedTransform;
            m_BgSprite.bottomAnchor.target = maxObj.cachedTransform;

            bAnchorUpdate = true;
        }

        // Anchors are reset once after both axes, and only if one was retargeted; ADJUST_Y with an
        // empty height list leaves the sprite alone.
        if( bAnchorUpdate == true )
            m_BgSprite.ResetAndUpdateAnchors();
    }
}
