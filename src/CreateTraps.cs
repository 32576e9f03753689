/*
 * Every frame adds to a counter. Once the count passes 90 and the static g_b_Allow gate is on, the
 * counter resets and a roll decides whether to place one of four trap prefabs. The trap goes at a
 * random waypoint from gDat_Battle.lis_WayPoint, shifted sideways from its centre, with a fixed
 * 270-degree X rotation.
 */
using UnityEngine;

public class CreateTraps : MonoBehaviour {

	int g_nRunCount;

	public GameObject	g_go_traps000;
	public GameObject	g_go_traps001;
	public GameObject	g_go_traps002;
	public GameObject	g_go_traps003;
	
	public	static bool	g_b_Allow = false;

	void Start () {

	}

	void Update () {
		g_nRunCount++;

		if(g_nRunCount > 90 && g_b_Allow)
		{
			g_nRunCount = 0;

			int	nSize =	gDat_Battle.lis_WayPoint.Count;
			int nWayPoint =	UnityEngine.Random.Range(0,nSize);
			// Range's upper bound is exclusive, so a roll of 0 or 1 gives a 2 in (8 - sceneID)
			// chance: scene 0 gives 2 in 8, and scene 4 gives 2 in 4.
			int	nSpawnRoll = UnityEngine.Random.Range(0,8 - gDat_Battle.g_s_nSceneID);
			
			if(nWayPoint >= 0 && nWayPoint < nSize && nSpawnRoll <= 1)
			{
				Vector3	v3Center = gDat_Battle.lis_WayPoint[nWayPoint].v3Centre;
				Vector3	v3Left_Dir = gDat_Battle.lis_WayPoint[nWayPoint].v3Left_Dir;
				Vector3	v3Right_Dir = gDat_Battle.lis_WayPoint[nWayPoint].v3Right_Dir;
				
				Vector3	v3NewPos = v3Center;

				// nRateDir runs from -5 to 4. A negative value subtracts Left_Dir times a
				// negative, so -3 gives centre + 3*Left_Dir, and 0 keeps the centre.
				int		nRateDir = UnityEngine.Random.Range(0,10) - 5;

				if(nRateDir < 0)
				{
					v3NewPos = v3Center - v3Left_Dir*nRateDir;
				}
				else if(nRateDir >0)
				{
					v3NewPos = v3Center + v3Right_Dir*nRateDir;
				}


				Vector3 v3dir = new Vector3(270f,0f,0f);
				Quaternion rotation = Quaternion.Euler(v3dir);

				// Range(0,5) yields 0 to 4, but the switch handles only 0 to 3, so a roll of 4
				// places no trap.
				int nType = UnityEngine.Random.Range(0,5);

				if(nType >= 0 && nType < 5)
				{
					switch(nType)
					{
					case 0:
						Instantiate(g_go_traps000,v3NewPos,rotation);
						break;
					case 1:
						Instantiate(g_go_traps001,v3NewPos,rotation);
						break;
					case 2:
						Instantiate(g_go_traps002,v3NewPos,rotation);
						break;
					case 3:
						Instantiate(g_go_traps003,v3NewPos,rotation);
						break;
					}
				}
			}
		}
	}
}
