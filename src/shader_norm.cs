/*
 * Swaps every material's shader on this object for a cheaper one chosen by the stored shader
 * level.
 */
using UnityEngine;

public class shader_norm : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
	{	        

		if (ES2.Exists("BattleCar_RT.DAT?tag=ShaderLevel"))
		{
			int  nLv = ES2.Load<int>("BattleCar_RT.DAT?tag=ShaderLevel");


			for(int xx=0;xx<renderer.materials.Length;xx++)
			{
				// Level 0 selects mobile vertex-lit, 1 and 2 select unlit; other values, or no
				// stored level, leave the materials as authored.
				switch(nLv)
				{
					case 0:
						renderer.materials[xx].shader = Shader.Find("Mobile/VertexLit (Only Directional Lights)");
						break;
					
					case 1:
						renderer.materials[xx].shader = Shader.Find("Unlit/Texture");
						break;
					
					case 2:
						renderer.materials[xx].shader = Shader.Find("Unlit/Texture");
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
