/*
 * Sends AnimationStart to AnimObject when a collider on the Vehicle layer enters this trigger, and
 * AnimationBack when it leaves.
 */
using UnityEngine;

public class UniversalTrigger : MonoBehaviour
{
	public GameObject AnimObject;

	private void OnTriggerEnter(Collider otherCollider)
	{
		if (otherCollider.gameObject.layer == LayerMask.NameToLayer("Vehicle"))
		{
			AnimObject.SendMessage("AnimationStart");
		}
	}

	private void OnTriggerExit(Collider otherCollider)
	{
		if (otherCollider.gameObject.layer == LayerMask.NameToLayer("Vehicle"))
		{
			AnimObject.SendMessage("AnimationBack");
		}
	}
}
