/*
 * Downgrades every material's shader on this object by the stored shader level; without a stored
 * level nothing changes.
 */
using UnityEngine;

public class shader_car : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
	{
	
		if (ES2.Exists("BattleCar_RT.DAT?tag=ShaderLevel"))
		{
			int nLv = ES2.Load<int>("BattleCar_RT.DAT?tag=ShaderLevel");
		
		
			for(int xx=0;xx<renderer.materials.Length;xx++)
			{
				// Level 0 keeps the materials, 1 uses mobile vertex-lit, and 2 uses unlit and also
				// disables FS_ShadowSimple; other levels change nothing.
				switch(nLv)
				{
					case 0:
						break;
					
					case 1:
						renderer.materials[xx].shader = Shader.Find("Mobile/VertexLit (Only Directional Lights)");
						break;
					
					case 2:
						renderer.materials[xx].shader = Shader.Find("Unlit/Texture");
						FS_ShadowSimple  setup     = (FS_ShadowSimple)GetComponent("FS_ShadowSimple");
						setup.enabled = false;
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
