/*
 * Destructible trap that spawns a hit effect on impacts from named objects, vanishing at once on
 * most of them but surviving three bullet hits.
 */
using UnityEngine;

public class traps : MonoBehaviour {
	
	
	
	public  GameObject 	   gobj_Hit000;
	private	bool		   g_b_ReqExplo   = false;
	private	bool		   g_b_ReqDestroy = false;
	/// <summary>
	/// Bullet hits count this down 3,2,1,0,-1, so the fourth hit destroys the trap.
	/// </summary>
	private	int			   g_nLife = 3;

	
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () 
	{

		if(g_b_ReqDestroy == true)
			Destroy(this.gameObject);
	}
	
	
	
	
	
	
	void OnCollisionEnter(Collision collision) 
	{	      

		// The collision must report at least one contact.
		ContactPoint contact   = collision.contacts[0];
		Quaternion   q         = Quaternion.FromToRotation(Vector3.up, contact.normal);
		
	
		// Name substrings are tested in this order and the first match wins; unmatched colliders
		// do nothing.
		if(collision.gameObject.name.Contains("cccc")==true)
		{
			g_b_ReqExplo = true;
			Destroy(gameObject);
		}
		else
		if(collision.gameObject.name.Contains("caa")==true)
		{
			g_b_ReqExplo = true;
			Destroy(gameObject);
		}
		//---------- Player's bullet ----------------
		else
		if(collision.gameObject.name.Contains("ullet")==true)
		{
			g_b_ReqExplo = true;

			g_nLife--;
			if(g_nLife<0)
				Destroy(this.gameObject);
		}
		else
		if(collision.gameObject.name.Contains("Missile")==true)
		{
			g_b_ReqExplo = true;

			Destroy(gameObject);
		}
		else
		if(collision.gameObject.name.Contains("traps")==true)
		{
			g_b_ReqExplo = true;
			Destroy(gameObject);
		}
		
		
		//***************************
		if(g_b_ReqExplo == true)
		{
			// Destroy is deferred to the end of the frame, so the effect still spawns after the
			// calls above.
			Instantiate(gobj_Hit000, contact.point, q);

			// A bullet hit with life left only explodes; the trap stays.
			if(g_nLife < 0)
				g_b_ReqDestroy = true;
		}
		
	}
}
