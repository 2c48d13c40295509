/*
 * Each frame, Update starts the head of the ordered list and tops the unordered ones up to the
 * in-flight limit, each in a Send coroutine. Send polls the HTTP task frame by frame, retries, and
 * passes a 200 reply to HandleReply. An ordered transaction stays at the head of m_ordered until
 * it finishes, and that is what holds the next one back. Unordered ones leave their list when
 * started and are counted in m_unorderedInFlight instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Sends submitted transactions to the server as POST {server}transaction. Order-dependent ones go
/// strictly one at a time in submit order; the others go at once, a few in flight together. The
/// typed responses a reply carries go to the handlers registered for their ids before the
/// transaction reads its own data.
/// </summary>
public class ServerTransactionController : MonoBehaviour
{
	public delegate void ResponseHandlerFunc(string json, double sendTime, double recvTime, string transactionType);

	private const int MAX_UNORDERED_IN_FLIGHT = 4;
	/// <summary>
	/// Counts the first try, so there are up to three repeats, RETRY_DELAY seconds apart.
	/// </summary>
	private const int MAX_ATTEMPTS = 4;
	private const float RETRY_DELAY = 2.0f;

	/// <summary>
	/// Shared by all posts. A request with no answer within 30 seconds throws inside Post and comes
	/// back as status 0, which Send retries.
	/// </summary>
	private static HttpClient g_http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

	private List<TransactionLogic> m_ordered = new List<TransactionLogic>();
	private List<TransactionLogic> m_unordered = new List<TransactionLogic>();
	private int m_unorderedInFlight = 0;
	private Dictionary<string, ResponseHandlerFunc> m_responseHandlers = new Dictionary<string, ResponseHandlerFunc>();
	private TransactionLogic.TransactionFinishedFunc m_failedHandler = null;

	private static ServerTransactionController g_instance = null;

	public static ServerTransactionController Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
	}

	private void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	/// <summary>
	/// A later registration for the same id replaces the earlier handler.
	/// </summary>
	public void RegisterResponse(string id, ResponseHandlerFunc func)
	{
		m_responseHandlers[id] = func;
	}

	public void RegisterTransactionFailedHandler(TransactionLogic.TransactionFinishedFunc func)
	{
		m_failedHandler = func;
	}

	public void Queue(TransactionLogic logic)
	{
		(logic.IsOrderDependent() ? m_ordered : m_unordered).Add(logic);
	}

	public bool IsBusy()
	{
		// An ordered transaction in flight is still in m_ordered, so it keeps this true until Send
		// removes it.
		return m_ordered.Count > 0 || m_unordered.Count > 0 || m_unorderedInFlight > 0;
	}

	/// <summary>
	/// Drops the order-dependent transactions not sent yet: they finish as failed with status 0 and
	/// the failed handler is not told. The one in flight, if any, carries on.
	/// </summary>
	public void ClearTransactions()
	{
		List<TransactionLogic> dropped = m_ordered.FindAll(t => !t.IsSent());
		m_ordered.RemoveAll(t => !t.IsSent());
		foreach (TransactionLogic logic in dropped)
		{
			logic.Finish(false, 0);
		}
	}

	private void Update()
	{
		if (ServerController.Instance() == null)
		{
			return;
		}
		// IsSent stops the in-flight head from starting twice and holds back the rest until Send
		// removes it.
		if (m_ordered.Count > 0 && !m_ordered[0].IsSent())
		{
			m_ordered[0].OnSent();
			StartCoroutine(Send(m_ordered[0]));
		}
		while (m_unordered.Count > 0 && m_unorderedInFlight < MAX_UNORDERED_IN_FLIGHT)
		{
			TransactionLogic logic = m_unordered[0];
			m_unordered.RemoveAt(0);
			m_unorderedInFlight++;
			logic.OnSent();
			StartCoroutine(Send(logic));
		}
	}

	private IEnumerator Send(TransactionLogic logic)
	{
		Hashtable envelope = new Hashtable();
		envelope["handler"] = logic.GetHandlerID();
		envelope["postId"] = ServerController.Instance().NextPostId();
		envelope["data"] = logic.GetRequestData();
		string body = MiniJSON.JsonEncode(envelope);
		string url = ServerController.Instance().GetServerURL() + "transaction";
		KeyValuePair<int, string> reply = new KeyValuePair<int, string>(0, null);
		double sendTime = 0.0;
		for (int attempt = 1; ; attempt++)
		{
			// Reset on each attempt, so response handlers get the send time of the attempt that
			// was answered.
			sendTime = ServerTime.GetCurrentTimeInSeconds();
			Task<KeyValuePair<int, string>> task = Post(url, body);
			while (!task.IsCompleted)
			{
				yield return null;
			}
			reply = task.Result;
			// Only a missing reply or a server error is tried again; the repeat carries the same
			// postId so the server can tell it from a new request.
			if ((reply.Key != 0 && reply.Key < 500) || attempt >= MAX_ATTEMPTS)
			{
				// For example, 503 then 404 stops at 404 on the second try, while four 0 statuses
				// in a row give up with status 0.
				break;
			}
			Debug.LogWarning("Transaction " + logic.GetHandlerID() + " got no answer (" + reply.Key + "), trying again");
			yield return new WaitForSeconds(RETRY_DELAY);
		}

		bool success = false;
		if (reply.Key == 200)
		{
			success = HandleReply(logic, reply.Value, sendTime);
		}
		else
		{
			Debug.LogWarning("Transaction " + logic.GetHandlerID() + " failed with HTTP status " + reply.Key);
		}

		// Both lists are settled before any Finish call, so callbacks already see this transaction
		// gone.
		List<TransactionLogic> dropped = new List<TransactionLogic>();
		if (logic.IsOrderDependent())
		{
			m_ordered.Remove(logic);
			// The queued ones were applied locally on top of the failed one, so they cannot go.
			if (!success)
			{
				dropped.AddRange(m_ordered);
				m_ordered.Clear();
			}
		}
		else
		{
			m_unorderedInFlight--;
		}
		logic.Finish(success, reply.Key);
		foreach (TransactionLogic droppedLogic in dropped)
		{
			droppedLogic.Finish(false, 0);
		}
		if (!success && m_failedHandler != null)
		{
			// Called after all the Finish calls, once and for this transaction only. The ones
			// dropped behind it are not passed in.
			m_failedHandler(logic);
		}
	}

	/// <summary>
	/// Returns true only when the text decodes to an object, result is "OK", and ReadResponse
	/// accepts the data. Any exception thrown while handling the reply counts as failure.
	/// </summary>
	private bool HandleReply(TransactionLogic logic, string text, double sendTime)
	{
		Hashtable reply = MiniJSON.JsonDecode(text) as Hashtable;
		if (reply == null)
		{
			Debug.LogError("Transaction " + logic.GetHandlerID() + ": reply is not a JSON object");
			return false;
		}
		if (reply["time"] != null)
		{
			// Synced before recvTime is read and before result is checked, so even a refused reply
			// corrects the clock offset.
			ServerTime.Instance().SetServerTime(Convert.ToDouble(reply["time"], CultureInfo.InvariantCulture));
		}
		double recvTime = ServerTime.GetCurrentTimeInSeconds();
		string result = reply["result"] as string;
		if (result != "OK")
		{
			Debug.LogWarning("Transaction " + logic.GetHandlerID() + " refused by the server: " + result);
			return false;
		}
		try
		{
			ArrayList responses = reply["responses"] as ArrayList;
			if (responses != null)
			{
				foreach (object item in responses)
				{
					Hashtable response = item as Hashtable;
					// An entry that is not an object, or that has no registered id, is logged and
					// skipped. The other entries are still handled.
					string id = (response != null) ? response["id"] as string : null;
					ResponseHandlerFunc func;
					if (id != null && m_responseHandlers.TryGetValue(id, out func))
					{
						// A throwing handler ends the loop and fails the transaction, but the
						// handlers before it have already run.
						func(ToJson(response["data"]), sendTime, recvTime, logic.GetHandlerID());
					}
					else
					{
						Debug.LogWarning("No handler for server response " + id);
					}
				}
			}
			if (!logic.ReadResponse(ToJson(reply["data"])))
			{
				Debug.LogWarning("Transaction " + logic.GetHandlerID() + " could not use its reply");
				return false;
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Transaction " + logic.GetHandlerID() + " reply handling threw: " + e);
			return false;
		}
		return true;
	}

	private static string ToJson(object data)
	{
		return (data == null) ? string.Empty : MiniJSON.JsonEncode(data);
	}

	/// <summary>
	/// Never throws. Any exception becomes status 0 with no body, and PostAsync returns error
	/// statuses with their body rather than throwing on them.
	/// </summary>
	private static async Task<KeyValuePair<int, string>> Post(string url, string body)
	{
		try
		{
			using (StringContent content = new StringContent(body, Encoding.UTF8, "application/json"))
			using (HttpResponseMessage response = await g_http.PostAsync(url, content))
			{
				return new KeyValuePair<int, string>((int)response.StatusCode, await response.Content.ReadAsStringAsync());
			}
		}
		catch (Exception)
		{
			return new KeyValuePair<int, string>(0, null);
		}
	}
}
