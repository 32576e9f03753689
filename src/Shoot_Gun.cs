/*
 * Fire_Start arms the gun, and Update runs a step cycle that fires one bullet per arming. On the
 * next frame where the run count is a multiple of 5, it shows the renderer, spawns a bullet and
 * sets step 1. On that group's fourth frame it sets step 2, and on the frame after that step 3
 * clears g_bFire. Fire_Start resets step 3 to 0 so the cycle can repeat.
 */
using UnityEngine;

public class Shoot_Gun : MonoBehaviour {

	int	g_nRunCount = 0;



	int	g_nStep = 0;

	int	g_nHitType;

	public	GameObject		gobj_Bullet;

	bool	g_bTargetFound = false;
	GameObject	gobj_Target;

	bool	g_bFire	= true;


	// Use this for initialization
	void Start () 
	{
		g_bFire	= false;
		renderer.enabled = false;
	}
	
	public void Fire_Start()
	{
		g_bFire = true;

		if(g_nStep == 3)
		{
			g_nStep	= 0;
		}
	}

	// Update is called once per frame
	void Update () 
	{
		if(g_nStep == 2)
		{
			g_nStep = 3;
			g_bFire = false;

		}
		if(g_bFire == true)
		{
			if(g_nRunCount%5 == 0)
			{
				
				g_bTargetFound = false;
				renderer.enabled = true;

				g_nStep = 1;

				float			fMinFound	= 1000;

				// The bullet starts one unit ahead of this object along the root's forward
				// direction.
				Vector3	v3Start = transform.position + transform.root.forward;

				Vector3 v3dir = new Vector3(0,0f,0f);
				Quaternion rotation = Quaternion.Euler(v3dir);


				
				GameObject	obj_Bullet = Instantiate(gobj_Bullet,v3Start,rotation) as GameObject;

				if(gDat_Battle.g_nSet_SW_Snd == 0)
				{
					obj_Bullet.audio.Stop();
				}
				
				bullet	scr_Bullet = obj_Bullet.GetComponent<bullet>();
				scr_Bullet.g_v3InitDir = transform.root.forward;

				GameObject[] rootObjects = FindSceneObjectsOfType(typeof(GameObject)) as GameObject[];

				g_bTargetFound = false;

				foreach (GameObject target in rootObjects) 
				{
					if(target.name.Contains("ccc") == true || target.name.Contains("traps") == true || target.name.Contains("caa") == true)
					{
					
						float	fAngle = Vector3.Angle(transform.root.forward, target.transform.position - v3Start);
						float	fDistance = Vector3.Magnitude(target.transform.position - v3Start);

						if(fAngle < 35 && fDistance>1 && fDistance<fMinFound)
						{
							// The threshold becomes 1.5 times the accepted distance, so a later
							// object can replace the current pick while it is within 1.5 times as
							// far. For example, a pick at 10 sets the threshold to 15, and a later
							// object at 14 replaces it and raises the threshold to 21.
							fMinFound = fDistance*1.5f;

							g_bTargetFound	= true;
							gobj_Target = target;

							if(target.name.Contains("caa") == true)
							{
								g_nHitType = 1;
							}
							else if(target.name.Contains("traps") == true)
							{
								g_nHitType = 2;
							}
							else
							{
								g_nHitType = 0;
							}
						}
					}

					// This block sits inside the foreach, so the bullet's direction and speed are
					// rewritten for each scanned object, and the last pass decides them.
					if(g_bTargetFound == false)
					{
						obj_Bullet.transform.forward = transform.root.forward;
						obj_Bullet.rigidbody.velocity = transform.root.forward*80;
					}
					else if(g_bTargetFound == true)
					{
						if(gobj_Target != null)
						{
							Vector3	v3Dir;

							if(g_nHitType == 1)
							{
								// For "caa" targets the aim point is one unit ahead along the
								// target's forward direction, plus 0.05 up.
								v3Dir = gobj_Target.transform.position + 
								gobj_Target.transform.forward + new Vector3(0,0.05f,0) - transform.position;
							}
							else
							{
								v3Dir = gobj_Target.transform.position + new Vector3(0,0.05f,0) - transform.position;
							}

							// Dividing by the magnitude gives a unit direction, so the bullet
							// always moves at 80 units per second toward the aim point.
							Vector3	v3NewDir = v3Dir / v3Dir.magnitude;
							obj_Bullet.transform.forward = v3NewDir;
							obj_Bullet.rigidbody.velocity = v3NewDir*80;
						}
					}

				}

			}
			else
			{
				renderer.enabled = false;

				if(g_nStep == 1 && g_nRunCount%5 == 4)
				 	g_nStep = 2;
			}
		}
			g_nRunCount++;

	}
}
