using System;

/// <summary>
/// The gem sale the server runs for the player's segment: when it runs and which gem packs (store
/// product IDs) are on sale.
/// </summary>
[Serializable]
public class IAPParams
{
	// Server times; no sale when the end is not after the start.
	private double m_saleStart = -1.0;

	private double m_saleEnd = -1.0;

	private string[] m_saleItems = new string[0];

	public void Serialise(HashTableSerialiser serialiser)
	{
		serialiser.Serialise("saleStart", ref m_saleStart);
		serialiser.Serialise("saleEnd", ref m_saleEnd);
		m_saleItems = serialiser.SerialiseArray("saleItems", m_saleItems, typeof(string), null, null) as string[];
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
