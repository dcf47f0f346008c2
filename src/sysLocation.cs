using UnityEngine;

/// <summary>
/// 位置情報の取得.
/// This build runs without a location service, so isGPSEnable is false and a Start ends at once
/// without a location.
/// </summary>
public class sysLocation
{
	public enum Result
	{
		None,
		Success,
		Failed,
	}

	private Result m_Result = Result.None;
	private Vector2 m_Location = Vector2.zero;

	//-------------------------------------------------------------
	public static bool isGPSEnable { get { return false; } }
	public Result result { get { return m_Result; } }
	public Vector2 location { get { return m_Location; } }		// x 緯度, y 経度

	//-------------------------------------------------------------
	public void Start()
	{
		m_Result = isGPSEnable ? Result.Success : Result.Failed;
	}

	public void Update()
	{
	}

	public bool IsBusy()
	{
		return m_Result == Result.None;
	}

	public void Release()
	{
		m_Result = Result.None;
	}
}
