/*
 * The mine launcher follows the same one-shot step cycle as the gun. Fire_Start arms it and hides
 * the renderer. The next frame whose run count is a multiple of 5 drops one mine at this position,
 * rotated 90 degrees about X. Step 2 comes on that group's fourth frame, and step 3 clears g_bFire
 * on the frame after.
 */
using UnityEngine;

public class Shoot_Mine : MonoBehaviour {

	int		g_nRunCount 	= 	0;

	bool	g_bFire	= false;

	int	g_nStep = 0;

	public	GameObject		gobj_Mine;


	// Use this for initialization
	void Start () 
	{
	
	}
	
	public void Fire_Start()
	{
		g_bFire = true;
		renderer.enabled = false;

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
				g_nStep = 1;

				Vector3	v3Start = transform.position;
				Vector3 v3dir = new Vector3(90,0f,0f);
				Quaternion rotation = Quaternion.Euler(v3dir);

				GameObject obj_Child = Instantiate(gobj_Mine,v3Start,rotation) as GameObject;

				if(gDat_Battle.g_nSet_SW_Snd == 0)
				{
					obj_Child.audio.Stop();
				}
			}
			else
			{
				if(g_nStep == 1 && g_nRunCount%5 == 4)
					g_nStep = 2;
			}
		}

		g_nRunCount++;
	}
}
