/*
 * A scene singleton: Awake publishes it through Instance and OnDestroy withdraws it, so Instance
 * is null before Awake and after teardown. Read fills both price sets from one encrypted server
 * payload.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Prices the server may set per player segment: gem prices and in-app purchase sales.
/// </summary>
public class SegmentParams : MonoBehaviour
{
	public GemParams m_gems = new GemParams();
	public IAPParams m_iapParams = new IAPParams();

	private static SegmentParams g_instance = null;
	public static SegmentParams Instance()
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

	public int Read(Hashtable data)
	{
		string encrypted = data["encrypted"] as string;
		string json = Encryption.Instance().Decrypt(encrypted);
		HashTableReader reader = new HashTableReader(json);
		reader.Serialise("gems", m_gems.Serialise);
		reader.Serialise("iap", m_iapParams.Serialise);
		// The hash is taken over the still-encrypted text, not the decrypted JSON, so it
		// identifies the payload exactly as received.
		return (int)FNV1a_32.GetHash(encrypted);
	}
}
