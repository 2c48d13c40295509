using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One request to the game server. Submit builds the request data, applies the change locally at
/// once (the client runs ahead of the server) and queues it on ServerTransactionController; the
/// reply's data goes to HandleResponse and the finished callback runs last.
/// </summary>
public abstract class TransactionLogic
{
	public enum eProperties
	{
		NONE,
		// Sent only after every earlier order-dependent transaction has had its reply.
		ORDER_DEPENDENT,
	}

	public delegate void TransactionFinishedFunc(TransactionLogic logic);

	private enum eState
	{
		NEW,
		QUEUED,
		SENT,
		SUCCEEDED,
		FAILED,
	}

	private eProperties m_properties;
	private eState m_state = eState.NEW;
	private int m_statusCode = 0;
	private Hashtable m_data;
	private TransactionFinishedFunc m_finishedFunc;
	private float m_recvTime;

	protected TransactionLogic(eProperties properties)
	{
		m_properties = properties;
	}

	public abstract string GetHandlerID();

	protected abstract void GetData(Hashtable ht);

	protected abstract void Apply();

	protected abstract bool HandleResponse(string json);

	public void Submit(TransactionFinishedFunc finishedFunc = null)
	{
		if (m_state != eState.NEW)
		{
			Debug.LogError("Transaction submitted twice: " + GetHandlerID());
			return;
		}
		m_finishedFunc = finishedFunc;
		// The request is built before Apply, so it carries the state the local change started from.
		m_data = new Hashtable();
		GetData(m_data);
		Apply();
		m_state = eState.QUEUED;
		ServerTransactionController controller = ServerTransactionController.Instance();
		if (controller == null)
		{
			Debug.LogError("No ServerTransactionController: " + GetHandlerID() + " failed");
			Finish(false, 0);
			return;
		}
		controller.Queue(this);
	}

	public bool IsFinished()
	{
		return m_state == eState.SUCCEEDED || m_state == eState.FAILED;
	}

	public bool HasSucceded()
	{
		return m_state == eState.SUCCEEDED;
	}

	// The HTTP status of the last reply, 0 when no reply came.
	public int GetStatusCode()
	{
		return m_statusCode;
	}

	internal bool IsOrderDependent()
	{
		return m_properties == eProperties.ORDER_DEPENDENT;
	}

	internal Hashtable GetRequestData()
	{
		return m_data;
	}

	internal bool IsSent()
	{
		return m_state == eState.SENT;
	}

	internal void OnSent()
	{
		m_state = eState.SENT;
	}

	internal bool ReadResponse(string json)
	{
		return HandleResponse(json);
	}

	// Seconds since the reply came, for callers that judge whether cached data is still fresh.
	public float GetTimeSinceRecieved()
	{
		return Time.realtimeSinceStartup - m_recvTime;
	}

	internal void Finish(bool success, int statusCode)
	{
		m_recvTime = Time.realtimeSinceStartup;
		m_statusCode = statusCode;
		m_state = success ? eState.SUCCEEDED : eState.FAILED;
		if (m_finishedFunc != null)
		{
			TransactionFinishedFunc func = m_finishedFunc;
			m_finishedFunc = null;
			try
			{
				func(this);
			}
			catch (Exception e)
			{
				Debug.LogError("Transaction " + GetHandlerID() + " finished callback threw: " + e);
			}
		}
	}
}
