/*
 * A camera component that caches its Camera and starting position in Awake and advances its shaker
 * once per frame in Update.
 */
using UnityEngine;

[AddComponentMenu("Scripts/System/Sprite/sysSpriteCamera")]
public class sysSpriteCamera : sysMonoBehaviour
{
	protected Camera m_Camera;
	public Camera camera { get { return m_Camera; } }

	protected sysShaker m_Shaker = new sysShaker();
	public sysShaker shaker { get { return m_Shaker; } }

	protected Vector3 m_Pos = Vector3.zero;

	protected virtual void Awake()
	{
		m_Camera = GetComponent<Camera>();
		m_Pos = transform.position;
	}

	public virtual void Update()
	{
		m_Shaker.Update();
	}
}
