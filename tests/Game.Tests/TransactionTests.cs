/*
 * Runs bare transaction controllers with no game around them. Three order-dependent Probe
 * transactions are queued: a valid login, one with an unknown handler, and a second login. The
 * test expects all three applied at submission, then sent one at a time. When the refused one
 * fails, the one queued after it is dropped unsent, and only the refused one reaches the failure
 * handler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

// Every change the player makes goes to the server through this queue.
public class TransactionTests : GameRun
{
	class Probe : TransactionLogic
	{
		readonly string m_handler;
		readonly List<string> m_log;

		/// <summary>
		/// ORDER_DEPENDENT is what makes the queue hold each transaction until the one before it
		/// has finished.
		/// </summary>
		public Probe(string handler, List<string> log) : base(eProperties.ORDER_DEPENDENT)
		{
			m_handler = handler;
			m_log = log;
		}

		public override string GetHandlerID() { return m_handler; }
		/// <summary>
		/// No request data; the handler id alone decides how the server answers.
		/// </summary>
		protected override void GetData(Hashtable ht) { }
		protected override void Apply() { m_log.Add("apply " + m_handler); }
		/// <summary>
		/// Logs the reply and accepts any content, so only the status decides success.
		/// </summary>
		protected override bool HandleResponse(string json) { m_log.Add("reply " + m_handler); return true; }
	}

	[Fact]
	public void OrderedTransactionsGoOneByOneAndAFailureDropsTheRest()
	{
		// Only the two controllers are created, with no screens or player state, so the log shows
		// the queue alone.
		PlayerLoop.Reset();
		GameObject manager = new GameObject("GameManagement");
		manager.AddComponent<ServerController>();
		manager.AddComponent<ServerTransactionController>();
		List<string> log = new List<string>();
		List<TransactionLogic> failed = new List<TransactionLogic>();
		ServerTransactionController.Instance().RegisterTransactionFailedHandler(failed.Add);
		Probe first = new Probe("login", log), refused = new Probe("noSuchHandler", log), after = new Probe("login", log);
		foreach (Probe probe in new[] { first, refused, after })
		{
			probe.Submit(logic => log.Add("done " + logic.GetHandlerID() + " " + logic.HasSucceded() + " " + logic.GetStatusCode()));
		}
		RunUntil(() => after.IsFinished());
		// The third transaction is never sent: it finishes failed with status 0. The unknown
		// handler gets status 200 but fails without its reply being handled.
		Assert.Equal(new[] { "apply login", "apply noSuchHandler", "apply login", "reply login", "done login True 200",
			"done noSuchHandler False 200", "done login False 0" }, log);
		Assert.Equal(new TransactionLogic[] { refused }, failed);
	}
}
