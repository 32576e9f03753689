/*
 * Runs the in-race HUD for one battle scene. On the first Update it spawns the player and CPU cars
 * from the scene and car tables. After that, each frame it routes touch buttons, keyboard keys and
 * the Android back/menu key to the player's CarAI, plays the start countdown, and moves the
 * minimap dots and speed needle. Every tenth frame it refreshes labels and ranks and, once the
 * player car stops running, fills the results panel. Start must run before that first Update: it
 * allocates gobjs_Car, builds the sound sources and loads the saved settings and item counts.
 * g_nPopUpMenuStage blocks most input while the pause menu is open, and results, coins, unlocks
 * and item counts are written with ES2 before the player leaves for level 1 or the next track.
 */
using System;
using System.IO;
using UnityEngine;
using iGUI;

public class iGUICode_Scence5 : MonoBehaviour {

	/// <summary>
	/// Starts at 7 but Create_Cars overwrites it from the game mode and scene. Every loop over
	/// gobjs_Car uses it as its bound, and that array has 7 slots, so it must stay between 1 and 7.
	/// </summary>
	private int g_nTotalCar=7;


	[HideInInspector]
	public iGUIImage image59;
	[HideInInspector]
	public iGUIImage image58;
	[HideInInspector]
	public iGUIImage image57;
	[HideInInspector]
	public iGUIImage image56;
	[HideInInspector]
	public iGUIImage image55;
	[HideInInspector]
	public iGUIImage image54;
	[HideInInspector]
	public iGUIImage image53;
	[HideInInspector]
	public iGUIImage image52;
	[HideInInspector]
	public iGUIImage image51;
	[HideInInspector]
	public iGUIImage image50;
	[HideInInspector]
	public iGUIImage image49;
	[HideInInspector]
	public iGUIImage image48;
	[HideInInspector]
	public iGUIImage image47;
	[HideInInspector]
	public iGUIImage image46;
	[HideInInspector]
	public iGUIButton button13;
	[HideInInspector]
	public iGUIButton button12;
	[HideInInspector]
	public iGUIButton button11;
	[HideInInspector]
	public iGUIImage image45;
	[HideInInspector]
	public iGUIButton button10;
	[HideInInspector]
	public iGUIImage image44;
	[HideInInspector]
	public iGUIImage image43;
	[HideInInspector]
	public iGUIImage image42;
	[HideInInspector]
	public iGUIButton button9;
	[HideInInspector]
	public iGUIButton button8;
	[HideInInspector]
	public iGUIProgressBar progressBar1;
	[HideInInspector]
	public iGUIImage image41;
	[HideInInspector]
	public iGUISwitch switch1;
	[HideInInspector]
	public iGUIImage image40;
	[HideInInspector]
	public iGUIImage image39;
	[HideInInspector]
	public iGUIImage image38;
	[HideInInspector]
	public iGUIContainer container3;
	[HideInInspector]
	public iGUIButton button7;
	[HideInInspector]
	public iGUILabel label15;
	[HideInInspector]
	public iGUILabel label14;
	[HideInInspector]
	public iGUILabel label13;
	[HideInInspector]
	public iGUIButton button2;
	[HideInInspector]
	public iGUIButton button1;
	[HideInInspector]
	public iGUIImage image37;
	[HideInInspector]
	public iGUIImage image36;
	[HideInInspector]
	public iGUILabel label12;
	[HideInInspector]
	public iGUILabel label11;
	[HideInInspector]
	public iGUILabel label10;
	[HideInInspector]
	public iGUILabel label9;
	[HideInInspector]
	public iGUIImage image35;
	[HideInInspector]
	public iGUIImage image34;
	[HideInInspector]
	public iGUIImage image33;
	[HideInInspector]
	public iGUILabel label8;
	[HideInInspector]
	public iGUILabel label7;
	[HideInInspector]
	public iGUILabel label6;
	[HideInInspector]
	public iGUILabel label5;
	[HideInInspector]
	public iGUIImage image32;
	[HideInInspector]
	public iGUIImage image31;
	[HideInInspector]
	public iGUIImage image30;
	[HideInInspector]
	public iGUIImage image29;
	[HideInInspector]
	public iGUIImage image28;
	[HideInInspector]
	public iGUIImage image27;
	[HideInInspector]
	public iGUIImage image26;
	[HideInInspector]
	public iGUIContainer container2;
	[HideInInspector]
	public iGUIImage image25;
	[HideInInspector]
	public iGUIImage image24;
	[HideInInspector]
	public iGUIImage image23;
	[HideInInspector]
	public iGUIImage image22;
	[HideInInspector]
	public iGUILabel label4;
	[HideInInspector]
	public iGUILabel label3;
	[HideInInspector]
	public iGUILabel label2;
	[HideInInspector]
	public iGUILabel label1;
	[HideInInspector]
	public iGUIImage image21;
	[HideInInspector]
	public iGUIImage image20;
	[HideInInspector]
	public iGUIImage image19;
	[HideInInspector]
	public iGUIImage image18;
	[HideInInspector]
	public iGUIImage image17;
	[HideInInspector]
	public iGUIImage image16;
	[HideInInspector]
	public iGUIImage image15;
	[HideInInspector]
	public iGUIImage image14;
	[HideInInspector]
	public iGUIImage image13;
	[HideInInspector]
	public iGUIImage image12;
	[HideInInspector]
	public iGUIImage image11;
	[HideInInspector]
	public iGUIImage image10;
	[HideInInspector]
	public iGUIImage image9;
	[HideInInspector]
	public iGUIImage image8;
	[HideInInspector]
	public iGUIImage image7;
	[HideInInspector]
	public iGUIImage image6;
	[HideInInspector]
	public iGUIImage image5;
	[HideInInspector]
	public iGUIImage image4;
	[HideInInspector]
	public iGUIImage image3;
	[HideInInspector]
	public iGUIImage image2;
	[HideInInspector]
	public iGUIImage image1;
	[HideInInspector]
	public iGUIContainer container1;
	[HideInInspector]
	public iGUIRoot root1;

	/// <summary>
	/// Started only when the countdown releases the cars and the music switch is 1. image40_Click
	/// stops it before restarting.
	/// </summary>
	public AudioSource bgmMusic;

	/// <summary>
	/// Each entry is an AudioSource added to this GameObject. Its index follows the order of the
	/// BATTLE entries in the sound XML. The calls here use 0 to 3 for the countdown and start, 4
	/// for menu clicks and 5 for the brake.
	/// </summary>
	private AudioSource[] sSndEffect;

	/// <summary>
	/// The minimap centre (g_fMap_Mid_X/Y) and the pixels per world unit (the two ratios) are set
	/// once by Update_Image_PosMap and read every frame by MapPos_update.
	/// </summary>
	private float g_fMap_Mid_X;
	private float g_fMap_Mid_Y;
	private float g_fMap_Mid_X_Ratio;
	private float g_fMap_Mid_Y_Ratio;
	/// <summary>
	/// Slot 0 is always the player car and slots 1 onward are CPU cars. The array is allocated in
	/// Start and filled by Create_Cars.
	/// </summary>
	private GameObject[] gobjs_Car;
	/// <summary>
	/// -1 steers left, 1 steers right and 0 means no steering. Update turns this into
	/// Car_Touch_Ctrl codes only in touch control mode (type 0).
	/// </summary>
	private int g_nPlayerMoveDir;
	/// <summary>
	/// Set to true just before every Application.LoadLevel(1) in this class.
	/// </summary>
	public static bool g_bReqGotoTrackSel;
	/// <summary>
	/// Loaded from the NoRestart tag. When it is 1, the results panel shows image54 in place of
	/// image35, the restart button.
	/// </summary>
	private int g_n_No_Restart;
	private bool g_b_AutoRun;
	/// <summary>
	/// Control type saved under tag 101, which image37_Click writes. Start copies it into
	/// g_nPlayerControlType.
	/// </summary>
	private int g_nSet_Ctrl;
	/// <summary>
	/// Running score total, loaded from tag 10. The race award is added to it on success and saved
	/// back; it is also passed to PlayerPrefs when the player leaves the scene.
	/// </summary>
	private int g_nRec_Acc_Score_New;
	/// <summary>
	/// Rank 1 is first place. Update sets it live every tenth frame in mode 1 and again, from race
	/// times, when the race ends.
	/// </summary>
	private int g_nPlayer_Rank;
	private int g_nPlayerControlType;
	/// <summary>
	/// Set to 1 when an item key is pressed and then counted up once per frame. Update clears it
	/// once it passes 5, and key-up clears it at once.
	/// </summary>
	private int g_nItemClickTime;
	private int g_nTurnClickTime;
	private int g_nGlobalRunCount;
	/// <summary>
	/// Stays 0 until the countdown releases the cars. While it is 0, steering input is zeroed; once
	/// it is 1, the speed-up overlays can blink.
	/// </summary>
	private int g_nBattleStart;
	/// <summary>
	/// 0 means running and 1 means paused. The Android back/menu key uses 11 (menu just opened) and
	/// 10 (menu just closed) while the key is still held, and moves them on to 1 or 0 only after
	/// release, so one long press toggles the menu once instead of every frame.
	/// </summary>
	private int g_nPopUpMenuStage;
	private string g_strPlayer_Time;
	private int g_nSpeedUpStage;
	/// <summary>
	/// Frame counter that limits the label, rank and results code in Update to every tenth frame.
	/// </summary>
	private int g_nRunCount;
	/// <summary>
	/// Seconds since the countdown began. It adds the scaled Time.deltaTime, so it stops while the
	/// game is paused. The stage field goes 0, 1, 2, 3, 8, 9, and at 9 the countdown block no
	/// longer runs.
	/// </summary>
	private float g_fBattleStartCountDown;
	private int g_nBattleStartCountDownStage;
	private int g_nTrackSel;
	/// <summary>
	/// Target distance and coin award, parsed on the first Update from the scene's PrizeType1 (mode
	/// 2) or PrizeType2 (mode 3) string in the form "distance_award".
	/// </summary>
	private int g_nTg_Dist;
	private int g_nTg_Award;
	/// <summary>
	/// Index into XML_DB.g_lis_Car for the player's car, loaded from tag 1 of the runtime save.
	/// </summary>
	private int g_nCarSel;
	/// <summary>
	/// Toggled by each press of either brake button rather than held. true has been sent to the car
	/// as code 6 and false as code 7.
	/// </summary>
	private bool g_bBrake;
	public static string g_strLabel4content;
	/// <summary>
	/// Set to 888 by every handler that leaves for level 1 or the track-selection path.
	/// </summary>
	public static int g_nTestValue=123;

	
	// Load the sound effects listed in xml/UI_Snd
	//
	private void SndEffect_Init_T2(){

		// The array has 12 slots, so the XML must list at most 12 BATTLE entries; a 13th would
		// throw IndexOutOfRangeException inside the delegate.
		sSndEffect = new AudioSource[12];

		TextAsset t_xml_Snd = (TextAsset) Resources.Load("xml/UI_Snd", typeof(TextAsset));

		int nAddCount=0;
		string xmls = t_xml_Snd.ToString();
		XMLInStream xmlIn = new XMLInStream (xmls);	
		
		// Runs the delegate once per BATTLE entry. nAddCount is captured by the closure, so the
		// sources fill slots 0, 1, 2… in XML order.
		xmlIn.List("BATTLE", delegate(XMLInStream entryStream) {	
			string strSndName;
			entryStream.Attribute("NAME", out strSndName);
			
			sSndEffect[nAddCount]=gameObject.AddComponent<AudioSource>();
			AudioClip acClip = (AudioClip) Resources.Load("snd/"+strSndName, typeof(AudioClip));
			sSndEffect[nAddCount].clip=acClip;
			sSndEffect[nAddCount].volume=1;
			nAddCount++;

		});
	}
		
	/// <summary>
	/// Settings switches use 1 for on. These defaults apply only when Start finds no saved value
	/// under tags 102 to 104.
	/// </summary>
	private int g_nSet_SW_Snd=1;
	private int g_nSet_SW_Music=1;
	private int g_nSet_SW_Vibra=1;
	/// <summary>
	/// Default item counts, used when the runtime save has no tags 2 to 5. They are given to the
	/// player car in Create_Cars.
	/// </summary>
	private int g_nRec_Item_Speed=2;
	private int g_nRec_Item_Gun=20;
	private int g_nRec_Item_Missile=5;
	private int g_nRec_Item_Mine=5;
	/// <summary>
	/// Makes the first Update spawn the cars and do the one-time scene setup, then clears itself.
	/// </summary>
	private bool g_bInitPlay=true;
	
	// main data 
	private int g_nGameMode=1;	
	/// <summary>
	/// Opacity of the control-hint images. Update subtracts 0.04 per frame, so 1.5 reaches zero or
	/// below after 38 frames. Touch_Disp_Update resets it to 1.5 on every control switch, and while
	/// it is above zero, steering is held at 0.
	/// </summary>
	private float g_fEduOpt=1.5f;
	
	/// <summary>
	/// World width that the minimap image covers, taken from the scene's PosMapSize.
	/// </summary>
	private float g_fMapWidth=100;

	/// <summary>
	/// Must run after Create_Cars, since it reads the g_nTotalCar set there. Example: a 200 px wide
	/// map image with PosMapSize 100 gives a ratio of 2 px per world unit, measured from the
	/// image's centre.
	/// </summary>
	private void Update_Image_PosMap(){

		int nSceneID=gDat_Battle.g_s_nSceneID;
		
		image4.image = Resources.Load("map/"+XML_DB.g_lis_Scene[nSceneID].PosMapName.ToString()) as Texture;
		g_fMapWidth=XML_DB.g_lis_Scene[nSceneID].PosMapSize;
		Rect rcMap = image4.getAbsoluteRect();	
		g_fMap_Mid_X=rcMap.x+rcMap.width/2;
		g_fMap_Mid_Y=rcMap.y+rcMap.height/2;		
		g_fMap_Mid_X_Ratio=(rcMap.width/(g_fMapWidth));
		g_fMap_Mid_Y_Ratio=(rcMap.height/(g_fMapWidth));			

		// Hides the minimap dots for unused car slots, from g_nTotalCar up to 6. With 4 cars,
		// slots 4 to 6 (image19 to image21) are disabled; slots 0 and 1 have no case here.
		for(int i=g_nTotalCar;i<7;i++){
			switch (i){
				case 2:
					image17.setEnabled(false);
					break;
				case 3:
					image18.setEnabled(false);
					break;
				case 4:
					image19.setEnabled(false);
					break;
				case 5:
					image20.setEnabled(false);
					break;
				case 6:
					image21.setEnabled(false);
					break;
			}
		}
	}
	
	/// <summary>
	/// _ID must be below the number of entries the sound XML loaded, or the slot is null.
	/// </summary>
	private void SndEffect_Play(int _ID){
		if(g_nSet_SW_Snd==1){
			sSndEffect[_ID].Play();
		}
	}
	/// <summary>
	/// Tilt mode (1) enlarges and dims the brake buttons, moves them up by a quarter of the screen
	/// height, and hides the arrow images. Touch mode (0) restores them. Each call shifts button9
	/// from its current spot, a quarter up in tilt mode and back down in touch mode.
	/// </summary>
	private void Touch_Disp_Update(){

		// Reads gobjs_Car[0], so it only works after Create_Cars. Offsets use integer division: on
		// a 1280x720 screen, Screen.width/64 is 20 px and Screen.height/4 is 180 px. In touch mode
		// button8 is given an absolute size and spot, so on that screen it is 182x160 at (36,
		// 560), while button9 is moved relative to where it already is.
		CarAI carAI = gobjs_Car[0].GetComponent<CarAI>();
		
		Rect rc8 = button8.getAbsoluteRect();
		Rect rc9 = button9.getAbsoluteRect();
		Vector2 pos8;
		Vector2 pos9;
		pos8.x=rc8.x;
		pos8.y=rc8.y;	
		pos9.x=rc9.x;
		pos9.y=rc9.y;	
		if(g_nPlayerControlType==1){

			image37.image = Resources.Load("game/zhongli") as Texture;

			carAI.g_PlayerControlType=1;
			pos8.x=pos8.x-Screen.width/64;
			pos8.y=pos8.y-Screen.height/4;
			button8.setPosition(pos8);
			button8.setOpacity(0.1f);
			button8.setScale(1.5f);
			
			pos9.x=pos9.x+Screen.width/64;
			pos9.y=pos9.y-Screen.height/4;
			button9.setPosition(pos9);	
			button9.setOpacity(0.1f);	
			button9.setScale(1.5f);	
			
			image6.setEnabled(false);
			image7.setEnabled(false);
			image8.setEnabled(false);
			image9.setEnabled(false);				
			
			g_fEduOpt=1.5f;	
			
			image2.setEnabled(true);

		}
		else{

			image37.image = Resources.Load("game/chuping") as Texture;

			carAI.g_PlayerControlType=0;			

			button8.setWidth(Screen.width/(7));
			button8.setHeight(Screen.width/(8));
			pos8.x=Screen.width/35;
			pos8.y=Screen.height-Screen.width/8;	
			button8.setPosition(pos8);
			button8.setOpacity(1);	
			button8.setScale(1.0f);		
			
			pos9.x=pos9.x-Screen.width/64;
			pos9.y=pos9.y+Screen.height/4;
			button9.setPosition(pos9);	
			button9.setOpacity(1);	
			button9.setScale(1.0f);				
			
			image6.setEnabled(true);
			image7.setEnabled(true);
			g_fEduOpt=1.5f;	
			image8.setEnabled(true);
			image9.setEnabled(true);		
			
			image2.setEnabled(false);
		}
	}
	
	void Awake()
	{
		// Each Awake replaces the static instance, so getInstance returns the most recently woken
		// copy. A sleepTimeout of -1 keeps the device screen from dimming during the race.
		instance = this;
		Screen.sleepTimeout=-1;
	}
	
	private static iGUICode_Scence5 instance  =  null;
	
	public static iGUICode_Scence5 getInstance()
	{
		return  instance;
	}
	
	// Button image3 clicked!
	//
	public void image3_Click(iGUIImage caller) {

		// Cycles the camera view 0, 1, 2, 0… and saves it under tag 100; the icon chosen below
		// matches the one Start picks for the same value.
		if(g_nPopUpMenuStage==1) return;		
		
		gDat_Battle.g_nSet_View++;
		if(gDat_Battle.g_nSet_View>2){
			gDat_Battle.g_nSet_View=0;
		}
		ES2.Save(gDat_Battle.g_nSet_View, "BattleCar.DAT?tag=100");	

		if(gDat_Battle.g_nSet_View==0){
			image3.image = Resources.Load("game/eye_3") as Texture;	
		}
		else if(gDat_Battle.g_nSet_View==1){
			image3.image = Resources.Load("game/eye_1_T0") as Texture;	
		}
		else if(gDat_Battle.g_nSet_View==2){
			image3.image = Resources.Load("game/eye_1_T1") as Texture;	
		}	

	}	

	public void image33_Click(iGUIImage caller) {

		// Before going to level 1, passes the mode, the four item counts and the score total
		// through PreviewLabs PlayerPrefs. image53_Click does exactly the same.
		g_nTestValue=888;
		PreviewLabs.PlayerPrefs.SetInt("WordGUIStatus", 1);
		PreviewLabs.PlayerPrefs.SetInt("GameMode", g_nGameMode);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Gun", g_nRec_Item_Gun);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Speed", g_nRec_Item_Speed);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Missile", g_nRec_Item_Missile);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Mine", g_nRec_Item_Mine);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Acc_Score_New", g_nRec_Acc_Score_New);
		print( "g_nRec_Acc_Score_New   "+g_nRec_Acc_Score_New);
		
		g_bReqGotoTrackSel=true;		
		Application.LoadLevel(1);	
	
	}		
	
	// Button image53 clicked!
	//
	public void image53_Click(iGUIImage caller) {

		g_nTestValue=888;
		PreviewLabs.PlayerPrefs.SetInt("WordGUIStatus", 1);
		PreviewLabs.PlayerPrefs.SetInt("GameMode", g_nGameMode);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Gun", g_nRec_Item_Gun);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Speed", g_nRec_Item_Speed);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Missile", g_nRec_Item_Missile);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Mine", g_nRec_Item_Mine);		
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Acc_Score_New", g_nRec_Acc_Score_New);		
		print( "g_nRec_Acc_Score_New   "+g_nRec_Acc_Score_New);
		
		g_bReqGotoTrackSel=true;		
		Application.LoadLevel(1);	
		
	}		

	// Button image5 clicked!
	//
	public void image5_Click(iGUIImage caller) {
		// A timeScale of 0 also freezes the countdown and the race timers, because both add
		// Time.deltaTime.
		if(g_nPopUpMenuStage==1) return;
		
		SndEffect_Play(4);		
		container3.setEnabled(true);	
		Time.timeScale=0;//暫停Game
			
		
		g_nPopUpMenuStage=1;
	}
	public void image37_Click(iGUIImage caller) {

		// Flips between touch (0) and tilt (1), reapplies the button layout and saves the choice
		// under tag 101 for the next Start.
		if(g_nPopUpMenuStage==1) return;

		SndEffect_Play(4);
		if(g_nPlayerControlType==0){
			g_nPlayerControlType=1;
		}
		else{
			g_nPlayerControlType=0;
		}
		Touch_Disp_Update();
		ES2.Save(g_nPlayerControlType, "BattleCar.DAT?tag=101");
	}
	// Button image38 clicked!
	//
	public void image38_Click(iGUIImage caller) {
		// Closes the pause menu and restores normal time.
		g_nPopUpMenuStage=0;		
		
		SndEffect_Play(4);		
		container3.setEnabled(false);	
		Time.timeScale=1;
		
	
		g_nPopUpMenuStage=0;
	}

	// Button image39 clicked!
	//
	public void image39_Click(iGUIImage caller) {
		// Closes the menu, then writes the same PlayerPrefs keys as image33_Click except the score
		// total, and loads level 1.
		g_nPopUpMenuStage=0;		
		
		SndEffect_Play(4);		
		container3.setEnabled(false);	
		Time.timeScale=1;
		
		g_nTestValue=888;
		PreviewLabs.PlayerPrefs.SetInt("WordGUIStatus", 1);
		PreviewLabs.PlayerPrefs.SetInt("GameMode", g_nGameMode);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Gun", g_nRec_Item_Gun);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Speed", g_nRec_Item_Speed);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Missile", g_nRec_Item_Missile);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Mine", g_nRec_Item_Mine);		
		
		g_bReqGotoTrackSel=true;		
		Application.LoadLevel(1);	
		
				
	}
	// Button image40 clicked!
	//
	public void image40_Click(iGUIImage caller) {

		// Restarts from the pause menu. Time is restored only after reStartGame has rebuilt the
		// cars.
		g_nPopUpMenuStage=0;		
		
		SndEffect_Play(4);
		bgmMusic.Stop();	
		container3.setEnabled(false);
		
		reStartGame();
		
		Time.timeScale=1;
	}
	
	// Button image34 clicked!
	// Next track
	//
	public void image34_Click(iGUIImage caller) {

		// nSceneNext is the level index loaded for the next track, the scene ID plus 3.
		// nNextSceneID is clamped to the last scene and saved under runtime tag 201.
		int nSceneNext=gDat_Battle.g_s_nSceneID+3;
		int nNextSceneID=gDat_Battle.g_s_nSceneID+1;
		if(nNextSceneID>=XML_DB.g_lis_Scene.Count){
			nNextSceneID=XML_DB.g_lis_Scene.Count-1;
		}
		ES2.Save(nNextSceneID, "BattleCar_RT.DAT?tag=201");
		
		string strTag="SL"+nNextSceneID.ToString();
		// A missing SL<id> tag counts as locked (1). Only a saved 0 lets the next track load;
		// otherwise the player returns to level 1. Example: on scene 2 with SL3 saved as 0, level
		// 5 loads.
		int nLockStatus=1;			
		if ( ES2.Exists("BattleCar.DAT?tag="+strTag) ) 
		{
			nLockStatus=ES2.Load<int>("BattleCar.DAT?tag="+strTag);
		}		

		if(gDat_Battle.g_s_nSceneID+1<XML_DB.g_lis_Scene.Count && nLockStatus==0){
			Application.LoadLevel(nSceneNext);
		}
		else{
			g_nTestValue=888;
			PreviewLabs.PlayerPrefs.SetInt("WordGUIStatus", 1);
			PreviewLabs.PlayerPrefs.SetInt("GameMode", g_nGameMode);
			PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Gun", g_nRec_Item_Gun);
			PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Speed", g_nRec_Item_Speed);
			PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Missile", g_nRec_Item_Missile);
			PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Mine", g_nRec_Item_Mine);		
			PreviewLabs.PlayerPrefs.SetInt("g_nRec_Acc_Score_New", g_nRec_Acc_Score_New);					
			g_bReqGotoTrackSel=true;		
			Application.LoadLevel(1);
		}
		
	}
	
		
	private void Act_Move_Left_KeyUp(){
		
		if(g_nPopUpMenuStage==1) return;
		
		// The left arrow image (image7) grows to 1.2 while held and returns to 1.0 on release. The
		// right-hand pair below does the same with image6.
		g_nPlayerMoveDir=0;
		image7.setScale(1.0f);	
	}	
	private void Act_Move_Left_KeyDown(){	
		if(g_nPopUpMenuStage==1) return;
		
		g_nPlayerMoveDir=-1;
		image7.setScale(1.2f);		
	}	
	
	public void button1_ClickUp(iGUIButton caller) {
		Act_Move_Left_KeyUp();
	}

	public void button1_ClickDown(iGUIButton caller) {
		Act_Move_Left_KeyDown();
	}

	private void Act_Move_Right_KeyUp(){	
		
		if(g_nPopUpMenuStage==1) return;
		
		g_nPlayerMoveDir=0;
		image6.setScale(1.0f);	
	}
	private void Act_Move_Right_KeyDown(){
		
		if(g_nPopUpMenuStage==1) return;
		
		g_nPlayerMoveDir=1;
		image6.setScale(1.2f);	
	}

	public void button2_ClickUp(iGUIButton caller) {
		Act_Move_Right_KeyUp();
	}

	public void button2_ClickDown(iGUIButton caller) {
		Act_Move_Right_KeyDown();
	}

	private void Act_SpeedUp_KeyUp(){
		if(g_nPopUpMenuStage==1) return;
		
		g_nItemClickTime=0;
	}	
	private void Act_SpeedUp_KeyDown(){	
		if(g_nPopUpMenuStage==1) return;
		
		// The car gets code 5 only when it has speed-ups left. The button label then shows
		// whatever count the car holds after the call.
		g_nItemClickTime=1;
		
		CarAI carAI = gobjs_Car[0].gameObject.GetComponent<CarAI>();
		if(carAI.g_nItem_Speed>0){
			carAI.Car_Touch_Ctrl(5);	
			g_nSpeedUpStage=1;
		}
		// Mirrors the car's count into g_nRec_Item_Speed so it is what gets saved and carried to
		// the next scene.
		g_nRec_Item_Speed=carAI.g_nItem_Speed;
		button10.label.text=g_nRec_Item_Speed.ToString();

	}	

	// Button button10 clicked!
	public void button10_ClickUp(iGUIButton caller) {

		Act_SpeedUp_KeyUp();
	}

	// Button button10 clicked!
	public void button10_ClickDown(iGUIButton caller) {
		
		Act_SpeedUp_KeyDown();
	}
	private void Act_Gun_KeyUp(){	
		if(g_nPopUpMenuStage==1) return;
		
		g_nItemClickTime=0;
	}	
	private void Act_Gun_KeyDown(){	
		if(g_nPopUpMenuStage==1) return;
		
		g_nItemClickTime=1;
		
		CarAI carAI = gobjs_Car[0].gameObject.GetComponent<CarAI>();
		// Code 2 fires the gun only when the car has ammunition. The label and the saved count
		// then follow the car's value.
		if(carAI.g_nItem_Gun>0){
			carAI.Car_Touch_Ctrl(2);
		}
		
		g_nRec_Item_Gun=carAI.g_nItem_Gun;
		button11.label.text=g_nRec_Item_Gun.ToString();
	}	
	
	public void button11_ClickUp(iGUIButton caller) {
		Act_Gun_KeyUp();
	}
	public void button11_ClickDown(iGUIButton caller) {
		Act_Gun_KeyDown();
	}
	
	private void Act_Brake_KeyDown(){

		if(g_nPopUpMenuStage==1) return;

		// Each press flips the brake state.
		if(g_bBrake==false){
			g_bBrake=true;
			
		}
		else{
			g_bBrake=false;

		}	
		
		// The scales pair with Touch_Disp_Update: touch mode uses 1.0 at rest and 1.2 when
		// braking, tilt mode 1.5 and 1.8. Code 6 engages the brake and code 7 releases it.
		if(g_bBrake){
			if(g_nPlayerControlType==0){
				button8.setScale(1.2f);
				button9.setScale(1.2f);
			}
			else{
				button8.setScale(1.8f);
				button9.setScale(1.8f);
			}
			SndEffect_Play(5);

			CarAI carAI = gobjs_Car[0].gameObject.GetComponent<CarAI>();
			carAI.Car_Touch_Ctrl(6);
		}	
		else{
			if(g_nPlayerControlType==0){
				button8.setScale(1.0f);
				button9.setScale(1.0f);
			}
			else{
				button8.setScale(1.5f);
				button9.setScale(1.5f);
			}			

			CarAI carAI = gobjs_Car[0].gameObject.GetComponent<CarAI>();
			carAI.Car_Touch_Ctrl(7);
		}
	}

	// Button button8 clicked!
	public void button8_ClickUp(iGUIButton caller) {
	}

	// Button button8 clicked!
	public void button8_ClickDown(iGUIButton caller) {
		
		Act_Brake_KeyDown();
		
	}	
	/// <summary>
	/// This is the same toggle as Act_Brake_KeyDown, for button9.
	/// </summary>
	private void Act_Brake_Left(){
		// Shares g_bBrake with Act_Brake_KeyDown, so a press on either button undoes the other.
		if(g_nPopUpMenuStage==1) return;

		if(g_bBrake==false){
			g_bBrake=true;
			
		}
		else{
			g_bBrake=false;
		}	
		
		if(g_bBrake){
			if(g_nPlayerControlType==0){
				button8.setScale(1.2f);
				button9.setScale(1.2f);
			}
			else{
				button8.setScale(1.8f);
				button9.setScale(1.8f);
			}
			
			SndEffect_Play(5);
			CarAI carAI = gobjs_Car[0].gameObject.GetComponent<CarAI>();
			carAI.Car_Touch_Ctrl(6);
		}	
		else{
			if(g_nPlayerControlType==0){
				button8.setScale(1.0f);
				button9.setScale(1.0f);
			}
			else{
				button8.setScale(1.5f);
				button9.setScale(1.5f);
			}			
			CarAI carAI = gobjs_Car[0].gameObject.GetComponent<CarAI>();
			carAI.Car_Touch_Ctrl(7);
		}
	}


	// Button button9 clicked!
	public void button9_ClickUp(iGUIButton caller) {
	}

	// Button button9 clicked!
	public void button9_ClickDown(iGUIButton caller) {

		Act_Brake_Left();
	}	
	private void Act_Missile_KeyUp(){		
		if(g_nPopUpMenuStage==1) return;
		
		g_nItemClickTime=0;
	}	
	/// <summary>
	/// Code 3 launches a missile only while the car has missiles left.
	/// </summary>
	private void Act_Missile_KeyDown(){	
		if(g_nPopUpMenuStage==1) return;
		
		g_nItemClickTime=1;

		CarAI carAI = gobjs_Car[0].gameObject.GetComponent<CarAI>();
		if(carAI.g_nItem_Missile>0){
			carAI.Car_Touch_Ctrl(3);
		}
		
		g_nRec_Item_Missile=carAI.g_nItem_Missile;
		button12.label.text=g_nRec_Item_Missile.ToString();		
	}	
	
	public void button12_ClickUp(iGUIButton caller) {
		Act_Missile_KeyUp();
	}
	public void button12_ClickDown(iGUIButton caller) {
		Act_Missile_KeyDown();
	}
	
	private void Act_Mine_KeyUp(){	
		if(g_nPopUpMenuStage==1) return;
		
		g_nItemClickTime=0;
	}	

	/// <summary>
	/// Code 4 drops a mine only while the car has mines left.
	/// </summary>
	private void Act_Mine_KeyDown(){	
		if(g_nPopUpMenuStage==1) return;
		
		g_nItemClickTime=1;		

		CarAI carAI = gobjs_Car[0].gameObject.GetComponent<CarAI>();
		if(carAI.g_nItem_Mine>0){
			carAI.Car_Touch_Ctrl(4);
		}
		
		g_nRec_Item_Mine=carAI.g_nItem_Mine;
		button13.label.text=g_nRec_Item_Mine.ToString();		
	}	
	
	public void button13_ClickUp(iGUIButton caller) {
		Act_Mine_KeyUp();
	}

	public void button13_ClickDown(iGUIButton caller) {
		Act_Mine_KeyDown();
	}
	
	
	
	private void reStartGame(){

		// Resets the zoom so the speed-up overlays stop, and stops traps until the new countdown
		// allows them again.
		camfollow.CamFOV=60;
		image13.setEnabled(false);
		image14.setEnabled(false);
		
		CreateTraps.g_b_Allow=false;
		
		// Destroys the cars from the previous spawn before Create_Cars overwrites the slots. The
		// loop uses the g_nTotalCar from that spawn, which Create_Cars then recomputes.
		for(int i=0;i<g_nTotalCar;i++){
			Destroy(gobjs_Car[i].gameObject);			
		}	

		g_nItemClickTime=0;
		g_nTurnClickTime=0;
		
		// Rebuilds the cars, shows the driving HUD (container1) and hides the results panel
		// (container2), so the results checks in Update can fire again.
		Create_Cars();
		container1.setEnabled(true);	
		container2.setEnabled(false);	
		
		// Zeroing the countdown fields makes Update replay the 3-2-1 sequence and release the new
		// cars. Setting the CPU speed state to -1 restarts the speed adjustment.
		g_fBattleStartCountDown=0;
		g_nBattleStart=0;
		g_nBattleStartCountDownStage=0;
		g_n_CPU_CAR_Speed=-1;
		g_bBrake=false;
		
	}
	
	// Restart the race
	public void image35_Click(iGUIImage caller) {
		
		reStartGame();
		
	}
	
	/// <summary>
	/// Spawns the cars for the current scene. Slot 0 is the player and gets the saved item counts
	/// and camera focus. Every other slot reads its car and track line from underscore-separated
	/// lists in the scene table.
	/// </summary>
	private void Create_Cars(){
		GameObject gobj_temp;

		int nLineID;
		int nSceneID=gDat_Battle.g_s_nSceneID;
		
		string[] strNPC_Car;
		string[] strCar_LineID;
		String strEntry;
		int nNPC=0;
		int nCarID=0;

		//外部設定 outside for Automatic 
		if(g_nGameMode==2){
			// The car count is set in order: mode 2 gives 1 car and mode 3 gives 2. In mode 1 the
			// scene switch below sets 4, 4, 5, 5, 6, 6, 7, 7 for scenes 0 to 7. A mode 1 scene
			// above 7 keeps the previous value.
			g_nTotalCar=1;
		}
		else if(g_nGameMode==3){
			g_nTotalCar=2;
		}
		
		
		//外部設定 outside for full screen replay
		if(g_b_AutoRun){
			g_nTotalCar=2;
		}
		
		//內部設定 inside control at here
		if(g_nGameMode==1){
			switch(gDat_Battle.g_s_nSceneID){
				case 0:	
					g_nTotalCar=4;
					break;							
				case 1:	
					g_nTotalCar=4;
					break;						
				case 2:	
					g_nTotalCar=5;
					break;					
				case 3:	
					g_nTotalCar=5;
					break;		
				case 4:	
					g_nTotalCar=6;
					break;					
				case 5:	
					g_nTotalCar=6;
					break;				
				case 6:	
					g_nTotalCar=7;
					break;					
				case 7:	
					g_nTotalCar=7;
					break;
			}
		}

		// A scene ID outside the table spawns no cars at all.
		if(gDat_Battle.g_s_nSceneID>=0 && gDat_Battle.g_s_nSceneID<XML_DB.g_lis_Scene.Count){
			for(int i=0;i<g_nTotalCar;i++){
			
				// Spawn points are objects tagged Pos0, Pos1 and so on. Mode 2 puts its single car
				// at Pos7, and mode 3 puts only the rival (slot 1) there.
				gobj_temp= GameObject.FindWithTag("Pos"+i.ToString());	
				if(g_nGameMode==2){
					gobj_temp= GameObject.FindWithTag("Pos7");						
				}
				if(g_nGameMode==3 && i==1){
					gobj_temp= GameObject.FindWithTag("Pos7");	
				}
				Vector3 v3_pos = gobj_temp.transform.position;


				Vector3 v3Euler= new Vector3 (0, 0,0 );
				Quaternion rot=Quaternion.Euler (v3Euler);
				// Lifts each car 0.13 units above its spawn point.
				v3_pos.y += 0.13f;	

				// NPC_Car lists CPU car IDs in slot order: entry i-1 belongs to slot i. Each entry
				// must parse as an int and index g_lis_Car. Example: "3_5_2" gives slot 2 car 5.
				strNPC_Car = XML_DB.g_lis_Scene[nSceneID].NPC_Car.Split('_');
			
				if(i==0){
					nCarID=g_nCarSel;
				}
				else{	
					strEntry=strNPC_Car[i-1];
					nNPC=int.Parse(strEntry);
					// In mode 3 the rival is the car whose ID is one past the scene ID, clamped to
					// the last car in the table.
					if(g_nGameMode==3){
						nNPC=gDat_Battle.g_s_nSceneID+1;
						if(nNPC>=XML_DB.g_lis_Car.Count){
							nNPC=XML_DB.g_lis_Car.Count-1;
						}
					}
					nCarID=nNPC; 
					
				}
				
				GameObject carPrefab=Resources.Load("PreFab/"+XML_DB.g_lis_Car[nCarID].PreFabName, typeof(GameObject)) as GameObject;
				gobjs_Car[i] = Instantiate(carPrefab, v3_pos, rot) as GameObject;					

				// The car spawns facing the spawn point's yaw, and nLine counts from 1.
				CarAI carAI = gobjs_Car[i].gameObject.GetComponent<CarAI> ();
				carAI.Set_Init_Rot(gobj_temp.transform.eulerAngles.y);
				carAI.nLine=i+1;
				carAI.g_bPlayerControl=false;
				carAI.g_nSet_SW_Snd=g_nSet_SW_Snd;
				carAI.g_nSet_SW_Vibra=g_nSet_SW_Vibra;
				// Laps per race: mode 1 uses 1, 1, 2, 2, 2, 3, 3, 3 for scenes 0 to 7 and 3
				// otherwise; mode 2 uses 100 and mode 3 uses 6.
				if(g_nGameMode==1){
					carAI.g_nRace_TotalCircle=3;
					switch(gDat_Battle.g_s_nSceneID){
						case 0:	
							carAI.g_nRace_TotalCircle=1;
							break;							
						case 1:	
							carAI.g_nRace_TotalCircle=1;
							break;						
						case 2:	
							carAI.g_nRace_TotalCircle=2;
							break;					
						case 3:	
							carAI.g_nRace_TotalCircle=2;
							break;		
						case 4:	
							carAI.g_nRace_TotalCircle=2;
							break;					
						case 5:	
							carAI.g_nRace_TotalCircle=3;
							break;				
						case 6:	
							carAI.g_nRace_TotalCircle=3;
							break;					
						case 7:	
							carAI.g_nRace_TotalCircle=3;
							break;
					}
				}
				else if(g_nGameMode==2){
					carAI.g_nRace_TotalCircle=100;
				}
				else if(g_nGameMode==3){
					carAI.g_nRace_TotalCircle=6;
				}
				if(g_b_AutoRun){
					carAI.g_nRace_TotalCircle=1;
				}
				
				if(i==0){
					carAI.nSpeed=XML_DB.g_lis_Car[nCarID].Speed;	
				}
				else{
					carAI.nSpeed=XML_DB.g_lis_Car[nCarID].Speed;	
				}
				
				
				carAI.g_nArmor=XML_DB.g_lis_Car[nCarID].Acc;
				carAI.g_nControl=XML_DB.g_lis_Car[nCarID].Control;				

				// Every car starts with these stocks and 500 life. The player's stocks are
				// overwritten in the i==0 block further down.
				carAI.g_nItem_Gun=1000;
				carAI.g_nItem_Speed=100;
				carAI.g_nItem_Missile=100;
				carAI.g_nItem_Mine=100;
				carAI.g_nRaceTrackLineID=0;
				carAI.g_nGameMode=g_nGameMode;
				
				carAI.g_nLife=500;

				if(i>0){
					strCar_LineID = XML_DB.g_lis_Scene[nSceneID].Car_LineID.Split('_');

					strEntry = strCar_LineID[i-1];
					
					nLineID = int.Parse(strEntry); 
					carAI.g_nRaceTrackLineID=nLineID;
				}		
				
				//Master Player
				if(i==0){
					carAI.g_nItem_Gun=g_nRec_Item_Gun;
					carAI.g_nItem_Speed=g_nRec_Item_Speed;
					carAI.g_nItem_Missile=g_nRec_Item_Missile;
					carAI.g_nItem_Mine=g_nRec_Item_Mine;	
					if(g_b_AutoRun){
						carAI.g_bPlayerControl=false;	
					}
					else{
						carAI.g_bPlayerControl=true;
					}
					
					carAI.g_PlayerControlType=g_nPlayerControlType;
					camfollow camScript = Camera.main.GetComponent(typeof(camfollow)) as camfollow;		
					camScript.target=gobjs_Car[0].transform;
				}
				
				
			}
		}
	}
	
	
	// Use this for initialization
	void Start () {
		
		// Each ES2 tag is read only if it exists, so the field initializers act as defaults.
		// Runtime tags 1 to 5 hold the car and items, and settings tags 101 to 104 hold control,
		// sound, music and vibration.
		root1.dynamicFontResizing = true;
		
		//reset the per speed and fighting power effect
		image13.setEnabled(false);
		image14.setEnabled(false);
		
		if ( ES2.Exists("BattleCar_RT.DAT?tag=1") )
			g_nCarSel =ES2.Load<int>("BattleCar_RT.DAT?tag=1");			
		
		if ( ES2.Exists("BattleCar_RT.DAT?tag=2") )
			g_nRec_Item_Gun =ES2.Load<int>("BattleCar_RT.DAT?tag=2");	
		if ( ES2.Exists("BattleCar_RT.DAT?tag=3") )
			g_nRec_Item_Speed =ES2.Load<int>("BattleCar_RT.DAT?tag=3");			
		if ( ES2.Exists("BattleCar_RT.DAT?tag=4") )
			g_nRec_Item_Missile =ES2.Load<int>("BattleCar_RT.DAT?tag=4");	
		if ( ES2.Exists("BattleCar_RT.DAT?tag=5") )
			g_nRec_Item_Mine =ES2.Load<int>("BattleCar_RT.DAT?tag=5");				
			
		//setting data save
		if ( ES2.Exists("BattleCar.DAT?tag=101") ) 
		{
			g_nSet_Ctrl=ES2.Load<int>("BattleCar.DAT?tag=101");
		}

		if ( ES2.Exists("BattleCar.DAT?tag=102") ) 
		{
			g_nSet_SW_Snd=ES2.Load<int>("BattleCar.DAT?tag=102");
		}	
		if ( ES2.Exists("BattleCar.DAT?tag=103") ) 
		{
			g_nSet_SW_Music=ES2.Load<int>("BattleCar.DAT?tag=103");
		}	
		if ( ES2.Exists("BattleCar.DAT?tag=104") ) 
		{
			g_nSet_SW_Vibra=ES2.Load<int>("BattleCar.DAT?tag=104");
		}		

		// Runtime tag 200 is the game mode: 1 is the normal race, 2 the distance run with life,
		// and 3 the gap race against one rival.
		if ( ES2.Exists("BattleCar_RT.DAT?tag=200") ) 
		{
			g_nGameMode=ES2.Load<int>("BattleCar_RT.DAT?tag=200");
		}				
		
		if ( ES2.Exists("BattleCar_RT.DAT?tag=201") ) 
		{
			g_nTrackSel =ES2.Load<int>("BattleCar_RT.DAT?tag=201");
		}
		
		if ( ES2.Exists("BattleCar_RT.DAT?tag=NoRestart") ) 
		{
			g_n_No_Restart=ES2.Load<int>("BattleCar_RT.DAT?tag=NoRestart");

		}	

		print("game mode   "+g_nGameMode);

		// Only the icon is set here. The button layout follows on the first Update through
		// Touch_Disp_Update.
		g_nPlayerControlType=g_nSet_Ctrl;	
		if(g_nPlayerControlType==1){
			image37.image = Resources.Load("game/zhongli") as Texture;	
		}	
		else{
			image37.image = Resources.Load("game/chuping") as Texture;
		}
		
		// Mode 2 shows a life bar starting at 500, the same life Create_Cars gives the car. It
		// hides the lap label and every minimap dot except the player's, since only one car
		// spawns.
		if(g_nGameMode==2){
			image22.image = Resources.Load("game/TEXT_Life") as Texture;
			image23.image = Resources.Load("game/TEXT_Score") as Texture;
			progressBar1.setEnabled(true);
			progressBar1.value=500;
			label1.setEnabled(false);		
			image16.setEnabled(false);	
			image17.setEnabled(false);
			image18.setEnabled(false);
			image19.setEnabled(false);		
			image20.setEnabled(false);
			image21.setEnabled(false);						
		}
		else if(g_nGameMode==3){
			// Mode 3 has two cars, so only the dots for slots 2 to 6 are hidden.
			image17.setEnabled(false);
			image18.setEnabled(false);
			image19.setEnabled(false);		
			image20.setEnabled(false);
			image21.setEnabled(false);	
			image23.image = Resources.Load("game/TEXT_Distance") as Texture;	
		}
		
		if(gDat_Battle.g_nSet_View==0){
			image3.image = Resources.Load("game/eye_3") as Texture;	
		}
		else if(gDat_Battle.g_nSet_View==1){
			image3.image = Resources.Load("game/eye_1_T0") as Texture;	
		}
		else if(gDat_Battle.g_nSet_View==2){
			image3.image = Resources.Load("game/eye_1_T1") as Texture;	
		}
		
		// MAX Frame Per Second
		Application.targetFrameRate =30;	
		
		//initial the sound effect source
		SndEffect_Init_T2();
		
		// Label scale grows by 0.5 for each 480 px over 800 px width. For example, 1280 px gives
		// 1.5 and 800 px gives 1.0.
		float fScale=1+0.5f*(Screen.width-800)/480;
		
		label1.setScale(fScale);
		label2.setScale(fScale);
		label3.setScale(fScale);
		label4.setScale(fScale);
		label5.setScale(fScale);
		label6.setScale(fScale);
		label7.setScale(fScale);
		label8.setScale(fScale);
		label9.setScale(fScale);
		label10.setScale(fScale);
		label11.setScale(fScale);
		label12.setScale(fScale);

		// Allocated here, before the first Update, which fills it through Create_Cars.
		gobjs_Car = new GameObject[7]; 
		
		button10.label.text=g_nRec_Item_Speed.ToString();
		button11.label.text=g_nRec_Item_Gun.ToString();
		button12.label.text=g_nRec_Item_Missile.ToString();
		button13.label.text=g_nRec_Item_Mine.ToString();	
						
		// Loads the score total (runtime tag 10) that results screens add awards to.
		if ( ES2.Exists("BattleCar_RT.DAT?tag=10") ) 
		{
			g_nRec_Acc_Score_New =ES2.Load<int>("BattleCar_RT.DAT?tag=10");		

			print( "score new "+g_nRec_Acc_Score_New);
		}	

	}
	
	
	//current the car speed to degree to drive speed meter	
	private void Meter_update(){

		GameObject gobj_Car_Player = gobjs_Car[0];

		// The needle angle is 60 plus the rounded speed magnitude times 14. Example: a speed of 5
		// gives 70, so the needle is set to 130.
		float fSpeed=Mathf.Round(gobj_Car_Player.rigidbody.velocity.magnitude*14);
		float fNeedle=60+fSpeed;
		image41.setRotation(fNeedle);	
	}	
	
	private void MapPos_update(){

		Rect rc;
		float offsetX,offsetY;
		Vector2 pos=new Vector2();
		rc=image15.getAbsoluteRect();

		// Each car's world x and z, scaled by the map ratio, give an offset from the map centre. x
		// is negated, and the dot is centred by subtracting half its size. Example: centre
		// (400,300), ratio 2, car at x=10, z=-5 and a 20x20 dot give a position of (370, 280).
		for(int i=0;i<g_nTotalCar;i++){

			switch(i){
			case 0:
				rc=image15.getAbsoluteRect();
				break;
			case 1:
				rc=image16.getAbsoluteRect();
				break;
			case 2:
				rc=image17.getAbsoluteRect();
				break;
			case 3:
				rc=image18.getAbsoluteRect();
				break;
			case 4:
				rc=image19.getAbsoluteRect();
				break;
			case 5:
				rc=image20.getAbsoluteRect();
				break;
			case 6:
				rc=image21.getAbsoluteRect();
				break;
			}
			
			offsetX=gobjs_Car[i].transform.position.x*g_fMap_Mid_X_Ratio;
			offsetY=gobjs_Car[i].transform.position.z*g_fMap_Mid_Y_Ratio;
			
			rc.x=offsetX;
			rc.y=offsetY;
			
			pos.x=-rc.x+g_fMap_Mid_X-rc.width/2;
			pos.y=rc.y+g_fMap_Mid_Y-rc.height/2;
			
			switch(i){
			case 0:
				image15.setPosition(pos);
				break;
			case 1:
				image16.setPosition(pos);
				break;
			case 2:
				image17.setPosition(pos);
				break;
			case 3:
				image18.setPosition(pos);
				break;
			case 4:
				image19.setPosition(pos);
				break;
			case 5:
				image20.setPosition(pos);
				break;
			case 6:
				image21.setPosition(pos);
				break;
			}
		}
	}
	
	/// <summary>
	/// Lets keyboard keys call the same press and release handlers as the on-screen buttons, once
	/// per frame.
	/// </summary>
	private void Sim_Keyboard(){
		if (Input.GetKeyDown(KeyCode.Q)) {
			Act_SpeedUp_KeyDown();
		}   
		if (Input.GetKeyUp(KeyCode.Q)) {
			Act_SpeedUp_KeyUp();
		}  
		if (Input.GetKeyDown(KeyCode.S)) {
			Act_Gun_KeyDown();
		}   
		if (Input.GetKeyUp(KeyCode.S)) {
			Act_Gun_KeyUp();
		}  
		if (Input.GetKeyDown(KeyCode.W)) {
			Act_Missile_KeyDown();
		}   
		if (Input.GetKeyUp(KeyCode.W)) {
			Act_Missile_KeyUp();
		}  
		if (Input.GetKeyDown(KeyCode.E)) {
			Act_Mine_KeyDown();
		}   
		if (Input.GetKeyUp(KeyCode.E)) {
			Act_Mine_KeyUp();
		}  
		if (Input.GetKeyDown(KeyCode.S)) {
			Act_Brake_KeyDown();
		}   
		if (Input.GetKeyDown(KeyCode.A)) {
			Act_Move_Left_KeyDown();
		} 
		if (Input.GetKeyUp(KeyCode.A)) {
			Act_Move_Left_KeyUp();
		}  			
		if (Input.GetKeyDown(KeyCode.D)) {
			Act_Move_Right_KeyDown();
		} 
		if (Input.GetKeyUp(KeyCode.D)) {
			Act_Move_Right_KeyUp();
		} 			
	}

	/// <summary>
	/// A two-state switch for CPU speed. The CPU cars are updated only when the state changes, not
	/// on every call.
	/// </summary>
	int g_n_CPU_CAR_Speed=-1;// CPU Car Speed Battle status -1==normal speed(Mid) 1==High Speed
	private void Monitor_CPU_Car_Speed(int _PlayerRank){
		bool bSpeedMode=false;
		float fCPU_Speed=0.94f;

		//慢車速 模式	slow mode
		if(g_n_CPU_CAR_Speed==-1 && _PlayerRank<3){//slow then Fast
			// Entered when the player is 1st or 2nd while the CPUs are in normal mode. CPU speed
			// becomes 0.915 plus 0.005 per scene, so scene 4 gives 0.935.
			g_n_CPU_CAR_Speed=1;
			bSpeedMode=true;
			fCPU_Speed=0.915f+0.005f*gDat_Battle.g_s_nSceneID;//This speed Mode for Player Car want win race.
		}
		else if(g_n_CPU_CAR_Speed==1 && _PlayerRank>3){//Fast then slow
			// Entered when the player drops below 3rd while the CPUs are fast, cutting them to
			// 0.85. Rank exactly 3 never changes the state.
			g_n_CPU_CAR_Speed=-1;
			bSpeedMode=true;
			fCPU_Speed=0.85f;
		}
		
		//change Speed Mode
		if(bSpeedMode){
			// Starts at 1 so the player car (slot 0) is never changed.
			for(int i=1;i<g_nTotalCar;i++){
				CarAI cpuAI = gobjs_Car[i].gameObject.GetComponent<CarAI>();
				cpuAI.g_f_CPU_Car_Speed=fCPU_Speed;						
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		Sim_Keyboard();
		
		bool bGood=false;

		// One-time setup on the first frame, in the order that Update_Image_PosMap and
		// Touch_Disp_Update need: the cars must exist first.
		if (g_bInitPlay) {	
			g_bInitPlay=false;
			
			Create_Cars();
			Update_Image_PosMap();
			Touch_Disp_Update();
			
			int nSceneID=gDat_Battle.g_s_nSceneID;
			string[] strPrizeTemp;
			// Modes 2 and 3 parse "distance_award" from the scene table. Mode 1 reads its prize
			// list from PrizeType0 only at the results screen.
			if(g_nGameMode==2){
				strPrizeTemp=XML_DB.g_lis_Scene[nSceneID].PrizeType1.Split('_');
				g_nTg_Dist=int.Parse(strPrizeTemp[0]);
				g_nTg_Award=int.Parse(strPrizeTemp[1]);
			}
			else if(g_nGameMode==3){
				strPrizeTemp=XML_DB.g_lis_Scene[nSceneID].PrizeType2.Split('_');
				g_nTg_Dist=int.Parse(strPrizeTemp[0]);
				g_nTg_Award=int.Parse(strPrizeTemp[1]);
			}

			
		}
		// Fades the hint images for the active control type by 0.04 per frame and disables them
		// once the opacity reaches 0 or below.
		if(g_fEduOpt>0){
			g_fEduOpt=g_fEduOpt-0.04f;	
			if(g_nPlayerControlType==0){
				image8.setOpacity(g_fEduOpt);	
				image9.setOpacity(g_fEduOpt);
				if(g_fEduOpt<=0f){	
					image8.setEnabled(false);
					image9.setEnabled(false);
				}
			}
			else{
				image2.setOpacity(g_fEduOpt);
				if(g_fEduOpt<=0f){	
					image2.setEnabled(false);
				}
			}
			
			g_nPlayerMoveDir=0;
		}		
		
		
		// On Android the back or menu key toggles the pause menu. The transitional stages 11 and
		// 10 wait for the key to be released before the menu can toggle again.
		if(Application.platform == RuntimePlatform.Android)
		{
			if (!Input.GetKey (KeyCode.Escape) && !Input.GetKey (KeyCode.Menu)) {		
				if(g_nPopUpMenuStage==11){
					g_nPopUpMenuStage=1;
				}
				else if(g_nPopUpMenuStage==10){
					g_nPopUpMenuStage=0;
				}
				
			}	
			
			if (Input.GetKey (KeyCode.Escape) || Input.GetKey (KeyCode.Menu)) {	
				
				if(g_nPopUpMenuStage==0){
					SndEffect_Play(4);		
					container3.setEnabled(true);	
					Time.timeScale=0;//暫停Game				
					
					g_nPopUpMenuStage=11;
				}
				else if(g_nPopUpMenuStage==1){
					SndEffect_Play(4);		
					container3.setEnabled(false);	
					Time.timeScale=1;
					
					g_nPopUpMenuStage=10;
				}

					
			}		
		}
		
		int i;
		CarAI carAI;
		// The countdown runs in timed windows: 3 at 1 s, 2 between 2 and 3 s, 1 between 3 and 4 s,
		// and the start between 4 and 5 s. Each stage value lets its step run only once.
		if(g_nBattleStartCountDownStage<9){
			// Steering stays zeroed until the cars are released.
			if(g_nBattleStart==0) g_nPlayerMoveDir=0;
			g_fBattleStartCountDown=g_fBattleStartCountDown+Time.deltaTime;
			
			
			if(g_fBattleStartCountDown>=1f && g_nBattleStartCountDownStage==0){	
			
				image11.setEnabled(true);	
				image11.setOpacity(1f);
				image11.image = Resources.Load("game/CoutDown_3") as Texture;		

				image11.fadeTo(0f,1f);

				g_nBattleStartCountDownStage=1;
				SndEffect_Play(0);
			}	
			if(g_fBattleStartCountDown>2f && g_fBattleStartCountDown<3f){	
				if(g_nBattleStartCountDownStage==1){
					image11.setOpacity(1f);					
					image11.image = Resources.Load("game/CoutDown_2") as Texture;							
					image11.fadeTo(0f,1f);
					g_nBattleStartCountDownStage=2;
					SndEffect_Play(1);
				}
				image11.image = Resources.Load("game/CoutDown_2") as Texture;						
			}
			else if(g_fBattleStartCountDown>3f && g_fBattleStartCountDown<4f){	
				if(g_nBattleStartCountDownStage==2){
					image11.setOpacity(1f);					
					image11.image = Resources.Load("game/CoutDown_1") as Texture;							
					image11.fadeTo(0f,1f);					
					g_nBattleStartCountDownStage=3;
					SndEffect_Play(2);
				}		
			}
			else if(g_fBattleStartCountDown>4f && g_fBattleStartCountDown<5f){	
				// Stage 3 to 8 releases every car with RunStart(1), allows traps and plays the
				// start image. image12 fades out while scaling to 3x, and the music starts if
				// switched on.
				if(g_nBattleStartCountDownStage==3){
					g_nBattleStartCountDownStage=8;
					
					for(i=0;i<g_nTotalCar;i++){
						carAI = gobjs_Car[i].gameObject.GetComponent<CarAI>(); 	
						carAI.RunStart(1);
						g_nBattleStart=1;
					}
					CreateTraps.g_b_Allow=true;

					image11.setEnabled(false);
					
					image12.setEnabled(true);
					image12.setOpacity(1f);
					image12.setScale(1f);
					image12.fadeTo(0f,1f);
					image12.scaleTo(3f,1f);					
					SndEffect_Play(3);
					
					if(g_nSet_SW_Music==1){
						bgmMusic.Play();
						bgmMusic.loop=true;
					}	


				}
			}	
			else if(g_fBattleStartCountDown>7f && g_nBattleStartCountDownStage==8){
				// Two seconds later the start image is hidden and stage 9 ends the countdown
				// block.
				g_nBattleStartCountDownStage=9;
				image12.setEnabled(false);
			}
			
		}
		
		// The minimap and meter update on every frame, outside the ten-frame limit below.
		MapPos_update();
		Meter_update();
		
		// After a press, the item counter climbs once per frame and is cleared after it passes 5,
		// even if the key is still held.
		if(g_nItemClickTime>0) {
			g_nItemClickTime++;
		}
		
		if(g_nTurnClickTime>0) {
			g_nTurnClickTime++;
		}			
		
		if(g_nItemClickTime>0 && g_nTurnClickTime>0 && g_nTurnClickTime<5){
			g_nTurnClickTime=0;
		}
		
		if(g_nItemClickTime>5) {
			g_nItemClickTime=0;
		}	
		
		//flashing on and off
		g_nGlobalRunCount++;

		// This carAI value is replaced by the timer loop before it is read.
		carAI = gobjs_Car[0].gameObject.GetComponent<CarAI>();
		
		// A FOV above 60 means the camera is in a speed-up zoom. The two overlays then blink, with
		// image13 on even multiples of 3 and image14 on odd multiples of 3.
		if(camfollow.CamFOV>60.1f && g_nBattleStart==1){
			if(g_nGlobalRunCount%6==0){
				image13.setEnabled(true);
				image14.setEnabled(false);
			}
			else if(g_nGlobalRunCount%6==3){
				image13.setEnabled(false);
				image14.setEnabled(true);
			}
			else{
				image13.setEnabled(false);
				image14.setEnabled(false);
			}	
		}
		else{
			image13.setEnabled(false);
			image14.setEnabled(false);		
		}

		//timer start
		for(i=0;i<g_nTotalCar;i++){			
			// Each car's race time grows only while it is running with g_nRunStage 1. The mode 1
			// results rank compares these times.
			carAI = gobjs_Car[i].gameObject.GetComponent<CarAI>();
			if(carAI.g_bRun && carAI.g_nRunStage==1){
				carAI.g_faccRaceTime+=Time.deltaTime;
			}
		}

		// In touch mode the car gets a steering code every frame: 0 for left, 1 for right, -1 for
		// none. Tilt mode sends nothing here.
		if(g_nPlayerControlType==0){
			if(g_nPlayerMoveDir==-1){
				carAI = gobjs_Car[0].gameObject.GetComponent<CarAI>();
				carAI.Car_Touch_Ctrl(0);
			}
			
			if(g_nPlayerMoveDir==1){
				carAI = gobjs_Car[0].gameObject.GetComponent<CarAI>();
				carAI.Car_Touch_Ctrl(1);
			}	
			
			if(g_nPlayerMoveDir==0){
				carAI = gobjs_Car[0].gameObject.GetComponent<CarAI>();
				carAI.Car_Touch_Ctrl(-1);
			}					
		}
		
		
		label14.label.text=gobjs_Car[0].GetComponent<CarAI>().g_fRT_SteerAngle.ToString();

		// Everything below runs on every tenth frame, which is 3 times a second at the 30 fps
		// target.
		g_nRunCount++;
		if(g_nRunCount<10) return;
		g_nRunCount=0;
		
		carAI = gobjs_Car[0].gameObject.GetComponent<CarAI>();
		// When the car flags an item change, its four counts are copied into the saved fields and
		// the button labels.
		if(carAI.g_bReqUIUpdate){
			carAI.g_bReqUIUpdate=false;
			g_nRec_Item_Gun=carAI.g_nItem_Gun;
			g_nRec_Item_Speed=carAI.g_nItem_Speed;
			g_nRec_Item_Missile=carAI.g_nItem_Missile ;
			g_nRec_Item_Mine=carAI.g_nItem_Mine;			
			
			button10.label.text=g_nRec_Item_Speed.ToString();
			button11.label.text=g_nRec_Item_Gun.ToString();
			button12.label.text=g_nRec_Item_Missile.ToString();
			button13.label.text=g_nRec_Item_Mine.ToString();	
			
		}
		label1.label.text=carAI.g_nCircle.ToString()+"  /  "+carAI.g_nRace_TotalCircle.ToString();
		label4.label.text=Mathf.Round(carAI.rigidbody.velocity.magnitude*14).ToString()+" km/h";
		
		// Splits the time into minutes, seconds and hundredths. Example: 83.456 s gives 1, 23 and
		// 45, shown as "1:23:45".
		int minutes = Mathf.FloorToInt(carAI.g_fCircleTime / 60F);
		int seconds = Mathf.FloorToInt(carAI.g_fCircleTime - minutes * 60);
		int hundredths = Mathf.FloorToInt(((carAI.g_fCircleTime - minutes * 60) - seconds) * 100);
		
		string myTime = string.Format("{0:0}:{1:00}:{2:00}", minutes, seconds, hundredths);
		
		label3.label.text=myTime;
		
		if(g_nGameMode==2){//瑪是野 congestion game
			progressBar1.value=carAI.g_nLife;
			print("Life "+carAI.g_nLife);
			label2.label.text=carAI.g_nScore.ToString();              
		
			// Mode 2 distance is (accumulated + current run length) times 4, clamped from 0 to the
			// target. Example: a target of 2000 and a raw 520 give 2080, which is clamped to 2000,
			// stops the player and marks success.
			float fDist=(carAI.g_Race_fAccDistance+carAI.g_Race_fRunLength)*4;
			if(fDist<0){
				fDist=0;
			}
			if(fDist>g_nTg_Dist){
				fDist=g_nTg_Dist;
				carAI.g_bRun=false;

				bGood=true;
			}
			else{
				bGood=false;
			}
			label2.label.text=((int)fDist).ToString()+" / "+g_nTg_Dist.ToString();
		}
		
		if(g_nGameMode==3){// race distance ahead of the rival car
			// Mode 3 uses the player's lead over the rival, with both distances times 4. When the
			// lead passes the target, both cars stop and the run counts as won.
			float fDist=(carAI.g_Race_fAccDistance+carAI.g_Race_fRunLength)*4;
			CarAI rivalAI = gobjs_Car[1].gameObject.GetComponent<CarAI>();
			float fRivalDist=(rivalAI.g_Race_fAccDistance+rivalAI.g_Race_fRunLength)*4;
			float fGap=fDist-fRivalDist;
			label2.label.text=((int)fGap).ToString()+" / "+g_nTg_Dist.ToString()+"M";
			if(fGap>g_nTg_Dist){
				rivalAI.g_bRun=false;
				carAI = gobjs_Car[0].gameObject.GetComponent<CarAI>();	
				carAI.g_bRun=false;
				bGood=true;
			}
			else{
				bGood=false;
			}
		}
		
		// The live mode 1 rank starts at the car count and drops by one for each CPU car the
		// player has covered more distance than. Example: 5 cars with the player ahead of 3 gives
		// rank 2.
		int nRank=g_nTotalCar;
		carAI = gobjs_Car[0].gameObject.GetComponent<CarAI>();	
		// Checking container2 stops the live rank and time from changing once the results panel is
		// showing.
		if(carAI.g_bRun && container2.enabled==false){
			float fPlayerDist=carAI.g_Race_fAccDistance+carAI.g_Race_fRunLength;
			if(g_nGameMode==1){
				nRank=g_nTotalCar;
				for(i=1;i<g_nTotalCar;i++){
					carAI = gobjs_Car[i].gameObject.GetComponent<CarAI>();							
					
					float fOtherDist=carAI.g_Race_fAccDistance+carAI.g_Race_fRunLength;
					if(fPlayerDist>fOtherDist){
						nRank--;
					}
				}
				label2.label.text=nRank.ToString();
				
				//Monitor CPU Car Speed change.
				Monitor_CPU_Car_Speed(nRank);
				
				g_nPlayer_Rank=nRank;
			}	
			g_strPlayer_Time=myTime;
			
		}
		carAI = gobjs_Car[0].gameObject.GetComponent<CarAI>();	
		// Each results block runs once: it shows container2, and container2 being hidden is part
		// of its own condition.
		if(carAI.g_bRun==false && container2.enabled==false && g_nGameMode==3){
			container1.setEnabled(false);	
			container3.setEnabled(false);	
			container2.setEnabled(true);	
			image28.setEnabled(false);
			if(g_n_No_Restart==1){
				image54.setEnabled(true);
				image35.setEnabled(false);
			}
			
			string strTag="SS3_"+gDat_Battle.g_s_nSceneID;

			// With no saved best, 8 is used. In modes 2 and 3 a higher score is better, and the
			// new score replaces the best only when it is larger.
			int nBestScore=8;
			
			if ( ES2.Exists("BattleCar.DAT?tag="+strTag) )
				nBestScore=ES2.Load<int>("BattleCar.DAT?tag="+strTag);	
			
			// The mode 3 score is the track length times 24 minus the time times 50. Example:
			// length 200 and 40 s give 4800 - 2000 = 2800.
			carAI.g_nScore=(int)(gDat_Battle.g_fLen_Track*6*4-carAI.g_fCircleTime*50);
			
			if(nBestScore<carAI.g_nScore){
				ES2.Save(carAI.g_nScore, "BattleCar.DAT?tag="+strTag);
				nBestScore=carAI.g_nScore;
			}
				
			label5.label.text=nBestScore.ToString();
			label6.label.text=carAI.g_nScore.ToString();
			label7.label.text=g_strPlayer_Time;
			if(bGood){
				label8.label.text=g_nTg_Award.ToString();
				image27.image = Resources.Load("game/over_ui_good") as Texture;
				
				// On success the award is added to the coin total (tag 1) and to the running score
				// total (runtime tag 10).
				int nCoin=0;
				if ( ES2.Exists("BattleCar.DAT?tag=1") ) 
				{
					nCoin=ES2.Load<int>("BattleCar.DAT?tag=1");
				}	
				nCoin=nCoin+g_nTg_Award;
				ES2.Save(nCoin, "BattleCar.DAT?tag=1");	
				
				g_nRec_Acc_Score_New=g_nRec_Acc_Score_New+g_nTg_Award;
				ES2.Save(g_nRec_Acc_Score_New, "BattleCar_RT.DAT?tag=10");	
				

				// The next-track button appears only when this is not the last scene in the table.
				image34.setEnabled(false);
				if(gDat_Battle.g_s_nSceneID<XML_DB.g_lis_Scene.Count-1){
					image34.setEnabled(true);
				}	
				
			}
			else{
				label8.label.text="0";
				image27.image = Resources.Load("game/over_ui_failure") as Texture;
				image34.setEnabled(false);
				
			}
			
			//save data 
			ES2.Save(g_nRec_Item_Gun, "BattleCar_RT.DAT?tag=2");	
			// Item counts are saved whatever the outcome, so stock used in this run carries over.
			ES2.Save(g_nRec_Item_Speed, "BattleCar_RT.DAT?tag=3");
			ES2.Save(g_nRec_Item_Missile, "BattleCar_RT.DAT?tag=4");
			ES2.Save(g_nRec_Item_Mine, "BattleCar_RT.DAT?tag=5");		
			
		}
		
		
		if(carAI.g_bRun==false && container2.enabled==false && g_nGameMode==2){
			
			container1.setEnabled(false);	
			container2.setEnabled(true);				
			image28.setEnabled(false);
			if(g_n_No_Restart==1){
				image54.setEnabled(true);
				image35.setEnabled(false);
			}
			
			string strTag="SS2_"+gDat_Battle.g_s_nSceneID;
			
			int nBestScore=8;
			if ( ES2.Exists("BattleCar.DAT?tag="+strTag) )
				nBestScore=ES2.Load<int>("BattleCar.DAT?tag="+strTag);			
			
			// The mode 2 score is the target distance minus the time times 20. Success here
			// depends on remaining life, not on reaching the distance.
			carAI.g_nScore=(int)(g_nTg_Dist-carAI.g_fCircleTime*20);
			
			if(nBestScore<carAI.g_nScore){
				ES2.Save(carAI.g_nScore, "BattleCar.DAT?tag="+strTag);
				nBestScore=carAI.g_nScore;
			}
			
		
			
			label5.label.text=nBestScore.ToString();
			label6.label.text=carAI.g_nScore.ToString();
			label7.label.text=g_strPlayer_Time;
			if(carAI.g_nLife>0){
				label8.label.text=g_nTg_Award.ToString();
				
				int nCoin=0;
				if ( ES2.Exists("BattleCar.DAT?tag=1") ) 
					nCoin=ES2.Load<int>("BattleCar.DAT?tag=1");	
				nCoin=nCoin+g_nTg_Award;
				ES2.Save(nCoin, "BattleCar.DAT?tag=1");
				
				g_nRec_Acc_Score_New=g_nRec_Acc_Score_New+g_nTg_Award;
				ES2.Save(g_nRec_Acc_Score_New, "BattleCar_RT.DAT?tag=10");	
				
				// Equal means this run set or tied the best score.
				if(nBestScore==carAI.g_nScore){//perfect final score
					image27.image = Resources.Load("game/over_ui_perfect") as Texture;
				}
				else{
					image27.image = Resources.Load("game/over_ui_good") as Texture;
				}
				
				image34.setEnabled(gDat_Battle.g_s_nSceneID < XML_DB.g_lis_Scene.Count - 1);
			}
			else{
				image27.image = Resources.Load("game/over_ui_failure") as Texture;
				image34.setEnabled(false);
				
			}
			
			//save data 
			ES2.Save(g_nRec_Item_Gun, "BattleCar_RT.DAT?tag=2");	
			ES2.Save(g_nRec_Item_Speed, "BattleCar_RT.DAT?tag=3");
			ES2.Save(g_nRec_Item_Missile, "BattleCar_RT.DAT?tag=4");
			ES2.Save(g_nRec_Item_Mine, "BattleCar_RT.DAT?tag=5");		
		}		
		
		if(carAI.g_bRun==false && container2.enabled==false && g_nGameMode==1){ // normal Race	
			container1.setEnabled(false);	
			container2.setEnabled(true);			
			if(g_n_No_Restart==1){
				image54.setEnabled(true);
				image35.setEnabled(false);
			}
			
			//code new Calculation

			float fPlayerTime=carAI.g_faccRaceTime;
			// The final mode 1 rank starts at the car count and drops by one for each CPU car with
			// a larger race time than the player. Example: player 90 s and CPUs at 85, 95 and 100
			// give rank 2.
			nRank=g_nTotalCar;
			for(i=1;i<g_nTotalCar;i++){
				carAI = gobjs_Car[i].gameObject.GetComponent<CarAI>();
				float fOtherTime=carAI.g_faccRaceTime;
				if(fOtherTime>fPlayerTime){
					nRank--;
				}
			}
			g_nPlayer_Rank=nRank;
			
			string strTag="SR"+gDat_Battle.g_s_nSceneID;
			// With no saved best rank, 8 is used. Lower is better, so any rank up to 7 beats it
			// and is saved.
			int nBestScore=8;
			
			if ( ES2.Exists("BattleCar.DAT?tag="+strTag) )
				nBestScore=ES2.Load<int>("BattleCar.DAT?tag="+strTag);	
			
			if(g_nPlayer_Rank<nBestScore){
				ES2.Save(g_nPlayer_Rank, "BattleCar.DAT?tag="+strTag);
				nBestScore=g_nPlayer_Rank;
			}
				
			label5.label.text=nBestScore.ToString();
			label6.label.text=g_nPlayer_Rank.ToString();
			label7.label.text=g_strPlayer_Time;
			
			// Only ranks 1 to 3 pay out. PrizeType0 lists the rewards in rank order, e.g.
			// "300_200_100" gives rank 2 the amount 200, added to coins and the score total.
			if(g_nPlayer_Rank<4){
				string[] strPrizeTemp = XML_DB.g_lis_Scene[gDat_Battle.g_s_nSceneID].PrizeType0.Split('_');
				label8.label.text=strPrizeTemp[g_nPlayer_Rank-1];
				int nCoin=0;
				if ( ES2.Exists("BattleCar.DAT?tag=1") ) 
				{
					nCoin=ES2.Load<int>("BattleCar.DAT?tag=1");
				}	
				
			
				nCoin=nCoin+int.Parse(strPrizeTemp[g_nPlayer_Rank-1]);			
				
				ES2.Save(nCoin, "BattleCar.DAT?tag=1");
				
				g_nRec_Acc_Score_New=g_nRec_Acc_Score_New+int.Parse(strPrizeTemp[g_nPlayer_Rank-1]);
				ES2.Save(g_nRec_Acc_Score_New, "BattleCar_RT.DAT?tag=10");	
				
				image34.setEnabled(false);
				image59.setEnabled(false);
				if(gDat_Battle.g_s_nSceneID<XML_DB.g_lis_Scene.Count-1){
					image34.setEnabled(true);
					
					//New Unlock data
					int nLockID=gDat_Battle.g_s_nSceneID+1;
					// Unlocks the following scene by saving SL<id> as 0. image59 appears only on
					// the run that changes it from locked, so it shows once per track.
					string strLockName="SL"+nLockID;
					int nLockStatus=1;
					
					if ( ES2.Exists("BattleCar.DAT?tag="+strLockName) ) {
						nLockStatus=ES2.Load<int>("BattleCar.DAT?tag="+strLockName);	
					}	
					
					if(nLockStatus==1){
						image59.setEnabled(true);
						nLockStatus=0;
						ES2.Save(nLockStatus, "BattleCar.DAT?tag="+strLockName);
					}	
				}	
				
				//save data 
				ES2.Save(g_nRec_Item_Gun, "BattleCar_RT.DAT?tag=2");	
				ES2.Save(g_nRec_Item_Speed, "BattleCar_RT.DAT?tag=3");
				ES2.Save(g_nRec_Item_Missile, "BattleCar_RT.DAT?tag=4");
				ES2.Save(g_nRec_Item_Mine, "BattleCar_RT.DAT?tag=5");		
				
			}		
			
			// image27 is the result banner and image28 the rank badge.
			image27.setEnabled(true);
			image28.setEnabled(true);
			
			
			// Ranks 1 to 3 each get a banner and a rank badge.
			switch(g_nPlayer_Rank){
			case 1:
				image27.image = Resources.Load("game/over_ui_perfect") as Texture;
				image28.image = Resources.Load("track/rank_1") as Texture;
				break;
			case 2:
				image27.image = Resources.Load("game/over_ui_ordinary") as Texture;
				image28.image = Resources.Load("track/rank_2") as Texture;
				break;
			case 3:
				image27.image = Resources.Load("game/over_ui_good") as Texture;
				image28.image = Resources.Load("track/rank_3") as Texture;
				break;	
			}
			
			// Ranks below third get the failure banner and no badge.
			if(g_nPlayer_Rank>3){
				image27.image = Resources.Load("game/over_ui_failure") as Texture;
				image28.setEnabled(false);	
			}
			
		}
		
				
	}	
	
	// Debug tool: writes the track waypoints to a text file
	public void button7_ClickUp(iGUIButton caller) {

		// Finds waypoint objects named SB_ plus a three-digit index, such as SB_007 or SB_042, for
		// indexes 0 to 299, and writes one WAYPOINT line for each one found.
		StreamWriter fout = null;
		fout = File.CreateText("e:\\scene000.TXT");
		
		String szLine="aaaa";		
		
		GameObject gobj_temp;
		Vector3 v3nSurfacePos;


		Vector3 v3Hit1 = new Vector3(); 
		Vector3 v3Hit2 = new Vector3(); 

		Ray ray = new Ray();
		RaycastHit hit;
		
		for(int i=0;i<300;i++){

			if(i<10){
				gobj_temp = GameObject.Find("SB_00"+i.ToString());
			}
			else if(i>=10 && i<100){
				gobj_temp = GameObject.Find("SB_0"+i.ToString());
			}
			else{
				gobj_temp = GameObject.Find("SB_"+i.ToString());	
			}
			
			if(gobj_temp)	
			{
				v3nSurfacePos = gobj_temp.transform.position;
				
				// Starts the rays 0.2 units above the waypoint and casts up to 10 units along its
				// right and left. A ray that hits nothing keeps the previous waypoint's hit point,
				// or zero for the first.
				v3nSurfacePos.y=v3nSurfacePos.y+0.2f;
				
				ray.origin = v3nSurfacePos;
				ray.direction = gobj_temp.transform.right;
				if (Physics.Raycast(ray, out hit, 10f)) {
					v3Hit1=hit.point;
				}
				ray.direction = -gobj_temp.transform.right;
				if (Physics.Raycast(ray, out hit, 10f)) {
					v3Hit2=hit.point;
				}	
				
				// Each line stores the raised centre point as x0,y0,z0, the right-side hit as
				// x1,y1,z1 and the left-side hit as x2,y2,z2, with the index as both the ID
				// attribute and the element text.
				szLine=String.Format("<WAYPOINT ID=\""+i.ToString()+"\" x0=\""+v3nSurfacePos.x.ToString()+"\" y0=\""+v3nSurfacePos.y.ToString()+"\" z0=\""+v3nSurfacePos.z.ToString()+"\" x1=\"" +v3Hit1.x.ToString()+"\" y1=\"" +v3Hit1.y.ToString()+"\" z1=\"" +v3Hit1.z.ToString()+"\" x2=\"" +v3Hit2.x.ToString()+"\" y2=\"" +v3Hit2.y.ToString()+"\" z2=\"" +v3Hit2.z.ToString()+"\" >"+(i).ToString("D")+"</WAYPOINT>");
					
				fout.WriteLine(szLine);
			}
		}
		// Closing the writer flushes the lines to the file.
		fout.Close();
	}
}
