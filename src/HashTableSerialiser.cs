using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base of HashTableReader and HashTableWriter, so that one Serialise routine can both read a
/// class's fields from a table and write them into one. Push and Pop move into and out of the
/// table nested under a key.
/// </summary>
public abstract class HashTableSerialiser
{
	public delegate void SerialiseFunc(HashTableSerialiser serialiser);

	// Turns one array element from its table form into the object (reading) or back (writing).
	public delegate object ElementFunc(object element);

	protected Hashtable m_table;
	private Stack<Hashtable> m_stack = new Stack<Hashtable>();

	protected HashTableSerialiser(Hashtable table)
	{
		m_table = table ?? new Hashtable();
	}

	public Hashtable GetHashtable()
	{
		return m_table;
	}

	/// <summary>
	/// Moves into the table under key and answers whether there is one (a writer makes it). Pop
	/// must follow either way.
	/// </summary>
	public abstract bool Push(string key);

	public void Pop()
	{
		if (m_stack.Count > 0)
		{
			m_table = m_stack.Pop();
		}
	}

	protected void Enter(Hashtable table)
	{
		m_stack.Push(m_table);
		m_table = table;
	}

	public void Serialise(string key, SerialiseFunc func)
	{
		if (Push(key))
		{
			func(this);
		}
		Pop();
	}

	public abstract void Serialise(string key, ref int value);

	public abstract void Serialise(string key, ref float value);

	public abstract void Serialise(string key, ref double value);

	public abstract void Serialise(string key, ref bool value);

	public abstract void Serialise(string key, ref string value);

	/// <summary>
	/// Reads or writes an array under key as a list, each element through its function (a null
	/// function takes the element as it is). Answers the array read, or the one given.
	/// </summary>
	public abstract object SerialiseArray(string key, object array, Type elementType, ElementFunc readFunc, ElementFunc writeFunc);
}
