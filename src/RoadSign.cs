/*
 * The material's main texture cycles every 10 frames: texture0 at frame 10, texture1 at 20, and
 * texture2 at 30, where the counter resets so texture0 returns 10 frames later.
 */
using UnityEngine;

public class RoadSign : MonoBehaviour {

	public	Texture2D texture0;
	public	Texture2D texture1;
	public	Texture2D texture2;

	int	g_nTimeCount;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		g_nTimeCount++;

		if(g_nTimeCount == 10)
		{
			renderer.material.mainTexture = texture0;
		}
		else if(g_nTimeCount == 20)
		{
			renderer.material.mainTexture = texture1;
		}
		else if(g_nTimeCount == 30)
		{
			renderer.material.mainTexture = texture2;
			g_nTimeCount = 0;
		}
	}
}
