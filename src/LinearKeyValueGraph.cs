using System;
using UnityEngine;

/// <summary>
/// A curve through (key, value) points, keys ascending, read between points by straight lines and
/// held flat beyond the first and last key.
/// </summary>
[Serializable]
public class LinearKeyValueGraph
{
	private float[] m_keys = new float[0];
	private float[] m_values = new float[0];

	public float GetValue(float key)
	{
		int count = Mathf.Min(m_keys.Length, m_values.Length);
		if (count == 0)
		{
			return 0f;
		}
		int i = Array.FindIndex(m_keys, 0, count, a => a >= key);
		if (i < 0)
		{
			return m_values[count - 1];
		}
		if (i == 0)
		{
			return m_values[0];
		}
		return Mathf.Lerp(m_values[i - 1], m_values[i], Mathf.InverseLerp(m_keys[i - 1], m_keys[i], key));
	}

	public void Serialise(string id, HashTableSerialiser serialiser)
	{
		serialiser.Push(id);
		m_keys = serialiser.SerialiseArray("keys", m_keys, typeof(float), null, null) as float[];
		m_values = serialiser.SerialiseArray("values", m_values, typeof(float), null, null) as float[];
		serialiser.Pop();
	}
}
