// Stand-in for the Unity engine's AnimationCurve and Keyframe: keys evaluated by cubic Hermite interpolation over their tangents, clamped at the ends.
namespace UnityEngine
{
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	public class AnimationCurve
	{
		Keyframe[] m_keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			m_keys = keys != null ? (Keyframe[])keys.Clone() : new Keyframe[0];
			System.Array.Sort(m_keys, (a, b) => a.time.CompareTo(b.time));
		}

		public float Evaluate(float time)
		{
			int count = m_keys.Length;
			if (count == 0)
			{
				return 0f;
			}
			if (time <= m_keys[0].time)
			{
				return m_keys[0].value;
			}
			if (time >= m_keys[count - 1].time)
			{
				return m_keys[count - 1].value;
			}
			int i = 1;
			while (m_keys[i].time < time)
			{
				i++;
			}
			Keyframe k0 = m_keys[i - 1], k1 = m_keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
			{
				return k1.value;
			}
			// An infinite tangent makes a step: hold the left key's value.
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
			{
				return k0.value;
			}
			float s = (time - k0.time) / dt;
			float s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * k0.outTangent
				+ (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
		}
	}
}
