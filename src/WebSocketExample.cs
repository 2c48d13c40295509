/*
 * Waits one frame after start, then opens a WebSocket, runs its Dispatcher as a coroutine, logs
 * each text message received, and sends three text messages.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WebSocketExample : MonoBehaviour
{
	// Use this for initialization
	IEnumerator Start () 
	{
		yield return null;
		
		HTTP.WebSocket ws = new HTTP.WebSocket ();

		StartCoroutine (ws.Dispatcher());
		
		ws.Connect("http://socket-host.example:8888/");
		
		ws.OnTextMessageRecv += (e) => {
			Debug.Log("Reply came from server -> " + e);
		};

		ws.Send("Hello");
		ws.Send("Hello again!");
		ws.Send("Goodbye");
	}
}
