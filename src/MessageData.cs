using System.Collections;

/// <summary>
/// A message the server sends to show to the player: a title, the text and an action tag that is
/// logged when it is seen.
/// </summary>
public class MessageData
{
	protected string m_title = string.Empty;

	protected string m_text = string.Empty;

	protected string m_action = string.Empty;

	// A null table (no message) leaves it empty.
	public void ReadData(Hashtable ht)
	{
		HashTableReader reader = new HashTableReader(ht);
		m_title = string.Empty;
		m_text = string.Empty;
		m_action = string.Empty;
		reader.Serialise("title", ref m_title);
		reader.Serialise("text", ref m_text);
		reader.Serialise("action", ref m_action);
	}

	public string GetTitle()
	{
		return m_title;
	}

	public string GetText()
	{
		return m_text;
	}

	public string GetAction()
	{
		return m_action;
	}
}
