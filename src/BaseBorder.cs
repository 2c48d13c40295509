/*
 * Singleton that stores the most recently awakened instance; SwitchOn and SwitchOff activate or
 * deactivate its game object.
 */
using UnityEngine;

public class BaseBorder : MonoBehaviour {

	// Singleton
	static BaseBorder g_instance = null;
	public static BaseBorder Instance()
	{
		return g_instance;
	}
	
	void Awake()
	{
		g_instance = this;
	}
	
	public void SwitchOn() {
		gameObject.SetActive(true);
	}
	
	public void SwitchOff() {	
		gameObject.SetActive(false);
	}
}
