/*
 * Deals damage by sending a "Damage" message to any Enemy or Player object it touches, carrying
 * one DamageEvent whose sender and amount are filled in Start. Trigger handlers react to
 * non-trigger colliders entering or staying in this zone, and collision handlers check the
 * collider of the first contact point. The stay handlers run again on every physics step while
 * contact lasts, so damage repeats until the objects part.
 */
using UnityEngine;

public class DamageZone : MonoBehaviour {
	public int damage = 10;
	/// <summary>
	/// One event object is reused for every send, so all receivers get the same instance.
	/// </summary>
	private DamageEvent damageEvent = new DamageEvent();

	public DamageZone()
	{
	}
	
	void Start()
	{
		damageEvent.damageSender = gameObject;
		// Copied only here, so changing damage after Start does not change the amount sent.
		damageEvent.damageAmount = damage;
	}
	
    public void OnTriggerEnter2D(Collider2D col)
    {
        if(col.CompareTag ("Enemy"))
        {
	        // A target collider that is itself a trigger is skipped, so only non-trigger colliders
	        // take damage.
	        if(col.isTrigger == true)
	        {
                return;
	        }
            damageEvent.Reset();
            Messenger.Send<DamageEvent>(col.gameObject, "Damage", damageEvent);
        } else if (col.gameObject.CompareTag("Player")) {
	        if(col.isTrigger == true)
	        {
	            return;
	        }

            damageEvent.Reset();
            Messenger.Send<DamageEvent>(col.gameObject, "Damage", damageEvent);
        } else if(col.CompareTag ("Bullet"))
		{
		}
    }


    public void OnTriggerStay2D(Collider2D col)
    {
        if (col.CompareTag("Enemy"))
        {
	        if(col.isTrigger == true)
	        {
	            return;
	        }
            damageEvent.Reset();
            Messenger.Send<DamageEvent>(col.gameObject, "Damage", damageEvent);
        }
        else if (col.gameObject.CompareTag("Player")) {
	        if(col.isTrigger == true)
	        {
	            return;
	        }
            damageEvent.Reset();
            Messenger.Send<DamageEvent>(col.gameObject, "Damage", damageEvent);
        } 
    }



    void OnCollisionEnter2D(Collision2D col)
    {
        if(col.contacts[0].collider.CompareTag ("Enemy"))
        {
            damageEvent.Reset();
            Messenger.Send<DamageEvent>(col.contacts[0].collider.gameObject, "Damage", damageEvent);
        }
        else if (col.contacts[0].collider.CompareTag ("Player")) {
            damageEvent.Reset();
            Messenger.Send<DamageEvent>(col.contacts[0].collider.gameObject, "Damage", damageEvent);
        }
        
    }


    void OnCollisionStay2D(Collision2D col)
    {
        if(col.contacts[0].collider.CompareTag ("Enemy"))
        {
            damageEvent.Reset();
            Messenger.Send<DamageEvent>(col.contacts[0].collider.gameObject, "Damage", damageEvent);
        }
        else if (col.contacts[0].collider.CompareTag ("Player")) {
            damageEvent.Reset();
            Messenger.Send<DamageEvent>(col.contacts[0].collider.gameObject, "Damage", damageEvent);
        }
    }
}
