/*
 * Short-lived projectile that removes itself after 120 frames or on its first collision, spawning
 * the hit effect at the contact point.
 */
using UnityEngine;

public class bullet : MonoBehaviour {
	
	
	public	GameObject 	   gobj_Hit000;
	public	Vector3		   g_v3InitDir;	
	private bool		   g_bTargetFound = false;
	private GameObject     gobj_Target;
	private bool		   g_bDoneJob	= false;	
	private int 		   g_nTimeCount		= 0;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
		if(g_bDoneJob == true)
		{
			renderer.enabled    = false;
			rigidbody.isKinematic = true;
			
			Destroy(this.gameObject);	
			return;
		}
		

		g_nTimeCount++;	
		// The lifetime is counted in frames, so its length in seconds depends on frame rate.
		if(g_nTimeCount > 120)
		{
			Destroy(this.gameObject);
		}

		
		g_bTargetFound = true;
		
		
		
	}
	
	
	
	
	void OnCollisionEnter(Collision collision) 
	{      
		// Guards against a second collision callback arriving before the deferred Destroy takes
		// effect.
		if(g_bDoneJob == true)return;
		
		g_bDoneJob  = true;
		
		if(collision.contacts.Length >0)
		{
			ContactPoint contact   = collision.contacts[0];
			Quaternion   q         = Quaternion.FromToRotation(Vector3.up, contact.normal);
			Vector3      pos       = contact.point;
			GameObject   gobj      = Instantiate(gobj_Hit000, pos, q) as GameObject; 
			
			// With sound switched off the spawned effect is silenced; this needs an AudioSource on
			// the effect prefab.
			if(gDat_Battle.g_nSet_SW_Snd == 0)
				gobj.audio.Stop();
		}
		
		Destroy(gameObject);
	}
}
