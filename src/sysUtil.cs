/*
 * Maps render queue values to a depth value through a linear range that can be reconfigured, and
 * parses named queue levels from strings.
 */
using System;
using UnityEngine;


public static class sysUtil
{
	// レンダーキューと実際のキュー深度値を取得マクロ
	static int m_RenderQueueMin = -100;
	/// <summary>
	/// Defaults span -100 to 190, mapped onto depth -1 to 1.
	/// </summary>
	static int m_RenderQueueRange = 290;
	static float m_RenderQueueDepthMin = -1f;
	static float m_RenderQueueDepthRange = 2f;

	public enum RenderQueue
	{
		FRONT = 100,
		FRONT_00 = 100,
		FRONT_01 = 110,
		FRONT_02 = 120,
		FRONT_03 = 130,
		FRONT_04 = 140,
		FRONT_05 = 150,
		FRONT_06 = 160,
		FRONT_07 = 170,
		FRONT_08 = 180,
		FRONT_09 = 190,

		MIDDLE = 0,
		MIDDLE_00 = 0,
		MIDDLE_01 = 10,
		MIDDLE_02 = 20,
		MIDDLE_03 = 30,
		MIDDLE_04 = 40,
		MIDDLE_05 = 50,
		MIDDLE_06 = 60,
		MIDDLE_07 = 70,
		MIDDLE_08 = 80,
		MIDDLE_09 = 90,

		BACK = -100,
		BACK_00 = -100,
		BACK_01 = -90,
		BACK_02 = -80,
		BACK_03 = -70,
		BACK_04 = -60,
		BACK_05 = -50,
		BACK_06 = -40,
		BACK_07 = -30,
		BACK_08 = -20,
		BACK_09 = -10,
	}

	/// <summary>
	/// Stores the start and width of each range; front equal to back gives a width of zero, which
	/// CalcDepth then divides by.
	/// </summary>
	public static void SetRenderQueueRange( int back, int front, float min, float max )
	{
		m_RenderQueueMin = back;
		m_RenderQueueRange = front - back;
		m_RenderQueueDepthMin = min;
		m_RenderQueueDepthRange = max - min;
	}

	public static void SetRenderQueueRange( object back, object front, float min, float max )
	{
		SetRenderQueueRange( (int)back, (int)front, min, max );
	}

	public static void SetRenderQueueRange( float min, float max )
	{
		SetRenderQueueRange( -100, 190, min, max );
	}

	public static float CalcDepth( int renderQueue )
	{
		// With defaults, renderQueue 0 gives 100/290 ≈ 0.345 and depth -1 + 2 × 0.345 ≈ -0.31. A
		// value of 190 gives 1 and -100 gives -1. Values outside the range extrapolate rather than
		// clamp.
		float temp = (float)( renderQueue - m_RenderQueueMin ) / (float)m_RenderQueueRange;
		return m_RenderQueueDepthMin + m_RenderQueueDepthRange * temp;
	}

	public static float CalcDepth( object renderQueue )
	{
		return CalcDepth( (int)renderQueue );
	}

	public static RenderQueue GetRenderQueue( string id )
	{
		// Enum.Parse is case-sensitive and throws for unknown names; aliases such as FRONT and
		// FRONT_00 parse to the same value.
		return (RenderQueue)Enum.Parse( typeof( RenderQueue ), id );
	}
}
