/// <summary>
/// The rivals list last fetched for the rivals screen (GetRivalDataLogic), kept so that reopening
/// the screen need not ask the server again; dropped whenever the data it came from is replaced.
/// </summary>
public class PlayerRivalCache
{
	private static PlayerRivalCache g_instance = null;

	private GetRivalDataLogic m_rivalData = null;

	public static PlayerRivalCache Instance()
	{
		if (g_instance == null)
		{
			g_instance = new PlayerRivalCache();
		}
		return g_instance;
	}

	public void Clear()
	{
		m_rivalData = null;
	}
}
