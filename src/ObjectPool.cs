using UnityEngine;
using System.Collections.Generic;

//simple script to hold a bunch of inactive objects, and return them on request
//objects needs to be GC friendly for this to actually save anything
public class ObjectPool : MonoBehaviour {

	/// <summary>
	/// Prefab and count are set in the inspector; count fixes how many copies exist, and the pool
	/// never grows by itself.
	/// </summary>
	public Transform prefab;
	public int count;

	private List<Transform> m_pool = new List<Transform>();
	
	private bool turnOffRenderer = true;

	//Awake instead of start (would have prefered start actually) because we might be
	//asked to give an object out before start otherwise
	void Awake () {
		// Filled in Awake so other scripts can take objects in their Start.
		for (int i = 0; i < count; i++){
			Transform newTrans = Instantiate(prefab, Vector3.zero, Quaternion.identity) as Transform;

			newTrans.parent = this.transform;

			newTrans.gameObject.name = i.ToString();

			Renderer renderer =  newTrans.GetComponent<Renderer>();

			if (turnOffRenderer && (renderer != null)){
				renderer.enabled = false;
			}

			m_pool.Add(newTrans);
		}
	}

	//pops an inactive object from the list and returns it
	public Transform GetObject(){
		if (m_pool.Count == 0){
			// Callers get null when the pool is empty rather than a new instance.
			return null;
		}
		// Takes from the front, so with RemoveAt(0) each take shifts the rest of the list.
		Transform returnTrans = m_pool[0];

		m_pool.RemoveAt(0);

		Renderer renderer = returnTrans.GetComponent<Renderer>();

		if (turnOffRenderer && (renderer != null)){
			renderer.enabled = true;
		}

		return returnTrans;
	}

	//adds item back to the list
	public void ReturnToPool(Transform obj){
		// No duplicate check, so returning the same object twice lets it be handed out twice.
		m_pool.Add(obj);

		Renderer renderer = obj.GetComponent<Renderer>();
		
		if (turnOffRenderer && (renderer != null)){
			renderer.enabled = false;
		}
	}

	//gets a bunch of objects and returns them as an array
	public Transform[] GetObjectArray(int requestedCount){

		// Hands out no more than the pool holds, so the array can be shorter than asked.
		int count = Mathf.Min(requestedCount, m_pool.Count);

		Transform[] returnArray = new Transform[count];

		for (int i=0; i<count; i++){
			returnArray[i] = GetObject();
		}

		return returnArray;
	}

	//recycles all transforms in array back to pool
	public void ReturnArrayToPool(Transform[] objArray){

		for (int i=0; i<objArray.Length; i++){
			ReturnToPool(objArray[i]);
		}
	}

}
