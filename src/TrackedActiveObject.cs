using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This only tracks active instances of a particular component.
/// 
/// ***ALL SUB-CLASSES MUST DEFINE THEIR OWN "g_instances" OR THEY'LL SEE INSTANCES OF THEIR ENTIRE HIERARCHY. ***
/// 
/// Base class for tracking all instances of a particular component type.
/// 
/// To use this, simply derive your single class from this class, like so: 
/// 
/// class MyTrackedActiveObject : TrackedActiveObject<MyTrackedActiveObject>
/// 
/// And then you're done! You can access all instances of it via the GetInstances() function.
/// </summary>
public class TrackedActiveObject<T> : MonoBehaviour where T: TrackedActiveObject<T>
{
    // The list of all instances of our target class
    //  NOTE: this is a unique instance for each sub-class
    private static List<T> g_instances = new List<T>();

    // Grabs the list of instances of our target class
    public static IList<T> GetInstances()
	{
		// Statics are per closed generic type, so each T gets its own list, and a subclass of T
		// shares T's list.
		return g_instances.AsReadOnly();
	}
	
    // Unity methods

	public virtual void OnEnable()
    {																	// helps track this component -- all instances of it
        // Listed only while enabled; disabling the component or its GameObject removes it.
        // Overrides must call the base method or the list goes out of step.
        g_instances.Add( (T) this);										// store this instance in our list
    }
																												
	public virtual void OnDisable()
    {
        g_instances.Remove( (T) this);									// remove the instance from our global list when it's destroyed
    }
}
