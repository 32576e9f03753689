/*
 * A dropped mine removes itself after 270 frames. On its first collision with an object whose name
 * contains "caa", it spawns gobj_Hit000 at the contact point, silences that object's audio when
 * sound is off, and destroys itself. g_bDoneJob stops a second collision from spawning another
 * effect.
 */
using UnityEngine;

public class Mine : MonoBehaviour {

	int	g_nTimeCount;

	public	GameObject	gobj_Hit000;

	bool	g_bDoneJob = false;

	// Use this for initialization
	void Start () 
	{
		g_nTimeCount = 0;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(g_bDoneJob == true)
		{
			renderer.enabled = false;
			rigidbody.isKinematic = true;
			Destroy(gameObject);
			return;
		}

		g_nTimeCount++;

		
		if(g_nTimeCount > 270)
			Destroy(gameObject);
	}

	void OnCollisionEnter(Collision collision) {
		if(collision.gameObject.name.Contains("caa") == true)
		{

			if(g_bDoneJob == true)
				return;

			g_bDoneJob = true;

			if(collision.contacts.Length>0)
			{
				ContactPoint contact = collision.contacts[0];
				// The rotation turns the effect's up axis onto the surface normal, so the hit
				// effect lies flat on whatever was struck.
				Quaternion rot = Quaternion.FromToRotation(Vector3.up, contact.normal);
				Vector3	pos = contact.point;
				
				GameObject obj_Child = Instantiate(gobj_Hit000,pos,rot) as GameObject;
				if(gDat_Battle.g_nSet_SW_Snd == 0 && obj_Child != null)
				{
					obj_Child.audio.Stop();
				}
			}

			
			Destroy(gameObject);
		}
	}
}
