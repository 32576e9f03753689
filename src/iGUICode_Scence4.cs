/*
 * Runs one race scene's HUD and race flow in Unity. It reads saved settings and item stocks
 * through ES2, spawns the player and CPU cars as CarAI prefabs, runs a timed start countdown,
 * passes touch and keyboard input to the player's CarAI, and at race end scores the run, pays
 * coins and saves progress. Start loads state and allocates gobjs_Car. The first Update then
 * builds the cars and the position map, and later Update calls refresh the map markers and speed
 * needle each frame and the labels, rank and end-of-race checks every tenth frame. The pause state
 * in g_nPopUpMenuStage gates most input handlers. Leaving the race writes values into
 * PreviewLabs.PlayerPrefs, sets the static g_bReqGotoTrackSel and loads level 1.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class iGUICode_Scence4 : MonoBehaviour {

	/// <summary>
	/// Element references hidden from the Inspector. The code below uses container1 as the in-race
	/// HUD, container2 as the result panel, container3 as the pause popup, image4 as the track
	/// position map and image15 to image21 as the markers for car slots 0 to 6 drawn on that map.
	/// </summary>
	[HideInInspector]
	public iGUI.iGUIImage image59;
	[HideInInspector]
	public iGUI.iGUIImage image58;
	[HideInInspector]
	public iGUI.iGUIImage image57;
	[HideInInspector]
	public iGUI.iGUIImage image56;
	[HideInInspector]
	public iGUI.iGUIImage image55;
	[HideInInspector]
	public iGUI.iGUIImage image54;
	[HideInInspector]
	public iGUI.iGUIImage image53;
	[HideInInspector]
	public iGUI.iGUIImage image52;
	[HideInInspector]
	public iGUI.iGUIImage image51;
	[HideInInspector]
	public iGUI.iGUIImage image50;
	[HideInInspector]
	public iGUI.iGUIImage image49;
	[HideInInspector]
	public iGUI.iGUIImage image48;
	[HideInInspector]
	public iGUI.iGUIImage image47;
	[HideInInspector]
	public iGUI.iGUIImage image46;
	[HideInInspector]
	public iGUI.iGUIButton button13;
	[HideInInspector]
	public iGUI.iGUIButton button12;
	[HideInInspector]
	public iGUI.iGUIButton button11;
	[HideInInspector]
	public iGUI.iGUIImage image45;
	[HideInInspector]
	public iGUI.iGUIButton button10;
	[HideInInspector]
	public iGUI.iGUIImage image44;
	[HideInInspector]
	public iGUI.iGUIImage image43;
	[HideInInspector]
	public iGUI.iGUIImage image42;
	[HideInInspector]
	public iGUI.iGUIButton button9;
	[HideInInspector]
	public iGUI.iGUIButton button8;
	[HideInInspector]
	public iGUI.iGUIProgressBar progressBar1;
	[HideInInspector]
	public iGUI.iGUIImage image41;
	[HideInInspector]
	public iGUI.iGUISwitch switch1;
	[HideInInspector]
	public iGUI.iGUIImage image40;
	[HideInInspector]
	public iGUI.iGUIImage image39;
	[HideInInspector]
	public iGUI.iGUIImage image38;
	[HideInInspector]
	public iGUI.iGUIContainer container3;
	[HideInInspector]
	public iGUI.iGUIButton button7;
	[HideInInspector]
	public iGUI.iGUILabel label15;
	[HideInInspector]
	public iGUI.iGUILabel label14;
	[HideInInspector]
	public iGUI.iGUILabel label13;
	[HideInInspector]
	public iGUI.iGUIButton button2;
	[HideInInspector]
	public iGUI.iGUIButton button1;
	[HideInInspector]
	public iGUI.iGUIImage image37;
	[HideInInspector]
	public iGUI.iGUIImage image36;
	[HideInInspector]
	public iGUI.iGUILabel label12;
	[HideInInspector]
	public iGUI.iGUILabel label11;
	[HideInInspector]
	public iGUI.iGUILabel label10;
	[HideInInspector]
	public iGUI.iGUILabel label9;
	[HideInInspector]
	public iGUI.iGUIImage image35;
	[HideInInspector]
	public iGUI.iGUIImage image34;
	[HideInInspector]
	public iGUI.iGUIImage image33;
	[HideInInspector]
	public iGUI.iGUILabel label8;
	[HideInInspector]
	public iGUI.iGUILabel label7;
	[HideInInspector]
	public iGUI.iGUILabel label6;
	[HideInInspector]
	public iGUI.iGUILabel label5;
	[HideInInspector]
	public iGUI.iGUIImage image32;
	[HideInInspector]
	public iGUI.iGUIImage image31;
	[HideInInspector]
	public iGUI.iGUIImage image30;
	[HideInInspector]
	public iGUI.iGUIImage image29;
	[HideInInspector]
	public iGUI.iGUIImage image28;
	[HideInInspector]
	public iGUI.iGUIImage image27;
	[HideInInspector]
	public iGUI.iGUIImage image26;
	[HideInInspector]
	public iGUI.iGUIContainer container2;
	[HideInInspector]
	public iGUI.iGUIImage image25;
	[HideInInspector]
	public iGUI.iGUIImage image24;
	[HideInInspector]
	public iGUI.iGUIImage image23;
	[HideInInspector]
	public iGUI.iGUIImage image22;
	[HideInInspector]
	public iGUI.iGUILabel label4;
	[HideInInspector]
	public iGUI.iGUILabel label3;
	[HideInInspector]
	public iGUI.iGUILabel label2;
	[HideInInspector]
	public iGUI.iGUILabel label1;
	[HideInInspector]
	public iGUI.iGUIImage image21;
	[HideInInspector]
	public iGUI.iGUIImage image20;
	[HideInInspector]
	public iGUI.iGUIImage image19;
	[HideInInspector]
	public iGUI.iGUIImage image18;
	[HideInInspector]
	public iGUI.iGUIImage image17;
	[HideInInspector]
	public iGUI.iGUIImage image16;
	[HideInInspector]
	public iGUI.iGUIImage image15;
	[HideInInspector]
	public iGUI.iGUIImage image14;
	[HideInInspector]
	public iGUI.iGUIImage image13;
	[HideInInspector]
	public iGUI.iGUIImage image12;
	[HideInInspector]
	public iGUI.iGUIImage image11;
	[HideInInspector]
	public iGUI.iGUIImage image10;
	[HideInInspector]
	public iGUI.iGUIImage image9;
	[HideInInspector]
	public iGUI.iGUIImage image8;
	[HideInInspector]
	public iGUI.iGUIImage image7;
	[HideInInspector]
	public iGUI.iGUIImage image6;
	[HideInInspector]
	public iGUI.iGUIImage image5;
	[HideInInspector]
	public iGUI.iGUIImage image4;
	[HideInInspector]
	public iGUI.iGUIImage image3;
	[HideInInspector]
	public iGUI.iGUIImage image2;
	[HideInInspector]
	public iGUI.iGUIImage image1;
	[HideInInspector]
	public iGUI.iGUIContainer container1;
	[HideInInspector]
	public iGUI.iGUIRoot root1;
	
	/// <summary>
	/// Number of cars in the race. Create_Cars overrides it per mode and track. It must stay at 7
	/// or below, because gobjs_Car has 7 slots and the marker switches in MapPos_update and
	/// Update_Image_PosMap only handle indices 0 to 6.
	/// </summary>
	private	int		g_nTotalCar					= 7;
	/// <summary>
	/// True until the first Update call, which creates the cars and lays out the HUD. This work has
	/// to wait for Start to allocate gobjs_Car and load the saved game mode.
	/// </summary>
	private	bool	g_bInitPlay					= true;

	/// <summary>
	/// Sound, music and vibration switches, where 1 means on. Start replaces them with the values
	/// saved under BattleCar.DAT tags 102, 103 and 104 when those keys exist.
	/// </summary>
	private	int		g_nSet_SW_Snd		= 1;
	private	int		g_nSet_SW_Music		= 1;
	private	int		g_nSet_SW_Vibra		= 1;
	
	private	int		g_nGameMode					= 1;	// 1 = NORMAL MODE
															// 2 = TIME_TRIAL
															// 3 = SPRINT

	// temp value + scene 0
	private	int		g_nRec_Item_Speed			= 2;
	/// <summary>
	/// Player item stocks carried between scenes. Start loads them from BattleCar_RT.DAT tags 2 to
	/// 5. The item key handlers and the CarAI UI-update flag copy them back from the player's car,
	/// and the result screens save them to the same tags.
	/// </summary>
	private	int		g_nRec_Item_Gun				= 20;
	private	int		g_nRec_Item_Missile			= 5;
	private	int		g_nRec_Item_Mine			= 5;
	
	/// <summary>
	/// Opacity of the control hint images. Update lowers it by 0.04 per frame, so from 1.5 it stays
	/// fully opaque for about 13 frames and reaches zero after about 38. While it is above zero,
	/// steering input is cleared every frame.
	/// </summary>
	private	float	g_fEduOpt					= 1.5f;

	/// <summary>
	/// World-space extent covered by the position map. Update_Image_PosMap takes it from the
	/// scene's PosMapSize.
	/// </summary>
	private	float	g_fMapWidth					= 100.0f;
	/// <summary>
	/// Screen-space centre of the position map image, which is the origin the car markers are
	/// placed around.
	/// </summary>
	private	float	g_fMap_Mid_X, g_fMap_Mid_Y;
	/// <summary>
	/// Map pixels per world unit. For example, a 200-pixel-wide map with g_fMapWidth 100 gives 2.
	/// </summary>
	private float	g_fMap_Mid_X_Ratio, g_fMap_Mid_Y_Ratio;

	/// <summary>
	/// Background music. It starts looping at the GO stage of the countdown if the music switch is
	/// 1, and image40_Click stops it before a restart.
	/// </summary>
	public AudioSource bgmMusic;
	
	/// <summary>
	/// Spawned cars, with index 0 always the player's car. Start allocates 7 slots and Create_Cars
	/// fills the first g_nTotalCar of them.
	/// </summary>
	GameObject[]	gobjs_Car; 
	
	/// <summary>
	/// Current steering request: -1 is left, 1 is right, 0 is none. Update turns it into a CarAI
	/// call each frame, but only for control type 0.
	/// </summary>
	private	int		g_nPlayerMoveDir			= 0;

	// link to TrackSelection
	public	static	bool g_bReqGotoTrackSel		= false;


	/// <summary>
	/// When this is 1, every result screen shows image54 in place of the restart image image35. The
	/// value is loaded from the NoRestart tag.
	/// </summary>
	private int	g_n_No_Restart				= 0;
	/// <summary>
	/// When true, Create_Cars limits the race to two cars and one lap and leaves the player's car
	/// under AI control.
	/// </summary>
	private	bool	g_b_AutoRun				= false;
	/// <summary>
	/// Saved control type from tag 101. Start copies it into g_nPlayerControlType.
	/// </summary>
	private	int		g_nSet_Ctrl					= 0;
	/// <summary>
	/// Running award total, stored under BattleCar_RT.DAT tag 10. Each reward adds to it, and the
	/// exit handlers hand it on through PlayerPrefs.
	/// </summary>
	private	int		g_nRec_Acc_Score_New;
	/// <summary>
	/// Player's finishing position, set by the live ranking in mode 1 and again by the final
	/// ranking in the result block.
	/// </summary>
	private	int   	g_nPlayer_Rank				= 0;
	/// <summary>
	/// Control layout. Type 0 shows the steering images image6 to image9 and steers from
	/// g_nPlayerMoveDir. Type 1 moves and enlarges the brake buttons and shows image2. The value is
	/// also copied into the player's CarAI.
	/// </summary>
	private	int		g_nPlayerControlType		= 0;
	/// <summary>
	/// Frame counter for an item press. An item key-down sets it to 1, Update increments it each
	/// frame, and it resets to 0 once it passes 5.
	/// </summary>
	private	int		g_nItemClickTime			= 0;
	private int		g_nTurnClickTime			= 0;
	
	/// <summary>
	/// Frame counter that drives the alternating image13 and image14 flash in Update.
	/// </summary>
	private int 	g_nGlobalRunCount			= 0;
	
	/// <summary>
	/// Becomes 1 at the GO stage of the countdown. Until then, Update clears steering input every
	/// frame.
	/// </summary>
	private int		g_nBattleStart				= 0;
	/// <summary>
	/// Pause state: 0 is racing and 1 is the popup open. The values 10 and 11 are transient states
	/// used on Android while Escape or Menu is held, so a held key toggles the popup only once.
	/// </summary>
	private	int		g_nPopUpMenuStage			= 0;
	/// <summary>
	/// Lap time text captured while the player is still running. The result screens show it after
	/// the car stops.
	/// </summary>
	private	string	g_strPlayer_Time;
	
	private	int		g_nSpeedUpStage				= 0;	
	/// <summary>
	/// Counts Update calls so that the labels, ranking and result checks run once every 10 frames.
	/// </summary>
	private	int		g_nRunCount					= 0;
	/// <summary>
	/// Seconds since the countdown began, scaled by Time.timeScale, so pausing also holds the
	/// countdown.
	/// </summary>
	private	float	g_fBattleStartCountDown		= 0;
	/// <summary>
	/// Countdown stage: 0 is waiting, 1 to 3 are the digits shown, 8 means the race has started and
	/// GO is showing, and 9 means the countdown is finished.
	/// </summary>
	private	int		g_nBattleStartCountDownStage = 0;
		
	private	int		g_nTrackSel					=0;
	/// <summary>
	/// Target distance and coin award for modes 2 and 3. They are parsed on the first frame from
	/// the scene's "distance_award" prize string.
	/// </summary>
	private	int		g_nTg_Dist					=0;
	private	int		g_nTg_Award					=0;
	
	/// <summary>
	/// Sound effect slots filled in XML order. The IDs used here are 0 to 2 for the countdown
	/// digits, 3 for GO, 4 for menu clicks and 5 for braking.
	/// </summary>
	private 	AudioSource[]   sSndEffect;
    /// <summary>
    /// Adds one AudioSource per BATTLE entry in xml/UI_Snd, loading each clip from snd/ plus its
    /// NAME attribute. The XML may list at most 12 entries, because the array has 12 slots, and the
    /// order of the entries fixes the IDs passed to SndEffect_Play.
    /// </summary>
    private 	void SndEffect_Init_T2() {
		sSndEffect 	= new AudioSource[12];
      	TextAsset tsSND = Resources.Load("xml/UI_Snd", typeof(TextAsset)) as TextAsset;
      	int nAddCount=0;
      	XMLInStream xmlIn=new XMLInStream(tsSND.ToString());
    	xmlIn.List("BATTLE",delegate(XMLInStream entryStream) {
        	string 		strSndName;
        	entryStream.Attribute("NAME",out strSndName);

        	sSndEffect[nAddCount]	= gameObject.AddComponent("AudioSource")	as AudioSource;
            AudioClip sndClip = Resources.Load("snd/"+ strSndName, typeof(AudioClip)) as AudioClip;
			sSndEffect[nAddCount].clip= sndClip;		           
			sSndEffect[nAddCount].volume		= 1.0f;
			nAddCount++;
		});
	}
	
	/// <summary>
	/// Player car index into XML_DB.g_lis_Car, loaded from BattleCar_RT.DAT tag 1. Its default is
	/// 0.
	/// </summary>
	private int g_nCarSel;

	/// <summary>
	/// Loads the track's position-map texture and derives the map centre and scale, then hides the
	/// markers for car slots that are not used. It must run after Create_Cars has set g_nTotalCar.
	/// For example, with 4 cars the loop runs for n = 4 to 6 and disables image19 to image21.
	/// </summary>
	private	void 	Update_Image_PosMap() {
		int nTrackID	= gDat_Battle.g_s_nSceneID;
		image4.image	= Resources.Load("map/"+XML_DB.g_lis_Scene[nTrackID].PosMapName) as Texture;					// set track pos map
		
		g_fMapWidth		= XML_DB.g_lis_Scene[nTrackID].PosMapSize;

		Rect rcMap		= image4.getAbsoluteRect(); // world pos & size
		g_fMap_Mid_X	= rcMap.x + rcMap.width/2;
		g_fMap_Mid_Y	= rcMap.y + rcMap.height/2;
		
		// Both ratios divide by the same world width, so the map treats the track area as square.
		g_fMap_Mid_X_Ratio = rcMap.width/g_fMapWidth;
		g_fMap_Mid_Y_Ratio = rcMap.height/g_fMapWidth;

		for(int n=g_nTotalCar; n<7; n++) {
			switch(n) {
				case 2: image17.setEnabled(false);break;
				case 3: image18.setEnabled(false);break;
				case 4: image19.setEnabled(false);break;
				case 5: image20.setEnabled(false);break;
				case 6: image21.setEnabled(false);break;
			}
		}			
	}
	
	/// <summary>
	/// Plays a slot only when the sound switch is 1. _ID must point at a slot that
	/// SndEffect_Init_T2 filled.
	/// </summary>
	void SndEffect_Play(int _ID)	{
		if(g_nSet_SW_Snd==1) 
    		sSndEffect[_ID].Play();
    }
	
	/// <summary>
	/// Applies the layout for the current control type and tells the player's CarAI which type is
	/// in use. The brake buttons are shifted from their current positions using integer screen
	/// divisions; for example, on an 800-pixel-wide screen 800/64 gives 12. Switching from type 1
	/// to type 0 cancels the vertical shift on button9 but gives button8 a fixed absolute position.
	/// Both branches reset the hint fade to 1.5, so the hints reappear.
	/// </summary>
	void Touch_Disp_Update() {
		CarAI  		thisCarAI 	= gobjs_Car[0].GetComponent<CarAI>();
		
		Rect		rt8	 		= button8.getAbsoluteRect();
		Rect		rt9	 		= button9.getAbsoluteRect();		
		
		Vector2		pos8		= Vector2.zero;
		pos8.x 					= rt8.x;
		pos8.y 					= rt8.y;

		Vector2		pos9		= Vector2.zero;
		pos9.x 					= rt9.x;
		pos9.y 					= rt9.y;
		
		// Type 1 lifts both brake buttons by a quarter of the screen height, spreads them apart
		// and shows them enlarged at low opacity.
		if(g_nPlayerControlType==1) {
			image37.image 				= Resources.Load("game/zhongli") as Texture;
			thisCarAI.g_PlayerControlType 	= 1;	
		
			pos8.x					       -= (Screen.width/64);
			pos8.y							-= (Screen.height/4);
			button8.setPosition(pos8);		
			button8.setOpacity(0.1f);
			button8.setScale(1.5f);

			pos9.x						   += (Screen.width/64);
			pos9.y							-= (Screen.height/4);
			button9.setPosition(pos9);		
			button9.setOpacity(0.1f);
			button9.setScale(1.5f);
			
			image6.setEnabled(false);
			image7.setEnabled(false);
			image8.setEnabled(false);
			image9.setEnabled(false);
			g_fEduOpt						 = 1.5f;	
			image2.setEnabled(true);
		}
		else {
			image37.image 				= Resources.Load("game/chuping") as Texture;
			thisCarAI.g_PlayerControlType 	= 0;	

			// Type 0 sizes button8 from the screen width and pins it to the bottom-left corner,
			// one button height above the bottom edge.
			button8.setWidth((Screen.width/7));			
			button8.setHeight((Screen.width/8));			
		
			pos8.x					= (Screen.width/35);
			pos8.y					= Screen.height - (Screen.width/8);
			button8.setPosition(pos8);		
			button8.setOpacity(1.0f);
			button8.setScale(1.0f);
			
			pos9.x						   -= (Screen.width/64);
			pos9.y							+= (Screen.height/4);
									
			button9.setPosition(pos9);		
			button9.setOpacity(1.0f);
			button9.setScale(1.0f);
			
			image6.setEnabled(true);
			image7.setEnabled(true);
			g_fEduOpt					 =1.5f;
			image8.setEnabled(true);
			image9.setEnabled(true);
			image2.setEnabled(false);
		}
		
	}
	/// <summary>
	/// Registers this component for getInstance and stops the screen from dimming during the race.
	/// </summary>
	private	void Awake() {
		instance = this;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;		
	}
	
	/// <summary>
	/// Returns the component from the most recent Awake. It is null before any Awake has run.
	/// </summary>
	public static	iGUICode_Scence4 getInstance(){
		return instance;
	}
	
	private	static	iGUICode_Scence4	instance = null;
	
    /// <summary>
    /// Static value that every exit-to-level-1 handler sets to 888 before the scene loads.
    /// </summary>
    public static int 	g_nTestValue = 123;

	/// <summary>
	/// Cycles the camera view 0, 1, 2 and back to 0, saves it to tag 100 and swaps the eye icon to
	/// match. It is ignored while the pause popup is open.
	/// </summary>
	public void image3_Click(iGUI.iGUIImage caller){
		if(g_nPopUpMenuStage==1)
			return;

		gDat_Battle.g_nSet_View++;	
		if(gDat_Battle.g_nSet_View>2)	gDat_Battle.g_nSet_View = 0;
		ES2.Save( gDat_Battle.g_nSet_View, "BattleCar.DAT?tag=100");
				
		if(gDat_Battle.g_nSet_View==0)		image3.image = Resources.Load("game/eye_3") 	as Texture;
		else	if(gDat_Battle.g_nSet_View==1)		image3.image = Resources.Load("game/eye_1_T0") 	as Texture;
		else	if(gDat_Battle.g_nSet_View==2)		image3.image = Resources.Load("game/eye_1_T1") 	as Texture;
	}

	
    /// <summary>
    /// Leaves for level 1. Before loading, it stores the game mode, item stocks and award total in
    /// PlayerPrefs and sets g_bReqGotoTrackSel so the next scene can see the request.
    /// </summary>
    public void image33_Click(iGUI.iGUIImage caller) {
	    g_nTestValue = 888;
		PreviewLabs.PlayerPrefs.SetInt( "WordGUIStatus",1);		
		PreviewLabs.PlayerPrefs.SetInt( "GameMode",   g_nGameMode);		

		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Gun",			g_nRec_Item_Gun		);		
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Speed",         g_nRec_Item_Speed	);	
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Missile",		g_nRec_Item_Missile	);		
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Mine",			g_nRec_Item_Mine	);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Acc_Score_New",		g_nRec_Acc_Score_New		);	
		print ("g_nRec_Acc_Score_New   "+g_nRec_Acc_Score_New );						
    	g_bReqGotoTrackSel = true;
		Application.LoadLevel(1);
	}

	/// <summary>
	/// Same exit as image33_Click, for a second on-screen image.
	/// </summary>
	public void image53_Click(iGUI.iGUIImage caller) {
		g_nTestValue = 888;
		PreviewLabs.PlayerPrefs.SetInt( "WordGUIStatus",1);		
		PreviewLabs.PlayerPrefs.SetInt( "GameMode",   g_nGameMode);		

		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Gun",			g_nRec_Item_Gun		);		
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Speed",         g_nRec_Item_Speed	);	
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Missile",		g_nRec_Item_Missile	);		
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Mine",			g_nRec_Item_Mine	);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Acc_Score_New",		g_nRec_Acc_Score_New		);	
		print ("g_nRec_Acc_Score_New   "+g_nRec_Acc_Score_New );						
    	g_bReqGotoTrackSel = true;
		Application.LoadLevel(1);
	}
	
	/// <summary>
	/// Opens the pause popup. Time.timeScale 0 freezes deltaTime-based timing such as the countdown
	/// and race time, while Update and input keep running.
	/// </summary>
	public void image5_Click(iGUI.iGUIImage caller) {
		if(g_nPopUpMenuStage==1)
			return;
		SndEffect_Play(4);
	
		container3.setEnabled(true);
		Time.timeScale		= 0;
		g_nPopUpMenuStage	= 1;
	}

    public   static  string g_strLabel4content;

	/// <summary>
	/// Toggles the control layout, reapplies it, and saves it under tag 101, which Start reads back
	/// as g_nSet_Ctrl next time.
	/// </summary>
	public void image37_Click(iGUI.iGUIImage caller) {
		if(g_nPopUpMenuStage==1)
			return;
		
		SndEffect_Play(4);
			
		if(g_nPlayerControlType==0)	
			g_nPlayerControlType=1;
		else
			g_nPlayerControlType=0;

			 
		Touch_Disp_Update();
		ES2.Save( g_nPlayerControlType,     "BattleCar.DAT?tag=101");			
	}

	/// <summary>
	/// Closes the pause popup and restores normal time.
	/// </summary>
	public void image38_Click(iGUI.iGUIImage caller) {  	
		g_nPopUpMenuStage	= 0;		
		SndEffect_Play(4);			
		container3.setEnabled(false);
		Time.timeScale		= 1;
		g_nPopUpMenuStage	= 0;		
    }

	/// <summary>
	/// Exits from the pause popup to level 1. It restores Time.timeScale first, because that value
	/// is global and would otherwise stay at 0 in the loaded level.
	/// </summary>
	public void image39_Click(iGUI.iGUIImage caller) {  	
		g_nPopUpMenuStage	= 0;			
		SndEffect_Play(4);			
		container3.setEnabled(false);
		Time.timeScale		= 1;
	    g_nTestValue = 888;
		PreviewLabs.PlayerPrefs.SetInt( "WordGUIStatus",1);			
		PreviewLabs.PlayerPrefs.SetInt( "GameMode",   g_nGameMode);		

		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Gun",			g_nRec_Item_Gun		);		
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Speed",         g_nRec_Item_Speed	);	
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Missile",		g_nRec_Item_Missile	);		
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Mine",			g_nRec_Item_Mine	);
		
		g_bReqGotoTrackSel = true;
		Application.LoadLevel(1);
    }

	/// <summary>
	/// Restarts the race from the pause popup. The music is stopped so the next GO stage can start
	/// it again.
	/// </summary>
	public void image40_Click(iGUI.iGUIImage caller) {  	
		g_nPopUpMenuStage	= 0;		
		SndEffect_Play(4);			
		bgmMusic.Stop();
		container3.setEnabled(false);
		reStartGame();
		Time.timeScale		= 1;		
    }

	/// <summary>
	/// Goes on to the next track when it is unlocked. For example, in scene 2 it saves 3 to tag
	/// 201, reads SL3 (which defaults to 1 when absent) and loads level 5 only if SL3 is 0.
	/// Otherwise, or on the last track where the index is clamped, it writes the exit values and
	/// returns to level 1.
	/// </summary>
	public void image34_Click(iGUI.iGUIImage caller) {
		int		nTrackID		= gDat_Battle.g_s_nSceneID+3;
		int		nCurTrackID		= gDat_Battle.g_s_nSceneID+1;
		
		if(nCurTrackID>=XML_DB.g_lis_Scene.Count) {
			nCurTrackID			= XML_DB.g_lis_Scene.Count-1;
		}		
		ES2.Save( nCurTrackID, "BattleCar_RT.DAT?tag=201");		
		
		string	strSL	= "SL"+nCurTrackID;
		int		nSL		= 1;
		if(ES2.Exists("BattleCar.DAT?tag="+strSL)) {
			nSL			   = ES2.Load<int>("BattleCar.DAT?tag="+strSL);
		}
				
		if(gDat_Battle.g_s_nSceneID+1<XML_DB.g_lis_Scene.Count && nSL==0) {
			Application.LoadLevel(nTrackID);
		}
		else {
			g_nTestValue = 888;
			PreviewLabs.PlayerPrefs.SetInt( "WordGUIStatus",1);		
			PreviewLabs.PlayerPrefs.SetInt( "GameMode",   g_nGameMode);
	
			PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Gun",			g_nRec_Item_Gun		);		
			PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Speed",         g_nRec_Item_Speed	);	
			PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Missile",		g_nRec_Item_Missile	);		
			PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Mine",			g_nRec_Item_Mine	);
			PreviewLabs.PlayerPrefs.SetInt("g_nRec_Acc_Score_New",		g_nRec_Acc_Score_New	);	
			
			g_bReqGotoTrackSel = true;
			Application.LoadLevel(1);
		}		
	}	
	/// <summary>
	/// Releasing left clears the steering request and restores the arrow icon's size. Like the
	/// other handlers, it is ignored while paused.
	/// </summary>
	private	void	Act_Move_Left_KeyUp(){
		if(g_nPopUpMenuStage==1){
        	return;
    	}
    	g_nPlayerMoveDir = 0;
 		image7.setScale(1.0f);
	}
	
	/// <summary>
	/// Pressing left requests left steering, which Update sends to CarAI as code 0, and enlarges
	/// the arrow icon to 1.2.
	/// </summary>
	private	void	Act_Move_Left_KeyDown(){
		if(g_nPopUpMenuStage==1){       
        	return;
    	}
    	g_nPlayerMoveDir = -1;
 		image7.setScale(1.2f);
	}
	
	/// <summary>
	/// Thin button wrappers, so the touch buttons and Sim_Keyboard share the same action methods.
	/// </summary>
	public	void	button1_ClickUp(iGUI.iGUIButton caller){
		Act_Move_Left_KeyUp();
	}
	public	void	button1_ClickDown(iGUI.iGUIButton caller){
		Act_Move_Left_KeyDown();
	}
	

	private	void	Act_Move_Right_KeyUp(){
		if(g_nPopUpMenuStage==1){
        	return;
    	}
    	g_nPlayerMoveDir = 0;
 		image6.setScale(1.0f);
	}
	
	/// <summary>
	/// Pressing right requests right steering, which Update sends as CarAI code 1.
	/// </summary>
	private	void	Act_Move_Right_KeyDown(){
		if(g_nPopUpMenuStage==1){
        	return;
    	}
    	g_nPlayerMoveDir = 1;
 		image6.setScale(1.2f);
	}
	
	public	void	button2_ClickUp(iGUI.iGUIButton caller){
		Act_Move_Right_KeyUp();
	}
	public	void	button2_ClickDown(iGUI.iGUIButton caller){
		Act_Move_Right_KeyDown();
	}

	
	/// <summary>
	/// Releasing an item key only clears the press timer. Every item key-up handler does the same.
	/// </summary>
	private	void	Act_SpeedUp_KeyUp(){
		if(g_nPopUpMenuStage==1){
        	return;
    	}
    	g_nItemClickTime	= 0;
	}
	
	/// <summary>
	/// Sends CarAI code 5 when the car still has speed items. It then reads the count back from the
	/// car, so the button label shows CarAI's value whether or not anything was used.
	/// </summary>
	private	void	Act_SpeedUp_KeyDown(){
		if(g_nPopUpMenuStage==1){
        	return;
    	}
  		g_nItemClickTime	= 1;
  		CarAI  		thisCarAI 	= gobjs_Car[0].GetComponent<CarAI>();

		if(thisCarAI.g_nItem_Speed>0) {
			thisCarAI.Car_Touch_Ctrl(5);
			g_nSpeedUpStage	= 1;
		}
 		g_nRec_Item_Speed = thisCarAI.g_nItem_Speed;
 		button10.label.text = g_nRec_Item_Speed.ToString();		
	}
	
	public	void	button10_ClickUp(iGUI.iGUIButton caller){
		Act_SpeedUp_KeyUp();
	}
	public	void	button10_ClickDown(iGUI.iGUIButton caller){
		Act_SpeedUp_KeyDown();
	}

	private	void	Act_Gun_KeyUp(){
		if(g_nPopUpMenuStage==1){
        	return;
    	}
    	g_nItemClickTime	= 0;
	}
	
	/// <summary>
	/// Fires the gun through CarAI code 2 when gun ammo remains, then copies the car's ammo count
	/// to the record and the label.
	/// </summary>
	private	void	Act_Gun_KeyDown(){
		if(g_nPopUpMenuStage==1){
        	return;
    	}
  		g_nItemClickTime	= 1;
  		CarAI  		thisCarAI 	= gobjs_Car[0].GetComponent<CarAI>();
		if(thisCarAI.g_nItem_Gun>0) {
			thisCarAI.Car_Touch_Ctrl(2);
		}
 		g_nRec_Item_Gun 	= thisCarAI.g_nItem_Gun;
 		button11.label.text = g_nRec_Item_Gun.ToString();
	}
	
	public	void	button11_ClickUp(iGUI.iGUIButton caller){
		Act_Gun_KeyUp();
	}
	public	void	button11_ClickDown(iGUI.iGUIButton caller){
		Act_Gun_KeyDown();
	}
	
	/// <summary>
	/// Brake state shared by both brake buttons. It is a toggle, so a press turns braking on or off
	/// and a release does nothing.
	/// </summary>
	private	bool	g_bBrake	= false;
	

	/// <summary>
	/// Flips the brake state. When braking is on, it enlarges both brake buttons, plays sound 5 and
	/// sends CarAI code 6. When braking is off, it restores their size and sends code 7. The sizes
	/// depend on the layout: type 0 uses 1.0 and 1.2, and type 1 uses 1.5 and 1.8, matching the
	/// resting scale that Touch_Disp_Update sets.
	/// </summary>
	private	void	Act_Brake_KeyDown() {
		if(g_nPopUpMenuStage==1){        
        	return;
    	}

  		if(g_bBrake==false)		
  			g_bBrake	= true;
  		else
  			g_bBrake	= false;
  			
  		if(g_bBrake==true) {
			if(g_nPlayerControlType==0)	{
				button8.setScale(1.2f);
				button9.setScale(1.2f);
			}
			else {
				button8.setScale(1.8f);
				button9.setScale(1.8f);
			}
				
			SndEffect_Play(5);
		 	CarAI  		thisCarAI 		= gobjs_Car[0].GetComponent<CarAI>();
 			thisCarAI.Car_Touch_Ctrl(6);			
  		}
  		else {  		
			if(g_nPlayerControlType==0)	{		
				button8.setScale(1.0f);
				button9.setScale(1.0f);
			}
			else {
				button8.setScale(1.5f);
				button9.setScale(1.5f);
			}
		 	CarAI  thisCarAI = gobjs_Car[0].GetComponent<CarAI>();
 			thisCarAI.Car_Touch_Ctrl(7);			
  		}
  	}
  	
	/// <summary>
	/// Left empty because braking is toggled on press.
	/// </summary>
	public	void	button8_ClickUp(iGUI.iGUIButton caller){
	}
	public	void	button8_ClickDown(iGUI.iGUIButton caller){ 	
		Act_Brake_KeyDown();
	}
	
	
	/// <summary>
	/// Same toggle as Act_Brake_KeyDown, for button9.
	/// </summary>
	private	void	Act_Brake_Left() {
		if(g_nPopUpMenuStage==1) return;
  		if(g_bBrake==false)		
  			g_bBrake	= true;
  		else
  			g_bBrake	= false;
  			
  		if(g_bBrake==true) {

			if(g_nPlayerControlType==0)	{
				button8.setScale(1.2f);
				button9.setScale(1.2f);
			}
			else {
				button8.setScale(1.8f);
				button9.setScale(1.8f);
			}
				
			SndEffect_Play(5);
		 	CarAI  		thisCarAI 		= gobjs_Car[0].GetComponent<CarAI>();
 			thisCarAI.Car_Touch_Ctrl(6);			
  		}
  		else {  		
			if(g_nPlayerControlType==0)	{		
				button8.setScale(1.0f);
				button9.setScale(1.0f);
			}
			else {
				button8.setScale(1.5f);
				button9.setScale(1.5f);
			}
		 	CarAI  thisCarAI = gobjs_Car[0].GetComponent<CarAI>();
 			thisCarAI.Car_Touch_Ctrl(7);			
  		}
  	}
 	
	public	void	button9_ClickUp(iGUI.iGUIButton caller){
	}
	public	void	button9_ClickDown(iGUI.iGUIButton caller){ 		
		Act_Brake_Left();
	}
	
	
	private	void	Act_Missile_KeyUp(){
		if(g_nPopUpMenuStage==1){
        	return;
    	}
    	g_nItemClickTime	= 0;
	}
	
	/// <summary>
	/// Launches a missile through CarAI code 3 when missiles remain, then mirrors the car's count
	/// on button12.
	/// </summary>
	private	void	Act_Missile_KeyDown(){
		if(g_nPopUpMenuStage==1){
        	return;
    	}
  		g_nItemClickTime	= 1;
  		CarAI  		thisCarAI 	= gobjs_Car[0].GetComponent<CarAI>();
		if(thisCarAI.g_nItem_Missile>0) {
			thisCarAI.Car_Touch_Ctrl(3);
		}
 		g_nRec_Item_Missile = thisCarAI.g_nItem_Missile;
 		button12.label.text = g_nRec_Item_Missile.ToString();
	}
	
	public	void	button12_ClickUp(iGUI.iGUIButton caller){
		Act_Missile_KeyUp();
	}
	public	void	button12_ClickDown(iGUI.iGUIButton caller){
		Act_Missile_KeyDown();
	}
	
	private	void	Act_Mine_KeyUp(){
		if(g_nPopUpMenuStage==1){
        	return;
    	}
    	g_nItemClickTime	= 0;
	}
	
	/// <summary>
	/// Drops a mine through CarAI code 4 when mines remain, then mirrors the car's count on
	/// button13.
	/// </summary>
	private	void	Act_Mine_KeyDown(){
		if(g_nPopUpMenuStage==1){
        	return;
    	}
  		g_nItemClickTime	= 1;
  		CarAI  		thisCarAI 	= gobjs_Car[0].GetComponent<CarAI>();
		if(thisCarAI.g_nItem_Mine>0) {
			thisCarAI.Car_Touch_Ctrl(4);
		}
 		g_nRec_Item_Mine = thisCarAI.g_nItem_Mine;
 		button13.label.text = g_nRec_Item_Mine.ToString();
	}
	
	public	void	button13_ClickUp(iGUI.iGUIButton caller){
		Act_Mine_KeyUp();
	}
	public	void	button13_ClickDown(iGUI.iGUIButton caller){
		Act_Mine_KeyDown();
	}


	/// <summary>
	/// CPU pace state used by Monitor_CPU_Car_Speed: -1 is the slower setting and 1 is the faster
	/// one. Restarts reset it to -1.
	/// </summary>
	private	int    	g_n_CPU_CAR_Speed = -1;
	// ---------------- GUI CODE ----------------
	
	private	void	reStartGame() {
		// Resets the camera field of view, hides the flash images and blocks traps until the next
		// GO. It then destroys the current cars using the g_nTotalCar from the previous spawn,
		// rebuilds them, brings back the HUD and zeroes the countdown so Update replays it.
		camfollow.CamFOV = 60;
	
	    image13.setEnabled (false);
	    image14.setEnabled (false);
	    CreateTraps.g_b_Allow = false;
	    
	    for(int t=0; t<g_nTotalCar; t++) {
			Destroy(gobjs_Car[t]);
		}			 
	    g_nItemClickTime	= 0;
	    g_nTurnClickTime	= 0;
	    
		Create_Cars();
		
		container1.setEnabled(true);
		container2.setEnabled(false);
		g_fBattleStartCountDown=0;
		g_nBattleStart=0;
		g_nBattleStartCountDownStage=0;
		g_n_CPU_CAR_Speed=-1;
		g_bBrake=false;
	}
	
	public	void	image35_Click(iGUI.iGUIImage caller) {
		reStartGame();
	}
	
	/// <summary>
	/// Spawns the race cars and configures each car's CarAI. Slot 0 is the player's selected car;
	/// the others come from the scene's underscore-separated NPC_Car list, where slot t uses entry
	/// t-1. For example, "3_5_2" gives slot 1 car 3. The spawn marker is found by the tag Pos plus
	/// the slot number, except that time trial uses Pos7 for its single car and sprint puts the
	/// rival at Pos7.
	/// </summary>
	private	void	Create_Cars() {
    	GameObject        gobjPos;
		int	nEntry = 0;
	   	string[]		strEntries;
	   	string			strEntry;
	   	
	   	int				nTrackID=gDat_Battle.g_s_nSceneID;
    	
      	int       		nCarID   = 0;
	
		if(g_nGameMode==2) {// TIME_TRIAL
			g_nTotalCar = 1;
		}
		else
		if(g_nGameMode==3) {// SPRINT
			g_nTotalCar = 2;
		}
 
        // This check comes after the mode 2 and mode 3 counts but before the mode 1 table. In mode
        // 1 on scenes 0 to 7, the table therefore replaces the value of 2 set here.
        if (g_b_AutoRun) {
            g_nTotalCar = 2;
        }
		// Mode 1 car counts by scene: scenes 0 to 7 give 4, 4, 5, 5, 6, 6, 7, 7. Other scene IDs
		// keep the previous g_nTotalCar.
		if(g_nGameMode==1) {
			switch (gDat_Battle.g_s_nSceneID) {
				case 0: g_nTotalCar = 4;break;
				case 1: g_nTotalCar = 4;break;
				case 2: g_nTotalCar = 5;break;
				case 3: g_nTotalCar = 5;break;
				case 4: g_nTotalCar = 6;break;
				case 5: g_nTotalCar = 6;break;
				case 6: g_nTotalCar = 7;break;
				case 7: g_nTotalCar = 7;break;
			}
		}
				
      	// Out-of-range track IDs spawn nothing and leave gobjs_Car empty.
      	if (nTrackID >= 0 &&  nTrackID < XML_DB.g_lis_Scene.Count )
      	{
			for(int t=0; t<g_nTotalCar; t++) {
				gobjPos = GameObject.FindWithTag("Pos" + t.ToString() );
				if(g_nGameMode==2)
					gobjPos = GameObject.FindWithTag("Pos7" );
				if(g_nGameMode==3 && t==1)
					gobjPos = GameObject.FindWithTag("Pos7" );
				
				Vector3 vecPos			= gobjPos.transform.position ;
				Vector3 eulerRotation		= new Vector3(0, 0, 0);
				Quaternion rotation		= Quaternion.Euler(eulerRotation);

				vecPos.y += 0.13f;
				strEntries	= XML_DB.g_lis_Scene[nTrackID].NPC_Car.Split('_');
				
				if(t==0) {
					nCarID	= g_nCarSel;
				}
				else {
					// The NPC_Car entry is parsed before the sprint override, so the list needs an
					// entry for every CPU slot even in mode 3.
					strEntry 		= strEntries[t-1];
       				nEntry	= int.Parse(strEntry);
					// In sprint, the rival is car index scene+1, clamped to the last car. For
					// example, scene 7 with 5 cars gives car 4.
					if(g_nGameMode==3) {
						nEntry	= gDat_Battle.g_s_nSceneID+1;
						if(nEntry>=XML_DB.g_lis_Car.Count)
							nEntry = XML_DB.g_lis_Car.Count-1;
					}
					nCarID = nEntry;
				}
				
              	UnityEngine.Object      asset       = 	Resources.Load("PreFab/"+XML_DB.g_lis_Car[nCarID].PreFabName , typeof(GameObject)) as GameObject;
              	gobjs_Car[t] = Instantiate(asset, vecPos, rotation) as GameObject;

					
				CarAI  		thisCarAI 		= gobjs_Car[t].GetComponent<CarAI>();
				thisCarAI.Set_Init_Rot(gobjPos.transform.eulerAngles.y);			
				thisCarAI.nLine					= t+1;
				thisCarAI.g_bPlayerControl		= false;

				thisCarAI.g_nSet_SW_Snd			= g_nSet_SW_Snd;
				thisCarAI.g_nSet_SW_Vibra		= g_nSet_SW_Vibra;
																
				// Lap counts: normal mode uses 1, 1, 2, 2, 2, 3, 3, 3 for scenes 0 to 7 and 3
				// otherwise. Time trial uses 100, so it ends on distance rather than laps, sprint
				// uses 6, and auto-run uses 1.
				if(g_nGameMode==1) {				// NORMAL
					thisCarAI.g_nRace_TotalCircle	= 3;
					switch (gDat_Battle.g_s_nSceneID) {
						case 0: thisCarAI.g_nRace_TotalCircle	= 1;break;
						case 1: thisCarAI.g_nRace_TotalCircle	= 1;break;
						case 2: thisCarAI.g_nRace_TotalCircle	= 2;break;
						case 3: thisCarAI.g_nRace_TotalCircle	= 2;break;
						case 4: thisCarAI.g_nRace_TotalCircle	= 2;break;
						case 5: thisCarAI.g_nRace_TotalCircle	= 3;break;
						case 6: thisCarAI.g_nRace_TotalCircle	= 3;break;
						case 7: thisCarAI.g_nRace_TotalCircle	= 3;break;
					}
				}
				else
				if(g_nGameMode==2){
					thisCarAI.g_nRace_TotalCircle	= 100;
				}
				else
				if(g_nGameMode==3){
					thisCarAI.g_nRace_TotalCircle	= 6;
				}
            	if(g_b_AutoRun) {
					thisCarAI.g_nRace_TotalCircle	= 1;
            	}
					
				if(t==0) {
					thisCarAI.nSpeed				= XML_DB.g_lis_Car[nCarID].Speed;
				}
				else {
					thisCarAI.nSpeed				= XML_DB.g_lis_Car[nCarID].Speed;		// <- CPU vs NPC car speed
				}

				thisCarAI.g_nArmor					= XML_DB.g_lis_Car[nCarID].Acc;
				thisCarAI.g_nControl				= XML_DB.g_lis_Car[nCarID].Control;
				
				// CPU cars get large item stocks. The player's car is given the recorded stocks
				// below instead.
				thisCarAI.g_nItem_Gun				= 1000;
				thisCarAI.g_nItem_Speed				= 100;
				thisCarAI.g_nItem_Missile			= 100;
				thisCarAI.g_nItem_Mine				= 100;

			
				thisCarAI.g_nRaceTrackLineID		= 0;
				
		
				
				thisCarAI.g_nGameMode				= g_nGameMode;
				
	
				// Starting life of 500, which matches the progress bar maximum that Start sets in
				// time trial.
				thisCarAI.g_nLife					= 500;  // TIME_TRIAL (500 << vs score)
				
			 	if(t>0) {    
 					strEntries						= XML_DB.g_lis_Scene[nTrackID].Car_LineID.Split('_');
					strEntry 						= strEntries[t-1];
       				nEntry							= int.Parse(strEntry);
       				thisCarAI.g_nRaceTrackLineID	= nEntry;
				}
				
				if(t==0) {
					thisCarAI.g_nItem_Gun			= g_nRec_Item_Gun		;
					thisCarAI.g_nItem_Speed			= g_nRec_Item_Speed		;
					thisCarAI.g_nItem_Missile		= g_nRec_Item_Missile	;
					thisCarAI.g_nItem_Mine			= g_nRec_Item_Mine		;
				
					if(g_b_AutoRun) {
						thisCarAI.g_bPlayerControl		= false;
					}
					else {
						thisCarAI.g_bPlayerControl		= true;
					}
					
					thisCarAI.g_PlayerControlType	=g_nPlayerControlType;
					
					// Points the main camera's follow script at the player's car. The camera must
					// carry a camfollow component.
					camfollow  camScript = UnityEngine.Camera.main.GetComponent(typeof(camfollow)) as camfollow;

			    	camScript.target = gobjs_Car[0].transform;
				}
				
			}
		}

	}
	
	/// <summary>
	/// Loads the saved car, items, settings, mode, track and restart flag. Each key is read only if
	/// it exists, so the field initialisers act as defaults. It then sets up the HUD for the mode,
	/// loads the sounds, scales the labels and allocates gobjs_Car, which all happens before the
	/// first Update creates the cars.
	/// </summary>
	void    Start () 
	{
		root1.dynamicFontResizing = true;
     	image13.setEnabled (false);
	    image14.setEnabled (false);
		if(ES2.Exists("BattleCar_RT.DAT?tag=1")) {
			g_nCarSel			   = ES2.Load<int>("BattleCar_RT.DAT?tag=1");
		}
		if(ES2.Exists("BattleCar_RT.DAT?tag=2")) {
			g_nRec_Item_Gun			   = ES2.Load<int>("BattleCar_RT.DAT?tag=2");
		}
		if(ES2.Exists("BattleCar_RT.DAT?tag=3")) {
			g_nRec_Item_Speed		   = ES2.Load<int>("BattleCar_RT.DAT?tag=3");
		}
		if(ES2.Exists("BattleCar_RT.DAT?tag=4")) {
			g_nRec_Item_Missile		   = ES2.Load<int>("BattleCar_RT.DAT?tag=4");
		}
		if(ES2.Exists("BattleCar_RT.DAT?tag=5")) {
			g_nRec_Item_Mine		   = ES2.Load<int>("BattleCar_RT.DAT?tag=5");
		}

	
		if(ES2.Exists("BattleCar.DAT?tag=101")) {
			g_nSet_Ctrl		   = ES2.Load<int>("BattleCar.DAT?tag=101");
		}
		if(ES2.Exists("BattleCar.DAT?tag=102")) {
			g_nSet_SW_Snd		   = ES2.Load<int>("BattleCar.DAT?tag=102");
		}
		if(ES2.Exists("BattleCar.DAT?tag=103")) {
			g_nSet_SW_Music		   = ES2.Load<int>("BattleCar.DAT?tag=103");
		}
		if(ES2.Exists("BattleCar.DAT?tag=104")) {
			g_nSet_SW_Vibra		   = ES2.Load<int>("BattleCar.DAT?tag=104");
		}

		if(ES2.Exists("BattleCar_RT.DAT?tag=200")) {
			g_nGameMode			   = ES2.Load<int>("BattleCar_RT.DAT?tag=200");
		}
		if(ES2.Exists("BattleCar_RT.DAT?tag=201")) {
			g_nTrackSel			   = ES2.Load<int>("BattleCar_RT.DAT?tag=201");
		}
		if(ES2.Exists("BattleCar_RT.DAT?tag=NoRestart")) {
			g_n_No_Restart			= ES2.Load<int>("BattleCar_RT.DAT?tag=NoRestart");
		}
		
		
		print("game mode   "+g_nGameMode) ;

		g_nPlayerControlType			= g_nSet_Ctrl;
		if(g_nPlayerControlType==1) 
			image37.image 				= Resources.Load("game/zhongli") as Texture;
		else
			image37.image 				= Resources.Load("game/chuping") as Texture;
		
		
		{	
			// Time trial swaps the HUD captions, shows the life bar and hides the lap label and
			// every opponent marker. Sprint hides markers 2 to 6 but keeps image16 for its single
			// rival.
			if(g_nGameMode==2) {
				image22.image			= Resources.Load("game/TEXT_Life") as Texture;
				image23.image 			= Resources.Load("game/TEXT_Score") as Texture;
				
				progressBar1.setEnabled(true);
				progressBar1.value		= 500;
				
				label1.setEnabled(false);

				image16.setEnabled(false);
				image17.setEnabled(false);
				image18.setEnabled(false);
				image19.setEnabled(false);
				image20.setEnabled(false);
				image21.setEnabled(false);
			}		
			else
			if(g_nGameMode==3) {

				image17.setEnabled(false);
				image18.setEnabled(false);
				image19.setEnabled(false);
				image20.setEnabled(false);
				image21.setEnabled(false);

				image23.image 			= Resources.Load("game/TEXT_Distance") as Texture;
			}
		}

		if(gDat_Battle.g_nSet_View==0)		image3.image = Resources.Load("game/eye_3") 	as Texture;
		else	if(gDat_Battle.g_nSet_View==1)		image3.image = Resources.Load("game/eye_1_T0") 	as Texture;
		else	if(gDat_Battle.g_nSet_View==2)		image3.image = Resources.Load("game/eye_1_T1") 	as Texture;
		
	    Application.targetFrameRate = 30;		
		SndEffect_Init_T2();
		
		
		
		// Label scale from screen width: 800 pixels gives 1.0, 1280 gives 1.5 and 480 gives about
		// 0.67.
		float		fScl		= 1.0f + 0.5f*(Screen.width-800)/(480);
		
		label1.setScale(fScl);
		label2.setScale(fScl);
		label3.setScale(fScl);
		label4.setScale(fScl);
		label5.setScale(fScl);
		label6.setScale(fScl);
		label7.setScale(fScl);
		label8.setScale(fScl);
		label9.setScale(fScl);
		label10.setScale(fScl);
		label11.setScale(fScl);
		label12.setScale(fScl);
		
		gobjs_Car		= new GameObject[7]; 

		button10.label.text = g_nRec_Item_Speed.ToString();
        button11.label.text = g_nRec_Item_Gun.ToString();
        button12.label.text = g_nRec_Item_Missile.ToString();
        button13.label.text = g_nRec_Item_Mine.ToString();
        
        // Loads the award total so later rewards add to it rather than starting from zero.
        if(ES2.Exists("BattleCar_RT.DAT?tag=10")) {
			g_nRec_Acc_Score_New	= ES2.Load<int>("BattleCar_RT.DAT?tag=10");
			print("score new "+g_nRec_Acc_Score_New);
		}
	}
	
	/// <summary>
	/// Turns the speed needle to 60 plus the km/h value. For example, 10 m/s gives 140 km/h and a
	/// rotation of 200.
	/// </summary>
	private	void	Meter_update() {
		CarAI  		thisCarAI 	= gobjs_Car[0].GetComponent<CarAI>();
        float 	kilometerPerHour 		= Mathf.Round( thisCarAI.rigidbody.velocity.magnitude*14 );
		image41.setRotation( 60+kilometerPerHour) ;			
	}
	
	/// <summary>
	/// Places each used car's marker on the position map. World x is scaled and mirrored around the
	/// map centre, and world z is scaled downward. For example, with a ratio of 2, centre
	/// (400,100), a 10x10 marker and a car at x=5, z=-3, the marker goes to (385, 89).
	/// </summary>
	private	void	MapPos_update() {
		Rect 		mapRT;
		float		focX, focY;
		
		Vector2		pos;

		pos			= new Vector2();
		mapRT		= image15.getAbsoluteRect(); // world pos & size
		

		for(int t=0; t<g_nTotalCar; t++) {
			switch(t) {
				case 0:	mapRT		= image15.getAbsoluteRect();break;
				case 1:	mapRT		= image16.getAbsoluteRect(); break;
				case 2:	mapRT		= image17.getAbsoluteRect(); break;
				case 3:	mapRT		= image18.getAbsoluteRect(); break;
				case 4:	mapRT		= image19.getAbsoluteRect(); break;
				case 5:	mapRT		= image20.getAbsoluteRect(); break;
				case 6:	mapRT		= image21.getAbsoluteRect(); break;
			}
			focX		= gobjs_Car[t].transform.position.x*g_fMap_Mid_X_Ratio;
			focY		= gobjs_Car[t].transform.position.z*g_fMap_Mid_Y_Ratio;
			mapRT.x		= focX;
			mapRT.y		= focY;
					
			pos.x		= -mapRT.x + g_fMap_Mid_X - mapRT.width/2;
			pos.y		= mapRT.y + g_fMap_Mid_Y - mapRT.height/2;
			
			switch(t) {
				case 0:	image15.setPosition(pos);break;
				case 1:	image16.setPosition(pos);break;
				case 2:	image17.setPosition(pos);break;
				case 3:	image18.setPosition(pos);break;
				case 4:	image19.setPosition(pos);break;
				case 5:	image20.setPosition(pos);break;
				case 6:	image21.setPosition(pos);break;
			}			
			 
		}		
	}
	
	/// <summary>
	/// Keyboard equivalents of the touch buttons: Q is speed, S is gun, W is missile, E is mine,
	/// and A and D steer. S also triggers the brake toggle on key-down.
	/// </summary>
	void	Sim_Keyboard() {
		if(Input.GetKeyDown(KeyCode.Q)) {
			Act_SpeedUp_KeyDown();	
		}
		if(Input.GetKeyUp(KeyCode.Q)) {
			Act_SpeedUp_KeyUp();	
		}
		
		if(Input.GetKeyDown(KeyCode.S)) {
			Act_Gun_KeyDown();	
		}
		
		if(Input.GetKeyUp(KeyCode.S)) {
			Act_Gun_KeyUp();	
		}

		if(Input.GetKeyDown(KeyCode.W)) {
			Act_Missile_KeyDown();	
		}
		if(Input.GetKeyUp(KeyCode.W)) {
			Act_Missile_KeyUp();	
		}

		if(Input.GetKeyDown(KeyCode.E)) {
			Act_Mine_KeyDown();	
		}
		if(Input.GetKeyUp(KeyCode.E)) {
			Act_Mine_KeyUp();	
		}

		if(Input.GetKeyDown(KeyCode.S)) {
			Act_Brake_KeyDown();	
		}
		
		if(Input.GetKeyDown(KeyCode.A)) {
			Act_Move_Left_KeyDown();
		}
		if(Input.GetKeyUp(KeyCode.A)) {
			Act_Move_Left_KeyUp();
		}


		if(Input.GetKeyDown(KeyCode.D)) {
			Act_Move_Right_KeyDown();
		}
		if(Input.GetKeyUp(KeyCode.D)) {
			Act_Move_Right_KeyUp();
		}
	}
	
	
	/// <summary>
	/// Switches the CPU cars' speed factor with hysteresis. From the slow state, a player rank of 1
	/// or 2 sets 0.915 + 0.005 × scene; for example, scene 4 gives 0.935. From the fast state, a
	/// rank of 4 or worse sets 0.85. Rank 3 changes nothing, and the initial 0.94 is not applied
	/// because bUpdate stays false.
	/// </summary>
	private 	void	Monitor_CPU_Car_Speed(int _PlayerRank) {
		bool	bUpdate	= false;
		float	fSpeed	= 0.94f;
		if(g_n_CPU_CAR_Speed==-1 && _PlayerRank<3) {
			g_n_CPU_CAR_Speed = 1;
			bUpdate			= true;
			fSpeed			= 0.915f+0.005f*gDat_Battle.g_s_nSceneID;
		}
		else
		if(g_n_CPU_CAR_Speed==1 && _PlayerRank>3) {
			g_n_CPU_CAR_Speed = -1;
			bUpdate			= true;
			fSpeed			= 0.85f;
		}
		if(bUpdate) {
			CarAI  		thisCarAI;
			for(int t=1; t<g_nTotalCar; t++) {
			 	thisCarAI = gobjs_Car[t].GetComponent<CarAI>();
			 	thisCarAI.g_f_CPU_Car_Speed =fSpeed;
			}
		}
	}
 
	// Update is called once per frame
	void Update () {
		// Keyboard input is polled first, so its actions take effect in this frame's steering
		// step.
		Sim_Keyboard();
		
		bool		bPerfect=false;
		
		// One-time setup on the first frame. Create_Cars must come first because the map and the
		// control layout read g_nTotalCar and the player's car.
		if(g_bInitPlay) {
			g_bInitPlay		= false;
            Create_Cars();
            
            Update_Image_PosMap();              
            Touch_Disp_Update();
            
			int				nTrackID	= gDat_Battle.g_s_nSceneID;
			string[]		strPrize;
			
			// Prize strings have the form "distance_award". For example, "1500_200" gives a 1500
			// target and a 200 award.
			if(g_nGameMode==2) {
				strPrize	= XML_DB.g_lis_Scene[nTrackID].PrizeType1.Split('_');
				g_nTg_Dist	= int.Parse(strPrize[0]);
				g_nTg_Award	= int.Parse(strPrize[1]);
			}
			if(g_nGameMode==3) {
				strPrize	= XML_DB.g_lis_Scene[nTrackID].PrizeType2.Split('_');
				g_nTg_Dist	= int.Parse(strPrize[0]);
				g_nTg_Award	= int.Parse(strPrize[1]);
			}
				
		}
		if(g_fEduOpt>0) {
			g_fEduOpt -= (0.04f);
			if(g_nPlayerControlType==0) {
				image8.setOpacity(g_fEduOpt);
				image9.setOpacity(g_fEduOpt);
				
				if(g_fEduOpt<=0) {
					image8.setEnabled(false);
					image9.setEnabled(false);
				}
			}
			else {
				image2.setOpacity(g_fEduOpt);
				if(g_fEduOpt<=0) {
					image2.setEnabled(false);
				}
			}
			
			// Steering is cleared while the hints are fading, so held steering input has no effect
			// until the fade ends.
			g_nPlayerMoveDir = 0;

		}
		
		
		// Android back and menu keys, read while Time.timeScale is 0. A press from state 0 opens
		// the popup into state 11, and state 1 is only reached once the key is released. A press
		// from state 1 closes it into state 10, which returns to 0 on release. Holding the key
		// therefore cannot toggle the popup every frame.
		if(Application.platform	== RuntimePlatform.Android ) {
			if(  !Input.GetKey(KeyCode.Escape) &&   !Input.GetKey(KeyCode.Menu) ) {			
				if(g_nPopUpMenuStage==11) {
					g_nPopUpMenuStage			= 1;				
				}
				else if(g_nPopUpMenuStage==10) {
					g_nPopUpMenuStage			= 0;			
				}				
			}		
			
			if(Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Menu)) {
				if(g_nPopUpMenuStage==0) {
					SndEffect_Play(4);
					container3.setEnabled(true);
					Time.timeScale					= 0;
					g_nPopUpMenuStage				= 11;
				}
				else if(g_nPopUpMenuStage==1) {
					SndEffect_Play(4);
					container3.setEnabled(false);
					Time.timeScale					= 1;
					g_nPopUpMenuStage				= 10;				
				}
			}
		}
		
		// Countdown timed from scene start: "3" appears at 1 second, "2" between 2 and 3 seconds,
		// "1" between 3 and 4, and GO between 4 and 5, when every car's run begins, traps are
		// allowed and the music starts. After 7 seconds the GO image hides and the stage becomes
		// 9, which skips this block from then on.
		if(g_nBattleStartCountDownStage<9) {
			if(g_nBattleStart==0) g_nPlayerMoveDir				= 0;
			
			g_fBattleStartCountDown			+=Time.deltaTime;
			if(g_fBattleStartCountDown>=1 && g_nBattleStartCountDownStage==0) {
				image11.setEnabled(true);
				image11.setOpacity(1);
				image11.image					= Resources.Load("game/CoutDown_3") as Texture;
				image11.fadeTo(0,	1.0f);		
				g_nBattleStartCountDownStage	= 1;
				SndEffect_Play(0);
			}
			
			
			if(g_fBattleStartCountDown>2 && g_fBattleStartCountDown<3) {
				if(g_nBattleStartCountDownStage==1) {
					image11.setOpacity(1);
					image11.image					= Resources.Load("game/CoutDown_2") as Texture;
					image11.fadeTo(0,	1.0f);	
					g_nBattleStartCountDownStage	= 2;
					SndEffect_Play(1);
				}
				image11.image					= Resources.Load("game/CoutDown_2") as Texture;
			}
			else if(g_fBattleStartCountDown>3 && g_fBattleStartCountDown<4) {
				if(g_nBattleStartCountDownStage==2) {
					image11.setOpacity(1);
					image11.image					= Resources.Load("game/CoutDown_1") as Texture;
					image11.fadeTo(0,	1.0f);
					g_nBattleStartCountDownStage	= 3;
					SndEffect_Play(2);
				}
			}
			else if(g_fBattleStartCountDown>4 && g_fBattleStartCountDown<5) {
				if(g_nBattleStartCountDownStage==3) {
					// The stage jumps from 3 to 8 so the GO image's hide check below can match.
					g_nBattleStartCountDownStage=8;
					for(int t=0; t<g_nTotalCar; t++) {
					 	CarAI  		startCarAI = gobjs_Car[t].GetComponent<CarAI>();
					 	startCarAI.RunStart(1);
					 	g_nBattleStart = 1;
					} 

					CreateTraps.g_b_Allow = true;
					image11.setEnabled(false);
					
					image12.setEnabled(true);
					image12.setOpacity(1);
					image12.setScale(1);
					image12.fadeTo(0,	1.0f);
					image12.scaleTo(3.0f,	1.0f);
					
				
					SndEffect_Play(3);
					
					if(g_nSet_SW_Music	== 1) {
						bgmMusic.Play ();
						bgmMusic.loop		= true;
					}
				}
			}
			else if(g_fBattleStartCountDown>7 && g_nBattleStartCountDownStage==8) {
				g_nBattleStartCountDownStage=9;
				image12.setEnabled(false);			
			}

		}
		
		
		MapPos_update();
		Meter_update();
		
		
		// Advances the item-press timer so it returns to 0 about five frames after a press.
		if(g_nItemClickTime>0)
			g_nItemClickTime++;

		if(g_nTurnClickTime>0)
			g_nTurnClickTime++;
			
		if(g_nItemClickTime>0 && g_nTurnClickTime>0 &&	g_nTurnClickTime<5) {
			g_nTurnClickTime = 0;
		}
		
		if(g_nItemClickTime>5)
			g_nItemClickTime=0;
			
		// car t ctrl
		g_nGlobalRunCount++;
		CarAI  		thisCarAI 	= gobjs_Car[0].GetComponent<CarAI>();
		
		// While the camera field of view is widened above 60.1 after the start, image13 shows on
		// frames where the counter mod 6 is 0 and image14 where it is 3, giving a flicker.
		// Otherwise both stay hidden.
		if(camfollow.CamFOV>60.1f && g_nBattleStart==1) {
			if(g_nGlobalRunCount%6==0) {
		    	image13.setEnabled (true);    
		    	image14.setEnabled (false);    
			}
			else if(g_nGlobalRunCount%6==3) {
		    	image13.setEnabled (false);    
		    	image14.setEnabled (true);    
			}
			else {
		    	image13.setEnabled (false);    
		    	image14.setEnabled (false);    			
			}
		}
		else {
	     	image13.setEnabled (false);
		    image14.setEnabled (false);
		}

		// Adds scaled frame time to every car still running in stage 1. The final mode 1 ranking
		// compares these totals.
		for(int t=0; t<g_nTotalCar; t++) {
		 	thisCarAI = gobjs_Car[t].GetComponent<CarAI>();
		 	if(thisCarAI.g_bRun && thisCarAI.g_nRunStage==1) {
		 		thisCarAI.g_faccRaceTime	+= Time.deltaTime;
 			}
		} 
		
		// Under touch control type 0, steering is sent every frame: code 0 for left, 1 for right
		// and -1 for no input.
		if(g_nPlayerControlType==0) {
			if(g_nPlayerMoveDir==-1) {
			 	thisCarAI = gobjs_Car[0].GetComponent<CarAI>();
  				thisCarAI.Car_Touch_Ctrl(0);	
			}
			if(g_nPlayerMoveDir==1) {
			 	thisCarAI = gobjs_Car[0].GetComponent<CarAI>();
  				thisCarAI.Car_Touch_Ctrl(1);				
			}
			if(g_nPlayerMoveDir==0) {
			 	thisCarAI = gobjs_Car[0].GetComponent<CarAI>();
  				thisCarAI.Car_Touch_Ctrl(-1);				
			}
		}

		label14.label.text = gobjs_Car[0].GetComponent<CarAI>().g_fRT_SteerAngle.ToString();
		// Everything below runs on every tenth frame only.
		g_nRunCount++;
		if(g_nRunCount<10)
			return;
		g_nRunCount = 0;
		
		
 		thisCarAI = gobjs_Car[0].GetComponent<CarAI>();
		// CarAI raises this flag when its item counts change. Clearing it here and copying the
		// counts keeps the records and button labels in step with the car.
		if(thisCarAI.g_bReqUIUpdate==true) {
			thisCarAI.g_bReqUIUpdate = false;
			g_nRec_Item_Gun 	= thisCarAI.g_nItem_Gun;
			g_nRec_Item_Speed 	= thisCarAI.g_nItem_Speed 		;
			g_nRec_Item_Missile = thisCarAI.g_nItem_Missile		;
			g_nRec_Item_Mine 	= thisCarAI.g_nItem_Mine 		;
			
			button10.label.text = g_nRec_Item_Speed.ToString();
			button11.label.text = g_nRec_Item_Gun.ToString();
		    button12.label.text = g_nRec_Item_Missile.ToString();
		    button13.label.text = g_nRec_Item_Mine.ToString();			
		}


		label1.label.text = thisCarAI.g_nCircle.ToString() + "  /  " + thisCarAI.g_nRace_TotalCircle.ToString();
		

        float 	kilometerPerHour 		= Mathf.Round( thisCarAI.rigidbody.velocity.magnitude*14 );
		label4.label.text = kilometerPerHour.ToString() + " km/h";

		// Lap time formatting: for example, 125.37 seconds gives 2 minutes, 5 seconds and 37
		// hundredths, shown as "2:05:37".
		int             minutes 	= Mathf.FloorToInt(thisCarAI.g_fCircleTime / 60);
		int             seconds 	= Mathf.FloorToInt(thisCarAI.g_fCircleTime - minutes * 60);
		int             fraction 	= Mathf.FloorToInt((thisCarAI.g_fCircleTime - (minutes*60)-(seconds) ) * 100);
		string theTime 		= string.Format("{0:0}:{1:00}:{2:00}",minutes, seconds, fraction);
		
		label3.label.text = theTime;

		// Time trial progress is four times the car's accumulated distance plus current run
		// length, clamped to the range 0 to target. Passing the target stops the car and marks the
		// run perfect. For example, a raw total of 400 against a target of 1500 shows "1500 /
		// 1500".
		if(g_nGameMode==2) {

			progressBar1.value 					= thisCarAI.g_nLife;
			print ("Life "+ thisCarAI.g_nLife);
			
			label2.label.text 					= thisCarAI.g_nScore.ToString();
			
			float fDist							= (thisCarAI.g_Race_fAccDistance+thisCarAI.g_Race_fRunLength) *4;
			if(fDist<0)							fDist=0;
			if(fDist>g_nTg_Dist)	{
				fDist							= g_nTg_Dist;

				thisCarAI.g_bRun				= false;
				bPerfect						= true;
			}
			else	{
				bPerfect						= false;
			}
			label2.label.text 					= ((int)fDist).ToString() + " / " + g_nTg_Dist.ToString();
		} 

		// Sprint compares the player's progress with the rival in slot 1. The gap can be negative.
		// When the gap passes the target, both cars stop and the run counts as perfect.
		if(g_nGameMode==3) {
			float fPlayerDist					= (thisCarAI.g_Race_fAccDistance+thisCarAI.g_Race_fRunLength) *4;
			
			thisCarAI						= gobjs_Car[1].GetComponent<CarAI>();
			float fRivalDist					= (thisCarAI.g_Race_fAccDistance+thisCarAI.g_Race_fRunLength) *4;
			float fGap					= fPlayerDist-fRivalDist;
			
			label2.label.text 				= ((int)fGap).ToString() + " / " + g_nTg_Dist.ToString()+"M";
			if(fGap>g_nTg_Dist) {
				thisCarAI.g_bRun			= false;
				thisCarAI 					= gobjs_Car[0].GetComponent<CarAI>();
				thisCarAI.g_bRun			= false;
				bPerfect					= true;
			}
			else	{
				bPerfect					= false;
			}
		}
		
		// The live rank starts at the car count and drops by one for each CPU the player is ahead
		// of. For example, 5 cars with 3 behind gives rank 2. It is checked only while the player
		// runs and the result panel is hidden.
		int				nPlayerRank =g_nTotalCar;
 		thisCarAI 	= gobjs_Car[0].GetComponent<CarAI>();
 		
 		if(thisCarAI.g_bRun==true && container2.enabled==false){
 			float 	fPlayerProg 	= thisCarAI.g_Race_fAccDistance + thisCarAI.g_Race_fRunLength;
			if(g_nGameMode==1) {
 				nPlayerRank =g_nTotalCar ;				
    			for(int t=1; t<g_nTotalCar; t++) {
     				thisCarAI	= gobjs_Car[t].GetComponent<CarAI>();
     				float 	fOtherProg = thisCarAI.g_Race_fAccDistance + thisCarAI.g_Race_fRunLength; 
					if(fPlayerProg>fOtherProg)	{
						nPlayerRank--;
					}
				}
				label2.label.text 		= nPlayerRank.ToString();
				Monitor_CPU_Car_Speed(nPlayerRank);
				g_nPlayer_Rank			= nPlayerRank;			
			}

			g_strPlayer_Time	= theTime;

		}
		
		thisCarAI = gobjs_Car[0].GetComponent<CarAI>();		
		// Sprint result, shown once because container2 is then enabled. The score is track length
		// × 24 minus lap time × 50; for example, 100 and 30 seconds give 900. It is saved as a
		// best when it is above the stored SS3 value, which defaults to 8. A perfect run adds the
		// award to the coins under tag 1 and to the award total, and shows the next-track button
		// if this is not the last scene.
		if(thisCarAI.g_bRun==false && container2.enabled==false && g_nGameMode==3) {
			container1.setEnabled(false);
			image28.setEnabled(false);
			container3.setEnabled(false);
			container2.setEnabled(true);
			
			if(g_n_No_Restart==1) {
				image54.setEnabled(true); 
				image35.setEnabled(false);
			}
			
			int				nBestScore	=8;
			if(ES2.Exists("BattleCar.DAT?tag=SS3_"+gDat_Battle.g_s_nSceneID)) {
				nBestScore					   = ES2.Load<int>("BattleCar.DAT?tag=SS3_"+gDat_Battle.g_s_nSceneID);
			}

			thisCarAI.g_nScore         = (int)( ( (gDat_Battle.g_fLen_Track))*6*4  - (thisCarAI.g_fCircleTime)*50   );
						
			if(nBestScore<thisCarAI.g_nScore) {
				ES2.Save(thisCarAI.g_nScore, "BattleCar.DAT?tag=SS3_"+gDat_Battle.g_s_nSceneID );
				nBestScore	= thisCarAI.g_nScore;		
			}
			label5.label.text 					= nBestScore.ToString();
			label6.label.text 					= thisCarAI.g_nScore.ToString();
			label7.label.text 					= g_strPlayer_Time;
			
			if(bPerfect) {
 				label8.label.text		= g_nTg_Award.ToString();
				image27.image 			= Resources.Load("game/over_ui_good") as Texture;
			
				int		nCoin = 0;				
				if(ES2.Exists("BattleCar.DAT?tag=1")) {
					nCoin			   = ES2.Load<int>("BattleCar.DAT?tag=1");
				}
				nCoin	+= g_nTg_Award;
				ES2.Save( nCoin, "BattleCar.DAT?tag=1");						
						
				
				g_nRec_Acc_Score_New	+= g_nTg_Award;
				ES2.Save( g_nRec_Acc_Score_New, "BattleCar_RT.DAT?tag=10");
				
				
				image34.setEnabled(false);
				
				if(gDat_Battle.g_s_nSceneID<XML_DB.g_lis_Scene.Count-1)	{
					image34.setEnabled(true);
				}
			}
			else {
 				label8.label.text		= "0";
				image27.image 			= Resources.Load("game/over_ui_failure") as Texture;      
				image34.setEnabled(false);
			}
			
				ES2.Save( g_nRec_Item_Gun   ,  "BattleCar_RT.DAT?tag=2");	
				ES2.Save( g_nRec_Item_Speed ,  "BattleCar_RT.DAT?tag=3");	
				ES2.Save( g_nRec_Item_Missile, "BattleCar_RT.DAT?tag=4");	
				ES2.Save( g_nRec_Item_Mine  ,  "BattleCar_RT.DAT?tag=5");				
		}
			

		
		// Time trial result. The score is the target distance minus lap time × 20. The run
		// succeeds when life is above 0, in which case the award is paid; the perfect image is
		// used when this score equals the stored best.
		if(thisCarAI.g_bRun==false && container2.enabled==false && g_nGameMode==2) {
			container1.setEnabled(false);
			container2.setEnabled(true);

			image28.setEnabled(false);
			if(g_n_No_Restart==1) {
				image54.setEnabled(true); 
				image35.setEnabled(false);
			}
			
			int				nBestScore=8;
			if(ES2.Exists("BattleCar.DAT?tag=SS2_"+gDat_Battle.g_s_nSceneID)) {
				nBestScore					   = ES2.Load<int>("BattleCar.DAT?tag=SS2_"+gDat_Battle.g_s_nSceneID);
			}
			thisCarAI.g_nScore         = (int)(g_nTg_Dist -thisCarAI.g_fCircleTime*20 );
						
			if(nBestScore<thisCarAI.g_nScore) {
				ES2.Save(thisCarAI.g_nScore, "BattleCar.DAT?tag=SS2_"+gDat_Battle.g_s_nSceneID );
				nBestScore	= thisCarAI.g_nScore;		
			}
			label5.label.text 					= nBestScore.ToString();
			label6.label.text 					= thisCarAI.g_nScore.ToString();
			label7.label.text 					= g_strPlayer_Time;
			
			if(thisCarAI.g_nLife>0) {
 				label8.label.text		= g_nTg_Award.ToString();
				
				int		nCoin = 0;				
				if(ES2.Exists("BattleCar.DAT?tag=1")) {
					nCoin			   = ES2.Load<int>("BattleCar.DAT?tag=1");
				}
				nCoin	+= g_nTg_Award;
				ES2.Save( nCoin, "BattleCar.DAT?tag=1");

				g_nRec_Acc_Score_New	+= g_nTg_Award;
				ES2.Save( g_nRec_Acc_Score_New, "BattleCar_RT.DAT?tag=10");
				
				if(nBestScore==thisCarAI.g_nScore) {
					image27.image 			= Resources.Load("game/over_ui_perfect") as Texture;
				}
				else {				
					image27.image 			= Resources.Load("game/over_ui_good") as Texture;
				}
				
				image34.setEnabled(gDat_Battle.g_s_nSceneID < XML_DB.g_lis_Scene.Count - 1);
			}
			else {
				image27.image 			= Resources.Load("game/over_ui_failure") as Texture;
				image34.setEnabled(false);
			}	


				ES2.Save( g_nRec_Item_Gun   ,  "BattleCar_RT.DAT?tag=2");	
				ES2.Save( g_nRec_Item_Speed ,  "BattleCar_RT.DAT?tag=3");	
				ES2.Save( g_nRec_Item_Missile, "BattleCar_RT.DAT?tag=4");	
				ES2.Save( g_nRec_Item_Mine  ,  "BattleCar_RT.DAT?tag=5");	
		}
			
		
		// Normal result. The final rank starts at the car count and drops by one for each CPU with
		// a larger accumulated race time than the player's. The best rank is kept under SR plus
		// the scene ID, where lower is better and the default is 8.
		if(thisCarAI.g_bRun==false && container2.enabled==false && g_nGameMode==1) {
			container1.setEnabled(false);
			container2.setEnabled(true);
			if(g_n_No_Restart==1) {
				image54.setEnabled(true); 
				image35.setEnabled(false);
			}
			float 	fPlayerTime 	= thisCarAI.g_faccRaceTime;
			nPlayerRank =g_nTotalCar ;				
    		for(int t=1; t<g_nTotalCar; t++) {
     			thisCarAI	= gobjs_Car[t].GetComponent<CarAI>();
     			float 	fOtherTime = thisCarAI.g_faccRaceTime; 
				if(fOtherTime>fPlayerTime)	{
					nPlayerRank--;
				}
			}
			g_nPlayer_Rank = nPlayerRank;
			
			
			int				nBestScore	=8;
			if(ES2.Exists("BattleCar.DAT?tag=SR"+gDat_Battle.g_s_nSceneID)) {
				nBestScore					   = ES2.Load<int>("BattleCar.DAT?tag=SR"+gDat_Battle.g_s_nSceneID);
			}
						
			if(g_nPlayer_Rank<nBestScore) {
				ES2.Save(g_nPlayer_Rank, "BattleCar.DAT?tag=SR"+gDat_Battle.g_s_nSceneID );
				nBestScore	= g_nPlayer_Rank;		
			}
			label5.label.text 					= nBestScore.ToString();
			label6.label.text 					= g_nPlayer_Rank.ToString();
			label7.label.text 					= g_strPlayer_Time;
			
			// Podium finishes are paid from PrizeType0, indexed by rank minus 1. For example,
			// "300_200_100" at rank 2 pays 200 coins, which are added to the coins and the award
			// total.
			if(g_nPlayer_Rank<4) {
				string[]		strRankPrize;
				strRankPrize	= (XML_DB.g_lis_Scene[gDat_Battle.g_s_nSceneID].PrizeType0).Split('_');
 				label8.label.text		= strRankPrize[g_nPlayer_Rank-1];
				
				int		nCoin = 0;				
				if(ES2.Exists("BattleCar.DAT?tag=1")) {
					nCoin			   = ES2.Load<int>("BattleCar.DAT?tag=1");
				}
				nCoin	+= int.Parse(strRankPrize[g_nPlayer_Rank-1]);
				ES2.Save( nCoin, "BattleCar.DAT?tag=1");						
				
				g_nRec_Acc_Score_New	+= int.Parse(strRankPrize[g_nPlayer_Rank-1]);
				ES2.Save( g_nRec_Acc_Score_New, "BattleCar_RT.DAT?tag=10");
				
				image34.setEnabled(false);
				image59.setEnabled(false);
				if(gDat_Battle.g_s_nSceneID<XML_DB.g_lis_Scene.Count-1)	{
					image34.setEnabled(true);
										
					// The next track's SL flag (default 1) is set to 0 here. image34_Click loads a
					// track only when its flag is 0, and image59 appears the first time this
					// unlock happens.
					int		nTrackID		= gDat_Battle.g_s_nSceneID+1;
					string	strSL	= "SL"+nTrackID;
					
					
					int		nSL		= 1;
					if(ES2.Exists("BattleCar.DAT?tag="+strSL)) {
						nSL			   = ES2.Load<int>("BattleCar.DAT?tag="+strSL);
					}
					if(nSL==1) { 
						image59.setEnabled(true); 
						nSL		= 0;
						ES2.Save( nSL, "BattleCar.DAT?tag="+strSL);
					}
				}
				
				ES2.Save( g_nRec_Item_Gun   ,  "BattleCar_RT.DAT?tag=2");	
				ES2.Save( g_nRec_Item_Speed ,  "BattleCar_RT.DAT?tag=3");	
				ES2.Save( g_nRec_Item_Missile, "BattleCar_RT.DAT?tag=4");	
				ES2.Save( g_nRec_Item_Mine  ,  "BattleCar_RT.DAT?tag=5");	
			}
			
			image27.setEnabled(true);
			image28.setEnabled(true);
			// Ranks 1 to 3 each get their own result and rank images. A rank above 3 shows the
			// failure image and hides the rank image.
			switch (g_nPlayer_Rank) {
				case 1: 						 
					image27.image 			= Resources.Load("game/over_ui_perfect") as Texture;
			 		image28.image 			= Resources.Load("track/rank_1") as Texture;
					break;
				case 2:						 
					image27.image 			= Resources.Load("game/over_ui_ordinary") as Texture;
			 		image28.image 			= Resources.Load("track/rank_2") as Texture;
					break;
				case 3:						 
					image27.image 			= Resources.Load("game/over_ui_good") as Texture;
			 		image28.image 			= Resources.Load("track/rank_3") as Texture;
					break;
					
			}
			if(g_nPlayer_Rank>3) {
				image27.image 			= Resources.Load("game/over_ui_failure") as Texture;
				image28.setEnabled(false);
			}
		}
	


	}
	
	/// <summary>
	/// Writes waypoint data for scene objects named SB_000 to SB_299, with the number zero-padded
	/// to three digits. From 0.2 units above each object, it casts 10-unit rays along its right and
	/// left axes and writes one WAYPOINT line holding the centre and both hit points. When a ray
	/// misses, the line repeats the previous hit point, which starts at zero.
	/// </summary>
	public	void		button7_ClickUp(iGUI.iGUIButton caller) {
			
		System.IO.StreamWriter sw = null;
		sw 				= System.IO.File.CreateText("e:\\scene000.TXT");
		string strLine 	= "aaaa";

		GameObject 		gobjPos;
		Vector3			vecPos;
		
		Vector3			vec0, vec1;
		vec0			= new Vector3();
		vec1			= new Vector3();
				
		Ray				ray;
		ray				= new Ray();
				
		for(int x=0; x<300; x++) {
			if(x<10) {
				gobjPos		= GameObject.Find("SB_00"+x.ToString());
			}
			else if(x>=10 && x<100) {
				gobjPos		= GameObject.Find("SB_0"+x.ToString());
			}
			else {
				gobjPos		= GameObject.Find("SB_"+x.ToString());
			}
			
			if(gobjPos) {

				vecPos		= gobjPos.transform.position;
				vecPos.y+=0.2f;
				
				ray.origin		= vecPos;
				ray.direction	= gobjPos.transform.right;
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit, 10)) {
					vec0	= hit.point;
				}
				
				ray.direction	= -gobjPos.transform.right;
				if (Physics.Raycast(ray, out hit, 10)) {
					vec1	= hit.point;
				}
	
				strLine			= String.Format(	"<WAYPOINT ID=\""+x.ToString()+"\" x0=\""+vecPos.x+"\" y0=\""+vecPos.y+"\" z0=\""+vecPos.z+"\" x1=\""+vec0.x+"\" y1=\""+vec0.y+"\" z1=\""+vec0.z+"\" x2=\""+vec1.x+"\" y2=\""+vec1.y+"\" z2=\""+vec1.z
				 ) +"\" >"+x.ToString()+"</WAYPOINT>";
				sw.WriteLine(strLine);
			}
		}
		sw.Close(); 
 
	}
}
