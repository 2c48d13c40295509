using System;

// An int kept masked in memory with a check copy, so a memory editor cannot simply find and change
// the value; a mismatch is reported to the server as a hack. Instances never change: callers store
// a new one.
public class SecureInt
{
	private static Random g_random = new Random();

	private int m_masked;
	private int m_mask;
	private int m_check;
	private string m_name;

	public SecureInt(int value, string name)
	{
		m_mask = g_random.Next(int.MinValue, int.MaxValue);
		m_masked = value ^ m_mask;
		m_check = ~value;
		m_name = name;
	}

	public static implicit operator int(SecureInt secure)
	{
		int value = secure.m_masked ^ secure.m_mask;
		if (value != ~secure.m_check)
		{
			new RecordHackLogic("SecureInt " + secure.m_name).Submit(null);
		}
		return value;
	}
}
