using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The travel tickets a player holds: each lets them fight on another city's leaderboard until it
/// expires.
/// </summary>
public class TicketData
{
	private class Ticket
	{
		public int m_leaderboardID = -1;
		public double m_expireTime = -1.0;
	}

	private List<Ticket> m_tickets = new List<Ticket>();

	public void ReadTickets(ArrayList tickets)
	{
		m_tickets.Clear();
		if (tickets != null)
		{
			foreach (object ticket in tickets)
			{
				AddTicket(ticket as Hashtable);
			}
		}
	}

	public void AddTicket(Hashtable ht)
	{
		Ticket ticket = new Ticket();
		HashTableReader reader = new HashTableReader(ht);
		reader.Serialise("lbID", ref ticket.m_leaderboardID);
		reader.Serialise("expireTime", ref ticket.m_expireTime);
		// A newer ticket for the same city replaces the old one.
		m_tickets.RemoveAll((Ticket t) => t.m_leaderboardID == ticket.m_leaderboardID);
		m_tickets.Add(ticket);
	}
}
