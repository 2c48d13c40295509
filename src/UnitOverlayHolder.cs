/*
 * Exposes the most recently enabled holder through a static field, clears it on disable only if it
 * still points here, and finds the UIRoot among its parents in Start.
 */
using UnityEngine;

public class UnitOverlayHolder : MonoBehaviour
{
	private static UnitOverlayHolder g_instance;
	
	public UIRoot m_root;
	
	public static UnitOverlayHolder ActiveInstance()
	{
		return g_instance;
	}
	
	private void Awake()
	{
	}
	
	private void Start()
	{
		m_root = GameObjectUtils.FindComponentInParents(transform, typeof(UIRoot)) as UIRoot;
	}
	
	private void OnEnable()
	{
		g_instance = this;
	}
	
	private void OnDisable()
	{
		if(g_instance == this)
		{
			g_instance = null;
		}
	}
}
