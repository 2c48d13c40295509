/*
 * The writing side of HashTableSerialiser: each Serialise stores the value under its key,
 * replacing what was there, so one shared Serialise routine fills a table.
 */
using System;
using System.Collections;

/// <summary>
/// Writes values into a table under their keys, nested tables through Push, arrays as lists.
/// </summary>
public class HashTableWriter : HashTableSerialiser
{
	public HashTableWriter()
		: base(new Hashtable())
	{
	}

	public HashTableWriter(Hashtable table)
		: base(table)
	{
	}

	public static object Passthrough(object value)
	{
		return value;
	}

	public override bool Push(string key)
	{
		// An existing table under key is reused, keeping fields already in it; answering true
		// always lets Serialise(key, func) run func.
		Hashtable table = m_table[key] as Hashtable;
		if (table == null)
		{
			table = new Hashtable();
			m_table[key] = table;
		}
		Enter(table);
		return true;
	}

	public override void Serialise(string key, ref int value)
	{
		m_table[key] = value;
	}

	public override void Serialise(string key, ref float value)
	{
		m_table[key] = value;
	}

	public override void Serialise(string key, ref double value)
	{
		m_table[key] = value;
	}

	public override void Serialise(string key, ref bool value)
	{
		m_table[key] = value;
	}

	public override void Serialise(string key, ref string value)
	{
		m_table[key] = value;
	}

	public override object SerialiseArray(string key, object array, Type elementType, ElementFunc readFunc, ElementFunc writeFunc)
	{
		// Anything not enumerable, null included, writes nothing; the array is returned as given,
		// matching how readers assign the result.
		IEnumerable elements = array as IEnumerable;
		if (elements != null)
		{
			ArrayList list = new ArrayList();
			foreach (object element in elements)
			{
				list.Add((writeFunc != null) ? writeFunc(element) : element);
			}
			m_table[key] = list;
		}
		return array;
	}
}
