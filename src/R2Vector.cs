using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

namespace DalvoVik.OSM
{
	// Client of the map vector service: one download at a time of the roads, surfaces and
	// coastlines inside a lat/lon box, answered as a protobuf vector_data.Data. The service address
	// is the setting GAME_MAP_URL (default http://127.0.0.1:8520/); the request is
	// GET {address}vectors?minlat=..&minlon=..&maxlat=..&maxlon=..[&poi=id].
	public class R2Vector : MonoBehaviour
	{
		public delegate void VectorsCallback(bool success, byte[] data);

		private static R2Vector g_instance = null;
		private bool m_busy = false;

		public static R2Vector Instance()
		{
			// Nothing in a scene carries the client, so it makes its own object on first use.
			if(g_instance == null)
			{
				GameObject client = new GameObject("R2Vector");
				DontDestroyOnLoad(client);
				client.AddComponent<R2Vector>();
			}
			return g_instance;
		}

		private void Awake()
		{
			g_instance = this;
		}

		private void OnDestroy()
		{
			if(g_instance == this)
			{
				g_instance = null;
			}
		}

		public bool IsBusy()
		{
			return m_busy;
		}

		/// <summary>
		/// False, with nothing started, while another download runs. Otherwise the callback gets
		/// the reply's bytes, or false and null when the request fails. A POI id lets the service
		/// answer with the cut it keeps for that POI.
		/// </summary>
		public bool DownloadVectorData(MapCoord min, MapCoord max, VectorsCallback callback, string poiId)
		{
			if(m_busy)
			{
				return false;
			}
			string url = GetServiceURL() + "vectors?minlat=" + Format(min.Latitude) + "&minlon=" + Format(min.Longitude) +
				"&maxlat=" + Format(max.Latitude) + "&maxlon=" + Format(max.Longitude);
			if(!string.IsNullOrEmpty(poiId))
			{
				url += "&poi=" + Uri.EscapeDataString(poiId);
			}
			m_busy = true;
			StartCoroutine(Download(url, callback));
			return true;
		}

		private IEnumerator Download(string url, VectorsCallback callback)
		{
			WWW download = new WWW(url);
			yield return download;
			// Cleared before the callback, so the callback may queue the next download.
			m_busy = false;
			if(string.IsNullOrEmpty(download.error))
			{
				callback(true, download.bytes);
			}
			else
			{
				Debug.LogWarning("Vector download failed: " + download.error + ", URL: " + url);
				callback(false, null);
			}
		}

		private static string Format(float degrees)
		{
			return degrees.ToString("R", CultureInfo.InvariantCulture);
		}

		private static string GetServiceURL()
		{
			string url = Environment.GetEnvironmentVariable("GAME_MAP_URL");
			if(string.IsNullOrEmpty(url))
			{
				url = "http://127.0.0.1:8520/";
			}
			return url.EndsWith("/") ? url : url + "/";
		}
	}
}
