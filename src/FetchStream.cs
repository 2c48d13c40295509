/*
 * Sends one GET request on start and checks it once per frame until it finishes or reports an
 * exception, logging the exception and then a completion message.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FetchStream : MonoBehaviour
{
	string url = "http://nodes.samplevendor.example:1337/";

	IEnumerator Start()
	{
		HTTP.Request request = new HTTP.Request("GET", url);
		request.Send ();

		while( true )
		{
			if( request.exception != null )
			{
				Debug.Log (request.exception.ToString());
				break;
			}

			if( request.isDone && request.exception == null )
			{
				break;
			}

			// Yielding hands control back to Unity, so the check runs once per frame instead of
			// blocking.
			yield return new WaitForEndOfFrame();	
		}

		Debug.Log ("Stream has finished");
	}
}
