/*
 * Execute resolves a target component according to m_type, finds the named method on the component
 * type or its nearest base type that declares it, and invokes it with no arguments. If no target
 * or no method is found, it logs a warning and does nothing. Subclasses use the protected
 * constructor and override Execute.
 */
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Calls a parameterless method, private ones included, on a component found by name: on a screen
/// or its child and grandchild (SCREEN), on the construction of a building definition
/// (CONSTRUCTION), or on the tutorial controller itself (TUTORIAL_CONTROLLER). Subclasses do other
/// work in Execute.
/// </summary>
public class TutorialAction
{
	public enum eType
	{
		SCREEN,
		TUTORIAL_CONTROLLER,
		CONSTRUCTION
	}

	private eType m_type;
	private string m_root;
	private string m_child;
	private string m_grandChild;
	private Type m_component;
	private string m_method;

	/// <summary>
	/// Leaves every field unset, so subclasses built this way rely on their own Execute.
	/// </summary>
	protected TutorialAction()
	{
	}

	public TutorialAction(eType type, string root, string child, string grandChild, Type component, string method)
	{
		m_type = type;
		m_root = root;
		m_child = child;
		m_grandChild = grandChild;
		m_component = component;
		m_method = method;
	}

	public virtual void Execute()
	{
		Component target = FindTarget();
		if (target == null)
		{
			Debug.LogWarning("Tutorial action " + m_method + ": no " + m_component.Name + " at " + m_root + "/" + m_child + "/" + m_grandChild);
			return;
		}
		MethodInfo method = null;
		// DeclaredOnly limits each lookup to one type, so the loop climbs base types to reach
		// private methods declared on a base class.
		for (Type t = m_component; method == null && t != null; t = t.BaseType)
		{
			// Type.EmptyTypes matches only the overload with no parameters.
			method = t.GetMethod(m_method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
		}
		if (method == null)
		{
			Debug.LogWarning("Tutorial action: " + m_component.Name + " has no " + m_method);
			return;
		}
		method.Invoke(target, null);
	}

	private Component FindTarget()
	{
		if (m_type == eType.TUTORIAL_CONTROLLER)
		{
			return TutorialController.Instance();
		}
		if (m_type == eType.CONSTRUCTION)
		{
			// Here m_root is a definition ID, not a screen name; the first matching construction
			// wins, and null entries are skipped.
			foreach (ConstructionMapObject construction in BuildingsController.Instance().m_constructions)
			{
				if (construction != null && construction.GetConstructionInstance().m_defID == m_root)
				{
					return construction.GetComponent(m_component);
				}
			}
			return null;
		}
		FEScreen screen = FEScreenManager.Instance().FindScreen(m_root);
		Transform transform = screen != null ? screen.transform : null;
		// Unity's bool check ends the search once a screen or child is missing; an empty name
		// leaves the transform where it is.
		if ((bool)transform && !string.IsNullOrEmpty(m_child))
		{
			transform = GameObjectUtils.FindChildTransform(transform, m_child);
		}
		if ((bool)transform && !string.IsNullOrEmpty(m_grandChild))
		{
			transform = GameObjectUtils.FindChildTransform(transform, m_grandChild);
		}
		return (bool)transform ? transform.GetComponent(m_component) : null;
	}
}
