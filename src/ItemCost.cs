/*
 * Holds a metal, oil and gems cost and converts it to and from a Hashtable. Write and Read both go
 * through the same static Serialise with the same three keys.
 */
using System;
using System.Collections;

[Serializable]
public class ItemCost
{
    public int m_metal;
    public int m_oil;
    public int m_gems;

    public ItemCost()
    {
    }

    /// <summary>
    /// Nests the three fields under id by pushing it before serialising and popping it after.
    /// </summary>
    public void Serialise(string id, HashTableSerialiser serialiser)
    {
        serialiser.Push(id);
        Serialise(this, serialiser);
        serialiser.Pop();
    }

    public static object Write(object cost)
    {
        HashTableWriter writer = new HashTableWriter();
        ItemCost.Serialise(cost as ItemCost, writer);
        return writer.GetHashtable();
    }

    public static ItemCost Read(object costObj)
    {
        ItemCost cost = new ItemCost();
        HashTableReader reader = new HashTableReader(costObj as Hashtable);
        Serialise(cost, reader);
        return cost;
    }

    /// <summary>
    /// The same method writes or reads depending on the serialiser passed; ref fields let a reader
    /// fill the cost in place.
    /// </summary>
    public static void Serialise(ItemCost cost, HashTableSerialiser serialiser)
    {
        serialiser.Serialise("metal", ref cost.m_metal);
        serialiser.Serialise("oil", ref cost.m_oil);
        serialiser.Serialise("gems", ref cost.m_gems);
    }

    public string DebugPrint()
    {
        return "oil=" + m_oil + " metal=" + m_metal + " gems=" + m_gems;
    }
}
