/*
 * Relays this GameObject's Unity trigger and collision callbacks to public delegates, so other
 * code can react to contacts; the delegates are cleared on destroy.
 */
using System;
using UnityEngine;

public class ObservableCollider : MonoBehaviour
{
	public Action<Collider> OnTrigEnter;
	public Action<Collider> OnTrigExit;
	public Action<Collision> OnColEnter;
	public Action<Collision> OnColExit;
	
	/// <summary>
	/// Calls GetComponent each time it is read.
	/// </summary>
	public Collider ObsCollider => GetComponent<Collider>();
	
	private void OnTriggerEnter(Collider other)
	{
		OnTrigEnter?.Invoke(other);
	}
	
	private void OnTriggerExit(Collider other)
	{
		OnTrigExit?.Invoke(other);
	}
	
	private void OnCollisionEnter(Collision other)
	{
		OnColEnter?.Invoke(other);
	}
	
	private void OnCollisionExit(Collision other)
	{
		OnColExit?.Invoke(other);
	}

	void OnDestroy()
	{
		OnTrigEnter = null;
		OnTrigExit = null;
		OnColEnter = null;
		OnColExit = null;
	}
}
