/*
 * At start, if an ES2 save holds a ShaderLevel tag, the shader on every material of this renderer
 * is replaced. Level 0 uses the cutout vertex-lit shader, and levels 1 and 2 use the plain
 * transparent vertex-lit one. Any other level, or no saved value, leaves the shaders unchanged.
 */
using UnityEngine;

public class Shader_Tree : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
		if(ES2.Exists("BattleCar_RT.DAT?tag=ShaderLevel")==true)
		{
			int nLv = ES2.Load<int>("BattleCar_RT.DAT?tag=ShaderLevel");
			
			for(int i=0;i<renderer.materials.Length;i++)
			{
				switch(nLv)
				{
				case 0:
					renderer.materials[i].shader = Shader.Find("Transparent/Cutout/VertexLit");
					break;
				case 1:
					renderer.materials[i].shader = Shader.Find("Transparent/VertexLit");
					break;
				case 2:
					renderer.materials[i].shader= Shader.Find("Transparent/VertexLit");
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
