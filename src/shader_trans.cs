/*
 * Picks a transparent shader for every material from the stored shader level, leaving materials
 * unchanged when no level is stored.
 */
using UnityEngine;

public class shader_trans : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
		if (ES2.Exists("BattleCar_RT.DAT?tag=ShaderLevel"))
		{
			int  nLv = ES2.Load<int>("BattleCar_RT.DAT?tag=ShaderLevel");


			for(int xx=0;xx<renderer.materials.Length;xx++)
			{
				// Level 0 uses alpha cutout, 1 and 2 use blended vertex-lit; any other level
				// changes nothing.
				switch(nLv)
				{
					case 0:
						renderer.materials[xx].shader = Shader.Find("Transparent/Cutout/VertexLit");
						break;
					
					case 1:
						renderer.materials[xx].shader = Shader.Find("Transparent/VertexLit");
						break;
					
					case 2:
						renderer.materials[xx].shader = Shader.Find("Transparent/VertexLit");
						break;
					
				}
			}
		}

	}

	// Update is called once per frame
	void Update () 
	{
	
	}
}
