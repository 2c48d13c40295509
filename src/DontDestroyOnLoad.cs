/*
 * Keeps this game object alive across scene loads; Unity applies this only to root objects.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour 
{
	void Awake() 
	{
		DontDestroyOnLoad(gameObject);
	}
}
