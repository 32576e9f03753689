/*
 * Cycles three textures on this renderer every frame, while callers switch visibility through
 * RunStart.
 */
using UnityEngine;

public class dust : MonoBehaviour {

	


	public Texture		g_Tex0;
	public Texture		g_Tex1;
	public Texture		g_Tex2;

	private int         g_nRunCount;
	private int			_Type;

	private bool        g_bShow = false;


	// Use this for initialization
	void Start () {

		renderer.enabled = false;

	}

	
	/// <summary>
	/// Only 1 and 0 act, and only when they change visibility; other values and repeats are
	/// ignored.
	/// </summary>
	public void RunStart(int _Type)
	{
		//--------------- Turn on / off ---------------------
		if((_Type == 1)&&(g_bShow==false))
		{
			renderer.enabled = true;
			g_bShow = true;
		}
		else
		if((_Type == 0)&&(g_bShow==true))
		{
			renderer.enabled = false;
			g_bShow          = false;
		}
	}
	
	
	
	
	
	
	
	// Update is called once per frame
	void Update () 
	{
		if     (g_nRunCount == 0)	renderer.material.mainTexture = g_Tex0;
		else if(g_nRunCount == 1)	renderer.material.mainTexture = g_Tex1;
		else if(g_nRunCount == 2)	renderer.material.mainTexture = g_Tex2;

		// The index wraps 0,1,2,0, so each texture shows one frame in three, even while hidden.
		g_nRunCount++;
		if(g_nRunCount > 2)  g_nRunCount = 0;
		
	}
}
