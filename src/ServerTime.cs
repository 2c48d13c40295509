using System;

/// <summary>
/// The server's clock, as seconds since the Unix epoch: the local clock plus the offset the last
/// server reply gave. Timed events wait until a reply has synced it.
/// </summary>
public class ServerTime
{
	private static ServerTime g_instance = null;

	private double m_offset = 0.0;
	private bool m_synced = false;

	public static ServerTime Instance()
	{
		if (g_instance == null)
		{
			g_instance = new ServerTime();
		}
		return g_instance;
	}

	public bool IsSynced()
	{
		return m_synced;
	}

	public void SetServerTime(double serverSeconds)
	{
		m_offset = serverSeconds - GetLocalTimeInSeconds();
		m_synced = true;
	}

	public static double GetCurrentTimeInSeconds()
	{
		return GetLocalTimeInSeconds() + Instance().m_offset;
	}

	public static double GetCurrentTimeInMinutes()
	{
		return GetCurrentTimeInSeconds() / 60.0;
	}

	public static double GetCurrentTimeInDays()
	{
		return GetCurrentTimeInSeconds() / 86400.0;
	}

	private static double GetLocalTimeInSeconds()
	{
		return (DateTime.UtcNow - TimeUtils.START_OF_UNIX_TIME).TotalSeconds;
	}
}
