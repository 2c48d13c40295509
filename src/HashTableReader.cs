using System;
using System.Collections;
using System.Globalization;

/// <summary>
/// Reads values out of a table (or the JSON object text of one). Each Serialise sets the value when
/// its key holds something convertible to the value's type and leaves it alone otherwise.
/// </summary>
public class HashTableReader : HashTableSerialiser
{
	public HashTableReader(string json)
		: base(MiniJSON.JsonDecode(json) as Hashtable)
	{
	}

	public HashTableReader(Hashtable table)
		: base(table)
	{
	}

	public static object StaticCastInt(object value)
	{
		return Convert.ToInt32(value, CultureInfo.InvariantCulture);
	}

	public object GetValue(string key)
	{
		return m_table[key];
	}

	public override bool Push(string key)
	{
		Hashtable table = m_table[key] as Hashtable;
		// A missing table is entered as an empty one, so reads under it leave their values alone.
		Enter(table ?? new Hashtable());
		return table != null;
	}

	public override void Serialise(string key, ref int value)
	{
		double number;
		if (GetNumber(key, out number) && number >= int.MinValue && number <= int.MaxValue)
		{
			value = (int)Math.Round(number);
		}
	}

	public override void Serialise(string key, ref float value)
	{
		double number;
		if (GetNumber(key, out number))
		{
			value = (float)number;
		}
	}

	public override void Serialise(string key, ref double value)
	{
		double number;
		if (GetNumber(key, out number))
		{
			value = number;
		}
	}

	public override void Serialise(string key, ref bool value)
	{
		object item = m_table[key];
		bool parsed;
		double number;
		if (item is bool)
		{
			value = (bool)item;
		}
		else if (item is string && bool.TryParse((string)item, out parsed))
		{
			value = parsed;
		}
		else if (GetNumber(key, out number))
		{
			value = number != 0.0;
		}
	}

	public override void Serialise(string key, ref string value)
	{
		if (m_table.ContainsKey(key))
		{
			object item = m_table[key];
			value = (item == null) ? null : Convert.ToString(item, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// The enum under key, given by name or by number, as its integer; the value given when the key
	/// holds neither.
	/// </summary>
	public int SerialiseEnum(string key, Enum value)
	{
		object item = m_table[key];
		if (item is string)
		{
			try
			{
				return Convert.ToInt32(Enum.Parse(value.GetType(), (string)item), CultureInfo.InvariantCulture);
			}
			catch (ArgumentException)
			{
			}
		}
		else
		{
			double number;
			if (GetNumber(key, out number))
			{
				return (int)number;
			}
		}
		return Convert.ToInt32(value, CultureInfo.InvariantCulture);
	}

	public override object SerialiseArray(string key, object array, Type elementType, ElementFunc readFunc, ElementFunc writeFunc)
	{
		IList list = m_table[key] as IList;
		if (list == null)
		{
			return array;
		}
		Array result = Array.CreateInstance(elementType, list.Count);
		for (int i = 0; i < list.Count; i++)
		{
			object element = (readFunc != null) ? readFunc(list[i]) : list[i];
			if (element != null && !elementType.IsInstanceOfType(element))
			{
				element = Convert.ChangeType(element, elementType, CultureInfo.InvariantCulture);
			}
			result.SetValue(element, i);
		}
		return result;
	}

	private bool GetNumber(string key, out double number)
	{
		object item = m_table[key];
		number = 0.0;
		if (item is string)
		{
			return double.TryParse((string)item, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
		}
		if (item is bool)
		{
			number = (bool)item ? 1.0 : 0.0;
			return true;
		}
		if (item is IConvertible && !(item is DateTime) && !(item is char))
		{
			number = Convert.ToDouble(item, CultureInfo.InvariantCulture);
			return true;
		}
		return false;
	}
}
