// The engine stand-in: AnimationCurve and Keyframe (Hermite evaluation from the in and out tangents) and small enums.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
		public int tangentMode { get; set; }
	}

	public class AnimationCurve
	{
		readonly List<Keyframe> m_Keys = new List<Keyframe>();

		public Keyframe[] keys { get { return m_Keys.ToArray(); } }
		public int length { get { return m_Keys.Count; } }
		public Keyframe this[int index] { get { return m_Keys[index]; } }

		// Keys stay sorted by time; a key at a time already taken is not added (-1).
		public int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < m_Keys.Count && m_Keys[i].time < key.time) i++;
			if (i < m_Keys.Count && m_Keys[i].time == key.time) return -1;
			m_Keys.Insert(i, key);
			return i;
		}

		public int MoveKey(int index, Keyframe key)
		{
			// As in Unity, when another key holds the new time the key keeps its old time.
			Keyframe old = m_Keys[index];
			m_Keys.RemoveAt(index);
			int i = AddKey(key);
			if (i >= 0) return i;
			key.time = old.time;
			m_Keys.Insert(index, key);
			return index;
		}

		// Both tangents become the weighted mean of the slopes to the neighbouring keys (weight 0: the plain mean).
		public void SmoothTangents(int index, float weight)
		{
			if (index < 0 || index >= m_Keys.Count || m_Keys.Count < 2) return;
			Keyframe k = m_Keys[index];
			float t;
			if (index == 0) t = Slope(0, 1);
			else if (index == m_Keys.Count - 1) t = Slope(index - 1, index);
			else t = Slope(index - 1, index) * (1f + weight) * 0.5f + Slope(index, index + 1) * (1f - weight) * 0.5f;
			k.inTangent = t;
			k.outTangent = t;
			m_Keys[index] = k;
		}

		float Slope(int a, int b)
		{
			float dt = m_Keys[b].time - m_Keys[a].time;
			return dt == 0f ? 0f : (m_Keys[b].value - m_Keys[a].value) / dt;
		}

		// Clamped at both ends; between two keys a cubic Hermite with the out tangent of the first and the in tangent of the second.
		public float Evaluate(float time)
		{
			int n = m_Keys.Count;
			if (n == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
			int i = 1;
			while (m_Keys[i].time < time) i++;
			Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
			float dt = k1.time - k0.time;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent) || dt <= 0f) return k0.value;
			float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * k0.outTangent * dt
				+ (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * k1.inTangent * dt;
		}
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }
	public enum FogMode { Linear = 1 }
	public enum TextAnchor { UpperLeft = 0, MiddleCenter = 4 }
	public enum TextureFormat { ASTC_RGB_6x6 = 50 }
	public enum ScreenOrientation { LandscapeLeft = 3, LandscapeRight = 4 }
	public enum ParticleSystemSimulationSpace { Local, World }
}
