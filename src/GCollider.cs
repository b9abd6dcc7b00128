/*
 * Passes trigger contacts on to the owning sprite. Contacts with colliders that lack a GCollider
 * or master sprite go to notifyCollisionNative, other contacts go to notifyCollision, and contacts
 * between colliders of the same sprite are ignored.
 */
using UnityEngine;

public class GCollider : MonoBehaviour {
	
	[HideInInspector]
	public GSprite masterSprite;
	[HideInInspector]
	public string actionName;
	[HideInInspector]
	public string collisionName;
	
	private void OnTriggerStay(Collider other)
	{
		GCollider mate = other.GetComponent<GCollider>();
		
		if(mate == null || mate.masterSprite == null)
		{
			if(masterSprite != null)
			{
				masterSprite.notifyCollisionNative(collider, other);
			}
		}
		else
		{
			if(masterSprite != null && masterSprite != mate.masterSprite)
			{
				masterSprite.notifyCollision(this, mate);
			}
		}			
	}
}
