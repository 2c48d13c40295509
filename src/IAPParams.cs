using System;

/// <summary>
/// The gem packs (store product IDs) sold to the player's segment, and the gem sale the server runs for it: when it
/// runs and which packs are on sale.
/// </summary>
[Serializable]
public class IAPParams
{
	// Server times; no sale when the end is not after the start.
	private double m_saleStart = -1.0;

	private double m_saleEnd = -1.0;

	private string[] m_saleItems = new string[0];

	// Every gem pack's store product ID, which the store is asked about.
	private string[] m_packs = new string[0];

	public void Serialise(HashTableSerialiser serialiser)
	{
		serialiser.Serialise("saleStart", ref m_saleStart);
		serialiser.Serialise("saleEnd", ref m_saleEnd);
		m_saleItems = serialiser.SerialiseArray("saleItems", m_saleItems, typeof(string), null, null) as string[];
		m_packs = serialiser.SerialiseArray("packs", m_packs, typeof(string), null, null) as string[];
	}

	public string[] GetPacks()
	{
		return m_packs;
	}

	public bool IsSaleActive()
	{
		double now = ServerTime.GetCurrentTimeInSeconds();
		return now >= m_saleStart && now < m_saleEnd;
	}

	public bool IsSaleItem(string productId)
	{
		return Array.IndexOf(m_saleItems, productId) >= 0;
	}
}
