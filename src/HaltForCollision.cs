/*
 * Halts PathFinder objects whose intended movement would carry them into this object's collider,
 * and releases them when it no longer would or when they leave the trigger. Each halt registers
 * this component with the PathFinder through AddHaltRequest and notifies both the optional
 * m_target, using the configured enter or exit message name, and the PathFinder itself. m_halted
 * records which tanks are held so that OnDisable can release them all.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HaltForCollision : MonoBehaviour
{
	public delegate bool IsHaltableObjectFunction(GameObject obj);

	public GameObject m_target;

	public string m_enterMessage = string.Empty;

	public string m_exitMessage = string.Empty;

	private IsHaltableObjectFunction m_haltObjectCheck;

	/// <summary>
	/// Tanks this component currently holds; each entry was added together with an
	/// AddHaltRequest(this) call on that tank.
	/// </summary>
	private List<PathFinder> m_halted = new List<PathFinder>(8);

	private void OnDisable()
	{
		foreach (PathFinder tank in m_halted)
		{
			if (tank != null)
			{
				tank.RemoveHaltRequest(this);
			}
		}
		m_halted.Clear();
	}

	private void OnTriggerStay(Collider other)
	{
		PathFinder tank = other.GetComponent<PathFinder>();
		// An optional validator set through SetHaltObjectValidator can exclude objects; with none
		// set, every PathFinder in the trigger is considered.
		if (!(tank != null) || (m_haltObjectCheck != null && !m_haltObjectCheck(tank.gameObject)))
		{
			return;
		}
		Vector3 intendedDirection = tank.GetIntendedDirection();
		// A zero intended direction leaves the tank's current halt state unchanged.
		if (intendedDirection.sqrMagnitude > 0f)
		{
			Ray ray = new Ray(tank.transform.position, intendedDirection);
			// Ray.direction is normalized, so this dot product equals the length of
			// intendedDirection; for (3,0,4) the ray reaches 5 units.
			float maxDistance = Vector3.Dot(ray.direction, intendedDirection);
			if (base.collider.Raycast(ray, out var _, maxDistance))
			{
				// The Contains check stops a tank from being added again on each frame it stays in
				// the trigger.
				if (!m_halted.Contains(tank))
				{
					AddTank(tank);
				}
			}
			else if (m_halted.Contains(tank))
			{
				RemoveTank(tank);
			}
		}
	}

	private void OnTriggerExit(Collider other)
	{
		PathFinder tank = other.GetComponent<PathFinder>();
		if (tank != null)
		{
			RemoveTank(tank);
		}
	}

	private void AddTank(PathFinder tank)
	{
		if (m_target != null)
		{
			m_target.SendMessage(m_enterMessage, tank.gameObject, SendMessageOptions.DontRequireReceiver);
		}
		tank.SendMessage("OnHaltedBy", this, SendMessageOptions.DontRequireReceiver);
		tank.AddHaltRequest(this);
		m_halted.Add(tank);
	}

	private void RemoveTank(PathFinder tank)
	{
		if (m_target != null)
		{
			m_target.SendMessage(m_exitMessage, tank.gameObject, SendMessageOptions.DontRequireReceiver);
		}
		tank.SendMessage("OnNoLongerHaltedBy", this, SendMessageOptions.DontRequireReceiver);
		tank.RemoveHaltRequest(this);
		m_halted.Remove(tank);
	}

	public void SetHaltObjectValidator(IsHaltableObjectFunction func)
	{
		m_haltObjectCheck = func;
	}
}
