/*
 * Sends a Unity WWWForm holding a text field and a file field to a URL at start, then checks it
 * each frame until the request finishes or fails, logging any exception and then a closing
 * message.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WWWFormTest : MonoBehaviour
{
	string url = "http://www.samplevendor.example/";

	IEnumerator Start()
	{
		WWWForm form = new WWWForm();
		form.AddField ("hello", "world");
		// The file field carries four bytes, each the ASCII letter A.
		form.AddBinaryData ("file", new byte[]{(byte)'A',(byte)'A',(byte)'A',(byte)'A'});
		
		HTTP.Request request = new HTTP.Request(url, form);
		request.Send ();

		while( true )
		{
			// The loop ends on the first exception seen, even before the request is done.
			if( request.exception != null )
			{
				Debug.Log (request.exception.ToString());
				break;
			}

			if( request.isDone && request.exception == null )
			{
				break;
			}

			yield return new WaitForEndOfFrame();
		}

		Debug.Log ("Stream has finished");
	}
}
