/// <summary>
/// The message waiting for the local player; it stays pending until it is cleared.
/// </summary>
public class PlayerMessageData : MessageData
{
	public bool IsMessagePending()
	{
		return !string.IsNullOrEmpty(m_text);
	}

	public void Clear()
	{
		m_title = string.Empty;
		m_text = string.Empty;
		m_action = string.Empty;
	}
}
