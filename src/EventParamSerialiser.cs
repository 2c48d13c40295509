/*
 * Converts replay event parameters to and from a binary stream, and maps each supported runtime
 * type to a small numeric type ID. The constructor fills two parallel lists. A type's ID is its
 * index in m_supportedTypes, and the same index in m_typeDefaults gives a factory for a blank
 * instance of it. When reading, a caller turns a stored ID into a blank instance with CreateType
 * and passes it to Read, which uses it only to choose the decoder. Write encodes by the value's
 * runtime type, and each type's Read and Write branches must handle the same fields in the same
 * order.
 */
using System;
using System.IO;
using UnityEngine;
using CustomExtensions;
using System.Collections.Generic;




public class EventParamSerialiser
{
	/// <summary>
	/// Factory that returns a fresh default value for one supported type, boxed as object.
	/// </summary>
	private delegate	object	CreateParam();
	
	/// <summary>
	/// Parallel to m_typeDefaults: entry i of both lists describes the same type, and i is that
	/// type's ID.
	/// </summary>
	private	List<System.Type>	m_supportedTypes = new	List<System.Type>();
	private	List<CreateParam>	m_typeDefaults   = new	List<CreateParam>();
	
	
	
	
	
	/// <summary>
	/// The order of these Add calls fixes the type IDs written into replay data (int 0, bool 1,
	/// float 2, and so on up to Pathfinding.Path at 9), so reordering or inserting entries changes
	/// how stored replays decode; new types belong at the end.
	/// </summary>
	public EventParamSerialiser()
	{
		// for create default of types
		m_supportedTypes.Add(typeof(int));					m_typeDefaults.Add(() => { return 0; });
		m_supportedTypes.Add(typeof(bool));					m_typeDefaults.Add(() => { return false; });
		m_supportedTypes.Add(typeof(float));				m_typeDefaults.Add(() => { return 0.0f; });
		m_supportedTypes.Add(typeof(string));				m_typeDefaults.Add(() => { return string.Empty; });
		m_supportedTypes.Add(typeof(Vector3));				m_typeDefaults.Add(() => { return Vector3.zero; });
		m_supportedTypes.Add(typeof(Vector3[]));			m_typeDefaults.Add(() => { return new Vector3[0]; });
		m_supportedTypes.Add(typeof(MapCoord));				m_typeDefaults.Add(() => { return new MapCoord(); });
		m_supportedTypes.Add(typeof(eBuildingType));		m_typeDefaults.Add(() => { return eBuildingType.NUM; });
		m_supportedTypes.Add(typeof(TankDefinition));		m_typeDefaults.Add(() => { return new TankDefinition(); });
		m_supportedTypes.Add(typeof(Pathfinding.Path));		m_typeDefaults.Add(() => { return new Pathfinding.Path(); });
	}
	
	
	
	
	
	public int GetTypeID(Type paramType)
	{
		// Matches exact types only; a type not in the list gives -1.
		return m_supportedTypes.IndexOf(paramType);
	}
	
	
	public object CreateType(int typeID)
	{
		// IDs come from a stored byte, so only the upper bound is checked; an unknown ID logs an
		// error and falls through to null.
		if (typeID < m_typeDefaults.Count)
		{
			return m_typeDefaults[typeID]();
		}
		else
		{
			Debug.LogError("ERROR: don't know how to create typeID: " + typeID);
		}
		
		return null;
	}
	
	
	public object Read(BinaryReader br, object eventParam)
	{
		// A runtime type not in the list is rejected before any branch, so nothing is consumed
		// from the stream and null is returned.
		if (!m_supportedTypes.Contains(eventParam.GetType()))
		{
			Debug.LogError("ERROR: you must explicitly add support for this type: " + eventParam.GetType());
		}
		else
		if (eventParam is float)
		{
			return br.ReadSingle();
		}
		else
		if (eventParam	is	bool)
		{
			return br.ReadBoolean();
		}
		else
		if (eventParam is int)
		{
			return br.ReadInt32();
		}
		else
		if (eventParam is MapCoord)
		{
			MapCoord coord = (MapCoord)eventParam;
			// Latitude is read before longitude, the same order Write uses.
			coord.Latitude	 = br.ReadSingle();
			coord.Longitude	 = br.ReadSingle();
			return coord;
		}			
		else
		if (eventParam	is	Pathfinding.Path)
		{
			Pathfinding.Path p = (Pathfinding.Path)eventParam;
			// A path is stored as just its waypoint array, so this reuses the Vector3[] branch; a
			// 2-point path takes 4 count bytes plus 2×12 float bytes, which is 28 bytes.
			p.vectorPath = Read(br, new Vector3[0]) as Vector3[];
			return p;
		}
		else
		if (eventParam is string)
		{
			return br.ReadString();
		}
		else
		if (eventParam is TankDefinition)
		{
			// Tanks are stored by ID string and resolved again through TankStore, so the returned
			// object comes from the store, not from the blank default.
			return TankStore.Instance().FindTank(br.ReadString());
		}
		else
		if (eventParam is eBuildingType)
		{
			// Building types take a single byte on the wire.
			return (eBuildingType)br.ReadByte();
		}
		else
		if (eventParam is Vector3)
		{
			Vector3 v	= (Vector3)eventParam;
			v.x = br.ReadSingle();
			v.y = br.ReadSingle();
			v.z = br.ReadSingle();
			return v;
		}
		else
		if (eventParam is Vector3[])
		{
			// The length prefix comes first, then each element is read through the Vector3 branch
			// as three floats.
			int count = br.ReadInt32();
			List<Vector3> vL = new List<Vector3>();
			for (int ii=0; ii<count; ++ii)
			{
				vL.Add((Vector3)Read(br, Vector3.zero));
			}
			return vL.ToArray();
		}
		else
		{
			Debug.LogError("ERROR: did you forget to implement a serialiser for type: " + eventParam.GetType());
		}
		
		return null;
	}
	
	
	public void Write(BinaryWriter bw, object eventParam)
	{
		if (!m_supportedTypes.Contains(eventParam.GetType()))
		{
			Debug.LogError("ERROR: you must explicitly add support for this type: " + eventParam.GetType());
		}
		else
		if (eventParam	is	int)
		{
			bw.Write((int)eventParam);
		}
		else
		if (eventParam	is	bool)
		{
			bw.Write((bool)eventParam);
		}
		else
		if (eventParam	is	float)
		{
			bw.Write((float)eventParam);
		}
		else
		if (eventParam	is	Vector3)
		{
			Vector3 v	= (Vector3)eventParam;
			bw.Write(v.x);
			bw.Write(v.y);
			bw.Write(v.z);
		}
		else
		if (eventParam	is	Vector3[])
		{
			Vector3[] vA = (Vector3[])eventParam;
			bw.Write(vA.Length);
			for (int ii=0; ii<vA.Length; ++ii)
			{
				Write(bw, vA[ii]);
			}
		}
		else
		if (eventParam	is	MapCoord)
		{
			MapCoord coord = (MapCoord)eventParam;
			bw.Write(coord.Latitude);
			bw.Write(coord.Longitude);
		}
		else
		if (eventParam is eBuildingType)
		{
			// The enum is cast down to one byte, matching the single byte that Read takes.
			bw.Write((byte)(eBuildingType)eventParam);
		}
		else
		if (eventParam is TankDefinition)
		{
			TankDefinition tank = (TankDefinition)eventParam;
			// Only the ID is written; Read looks the definition up again by that string.
			bw.Write(tank.ID);
		}
		else
		if (eventParam is string)
		{
			bw.Write((string)eventParam);
		}
		else
		if (eventParam is Pathfinding.Path)
		{
			Pathfinding.Path p = (Pathfinding.Path)eventParam;
			Write(bw, p.vectorPath);
		}
		else
		{
			Debug.LogError("ERROR: did you forget to implement a serialiser for type: " + eventParam.GetType());
		}
	}
}
