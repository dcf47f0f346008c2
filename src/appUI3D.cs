/*
 * Base for pooled NGUI widgets that sit either at a 2D local position or at a point in 3D space
 * projected into the UI. Awake caches the transform and its starting parent, builds an open/close
 * controller from this object's tweens and takes a widget on this object or a child for colouring.
 * Close routes the controller's finish back into OnClosed, which sets the optional release flag
 * that the container polls to return this object to its pool.
 */
using UnityEngine;

/// <summary>
/// UIの基底クラス
/// </summary>
[AddComponentMenu("Scripts/Ui/appUI3D")]
public class appUI3D : sysMonoBehaviour
{
	Transform m_Trans;
	protected Transform trans {
		get { return m_Trans; }
	}

	appAutoReleaseUI	m_AutoRelease;
	UIWidget			m_ChangeColorWidget;
	protected UIWidget ChangeColorWidget {
		get { return m_ChangeColorWidget;  }
		set {
			// Carries the previous widget's colour over to the new one; on the first assignment in
			// Awake the field is still null, so the new widget keeps its own colour.
			if( m_ChangeColorWidget != null ) {
				value.color = m_ChangeColorWidget.color;
			}
			m_ChangeColorWidget = value; }
	}

	appUiOpenCloseController m_OpenCloseCtrl;
	public appUiOpenCloseController OpenCloseCtrl { get { return m_OpenCloseCtrl; } }

	Transform	m_DefaultParent;

	Vector3	m_Pos3D = Vector3.zero;			//3D空間ベースの座標
	Vector3	m_Pos2D = Vector3.zero;			//2Dベースの座標
	Vector3	m_Offset3D = Vector3.zero;
	Vector3	m_Offset2D = Vector3.zero;

	/// <summary>
	/// Stays false while no release flag exists, so an object that never called SetAutoRelease or
	/// ImmediateRelease is never returned to the pool.
	/// </summary>
	public bool isRelease
	{
		get{
			if( m_AutoRelease != null ) {
				return m_AutoRelease.IsReleaseOk;
			}
			return false;
		}
	}

	protected virtual void Awake()
	{
		m_Trans = transform;
		m_DefaultParent = trans.parent;

		m_OpenCloseCtrl = new appUiOpenCloseController();
		m_OpenCloseCtrl.Initialize(gameObject);

		ChangeColorWidget = GetComponentInChildren<UIWidget>();

		OnClosed();
	}

	public override void Initialize()
	{
		base.Initialize();

		// Pooled objects are initialized again on each reuse, so clearing the flag here keeps
		// isRelease false until a caller opts in again.
		m_AutoRelease = null;
	}

	public override void Release()
	{
		base.Release();
	}

	public virtual void Open()
	{
		m_OpenCloseCtrl.Open();
	}

	public virtual void Close()
	{
		// The callback is set before Close runs, so OnClosed also runs when there is no close
		// tween and the close ends at once.
		m_OpenCloseCtrl.ClosedEvent = OnClosed;
		m_OpenCloseCtrl.Close();
	}

	/// <summary>
	/// クローズされました.
	/// </summary>
	protected virtual void OnClosed()
	{
		if( m_AutoRelease != null ) {
			m_AutoRelease.SetReleaseFlag();
		}
	}

	/// <summary>
	/// 大元の親をセットする.
	/// </summary>
	public void Attach2D()
	{
		NGUIUtil.ChangeParentNGUI(trans, m_DefaultParent);
	}

	public void SetPos2D(Vector3 pos)
	{
		m_Pos2D = pos;
		m_Trans.localPosition = pos + m_Offset2D;
	}
	public Vector3 GetPos2D() { return m_Pos2D; }

	/// <summary>
	/// 画面位置で座標をセットする.画面左下が(0,0)
	/// </summary>
	public void SetScrPos(Vector2 scrPos)
	{
		NGUIUtil.SetScrPosToNGUI(m_Trans, scrPos);
		SetPos2D(m_Trans.localPosition);
	}

	public void SetPos3D(Vector3 pos)
	{
		m_Pos3D = pos;

		NGUIUtil.Set3DPosToNGUI(m_Trans, pos + m_Offset3D);

		// m_Pos2D ends up holding the projected position with the 3D offset already applied, and
		// SetPos2D then adds the 2D offset on top.
		SetPos2D(m_Trans.localPosition);
	}

	public Vector3 GetPos3D() { return m_Pos3D; }

	public void SetOffset2D(Vector3 offset)
	{
		m_Offset2D = offset;
		// Reapplies against the stored base position, so the new offset replaces the old one
		// instead of adding to it.
		SetPos2D(m_Pos2D);
	}

	public Vector3 GetOffset2D() {
		return m_Offset2D;
	}

	public void SetOffset3D(Vector3 offset)
	{
		m_Offset3D = offset;
		SetPos3D(m_Pos3D);
	}

	public Vector3 GetOffset3D() {
		return m_Offset3D;
	}

	public void SetScale(float scale)
	{
		SetScale(new Vector3(scale, scale, m_Trans.localScale.z));
	}

	public void SetScale(float x, float y)
	{
		SetScale(new Vector3(x, y, m_Trans.localScale.z));
	}

	public void SetScale(Vector3 scale)
	{
		m_Trans.localScale = scale;
	}

	/// <summary>
	/// 色を指定する.
	/// </summary>
	public virtual void SetColor(Color color)
	{
		if( m_ChangeColorWidget != null ) {
			m_ChangeColorWidget.color = color;
		}
	}

	/// <summary>
	/// 自動解放を生成します.
	/// </summary>
	public void SetAutoRelease()
	{
		if( m_AutoRelease == null ) {
			m_AutoRelease = new appAutoReleaseUI();
		}
	}

	/// <summary>
	/// 即解放する.
	/// </summary>
	public void ImmediateRelease()
	{
		if( m_AutoRelease == null ) SetAutoRelease();
		m_AutoRelease.SetReleaseFlag();
	}

}
