/*
 * Fire_Start arms the launcher. On the next frame whose run count is a multiple of 5, it shows the
 * renderer and launches one missile with the root's rotation and a velocity of 30 along the root's
 * forward direction. The same step cycle, 1 then 2 then 3, then ends firing until Fire_Start is
 * called again.
 */
using UnityEngine;

public class Shoot_Missile : MonoBehaviour {

	int		g_nRunCount 	= 0;
	
	bool	g_bFire	= false;

	int	g_nStep = 0;

	public	GameObject		gobj_Missile;


	// Use this for initialization
	void Start () 
	{
		g_bFire = false	;
		renderer.enabled = false;

		if(g_nStep == 3)
		{
			g_nStep	= 0;
		}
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
				renderer.enabled = true;
				g_nStep = 1;

				// Dividing forward by 1.2 places the missile about 0.83 units ahead of this
				// object.
				Vector3	v3Start = transform.position + transform.root.forward / 1.2f;
			
				GameObject obj_Missile = Instantiate(gobj_Missile, v3Start,transform.root.rotation) as GameObject;

				if(obj_Missile != null)
				{
					if(gDat_Battle.g_nSet_SW_Snd == 0)
					{
						obj_Missile.audio.Stop();
					}
					
					obj_Missile.rigidbody.velocity = transform.root.forward*30;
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
