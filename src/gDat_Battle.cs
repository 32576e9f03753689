/*
 * Loads the scene's waypoint track from an XML resource into a static list and reads saved
 * settings into static fields that bullet and camfollow read. lis_WayPoint stays null until Start
 * runs, and each Start replaces it with this scene's track. In game mode 3 Start also computes the
 * closed track length.
 */
using UnityEngine;
using System.Collections.Generic;

public class gDat_Battle : MonoBehaviour {



	public    static int ntest;

	public    int  g_nSceneID;	
	public 	  static int g_s_nSceneID;



	public static List<clsWayPoint> lis_WayPoint;
	public static float 	    g_fLen_Track;
	

	//------------- SETTING -------------
	public   static int    g_nSet_View  = 0;
	public   static int    g_nSet_Ctrl  = 0;
	public   static int    g_nSet_SW_Snd  =1;  // 0 off, 1 on
	public   static int    g_nSet_SW_Music=1;
	public   static int    g_nSet_SW_Vibra=1;

	private int    g_nGameMode	=1;


	//****************************************************************
	public class clsWayPoint 
	{
		/// <summary>
		/// One track cross-section: a centre and two edge points, plus fifth-of-offset directions
		/// and their lengths.
		/// </summary>
		public Vector3  v3Centre,v3Left,v3Right;
		public Vector3  v3Left_Dir,v3Right_Dir;
		public float	fLen_Left,fLen_Right;
	}



	void Start () 
	{
		g_s_nSceneID = g_nSceneID;
		lis_WayPoint  = new List<clsWayPoint>();


		//--------------- READ XML -----------------
		TextAsset tex = (TextAsset)Resources.Load("xml/SCENE" + g_nSceneID+"_DAT", typeof(TextAsset));
		// The resource path comes from the scene ID, e.g. 2 gives xml/SCENE2_DAT; a missing
		// resource leaves tex null and this call throws.
		string xmlStr = tex.ToString (); 
		XMLInStream inStream = new XMLInStream(xmlStr);
		

		// Runs once per WAYPOINT element, appending in document order, which sets the track order
		// used below.
		inStream.List("WAYPOINT", delegate(XMLInStream entryStream) 
		{
			
			int nID;
			float x0,y0,z0,x1,y1,z1,x2,y2,z2;
			
			//**************************
			entryStream.Attribute("ID", out nID);
			
			entryStream.Attribute("x0",out x0);
			entryStream.Attribute("y0",out y0);
			entryStream.Attribute("z0",out z0);
			
			entryStream.Attribute("x1",out x1);
			entryStream.Attribute("y1",out y1);
			entryStream.Attribute("z1",out z1);
			
			entryStream.Attribute("x2",out x2);
			entryStream.Attribute("y2",out y2);
			entryStream.Attribute("z2",out z2);
			
			//***************************
			clsWayPoint ow = new clsWayPoint();
			
			ow.v3Centre.x = x0;
			ow.v3Centre.y = y0;
			ow.v3Centre.z = z0;
			
			ow.v3Left.x   = x1;
			ow.v3Left.y   = y1;
			ow.v3Left.z   = z1;

			ow.v3Right.x  = x2;
			ow.v3Right.y  = y2;
			ow.v3Right.z  = z2;
			
			//---------------------
			ow.v3Right_Dir = (ow.v3Left - ow.v3Centre)/5;
			ow.fLen_Right  = Vector3.Magnitude(ow.v3Right_Dir);

			ow.v3Left_Dir  = (ow.v3Right - ow.v3Centre)/5;
			ow.fLen_Left   = Vector3.Magnitude(ow.v3Left_Dir);

			lis_WayPoint.Add(ow);	
		});



		//------------- SAVED SETTINGS IN STORAGE -----
		if(ES2.Exists("BattleCar.DAT?tag=100"))
			g_nSet_View    =ES2.Load<int>("BattleCar.DAT?tag=100");
		
		// Like the view setting, each of these keys overrides its static default only when it
		// exists in storage.
		if(ES2.Exists("BattleCar.DAT?tag=101"))
			g_nSet_Ctrl    =ES2.Load<int>("BattleCar.DAT?tag=101");	

		if(ES2.Exists("BattleCar.DAT?tag=102"))
			g_nSet_SW_Snd    =ES2.Load<int>("BattleCar.DAT?tag=102");

		if(ES2.Exists("BattleCar.DAT?tag=103"))
			g_nSet_SW_Music    =ES2.Load<int>("BattleCar.DAT?tag=103");
		
		if(ES2.Exists("BattleCar.DAT?tag=104"))
			g_nSet_SW_Vibra    =ES2.Load<int>("BattleCar.DAT?tag=104");


		if(ES2.Exists("BattleCar_RT.DAT?tag=200"))	
			g_nGameMode    = ES2.Load<int>("BattleCar_RT.DAT?tag=200");
		
		//--------- PRE-Calculate ----------------
		if(g_nGameMode == 3)
		{
			// Sums centre-to-centre segments and closes the loop from last back to first; centres
			// (0,0,0),(3,0,0),(3,4,0) give 3+4+5=12. This needs at least one waypoint, and in
			// other modes g_fLen_Track keeps its earlier value.
			int nn,nAry;
			g_fLen_Track = 0;
			for(nn=0;nn<lis_WayPoint.Count -1;nn++)
			{
				Vector3 v3Segment = lis_WayPoint[nn].v3Centre - lis_WayPoint[nn+1].v3Centre;
				g_fLen_Track+=v3Segment.magnitude;
			}

			nAry         = lis_WayPoint.Count -1;
			Vector3 v3Closing = lis_WayPoint[0].v3Centre - lis_WayPoint[nAry].v3Centre;
			g_fLen_Track+=v3Closing.magnitude;
		}
	


	}



	void Update () 
	{
		
	}





}
