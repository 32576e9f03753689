/*
 * Applies the same level mapping as shader_norm to every material here, except that level 2 also
 * turns off this object's FS_ShadowSimple component.
 */
using UnityEngine;

public class shader_shadow : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
	{
		if (ES2.Exists("BattleCar_RT.DAT?tag=ShaderLevel"))
		{
			int nLv = ES2.Load<int>("BattleCar_RT.DAT?tag=ShaderLevel");
		
		
			for(int xx=0;xx<renderer.materials.Length;xx++)
			{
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
						// Level 2 requires an FS_ShadowSimple component on this object; it is
						// looked up and disabled once per material.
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
