using UnityEngine;

/// <summary>
/// 位置情報の取得.
/// Reads the device's location service (Input.location): Start starts it, Update waits until it runs.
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
	public static bool isGPSEnable { get { return Input.location.isEnabledByUser; } }
	public Result result { get { return m_Result; } }
	public Vector2 location { get { return m_Location; } }		// x 緯度, y 経度

	//-------------------------------------------------------------
	public void Start()
	{
		m_Result = Result.None;
		Input.location.Start();
	}

	public void Update()
	{
		if (m_Result != Result.None) return;
		if (Input.location.status == LocationServiceStatus.Running)
		{
			m_Location = new Vector2(Input.location.lastData.latitude, Input.location.lastData.longitude);
			m_Result = Result.Success;
		}
		else if (Input.location.status == LocationServiceStatus.Failed)
		{
			m_Result = Result.Failed;
		}
	}

	public bool IsBusy()
	{
		return m_Result == Result.None;
	}

	public void Release()
	{
		Input.location.Stop();
		m_Result = Result.None;
	}
}
