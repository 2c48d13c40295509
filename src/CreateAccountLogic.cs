/*
 * Builds a transaction that registers an account with a normalised name and a hashed password.
 * HandleResponse reads the status into eResult. On CREATED it saves the new login details and
 * clears medals, and callers read the outcome with GetResult.
 */
using System;
using System.Collections;

public class CreateAccountLogic : TransactionLogic
{
	public enum eResult
	{
		INVALID,
		CREATED,
		NOT_PERMITTED,
		NOT_AVAILABLE,
		NOTHING_TO_DO
	}

	private string m_playerID;

	private string m_password;

	private eResult m_result;

	public CreateAccountLogic(string name, string password)
		: base(eProperties.ORDER_DEPENDENT)
	{
		// The name is upper-cased and trimmed, so " bob " and "BOB" give the same ID.
		m_playerID = name.ToUpper().Trim();
		// The password is lower-cased before hashing, so the password is not case-sensitive.
		m_password = PlayerData.HashPlayerPassword(password.ToLower());
	}

	public override string GetHandlerID()
	{
		return "createAccount";
	}

	public eResult GetResult()
	{
		return m_result;
	}

	public string GetPlayerID()
	{
		return m_playerID;
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = m_playerID;
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["newPassword"] = m_password;
	}

	protected override void Apply()
	{
	}

	protected override bool HandleResponse(string json)
	{
		HashTableReader hashTableReader = new HashTableReader(json);
		// The current result, INVALID at first, is passed as the default value for the status.
		m_result = (eResult)hashTableReader.SerialiseEnum("status", m_result);
		if (m_result == eResult.CREATED)
		{
			PlayerData.Instance().SetLogin(PlayerData.GetPlayerToken(), PlayerData.GetDbID(), m_password);
			PlayerData.ClearMedals();
		}
		return true;
	}
}
