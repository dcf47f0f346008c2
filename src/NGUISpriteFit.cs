/*
 * Resizes and recenters a background sprite, and optionally a 2D box collider, to match the bounds
 * of a target widget's hierarchy on the X axis, the Y axis or both. Resizing runs once in Start.
 * It runs again either in each OnEnable or in every Update, depending on m_UpdateAnchors.
 */
using UnityEngine;

/// <summary>
///   スプライトフィット 
/// </summary>
[AddComponentMenu("Scripts/Ui/NGUISpriteFit")]
public class NGUISpriteFit : MonoBehaviour
{
  // アンカー位置
  public enum AnchorUpdate
  {
    OnEnable, // OnEnableで位置情報を取得
    OnUpdate, // Update中に常に位置情報を取得
  }
  // 追随方法
  public enum Mode
  {
    ADJUST_X,
    ADJUST_Y,
    ADJUST_XY,
  }

  public UISprite m_BgSprite;
  public BoxCollider2D m_Collder;
  public UIWidget m_TargetWidget;

  // 標準更新モード
  public Mode m_UpdateMode = Mode.ADJUST_X;
  // 自動更新モード
  public AnchorUpdate m_UpdateAnchors = AnchorUpdate.OnUpdate;

  /// <summary>
  /// Awake処理.
  /// </summary>
  void Awake()
  {
  }

  /// <summary>
  /// 初期化処理.
  /// </summary>
  void Start()
  {
    AdjustSpriteSize();
  }

  /// <summary>
  /// 有効時に呼ばれる.
  /// </summary>
  void OnEnable()
  {
    if (m_UpdateAnchors == AnchorUpdate.OnEnable)
    {
      AdjustSpriteSize();
    }
  }

  /// <summary>
  /// 更新.
  /// </summary>
  void Update()
  {
    if (m_UpdateAnchors == AnchorUpdate.OnUpdate)
    {
      AdjustSpriteSize();
    }
  }

  public void AdjustSpriteSize()
  {
    if (m_BgSprite == null)
    {
      return;
    }

    if (m_TargetWidget == null)
    {
      return;
    }

    // Bounds of the widgets under the target, measured relative to the target's own transform.
    Bounds b = NGUIMath.CalculateRelativeWidgetBounds(m_TargetWidget.transform);

    // サイズ更新
    if (m_UpdateMode != Mode.ADJUST_Y)
    {
      // Both ADJUST_X and ADJUST_XY run this block. Sizes are truncated to int, so a bounds width
      // of 120.7 gives 120.
      Vector3 pos = m_BgSprite.transform.localPosition;
      pos.x = b.center.x;
      m_BgSprite.transform.localPosition = pos;
      m_BgSprite.width = (int)b.size.x;

      if (m_Collder != null)
      {
        // The collider offset takes the sprite's local position, and the Vector2 conversion drops
        // z.
        m_Collder.offset = pos;
        Vector2 size = m_Collder.size;
        size.x = (int)b.size.x;
        m_Collder.size = size;
      }
    }
    if (m_UpdateMode != Mode.ADJUST_X)
    {
      Vector3 pos = m_BgSprite.transform.localPosition;
      pos.y = b.center.y;
      m_BgSprite.transform.localPosition = pos;
      m_BgSprite.height = (int)b.size.y;

      if (m_Collder != null)
      {
        // In ADJUST_XY this position already holds the new x from the block above, so the offset
        // ends up at the full center.
        m_Collder.offset = pos;
        Vector2 size = m_Collder.size;
        size.y = (int)b.size.y;
        m_Collder.size = size;
      }
    }
  }
}
