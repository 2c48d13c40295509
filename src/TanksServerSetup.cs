/*
 * A Unity component whose Start method does nothing.
 */
using UnityEngine;

public class TanksServerSetup : MonoBehaviour {

	void Start () {
	
	}
}
