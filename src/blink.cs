/*
 * Flickers this object's renderer for a set number of frames after BlinkStart, or indefinitely
 * while g_bAlways is set, then optionally leaves it visible.
 */
using UnityEngine;


public class blink : MonoBehaviour {


	private int     g_nRunCount;
	public  bool    g_bReq = false;
	public  int     nHideTime=5;
	public	int     g_nBlinkTime=30;
	private	bool	g_bVisibleAtTheEnd;
	public bool     g_bAlways;





	// Use this for initialization
	void Start () {
	
	}

	public void BlinkStart(int _nblinktime,bool _bVisibleAfter)
	{
		g_nRunCount       =  0;
		g_bReq            = true;
		g_nBlinkTime      = _nblinktime;
		g_bVisibleAtTheEnd=_bVisibleAfter;
	}




	public void VisAllow(bool _bVis)
	{
		if(_bVis == true)	renderer.enabled = true;
		else			    renderer.enabled = false;
	}





	// Update is called once per frame
	void Update () 
	{
		if((g_bReq==true)||(g_bAlways==true))
		{
			// With nHideTime 5 the renderer is hidden on counts 0, 5, 10 and shown otherwise; a
			// zero nHideTime throws a divide-by-zero.
			if(g_nRunCount%nHideTime==0)	renderer.enabled = false;
			else							renderer.enabled = true;

			g_nRunCount++;
			if((g_nRunCount>g_nBlinkTime)&&(g_bAlways==false))
			{
				g_bReq = false;
				if(g_bVisibleAtTheEnd == true)renderer.enabled = true;
			}
		}
	}



	
}
