/*
 * Loads every unit definition from the server payload. Read decrypts the payload's "encrypted"
 * string to JSON and turns each entry of its "tanks" list into a TankDefinition. The definitions
 * are kept both in a list sorted by type, then level, and in a lookup by ID. Awake registers the
 * instance that Instance returns, and OnDestroy clears it only while it is still this one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every level of every unit type, from the tank definitions file the server sends.
/// </summary>
public class TankStore : MonoBehaviour
{
	// Sorted by type, then level
	private List<TankDefinition> m_definitions = new List<TankDefinition>();
	private Dictionary<string, TankDefinition> m_byID = new Dictionary<string, TankDefinition>();

	private static TankStore g_instance = null;
	public static TankStore Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
	}

	private void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	public int Read(Hashtable data)
	{
		string encrypted = data["encrypted"] as string;
		string json = Encryption.Instance().Decrypt(encrypted);
		HashTableReader reader = new HashTableReader(json);

		m_definitions.Clear();
		m_byID.Clear();
		foreach (object tank in (ArrayList)reader.GetValue("tanks"))
		{
			TankDefinition definition = new TankDefinition();
			definition.Serialise(new HashTableReader((Hashtable)tank));
			m_definitions.Add(definition);
			// A repeated ID keeps the later entry in the lookup, while both entries stay in the
			// list.
			m_byID[definition.ID] = definition;
		}
		m_definitions.Sort((a, b) => a.m_type != b.m_type ? a.m_type.CompareTo(b.m_type) : a.m_level.CompareTo(b.m_level));

		return (int)FNV1a_32.GetHash(encrypted);
	}

	public List<TankDefinition> GetAllDefinitions()
	{
		return m_definitions;
	}

	public TankDefinition FindTank(string id)
	{
		TankDefinition definition = null;
		// A null ID returns null without logging; an unknown ID logs an error and returns null.
		if (id != null && !m_byID.TryGetValue(id, out definition))
		{
			Debug.LogError("Unknown tank definition " + id);
		}
		return definition;
	}

	public TankDefinition GetTankAtLevel(TankDefinition.TankType type, int level)
	{
		return m_definitions.Find(a => a.m_type == type && a.m_level == level);
	}

	public int GetMaxLevel(TankDefinition.TankType type)
	{
		// Stays -1 when no definition has the type; levels 0, 1 and 2 give 2.
		int result = -1;
		foreach (TankDefinition definition in m_definitions)
		{
			if (definition.m_type == type)
			{
				result = Mathf.Max(result, definition.m_level);
			}
		}
		return result;
	}
}
