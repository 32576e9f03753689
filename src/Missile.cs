/*
 * A homing missile searches every frame until it picks a target. It takes the nearest object whose
 * name contains "caa", "ccc" or "traps", lies within 90 degrees of its forward direction and is
 * closer than 1000 units. From then on it steers by blending its forward direction toward the
 * target and setting its velocity from that blend. It destroys itself after 210 frames, or on its
 * first collision, where it spawns a hit effect.
 */
using UnityEngine;

public class Missile : MonoBehaviour {

	int	g_nTimeCount;

	public	GameObject	gobj_Hit000;
	GameObject	gobj_Target;

	int	nRunCount = 0;

	bool	g_bTargetFound = false;
	float	g_fLerpRate = 0;

	bool	g_bDoneJob = false;

	// Use this for initialization
	void Start () 
	{
	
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

		
		// Destroy takes effect after the frame's updates, so the steering below still runs on this
		// frame.
		if(g_nTimeCount > 210)
			Destroy(gameObject);

		nRunCount++;

		if(g_bTargetFound == false)
		{
			float	fMinFound	= 1000;

			GameObject[] rootObjects = FindSceneObjectsOfType(typeof(GameObject)) as GameObject[];
			foreach (GameObject target in rootObjects) 
			{

				if(target.name.Contains("caa") == true || target.name.Contains("ccc") == true || target.name.Contains("traps") == true)
				{
					float	fAngle = Vector3.Angle(transform.forward, target.transform.position - transform.position);
					float	fDistance = Vector3.Magnitude(target.transform.position - transform.position);
					
					if(fAngle < 90 && fDistance<fMinFound)
					{
						fMinFound = fDistance;
						g_bTargetFound	= true;
						gobj_Target = target;
					}
				}
			}
		}


		if(g_bTargetFound == true)
		{
			if(gobj_Target != null)
			{
				Vector3	v3Dir = gobj_Target.transform.position + new Vector3(0,0.05f,0) - transform.position;
				float	fDistance = v3Dir.magnitude;
				
				Vector3	v3NewDir = v3Dir / fDistance;
				
				// The blend rate rises by 0.02 each frame and caps at 1, so after 50 frames the
				// forward direction snaps fully onto the target. Within 20 units the rate is held
				// at 0.5 instead.
				g_fLerpRate += 0.02f;

				if(g_fLerpRate>1)
					g_fLerpRate = 1;

				if(fDistance<20)
				{
					g_fLerpRate = 0.5f;
				}

				Vector3	v3Lerp	= Vector3.Lerp(transform.forward,v3NewDir,g_fLerpRate);

				Vector3	v3ToPos = v3Lerp * 10 + transform.position;
				transform.LookAt(v3ToPos);

				// Speed is 20 times the blended vector, and that vector is shorter than 1 when the
				// two directions differ. Nearly opposite directions blended at 0.5 give a speed
				// close to zero.
				rigidbody.velocity = v3Lerp*20;
			}			
		}
	}


	void OnCollisionEnter(Collision collision) 
	{
		if(g_bDoneJob == true)
			return;

		g_bDoneJob = true;

		ContactPoint contact = collision.contacts[0];
		Quaternion rot = Quaternion.FromToRotation(Vector3.up, contact.normal);
		Vector3 pos = contact.point;
		
		GameObject obj_Child = Instantiate(gobj_Hit000,pos,rot) as GameObject;

		if(gDat_Battle.g_nSet_SW_Snd == 0)
		{
			obj_Child.audio.Stop();
		}

		Destroy(gameObject);
	}
}
