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

	/// <summary>
	/// True when the list was fetched before and the callback had it at once; otherwise it is fetched, and the callback
	/// follows either way, so the screen can fall back on the rivals the base's data brought.
	/// </summary>
	public bool GetRivalData(TransactionLogic.TransactionFinishedFunc callback)
	{
		if (m_rivalData != null)
		{
			callback(m_rivalData);
			return true;
		}
		new GetRivalDataLogic().Submit(delegate(TransactionLogic logic)
		{
			if (logic.HasSucceded())
			{
				m_rivalData = (GetRivalDataLogic)logic;
			}
			callback(logic);
		});
		return false;
	}
}
