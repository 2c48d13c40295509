/*
 * Asks for the state of the points of interest on one tile, passing how many the client already
 * holds in its cache, and builds three results from the reply. The "states" object becomes a
 * dictionary of MapPOIState keyed by that object's keys. The "scores" array then stamps each
 * matching state with its top player's ID, and the "pois" array is kept as returned. The
 * dictionary must exist before the scores are applied, which is why parsing runs in this order.
 */
using System.Collections;
using System.Collections.Generic;

public class GetLocalPOIStatesLogic : TransactionLogic
{
	private int m_tileX = -1;

	private int m_tileY = -1;

	private int m_numInCache = -1;

	private MapPOI[] m_pois;

	private Dictionary<string, MapPOIState> m_states;

	public GetLocalPOIStatesLogic(int tileX, int tileY, int numInCache)
		: base(0)
	{
		m_tileX = tileX;
		m_tileY = tileY;
		m_numInCache = numInCache;
	}

	public override string GetHandlerID()
	{
		return "getLocalPOIStates";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["tileX"] = m_tileX;
		ht["tileY"] = m_tileY;
		ht["num"] = m_numInCache;
	}

	protected override void Apply()
	{
	}

	protected override bool HandleResponse(string json)
	{
		HashTableReader hashTableReader = new HashTableReader(json);
		hashTableReader.Push("states");
		Hashtable statesTable = hashTableReader.GetHashtable();
		hashTableReader.Pop();
		m_states = new Dictionary<string, MapPOIState>(statesTable.Count);
		foreach (DictionaryEntry entry in statesTable)
		{
			MapPOIState poiState = new MapPOIState();
			// Each value is turned into a string and parsed with the same string-taking reader
			// constructor used for the whole reply.
			poiState.Serialise(new HashTableReader(entry.Value.ToString()));
			m_states.Add(entry.Key.ToString(), poiState);
		}
		POITopScorer[] topScorers = hashTableReader.SerialiseArray("scores", null, typeof(POITopScorer), POITopScorer.Read, null) as POITopScorer[];
		if (topScorers != null)
		{
			foreach (POITopScorer topScorer in topScorers)
			{
				MapPOIState state;
				// A scorer whose m_osmid has no state entry is skipped.
				if (m_states.TryGetValue(topScorer.m_osmid, out state))
				{
					state.m_kingPlayerID = topScorer.m_playerID;
				}
			}
		}
		m_pois = hashTableReader.SerialiseArray("pois", m_pois, typeof(MapPOI), MapPOI.Read, null) as MapPOI[];
		return true;
	}

	public Dictionary<string, MapPOIState> GetPOIStates()
	{
		return m_states;
	}

	public MapPOI[] GetPOIs()
	{
		return m_pois;
	}

	public class POITopScorer
	{
		public string m_osmid;

		public string m_playerID;

		public POITopScorer()
		{
		}

		public void Serialise(HashTableReader serialiser)
		{
			serialiser.Serialise("i", ref m_osmid);
			serialiser.Serialise("p", ref m_playerID);
		}

		public static POITopScorer Read(object ht)
		{
			POITopScorer scorer = new POITopScorer();
			HashTableReader serialiser = new HashTableReader(ht as Hashtable);
			scorer.Serialise(serialiser);
			return scorer;
		}
	}
}
