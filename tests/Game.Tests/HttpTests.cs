using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

// The HTTP library's examples as a scene would hold them, at their example addresses: no name there resolves, so each
// reports it as its code does. They need no game server.
public class HttpTests : IDisposable
{
	public void Dispose()
	{
		PlayerLoop.Reset();
	}

	[Fact]
	public void TheExamplesReportThatNothingAnswersAtTheirAddresses()
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(TextWriter.Synchronized(log));
		try
		{
			PlayerLoop.Reset();
			GameObject examples = new GameObject("Examples");
			examples.AddComponent<KeepAlive>().count = 3;
			examples.AddComponent<WWWFormTest>();
			examples.AddComponent<WebSocketExample>();
			for (int frame = 0; frame < 3000 && !(log.ToString().Contains("Finished.") && log.ToString().Contains("Stream has finished") && log.ToString().Contains("WebSocket:")); frame++)
			{
				PlayerLoop.Step();
				Thread.Sleep(2);
			}
		}
		finally
		{
			Console.SetOut(console);
		}
		string text = log.ToString();
		// KeepAlive logs the failed requests while it waits, and each of them once more when all are done.
		Assert.Matches(@"(HttpRequestException: .*\(keepalive-host\.example:1337\)[\s\S]*){3}Finished\.", text);
		Assert.Matches(@"HttpRequestException: .*\(www\.samplevendor\.example:80\)[\s\S]*Stream has finished", text);
		Assert.Matches(@"Warning: WebSocket: [\s\S]*socket-host\.example:8888", text);
		Assert.DoesNotContain("Reply came from server", text);
	}
}
