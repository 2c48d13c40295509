using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ***ALL SUB-CLASSES MUST DEFINE THEIR OWN "g_instances" OR THEY'LL SEE INSTANCES OF THEIR ENTIRE HIERARCHY. ***
/// 
/// Base class for tracking all instances of a particular component type.
/// 
/// To use this, simply derive your single class from this class, like so: 
/// 
/// class MyTrackedObject : TrackedObject<MyTrackedObject>
/// 
/// And then you're done! You can access all instances of it via the GetInstances() function.
/// </summary>
public class TrackedObject<T> : MonoBehaviour where T: TrackedObject<T>
{
	// The list of all instances of our target class
    //  NOTE: this is a unique instance for each sub-class
	private static List<T> g_instances = new List<T>();
					
    // Grabs the list of instances of our target class
    public static IList<T> GetInstances()
	{
		return g_instances.AsReadOnly();
	}
	
    // Unity methods

	public virtual void Awake()
    {																	// helps track this component -- all instances of it
        // Listed from Awake to OnDestroy, so disabled instances stay listed, and an object never
        // activated is never listed. Overrides must call the base method.
        g_instances.Add( (T) this);										// store this instance in our list
    }
																												
	public virtual void OnDestroy()
    {
        g_instances.Remove( (T) this);									// remove the instance from our global list when it's destroyed
    }
}
