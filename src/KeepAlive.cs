/*
 * Fires count GET requests to the same URL at once, then checks them once per second until every
 * one reports done, logging any exception on each pass, and finally logs each response body or its
 * exception.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KeepAlive : MonoBehaviour
{
	string url = "http://keepalive-host.example:1337/";
	public int count = 30;

	IEnumerator Start()
	{
		List<HTTP.Request> requests = new List<HTTP.Request>();

		while( count > 0 )
		{
			// The loop consumes count, so the field reads 0 once the requests are sent.
			count--;
			HTTP.Request r = new HTTP.Request("GET", url);
			r.Send ();
			requests.Add ( r );
		}

		while( true )
		{
			bool done = true;
			foreach(HTTP.Request r in requests)
			{
				done &= r.isDone;

				if( r.exception != null )
				{
					Debug.Log (r.exception.ToString());
				}
			}

			// The wait comes before the done check, so there is at least one one-second pause, and
			// an exception can be logged on several passes and again at the end.
			yield return new WaitForSeconds(1);

			if( done )
				break;
		}
		foreach(HTTP.Request r in requests)
		{
			if( r.exception != null )
			{
				Debug.Log (r.exception.ToString());
			}
			else
			{
				Debug.Log ( r.response.Text );
			}
		}
		
		Debug.Log ("Finished.");
	}	
}
