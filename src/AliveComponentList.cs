using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base class for tracking active instances of a particular component type.
/// </summary>
public class AliveComponentList<T> : MonoBehaviour where T: Component				// T must be a component
{
	private T m_component;																											// this instance of the our target component

	// The list of all instances of our target component
	private static List<T> g_instances = new List<T>();

	/// <summary>
	/// Grabs the list of instances of our target component.
	/// </summary>
	public static IList<T> GetInstances() { return g_instances.AsReadOnly(); }
	
	// Unity methods
	void Awake()
	{																			// helps track this component -- all instances of it
		// GetComponent takes the first T on this object. Each closed generic type has its own
		// statics, so every T gets a separate list.
		m_component = gameObject.GetComponent<T>();												// attempt to grab the target component from this game object
		// Assert.Test only reports, so execution continues even when nothing was found.
		Assert.Test(m_component != null, "Couldn't find component to add to list");				// make sure we grabbed something or output an error
		g_instances.Add(m_component);															// store this instance in our list
	}
																																					
	void OnDestroy()
	{
		g_instances.Remove(m_component);															// remove the instance from our global list when it's destroyed
	}
}
