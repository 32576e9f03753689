/*
 * Runs the in-race screen for one track. Start loads saved settings, allocates the car array and
 * loads sound effects. The first Update then spawns the cars, lays out the minimap and touch
 * controls, and reads the prize targets. After that, each frame runs the start countdown, applies
 * the player's steering, and moves the minimap dots and speed needle; every tenth frame it
 * refreshes the lap, time and rank labels. Button and key handlers write shared fields (move
 * direction, brake toggle, popup stage, item counts) that Update and the player's CarAI read. When
 * the player's car stops running, Update fills the result panel for the current game mode, pays
 * coins and saves progress through ES2. The result and pause buttons then load scene 1 or the next
 * track.
 */
using UnityEngine;
using iGUI;


public class iGUICode_Scence6 : MonoBehaviour {

	/// <summary>
	/// Set in Awake and returned by getInstance, so it points at the most recently awakened
	/// instance.
	/// </summary>
	static iGUICode_Scence6 instance;
	
	[HideInInspector]public iGUI.iGUIImage image59;
	[HideInInspector]public iGUI.iGUIImage image58;
	[HideInInspector]public iGUI.iGUIImage image57;
	[HideInInspector]public iGUI.iGUIImage image56;
	[HideInInspector]public iGUI.iGUIImage image55;
	[HideInInspector]public iGUI.iGUIImage image54;
	[HideInInspector]public iGUI.iGUIImage image53;
	[HideInInspector]public iGUI.iGUIImage image52;
	[HideInInspector]public iGUI.iGUIImage image51;
	[HideInInspector]public iGUI.iGUIImage image50;
	[HideInInspector]public iGUI.iGUIImage image49;
	[HideInInspector]public iGUI.iGUIImage image48;
	[HideInInspector]public iGUI.iGUIImage image47;
	[HideInInspector]public iGUI.iGUIImage image46;
	[HideInInspector]public iGUI.iGUIButton button13;
	[HideInInspector]public iGUI.iGUIButton button12;
	[HideInInspector]public iGUI.iGUIButton button11;
	[HideInInspector]public iGUI.iGUIImage image45;
	[HideInInspector]public iGUI.iGUIButton button10;
	[HideInInspector]public iGUI.iGUIImage image44;
	[HideInInspector]public iGUI.iGUIImage image43;
	[HideInInspector]public iGUI.iGUIImage image42;
	[HideInInspector]public iGUI.iGUIButton button9;
	[HideInInspector]public iGUI.iGUIButton button8;
	[HideInInspector]public iGUI.iGUIProgressBar progressBar1;
	[HideInInspector]public iGUI.iGUIImage image41;
	[HideInInspector]public iGUI.iGUISwitch switch1;
	[HideInInspector]public iGUI.iGUIImage image40;
	[HideInInspector]public iGUI.iGUIImage image39;
	[HideInInspector]public iGUI.iGUIImage image38;
	[HideInInspector]public iGUI.iGUIContainer container3;
	[HideInInspector]public iGUI.iGUIButton button7;
	[HideInInspector]public iGUI.iGUILabel label15;
	[HideInInspector]public iGUI.iGUILabel label14;
	[HideInInspector]public iGUI.iGUILabel label13;
	[HideInInspector]public iGUI.iGUIButton button2;
	[HideInInspector]public iGUI.iGUIButton button1;
	[HideInInspector]public iGUI.iGUIImage image37;
	[HideInInspector]public iGUI.iGUIImage image36;
	[HideInInspector]public iGUI.iGUILabel label12;
	[HideInInspector]public iGUI.iGUILabel label11;
	[HideInInspector]public iGUI.iGUILabel label10;
	[HideInInspector]public iGUI.iGUILabel label9;
	[HideInInspector]public iGUI.iGUIImage image35;
	[HideInInspector]public iGUI.iGUIImage image34;
	[HideInInspector]public iGUI.iGUIImage image33;
	[HideInInspector]public iGUI.iGUILabel label8;
	[HideInInspector]public iGUI.iGUILabel label7;
	[HideInInspector]public iGUI.iGUILabel label6;
	[HideInInspector]public iGUI.iGUILabel label5;
	[HideInInspector]public iGUI.iGUIImage image32;
	[HideInInspector]public iGUI.iGUIImage image31;
	[HideInInspector]public iGUI.iGUIImage image30;
	[HideInInspector]public iGUI.iGUIImage image29;
	[HideInInspector]public iGUI.iGUIImage image28;
	[HideInInspector]public iGUI.iGUIImage image27;
	[HideInInspector]public iGUI.iGUIImage image26;
	[HideInInspector]public iGUI.iGUIContainer container2;
	[HideInInspector]public iGUI.iGUIImage image25;
	[HideInInspector]public iGUI.iGUIImage image24;
	[HideInInspector]public iGUI.iGUIImage image23;
	[HideInInspector]public iGUI.iGUIImage image22;
	[HideInInspector]public iGUI.iGUILabel label4;
	[HideInInspector]public iGUI.iGUILabel label3;
	[HideInInspector]public iGUI.iGUILabel label2;
	[HideInInspector]public iGUI.iGUILabel label1;
	[HideInInspector]public iGUI.iGUIImage image21;
	[HideInInspector]public iGUI.iGUIImage image20;
	[HideInInspector]public iGUI.iGUIImage image19;
	[HideInInspector]public iGUI.iGUIImage image18;
	[HideInInspector]public iGUI.iGUIImage image17;
	[HideInInspector]public iGUI.iGUIImage image16;
	[HideInInspector]public iGUI.iGUIImage image15;
	[HideInInspector]public iGUI.iGUIImage image14;
	[HideInInspector]public iGUI.iGUIImage image13;
	[HideInInspector]public iGUI.iGUIImage image12;
	[HideInInspector]public iGUI.iGUIImage image11;
	[HideInInspector]public iGUI.iGUIImage image10;
	[HideInInspector]public iGUI.iGUIImage image9;
	[HideInInspector]public iGUI.iGUIImage image8;
	[HideInInspector]public iGUI.iGUIImage image7;
	[HideInInspector]public iGUI.iGUIImage image6;
	[HideInInspector]public iGUI.iGUIImage image5;
	[HideInInspector]public iGUI.iGUIImage image4;
	[HideInInspector]public iGUI.iGUIImage image3;
	[HideInInspector]public iGUI.iGUIImage image2;
	[HideInInspector]public iGUI.iGUIImage image1;
	[HideInInspector]public iGUI.iGUIContainer container1;
	[HideInInspector]public iGUI.iGUIRoot root1;
	
	
	/// <summary>
	/// Started at the end of the countdown only when the music switch is 1, and stopped by the
	/// pause-menu restart.
	/// </summary>
	public AudioSource	bgmMusic;
	
	
	/// <summary>
	/// Screen-space centre of the minimap image and pixels per world unit, computed by
	/// Update_Image_PosMap and read by MapPos_update to place the car dots.
	/// </summary>
	float g_fMap_Mid_X;
	float g_fMap_Mid_Y;
    float g_fMap_Mid_X_Ratio;
    float g_fMap_Mid_Y_Ratio;
	/// <summary>
	/// Slot 0 is always the player's car and slots 1 and up are CPU cars. The array is created with
	/// 7 slots in Start, so every loop bounded by g_nTotalCar relies on that count staying at 7 or
	/// below.
	/// </summary>
	GameObject[] gobjs_Car;
	int g_nTotalCar=7;
	/// <summary>
	/// -1 steers left, 1 steers right and 0 is straight; in control type 0, Update turns this into
	/// Car_Touch_Ctrl(0), (1) or (-1) every frame.
	/// </summary>
	int g_nPlayerMoveDir;
	
	/// <summary>
	/// Set just before scene 1 is loaded from the result or pause buttons, so the static value
	/// survives the scene change.
	/// </summary>
	static public bool g_bReqGotoTrackSel;
	
	/// <summary>
	/// When the saved NoRestart tag is 1, each result panel shows image54 instead of the restart
	/// image35.
	/// </summary>
	int g_n_No_Restart;
	
	/// <summary>
	/// Switches use 1 for on; they are loaded from BattleCar.DAT tags 102–104 in Start.
	/// </summary>
	int g_nSet_SW_Snd=1;
	int g_nSet_SW_Music=1;
	int g_nSet_SW_Vibra=1;
	
	/// <summary>
	/// Makes the first Update create the cars, so this happens after every Start in the scene has
	/// run rather than inside this Start.
	/// </summary>
	bool g_bInitPlay=true;
	public static int g_nTestValue=123;
	public static string g_strLabel4content;
	
	
	/// <summary>
	/// Mode 1 is a multi-car race ranked by position, mode 2 a single car with life and a distance
	/// target, mode 3 the player against one car with a lead-distance target.
	/// </summary>
	int g_nGameMode=1;
	/// <summary>
	/// When true, outside mode 1 the race has two cars and one lap, and the player's car is not
	/// player-controlled.
	/// </summary>
	bool g_b_AutoRun;
	
	int g_nSet_Ctrl;
	/// <summary>
	/// 0 uses the left/right steering buttons that Update relays each frame; 1 switches the button
	/// layout and leaves steering to CarAI through g_PlayerControlType. image37 toggles it and
	/// saves it to tag 101.
	/// </summary>
	int g_nPlayerControlType;
	/// <summary>
	/// Item stock carried between races: the defaults are replaced by saved tags 2–5, copied into
	/// the player's car at spawn, and copied back whenever CarAI asks for a UI refresh.
	/// </summary>
	int g_nRec_Item_Speed=2;
	int g_nRec_Item_Gun=20;
	int g_nRec_Item_Missile=5;
	int g_nRec_Item_Mine=5;
	
	/// <summary>
	/// Running award total kept in BattleCar_RT.DAT tag 10 and increased by every successful
	/// result.
	/// </summary>
	int g_nRec_Acc_Score_New;
	
	int g_nPlayer_Rank;
	/// <summary>
	/// Set to 1 by an item press and counted up each frame in Update, then cleared once it passes
	/// 5.
	/// </summary>
	int g_nItemClickTime;
	int g_nTurnClickTime;
	
	int g_nGlobalRunCount;
	
	
	/// <summary>
	/// Stays 0 until the countdown releases the cars; while it is 0, Update forces the move
	/// direction to 0.
	/// </summary>
	int g_nBattleStart;
	/// <summary>
	/// 0 means no popup, and 1 means the pause menu is open; most input handlers return early at 1.
	/// 10 and 11 are Android back/menu-key states held until the key is released.
	/// </summary>
	int g_nPopUpMenuStage;
	
	string g_strPlayer_Time;
	/// <summary>
	/// Opacity of the control hint images. It drops 0.04 per frame from 1.5, so it stays fully
	/// opaque for about 13 frames and reaches zero after 38 frames.
	/// </summary>
	float g_fEduOpt=1.5f;
	
	/// <summary>
	/// Seconds of scaled time since the countdown began, so it stops while Time.timeScale is 0.
	/// </summary>
	float g_fBattleStartCountDown;
	/// <summary>
	/// Target distance and coin award for modes 2 and 3, parsed in the first Update from a
	/// "distance_award" string in the scene table.
	/// </summary>
	int g_nTg_Dist;
	int g_nTg_Award;
	//Snd
	AudioSource[]	sSndEffect;
	
	
	/// <summary>
	/// Adds one AudioSource per BATTLE entry in the xml/UI_Snd text asset, with the clip loaded
	/// from snd/&lt;NAME&gt;. Slots fill in file order, and SndEffect_Play uses those indices: 0–2
	/// for the countdown ticks, 3 for the start, 4 for menu clicks and 5 for the brake.
	/// </summary>
	void SndEffect_Init_T2()
	{
		sSndEffect=new AudioSource[12];
		
		string strSndFile;
		strSndFile="xml/UI_Snd";
		TextAsset textRes = (TextAsset)Resources.Load(strSndFile,typeof(TextAsset));
		
		int		nAddCount=0;
		
		string	xmlString;
		xmlString=textRes.ToString();
	
		XMLInStream	inXML=new XMLInStream(xmlString);
		// The delegate captures nAddCount, so each entry is written to the next free slot.
		inXML.List("BATTLE",delegate(XMLInStream entryStream)
		{		
           		string strValue;	
				entryStream.Attribute("NAME",out strValue);
				
				sSndEffect[nAddCount]=(AudioSource)gameObject.AddComponent("AudioSource");
				AudioClip sndClip=(AudioClip)Resources.Load("snd/"+strValue,typeof(AudioClip));
				sSndEffect[nAddCount].clip=sndClip;
				sSndEffect[nAddCount].volume=1.0f;
				nAddCount+=1;
				
           });
		
		
	}
	
	
	
/// <summary>
/// World width that the minimap image covers; Update_Image_PosMap replaces it with the scene's
/// PosMapSize.
/// </summary>
float g_fMapWidth=100.0f;
	/// <summary>
	/// -1 while CPU cars run at the normal multiplier and 1 while they are boosted;
	/// Monitor_CPU_Car_Speed flips it and reStartGame puts it back to -1.
	/// </summary>
	int g_n_CPU_CAR_Speed=-1;	
	/// <summary>
	/// Loads the current scene's minimap texture and derives its centre and scale; for example, a
	/// 200-pixel-wide image over a PosMapSize of 100 gives 2 pixels per world unit.
	/// </summary>
	void Update_Image_PosMap()
	{
		int nSceneID=gDat_Battle.g_s_nSceneID;
		
		image4.image=Resources.Load("map/"+XML_DB.g_lis_Scene[nSceneID].PosMapName) as Texture;
		g_fMapWidth=XML_DB.g_lis_Scene[nSceneID].PosMapSize;
		
		Rect gui_rect=image4.getAbsoluteRect();
		g_fMap_Mid_X=gui_rect.x+gui_rect.width/2;
		g_fMap_Mid_Y=gui_rect.y+gui_rect.height/2;
		
		g_fMap_Mid_X_Ratio=gui_rect.width/g_fMapWidth;
		g_fMap_Mid_Y_Ratio=gui_rect.height/g_fMapWidth;
		
		// Hides the dots for car slots from g_nTotalCar up to 6; with 4 cars, i runs 4..6 and
		// hides image19–image21. Slots 0 and 1 have no case, so image15 and image16 stay visible.
		for(int i=g_nTotalCar;i<7;i++)
		{
			switch(i)
			{
				case 2:image17.setEnabled(false);break;
				case 3:image18.setEnabled(false);break;
				case 4:image19.setEnabled(false);break;
				case 5:image20.setEnabled(false);break;
				case 6:image21.setEnabled(false);break;
			}
		}
		
	}
	
	/// <summary>
	/// Does nothing when the sound switch is off.
	/// </summary>
	void SndEffect_Play(int _ID)
	{
		if(g_nSet_SW_Snd==1)
		{
			sSndEffect[_ID].Play();
		}
	}
	
	/// <summary>
	/// Moves and scales the two brake buttons and shows the hint images that match the current
	/// control type, and pushes the type to the player's CarAI. The type-1 branch and the button9
	/// move in the type-0 branch offset from the buttons' current positions, so each toggle shifts
	/// them relative to where they already are.
	/// </summary>
	void Touch_Disp_Update()
	{
		CarAI carAI = (CarAI)gobjs_Car[0].GetComponent("CarAI");
		
		Rect gui_rect;
		Rect gui_rect2;
		
		gui_rect=button8.getAbsoluteRect();
		gui_rect2=button9.getAbsoluteRect();
		
		Vector2 pos=new Vector2();
		
		pos.x=gui_rect.x;
		pos.y=gui_rect.y;
		
		Vector2 pos_R=new Vector2();
		
		pos_R.x=gui_rect2.x;
		pos_R.y=gui_rect2.y;
		
		
		if(g_nPlayerControlType==1)
		{
			image37.image=Resources.Load("game/zhongli") as Texture;
			carAI.g_PlayerControlType=1;
			
			// Integer division on screen size; on a 1280×720 screen this moves button8 20 pixels
			// left and 180 up.
			pos.x=pos.x-Screen.width/64;
			pos.y=pos.y-Screen.height/4;
			
			button8.setPosition(pos);
			button8.setOpacity(0.1f);
			button8.setScale(1.5f);
			
			pos_R.x=pos_R.x+Screen.width/64;
			pos_R.y=pos_R.y-Screen.height/4;
			
			button9.setPosition(pos_R);
			button9.setOpacity(0.1f);
			button9.setScale(1.5f);
			
			image6.setEnabled(false);
			image7.setEnabled(false);
			image8.setEnabled(false);
			image9.setEnabled(false);
	
	
			// Restarting the fade at 1.5 makes the hint for the newly chosen control type fade out
			// again from the start.
			g_fEduOpt=1.5f;	
			image2.setEnabled(true);
		}
		else
		{
			
			image37.image=Resources.Load("game/chuping") as Texture;
			carAI.g_PlayerControlType=0;
			
			
			// Absolute layout for touch mode: on a 1280-wide screen, button8 is 182×160 and sits
			// 36 pixels from the left, touching the bottom edge.
			button8.setWidth(Screen.width/7);
			button8.setHeight(Screen.width/8);
			
			pos.x=Screen.width/35;
			pos.y=Screen.height-Screen.width/8;
			
			button8.setPosition(pos);
			button8.setOpacity(1.0f);
			button8.setScale(1.0f);
			
			pos_R.x=pos_R.x-Screen.width/64;
			pos_R.y=pos_R.y+Screen.height/4;
			
			button9.setOpacity(1.0f);
			button9.setPosition(pos_R);
			button9.setScale(1.0f);
			
			image6.setEnabled(true);
			image7.setEnabled(true);
	
	
			g_fEduOpt=1.5f;		
			image8.setEnabled(true);
			image9.setEnabled(true);
			image2.setEnabled(false);
		}
	}
	
	
	/// <summary>
	/// A sleepTimeout of -1 keeps the device screen from dimming during the race.
	/// </summary>
	void Awake ()
	{
		instance = this;
		Screen.sleepTimeout=-1;
	}
	
	public static iGUICode_Scence6 getInstance ()
	{
		
	return instance;
	}
	
	
	/// <summary>
	/// Cycles the camera view 0→1→2→0, saves it to tag 100 and swaps the eye icon to match; it is
	/// ignored while the pause menu is open.
	/// </summary>
	public void image3_Click (iGUI.iGUIImage caller)
	{	
		if(g_nPopUpMenuStage==1)
			return;
			
			gDat_Battle.g_nSet_View++;
			
			if(gDat_Battle.g_nSet_View>2)
				gDat_Battle.g_nSet_View=0;
			
			ES2.Save(gDat_Battle.g_nSet_View,"BattleCar.DAT?tag=100");
			
			if(gDat_Battle.g_nSet_View==0)
			image3.image=Resources.Load("game/eye_3") as Texture;
			else if(gDat_Battle.g_nSet_View==1)
			image3.image=Resources.Load("game/eye_1_T0") as Texture;
			else if(gDat_Battle.g_nSet_View==2)
			image3.image=Resources.Load("game/eye_1_T1") as Texture;
	}

	
	/// <summary>
	/// Saves the mode, the item stock and the award total to PreviewLabs prefs, raises the
	/// track-select flag and returns to scene 1.
	/// </summary>
	public void image33_Click (iGUI.iGUIImage caller)
	{
		g_nTestValue=888;
		PreviewLabs.PlayerPrefs.SetInt("WordGUIStatus",1);
		PreviewLabs.PlayerPrefs.SetInt("GameMode",g_nGameMode);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Gun",g_nRec_Item_Gun);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Speed",g_nRec_Item_Speed);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Missile",g_nRec_Item_Missile);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Mine",g_nRec_Item_Mine);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Acc_Score_New",g_nRec_Acc_Score_New);
		print("g_nRec_Acc_Score_New   "+g_nRec_Acc_Score_New);
		g_bReqGotoTrackSel=true;
		Application.LoadLevel(1);
	}
	
	public void image53_Click (iGUI.iGUIImage caller)
	{
		g_nTestValue=888;
		PreviewLabs.PlayerPrefs.SetInt("WordGUIStatus",1);
		PreviewLabs.PlayerPrefs.SetInt("GameMode",g_nGameMode);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Gun",g_nRec_Item_Gun);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Speed",g_nRec_Item_Speed);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Missile",g_nRec_Item_Missile);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Mine",g_nRec_Item_Mine);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Acc_Score_New",g_nRec_Acc_Score_New);
		print("g_nRec_Acc_Score_New   "+g_nRec_Acc_Score_New);
		g_bReqGotoTrackSel=true;
		Application.LoadLevel(1);
	}

	int g_nCarSel;
	
	/// <summary>
	/// Opens the pause menu; a timeScale of 0 freezes physics and the deltaTime-driven countdown
	/// until a resume button sets it back to 1.
	/// </summary>
	public void image5_Click (iGUI.iGUIImage caller)
	{
		if(g_nPopUpMenuStage==1)
			return;
		
		SndEffect_Play(4);
		
		container3.setEnabled(true);
		
		 Time.timeScale = 0.0F;
		 g_nPopUpMenuStage=1;

	}
	
	/// <summary>
	/// Toggles the control type, re-lays out the controls and saves to tag 101, the same tag Start
	/// reads into g_nSet_Ctrl on the next race.
	/// </summary>
	public void image37_Click (iGUI.iGUIImage caller)
	{	
		if(g_nPopUpMenuStage==1)
			return;
		SndEffect_Play(4);
		
		if(g_nPlayerControlType==0)
			g_nPlayerControlType=1;
		else
			g_nPlayerControlType=0;
		
		Touch_Disp_Update();
		
		ES2.Save(g_nPlayerControlType,"BattleCar.DAT?tag=101");
	}
	
	/// <summary>
	/// Closes the pause menu and restores normal time.
	/// </summary>
	public void image38_Click (iGUI.iGUIImage caller)
	{
		g_nPopUpMenuStage=0;
		
		SndEffect_Play(4);
		
		container3.setEnabled(false);
		Time.timeScale = 1.0f;
		g_nPopUpMenuStage=0;
	}

	/// <summary>
	/// Restores timeScale before leaving, because Time.timeScale is global and would otherwise stay
	/// at 0 in scene 1. Unlike the other exits, this path does not save the award total.
	/// </summary>
	public void image39_Click (iGUI.iGUIImage caller)
	{
		g_nPopUpMenuStage=0;
		
		SndEffect_Play(4);
		
		container3.setEnabled(false);
		Time.timeScale = 1.0f;
		
		g_nTestValue=888;
		PreviewLabs.PlayerPrefs.SetInt("WordGUIStatus",1);
		PreviewLabs.PlayerPrefs.SetInt("GameMode",g_nGameMode);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Gun",g_nRec_Item_Gun);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Speed",g_nRec_Item_Speed);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Missile",g_nRec_Item_Missile);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Mine",g_nRec_Item_Mine);
		
		g_bReqGotoTrackSel=true;
		
		Application.LoadLevel(1);
		
	}
	
	/// <summary>
	/// Restarts the race from the pause menu; the music stops here and only starts again when the
	/// new countdown finishes.
	/// </summary>
	public void image40_Click (iGUI.iGUIImage caller)
	{	
		g_nPopUpMenuStage=0;
		
		SndEffect_Play(4);
		
		bgmMusic.Stop();
		
		container3.setEnabled(false);
		
		reStartGame();
	
		Time.timeScale = 1.0f;
	}
	
	public void image34_Click (iGUI.iGUIImage caller)
	{
		// Track scenes are loaded by build index sceneID + 3, so the next track is at +3 while the
		// next scene ID is +1. nNextSceneID is saved as the track selection, clamped to the last
		// scene.
		int nNextLevel=gDat_Battle.g_s_nSceneID+3;
		
		int nNextSceneID=gDat_Battle.g_s_nSceneID+1;
		
		if(nNextSceneID>=XML_DB.g_lis_Scene.Count)
			nNextSceneID=XML_DB.g_lis_Scene.Count-1;
		
		ES2.Save(nNextSceneID,"BattleCar_RT.DAT?tag=201");
		
		string strTag;
		strTag="SL"+nNextSceneID.ToString();
		
		// A missing lock tag counts as locked (1), so an unknown next track sends the player back
		// to scene 1.
		int nLockFlag=1;
		if(ES2.Exists("BattleCar.DAT?tag="+strTag))
		{
			nLockFlag=ES2.Load<int>("BattleCar.DAT?tag="+strTag);
		}
		
		if(gDat_Battle.g_s_nSceneID+1<XML_DB.g_lis_Scene.Count&&nLockFlag==0)
		{
			Application.LoadLevel(nNextLevel);
		}
		else
		{
			g_nTestValue=888;
			PreviewLabs.PlayerPrefs.SetInt("WordGUIStatus",1);
			PreviewLabs.PlayerPrefs.SetInt("GameMode",g_nGameMode);
			PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Gun",g_nRec_Item_Gun);
			PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Speed",g_nRec_Item_Speed);
			PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Missile",g_nRec_Item_Missile);
			PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Mine",g_nRec_Item_Mine);
			PreviewLabs.PlayerPrefs.SetInt("g_nRec_Acc_Score_New",g_nRec_Acc_Score_New);
			
			g_bReqGotoTrackSel=true;
			
			Application.LoadLevel(1);
		}
		
	}
	
	
	/// <summary>
	/// Releasing left clears the direction and shrinks the arrow back from its pressed 1.2 scale.
	/// </summary>
	void Act_Move_Left_KeyUp()
	{
		if(g_nPopUpMenuStage==1)
			return;
		
		g_nPlayerMoveDir=0;
		image7.setScale(1.0f);

	}
	
	/// <summary>
	/// Pressing left sets the direction that Update relays each frame in control type 0.
	/// </summary>
	void Act_Move_Left_KeyDown()
	{
		if(g_nPopUpMenuStage==1)
			return;
		
		g_nPlayerMoveDir=-1;
		image7.setScale(1.2f);
	}
	
	public void button1_ClickUp (iGUI.iGUIButton caller)
	{
		Act_Move_Left_KeyUp();
	}
	
	public void button1_ClickDown (iGUI.iGUIButton caller)
	{
		Act_Move_Left_KeyDown();
	}
	
	
	/// <summary>
	/// The right-hand pair mirrors the left one, using direction 1 and image6.
	/// </summary>
	void Act_Move_Right_KeyUp()
	{
		if(g_nPopUpMenuStage==1)
			return;
		
		g_nPlayerMoveDir=0;
		image6.setScale(1.0f);
	}

	void Act_Move_Right_KeyDown()
	{
		if(g_nPopUpMenuStage==1)
			return;
		
		g_nPlayerMoveDir=1;
		image6.setScale(1.2f);
	}
	
	public void button2_ClickUp (iGUI.iGUIButton caller)
	{
		Act_Move_Right_KeyUp();
	}
	
	public void button2_ClickDown (iGUI.iGUIButton caller)
	{
		Act_Move_Right_KeyDown();
	}
	
	void Act_SpeedUp_KeyUp()
	{
		if(g_nPopUpMenuStage==1)
			return;
		g_nItemClickTime=0;
		
	}
	/// <summary>
	/// Fires a speed-up through CarAI command 5 only when stock remains. The count is read back
	/// after the call, so the label shows whatever value CarAI holds afterwards.
	/// </summary>
	void Act_SpeedUp_KeyDown()
	{
		if(g_nPopUpMenuStage==1)
			return;
		
		g_nItemClickTime=1;
		
	
		CarAI carAI = (CarAI)gobjs_Car[0].GetComponent("CarAI");
		if(carAI.g_nItem_Speed>0)
		{
			carAI.Car_Touch_Ctrl(5);
			g_nSpeedUpStage=1;
		}
		
		g_nRec_Item_Speed=carAI.g_nItem_Speed;
		button10.label.text=g_nRec_Item_Speed.ToString();
	
	}
	public void button10_ClickUp (iGUI.iGUIButton caller)
	{
		Act_SpeedUp_KeyUp();
	}
	
	public void button10_ClickDown (iGUI.iGUIButton caller)
	{
		Act_SpeedUp_KeyDown();
		
	}
	
	void Act_Gun_KeyUp()
	{
		if(g_nPopUpMenuStage==1)
			return;
		
		g_nItemClickTime=0;
	
	}
	/// <summary>
	/// Uses the same pattern with CarAI command 2 and the gun stock.
	/// </summary>
	void Act_Gun_KeyDown()
	{
		if(g_nPopUpMenuStage==1)
			return;
		
		g_nItemClickTime=1;
		
		CarAI carAI = (CarAI)gobjs_Car[0].GetComponent("CarAI");
		if(carAI.g_nItem_Gun>0)
		{
			carAI.Car_Touch_Ctrl(2);
		}
		
		g_nRec_Item_Gun=carAI.g_nItem_Gun;
		button11.label.text=g_nRec_Item_Gun.ToString();
	
	}
	public void button11_ClickUp (iGUI.iGUIButton caller)
	{
		Act_Gun_KeyUp();
	}
		
	public void button11_ClickDown (iGUI.iGUIButton caller)
	{
		Act_Gun_KeyDown();
		
	}
	
	/// <summary>
	/// Shared by both brake buttons, so a press on either one flips the same state.
	/// </summary>
	bool g_bBrake=false;
	
	/// <summary>
	/// Each press toggles braking: on sends CarAI command 6 and plays sound 5, off sends command 7.
	/// The scales stay relative to each layout's base size (1.0 in type 0, 1.5 in type 1).
	/// </summary>
	void Act_Brake_KeyDown()
	{
		if(g_nPopUpMenuStage==1)
			return;
		
		if(g_bBrake==false)
			g_bBrake=true;
		else
			g_bBrake=false;
		
		if(g_bBrake)
		{
			if(g_nPlayerControlType==0)
			{
				button8.setScale(1.2f);
				button9.setScale(1.2f);
			}
			else
			{
				button8.setScale(1.8f);
				button9.setScale(1.8f);
			}
			SndEffect_Play(5);
		
			CarAI carAI = (CarAI)gobjs_Car[0].GetComponent("CarAI");
			carAI.Car_Touch_Ctrl(6);
			
		}
		else
		{
			if(g_nPlayerControlType==0)
			{
				button8.setScale(1.0f);
				button9.setScale(1.0f);
			}
			else
			{
				button8.setScale(1.5f);
				button9.setScale(1.5f);
			}
			CarAI carAI = (CarAI)gobjs_Car[0].GetComponent("CarAI");
			carAI.Car_Touch_Ctrl(7);
			
		}
	
	
	}
	/// <summary>
	/// Braking toggles on press only, so release does nothing.
	/// </summary>
	public void button8_ClickUp (iGUI.iGUIButton caller)
	{
	}

	public void button8_ClickDown(iGUI.iGUIButton caller)
	{
		Act_Brake_KeyDown();
	}
	
	/// <summary>
	/// Same toggle as Act_Brake_KeyDown, reached from button9.
	/// </summary>
	void Act_Brake_Left()
	{
		if(g_nPopUpMenuStage==1) return;
		if(g_bBrake==false)
			g_bBrake=true;
		else
			g_bBrake=false;
		
		if(g_bBrake)
		{
			if(g_nPlayerControlType==0)
			{
				button8.setScale(1.2f);
				button9.setScale(1.2f);
			}
			else
			{
				button8.setScale(1.8f);
				button9.setScale(1.8f);
			}
			SndEffect_Play(5);
		
			CarAI carAI = (CarAI)gobjs_Car[0].GetComponent("CarAI");
			carAI.Car_Touch_Ctrl(6);
			
		}
		else
		{
			if(g_nPlayerControlType==0)
			{
				button8.setScale(1.0f);
				button9.setScale(1.0f);
			}
			else
			{
				button8.setScale(1.5f);
				button9.setScale(1.5f);
			}
			CarAI carAI = (CarAI)gobjs_Car[0].GetComponent("CarAI");
			carAI.Car_Touch_Ctrl(7);
			
		}
	
	
	}
	public void button9_ClickUp (iGUI.iGUIButton caller)
	{
	}

	public void button9_ClickDown(iGUI.iGUIButton caller)
	{
		Act_Brake_Left();
	}
	
	
	void Act_Missile_KeyUp()
	{
		if(g_nPopUpMenuStage==1)
			return;
		
		g_nItemClickTime=0;
	
	}
	/// <summary>
	/// Fires a missile through CarAI command 3 when stock remains, then mirrors the count into
	/// button12.
	/// </summary>
	void Act_Missile_KeyDown()
	{
		if(g_nPopUpMenuStage==1)
			return;
		
		g_nItemClickTime=1;
		
		CarAI carAI = (CarAI)gobjs_Car[0].GetComponent("CarAI");
		if(carAI.g_nItem_Missile>0)
		{
			carAI.Car_Touch_Ctrl(3);
		}
		
		g_nRec_Item_Missile=carAI.g_nItem_Missile;
		button12.label.text=g_nRec_Item_Missile.ToString();
	
	}
	public void button12_ClickUp (iGUI.iGUIButton caller)
	{
		Act_Missile_KeyUp();
	}
	
	public void button12_ClickDown (iGUI.iGUIButton caller)
	{
		Act_Missile_KeyDown();
		
	}
	
	void Act_Mine_KeyUp()
	{
		if(g_nPopUpMenuStage==1)
			return;
		
		g_nItemClickTime=0;
	
	}
	/// <summary>
	/// Drops a mine through CarAI command 4 when stock remains, then mirrors the count into
	/// button13.
	/// </summary>
	void Act_Mine_KeyDown()
	{
		if(g_nPopUpMenuStage==1)
			return;
		
		g_nItemClickTime=1;
		
		CarAI carAI = (CarAI)gobjs_Car[0].GetComponent("CarAI");
		if(carAI.g_nItem_Mine>0)
		{
			carAI.Car_Touch_Ctrl(4);
		}
		
		g_nRec_Item_Mine=carAI.g_nItem_Mine;
		button13.label.text=g_nRec_Item_Mine.ToString();
	
	}
	public void button13_ClickUp (iGUI.iGUIButton caller)
	{
		Act_Mine_KeyUp();
	}
	
	public void button13_ClickDown (iGUI.iGUIButton caller)
	{
		Act_Mine_KeyDown();
		
	}
	
	
	
	/// <summary>
	/// Destroys every car using the current count before Create_Cars overwrites the slots, then
	/// shows the HUD, hides the result panel and restarts the countdown from zero. The minimap and
	/// touch layout set up on the first frame are kept.
	/// </summary>
	void reStartGame()
	{
		camfollow.CamFOV=60.0f;
		image13.setEnabled(false);
		image14.setEnabled(false);
		CreateTraps.g_b_Allow=false;
			
		for(int i=0;i<g_nTotalCar;i++)
			Destroy(gobjs_Car[i]);
		
		g_nItemClickTime=0;
		g_nTurnClickTime=0;
		
		Create_Cars();
		
		container1.setEnabled(true);
		container2.setEnabled(false);
		
		g_fBattleStartCountDown=0;
		g_nBattleStart=0;
		
		g_nBattleStartCountDownStage=0;
		g_n_CPU_CAR_Speed=-1;
		g_bBrake=false;
	}
	
	public void image35_Click (iGUI.iGUIImage caller)
	{
		
		reStartGame();
	}
	
	int g_nTrackSel;
	/// <summary>
	/// Picks the car count for the mode, then spawns each car at its start marker and configures
	/// its CarAI from the car and scene tables. Slot 0 is the player's selected car, and CPU cars
	/// take their IDs and track lines from "_"-separated scene strings indexed by slot minus 1.
	/// </summary>
	void Create_Cars()
	{
		GameObject goMarker;
		
		int i;
		string[] strEntries;
		
		
		
		int nSceneID=gDat_Battle.g_s_nSceneID;
		
		int	nEntry=0;
		int carID=0;
		
		


		// Mode 2 has one car and mode 3 has two. In mode 1 the count comes from the scene (4, 4,
		// 5, 5, 6, 6, 7, 7 for scenes 0–7), and other scenes keep the current count.
		if(g_nGameMode==2)
		g_nTotalCar=1;
		
		if(g_nGameMode==3)
		g_nTotalCar=2;
		
		if(g_b_AutoRun==true)
			g_nTotalCar=2;
	
if(g_nGameMode==1)
		{
			
			switch(gDat_Battle.g_s_nSceneID)
			{
				
				case 0:
				{
					g_nTotalCar=4;
					break;
				}
				case 1:
				{
					g_nTotalCar=4;			
					break;
				}
				case 2:
				{
					g_nTotalCar=5;
					break;
				}
				case 3:
				{
					g_nTotalCar=5;
					break;
				}
				case 4:
				{
					g_nTotalCar=6;		
					break;
				}
				case 5:
				{
					g_nTotalCar=6;
					break;
				}
				case 6:
				{
					g_nTotalCar=7;	
					break;
				}
				
				case 7:
				{
					g_nTotalCar=7;	
					break;
				}
			}
		}	

		
		// Nothing is spawned when the scene ID falls outside the scene table.
		if(nSceneID>=0&&nSceneID<XML_DB.g_lis_Scene.Count)	
		{
			
			for (i = 0; i < g_nTotalCar; i++) 
			{
				// Markers are found by tag Pos0, Pos1, and so on; mode 2's single car and mode 3's
				// opponent start at Pos7 instead.
				goMarker = GameObject.FindWithTag("Pos"+i.ToString());
				
				if(g_nGameMode==2)
					goMarker = GameObject.FindWithTag("Pos7");
				
				if(g_nGameMode==3&&i==1)
					goMarker = GameObject.FindWithTag("Pos7");
				
				Vector3 vCreate=goMarker.transform.position;
				
				
				// Spawned with no rotation; the heading comes from the marker's yaw through
				// Set_Init_Rot.
				Vector3 v3Euler=new Vector3(0.0f,0.0f,0.0f);
				
				Quaternion rot=Quaternion.Euler(v3Euler);
				
				// Lifted 0.13 units above the marker.
				vCreate.y+=0.13f;
				
				strEntries = XML_DB.g_lis_Scene[nSceneID].NPC_Car.Split( '_');
				if(i==0)
					carID=g_nCarSel;
				else
				{
				
					
					
					string strEntry=strEntries[i-1];
					nEntry=int.Parse(strEntry);
					
					// In mode 3 the opponent is car ID scene+1, capped at the last car; for
					// example, scene 3 picks car 4.
					if(g_nGameMode==3)
					{
						nEntry=gDat_Battle.g_s_nSceneID+1;
					if(nEntry>=XML_DB.g_lis_Car.Count)
							nEntry=XML_DB.g_lis_Car.Count-1;
					}
					
					carID=nEntry;
				}
			
			

			
			GameObject carPrefab=(GameObject)Resources.Load("PreFab/"+XML_DB.g_lis_Car[carID].PreFabName,typeof(GameObject));
			gobjs_Car[i]=(GameObject)Instantiate(carPrefab,vCreate,rot); 
			CarAI carAI = (CarAI)gobjs_Car[i].GetComponent("CarAI");
			
			carAI.Set_Init_Rot(goMarker.transform.eulerAngles.y);
			
			carAI.nLine=i+1;
			
			
			carAI.g_bPlayerControl=false;	
			
			carAI.g_nSet_SW_Snd=g_nSet_SW_Snd;	
			carAI.g_nSet_SW_Vibra=g_nSet_SW_Vibra;	

			
			// Laps in mode 1 are 1 for scenes 0–1, 2 for scenes 2–4 and 3 otherwise. Mode 2 uses
			// 100 laps and mode 3 uses 6; auto-run overrides all of these with 1.
			if(g_nGameMode==1)
				
			{
				carAI.g_nRace_TotalCircle=3;
				
				switch(gDat_Battle.g_s_nSceneID)
				{
					
					case 0:
					{
						carAI.g_nRace_TotalCircle=1;
						break;
					}
					case 1:
					{
						carAI.g_nRace_TotalCircle=1;			
						break;
					}
					case 2:
					{
						carAI.g_nRace_TotalCircle=2;
						break;
					}
					case 3:
					{
						carAI.g_nRace_TotalCircle=2;	
						break;
					}
					case 4:
					{
						carAI.g_nRace_TotalCircle=2;		
						break;
					}
					case 5:
					{
						carAI.g_nRace_TotalCircle=3;
						break;
					}
					case 6:
					{
						carAI.g_nRace_TotalCircle=3;	
						break;
					}
					
					case 7:
					{
						carAI.g_nRace_TotalCircle=3;	
						break;
					}
				}
				

				
			}
			else if(g_nGameMode==2)
				carAI.g_nRace_TotalCircle=100;
			else if(g_nGameMode==3)
			{
				carAI.g_nRace_TotalCircle=6;
			}
			if(g_b_AutoRun==true)
				carAI.g_nRace_TotalCircle=1;

			if(i==0)
				carAI.nSpeed=XML_DB.g_lis_Car[carID].Speed;
			else
				carAI.nSpeed=XML_DB.g_lis_Car[carID].Speed;
				
			carAI.g_nArmor=XML_DB.g_lis_Car[carID].Acc;
			
			carAI.g_nControl=XML_DB.g_lis_Car[carID].Control;
			
			// CPU cars get fixed stock; the player's values are replaced below with the carried
			// counts.
			carAI.g_nItem_Gun=1000;
			carAI.g_nItem_Speed=100;
			carAI.g_nItem_Missile=100;
			carAI.g_nItem_Mine=100;
			carAI.g_nRaceTrackLineID=0;
			
			
			carAI.g_nGameMode=g_nGameMode;
			carAI.g_nLife=(int)(500);
			
			
			if(i>0)
			{
				
				strEntries = XML_DB.g_lis_Scene[nSceneID].Car_LineID.Split( '_');
				
				string strEntry=strEntries[i-1];
				nEntry=int.Parse(strEntry);
				
				carAI.g_nRaceTrackLineID=nEntry;
				
				
				
			}
			
			if(i==0)
			{
				carAI.g_nItem_Gun=g_nRec_Item_Gun;
				carAI.g_nItem_Speed=g_nRec_Item_Speed;
				carAI.g_nItem_Missile=g_nRec_Item_Missile;
				carAI.g_nItem_Mine=g_nRec_Item_Mine;
				if(g_b_AutoRun==true)
					carAI.g_bPlayerControl=false;
				else
					carAI.g_bPlayerControl=true;
				
				
				carAI.g_PlayerControlType=g_nPlayerControlType;	
			
				// The camera follows the player's car, which is recreated on every restart.
				camfollow camScript =(camfollow)Camera.main.GetComponent(typeof(camfollow));
				camScript.target=gobjs_Car[0].transform;
			}
		}
		}
	}
	
	
	
	/// <summary>
	/// Loads saved state, where any missing ES2 tag keeps the field's default. BattleCar_RT.DAT
	/// holds the car choice (1), item stock (2–5), mode (200), track (201) and NoRestart;
	/// BattleCar.DAT holds the control type and switches (101–104).
	/// </summary>
	void Start() 
	{
		
	
		root1.dynamicFontResizing=true;
		
		image13.setEnabled(false);
		image14.setEnabled(false);
	
		if(ES2.Exists("BattleCar_RT.DAT?tag=1"))
			g_nCarSel=ES2.Load<int>("BattleCar_RT.DAT?tag=1");
		
		if(ES2.Exists("BattleCar_RT.DAT?tag=2"))
			g_nRec_Item_Gun=ES2.Load<int>("BattleCar_RT.DAT?tag=2");
		
		if(ES2.Exists("BattleCar_RT.DAT?tag=3"))
			g_nRec_Item_Speed=ES2.Load<int>("BattleCar_RT.DAT?tag=3");
		
		if(ES2.Exists("BattleCar_RT.DAT?tag=4"))
			g_nRec_Item_Missile=ES2.Load<int>("BattleCar_RT.DAT?tag=4");
		
		if(ES2.Exists("BattleCar_RT.DAT?tag=5"))
			g_nRec_Item_Mine=ES2.Load<int>("BattleCar_RT.DAT?tag=5");
		
		

		if(ES2.Exists("BattleCar.DAT?tag=101"))
		g_nSet_Ctrl=ES2.Load<int>("BattleCar.DAT?tag=101");
		
		if(ES2.Exists("BattleCar.DAT?tag=102"))
		g_nSet_SW_Snd=ES2.Load<int>("BattleCar.DAT?tag=102");
		
		if(ES2.Exists("BattleCar.DAT?tag=103"))
		g_nSet_SW_Music=ES2.Load<int>("BattleCar.DAT?tag=103");
		
		if(ES2.Exists("BattleCar.DAT?tag=104"))
		g_nSet_SW_Vibra=ES2.Load<int>("BattleCar.DAT?tag=104");
		
		
		if(ES2.Exists("BattleCar_RT.DAT?tag=200"))
		g_nGameMode=ES2.Load<int>("BattleCar_RT.DAT?tag=200");
		
		if(ES2.Exists("BattleCar_RT.DAT?tag=201"))
		g_nTrackSel=ES2.Load<int>("BattleCar_RT.DAT?tag=201");
		
		if(ES2.Exists("BattleCar_RT.DAT?tag=NoRestart"))
		g_n_No_Restart=ES2.Load<int>("BattleCar_RT.DAT?tag=NoRestart");
		
		print("game mode   "+g_nGameMode);
		
		g_nPlayerControlType=g_nSet_Ctrl;
		
		if(g_nPlayerControlType==1)
		{
			image37.image=Resources.Load("game/zhongli") as Texture;		
		}
		else
		{
			image37.image=Resources.Load("game/chuping") as Texture;
		}
		
		// Mode 2 swaps the HUD captions, shows a life bar starting at 500 to match the car's
		// starting life, and hides the lap label and every CPU dot. Mode 3 keeps image16 for its
		// single opponent.
		if(g_nGameMode==2)
		{
			image22.image=Resources.Load("game/TEXT_Life") as Texture;
			image23.image=Resources.Load("game/TEXT_Score") as Texture;
			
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
		else if(g_nGameMode==3)
		{
			image17.setEnabled(false);
			image18.setEnabled(false);
			image19.setEnabled(false);
			image20.setEnabled(false);
			image21.setEnabled(false);
			
			image23.image=Resources.Load("game/TEXT_Distance") as Texture;
		}
		
		if(gDat_Battle.g_nSet_View==0)
			image3.image=Resources.Load("game/eye_3") as Texture;
		else if(gDat_Battle.g_nSet_View==1)
			image3.image=Resources.Load("game/eye_1_T0") as Texture;
		else if(gDat_Battle.g_nSet_View==2)
			image3.image=Resources.Load("game/eye_1_T1") as Texture;
		
		
		// The fade step, the 6-frame boost flash and the 10-frame label refresh in Update count
		// frames, so their real-time length depends on this 30 fps target.
		Application.targetFrameRate = 30;
		
		SndEffect_Init_T2();
		
		
		// Label scale grows with screen width: 800 px gives 1.0, 1280 gives 1.5 and 320 gives 0.5.
		float fScaleWidth=1.0f+0.5f*(Screen.width-800)/480;
		
		label1.setScale(fScaleWidth);
		label2.setScale(fScaleWidth);
		label3.setScale(fScaleWidth);
		label4.setScale(fScaleWidth);
		label5.setScale(fScaleWidth);
		label6.setScale(fScaleWidth);
		label7.setScale(fScaleWidth);
		label8.setScale(fScaleWidth);
		label9.setScale(fScaleWidth);
		label10.setScale(fScaleWidth);
		label11.setScale(fScaleWidth);
		label12.setScale(fScaleWidth);
		
		// Sized for the largest car count used by Create_Cars.
		gobjs_Car=new GameObject[7];
		
		button10.label.text=g_nRec_Item_Speed.ToString();
		button11.label.text=g_nRec_Item_Gun.ToString();
		button12.label.text=g_nRec_Item_Missile.ToString();
		button13.label.text=g_nRec_Item_Mine.ToString();
		
		if(ES2.Exists("BattleCar_RT.DAT?tag=10"))
		{
			g_nRec_Acc_Score_New=ES2.Load<int>("BattleCar_RT.DAT?tag=10");
			print("score new "+g_nRec_Acc_Score_New);
		}
		
		
		
		
	}
	
	/// <summary>
	/// Turns the player's speed into needle rotation using the same ×14 factor as the km/h label;
	/// at 5 units/s the needle sits at 60+70=130 degrees.
	/// </summary>
	void Meter_update()
	{
		CarAI carAI = (CarAI)gobjs_Car[0].GetComponent("CarAI");
   		
		float fVel=Mathf.Round(carAI.rigidbody.velocity.magnitude*14.0f);
	 	
		image41.setRotation(60.0f+fVel);
	}
	
	float fMapScaleRatio=1.0f;
	/// <summary>
	/// Places one dot per car at the map centre, offset by its world position times the scale, with
	/// x mirrored and z added. Example: centre (400,300), scale 2, a car at x=10, z=-5 and a 20×20
	/// dot gives screen (370,280).
	/// </summary>
	void MapPos_update()
	{
		Rect gui_rect;
		float px;
		float pz;
		Vector2 screenPos=new Vector2();
		
		
		gui_rect=image15.getAbsoluteRect();
		for(int i=0;i<g_nTotalCar;i++)	
		{
			switch(i)
			{
				case 0:gui_rect=image15.getAbsoluteRect();break;
				case 1:gui_rect=image16.getAbsoluteRect();break;
				case 2:gui_rect=image17.getAbsoluteRect();break;
				case 3:gui_rect=image18.getAbsoluteRect();break;
				case 4:gui_rect=image19.getAbsoluteRect();break;
				case 5:gui_rect=image20.getAbsoluteRect();break;
				case 6:gui_rect=image21.getAbsoluteRect();break;
			}
			
			px=gobjs_Car[i].transform.position.x*g_fMap_Mid_X_Ratio;
			pz=gobjs_Car[i].transform.position.z*g_fMap_Mid_Y_Ratio;
			
			//map
			gui_rect.x=px;
			gui_rect.y=pz;
			
			//draw
			screenPos.x=-gui_rect.x+g_fMap_Mid_X -gui_rect.width/2;
			screenPos.y=gui_rect.y+g_fMap_Mid_Y-gui_rect.height/2;
			
			switch(i)
			{
				case 0:image15.setPosition(screenPos);break;	
				case 1:image16.setPosition(screenPos);break;
				case 2:image17.setPosition(screenPos);break;
				case 3:image18.setPosition(screenPos);break;
				case 4:image19.setPosition(screenPos);break;
				case 5:image20.setPosition(screenPos);break;
				case 6:image21.setPosition(screenPos);break;
			}
			
		}
	}
	
	/// <summary>
	/// Desktop keys for the touch actions: Q speed-up, S gun and brake on the same press, W
	/// missile, E mine, A and D steering.
	/// </summary>
	void Sim_Keyboard()
	{
		if(Input.GetKeyDown(KeyCode.Q))
		{
			Act_SpeedUp_KeyDown();
		}
		
		if(Input.GetKeyUp(KeyCode.Q))
		{
			Act_SpeedUp_KeyUp();
		}
		
		if(Input.GetKeyDown(KeyCode.S))
		{
			Act_Gun_KeyDown();
		}
		
		if(Input.GetKeyUp(KeyCode.S))
		{
			Act_Gun_KeyUp();
		}
		
		if(Input.GetKeyDown(KeyCode.W))
		{
			Act_Missile_KeyDown();
		}
		
		if(Input.GetKeyUp(KeyCode.W))
		{
			Act_Missile_KeyUp();
		}
		
		if(Input.GetKeyDown(KeyCode.E))
		{
			Act_Mine_KeyDown();
		}
		
		if(Input.GetKeyUp(KeyCode.E))
		{
			Act_Mine_KeyUp();
		}
		
		
		if(Input.GetKeyDown(KeyCode.S))
		{
			Act_Brake_KeyDown();
		}
		
		
		if(Input.GetKeyDown(KeyCode.A))
		{
			Act_Move_Left_KeyDown();
		}
		if(Input.GetKeyUp(KeyCode.A))
		{
			Act_Move_Left_KeyUp();
			
		}
		
		if(Input.GetKeyDown(KeyCode.D))
		{
			Act_Move_Right_KeyDown();
		}
		if(Input.GetKeyUp(KeyCode.D))
		{
			Act_Move_Right_KeyUp();
			
		}
	}
	
	
	

	
	/// <summary>
	/// Adjusts the CPU cars' speed multiplier with a dead band. Rank 1 or 2 raises it to
	/// 0.915+0.005×scene (0.935 at scene 4), rank 4 or worse drops it to 0.85, and rank 3 changes
	/// nothing. Cars are only updated on a change of state.
	/// </summary>
	void Monitor_CPU_Car_Speed(int _PlayerRank)
	{
		bool bReqUpd=false;
		float g_fCPU_CAR_Speed=0.94f;
		
		if(g_n_CPU_CAR_Speed==-1&&_PlayerRank<3)
		{
			g_n_CPU_CAR_Speed=1;
			bReqUpd=true;
			
			g_fCPU_CAR_Speed=0.915f+0.005f*gDat_Battle.g_s_nSceneID;
		}
		else if(g_n_CPU_CAR_Speed==1&&_PlayerRank>3)
		{
			g_n_CPU_CAR_Speed=-1;
			bReqUpd=true;
			
			g_fCPU_CAR_Speed=0.85f;
		}
		
		if(bReqUpd==true)
		{
			CarAI carAI;
			for(int i=1;i<g_nTotalCar;i++)
			{
				carAI = (CarAI)gobjs_Car[i].GetComponent("CarAI");
				carAI.g_f_CPU_Car_Speed=g_fCPU_CAR_Speed;
			}
		}
	}
	
	/// <summary>
	/// Countdown stages: 0 waiting, 1–3 showing the 3/2/1 images, 8 cars released and the start
	/// image fading, 9 finished.
	/// </summary>
	int g_nBattleStartCountDownStage;
	int g_nSpeedUpStage;
	int g_nRunCount;
	/// <summary>
	/// Each frame this reads keys, sets up once, fades the hints, handles the Android pause key,
	/// runs the countdown, updates the map, needle and player steering, and accumulates race times.
	/// Every tenth frame it also refreshes the labels and checks whether the race has ended.
	/// </summary>
	void Update() 
	{
		Sim_Keyboard();
		
		bool bShowResult=false;
		
		if(g_bInitPlay==true)
		{
			g_bInitPlay=false;
				
			Create_Cars();
			
			Update_Image_PosMap();
			
			Touch_Disp_Update();
			
			
			string[] PrizeValues;
			
			int nSceneID=gDat_Battle.g_s_nSceneID;
			
			// The prize string holds target distance then award, for example "3000_50" gives a
			// 3000 target and a 50-coin award.
			if(g_nGameMode==2)
			{
				PrizeValues = XML_DB.g_lis_Scene[nSceneID].PrizeType1.Split( '_');
				
				g_nTg_Dist=int.Parse(PrizeValues[0]);
				g_nTg_Award=int.Parse(PrizeValues[1]);
			}
			else if(g_nGameMode==3)
			{
				PrizeValues = XML_DB.g_lis_Scene[nSceneID].PrizeType2.Split( '_');
				
				g_nTg_Dist=int.Parse(PrizeValues[0]);
				g_nTg_Award=int.Parse(PrizeValues[1]);
			}
			
		}
		
		if(g_fEduOpt>0)
		{
			g_fEduOpt-=0.04f;
			
			if(g_nPlayerControlType==0)
			{
				image8.setOpacity(g_fEduOpt);
				image9.setOpacity(g_fEduOpt);
				
				if(g_fEduOpt<=0)
				{
					image8.setEnabled(false);
					image9.setEnabled(false);
				}
			}
			else
			{
				image2.setOpacity(g_fEduOpt);
				
				if(g_fEduOpt<=0)
					image2.setEnabled(false);
			}
		
			
			// Steering held while the hint is fading is ignored.
			g_nPlayerMoveDir=0;
		}
		
		CarAI carAI;
		
		if(Application.platform==RuntimePlatform.Android)
		{
			// GetKey stays true on every frame the key is held, so stages 11 and 10 keep the menu
			// from toggling each frame. They become 1 or 0 only after the key is released.
			if(Input.GetKey(KeyCode.Escape)==false&&Input.GetKey(KeyCode.Menu)==false)
			{
				
				if(g_nPopUpMenuStage==11)
					g_nPopUpMenuStage=1;
				else if(g_nPopUpMenuStage==10)
					g_nPopUpMenuStage=0;
			}
			
			
			
			if(Input.GetKey(KeyCode.Escape)||Input.GetKey(KeyCode.Menu))
			{
			
		
				
				if(g_nPopUpMenuStage==0)
				{
					SndEffect_Play(4);
		
					container3.setEnabled(true);
	
	 				Time.timeScale = 0.0F;
	 	
	 				g_nPopUpMenuStage=11;
	
				}
				else if(g_nPopUpMenuStage==1)
				{
					SndEffect_Play(4);
		
					container3.setEnabled(false);
		
					Time.timeScale = 1.0f;
	
	 				g_nPopUpMenuStage=10;
				}
			}
		}
		
		if(g_nBattleStartCountDownStage<9)
		{
			if(g_nBattleStart==0) g_nPlayerMoveDir=0;
			
			g_fBattleStartCountDown+=Time.deltaTime;
			
			// Timeline: "3" at 1 s, "2" between 2 and 3 s, "1" between 3 and 4 s, cars released
			// between 4 and 5 s, and the start image hidden after 7 s. The windows are open
			// intervals, so a frame landing exactly on a boundary waits for the next frame.
			if(g_fBattleStartCountDown>=1.0f&&g_nBattleStartCountDownStage==0)
			{
				image11.setEnabled(true);
				image11.setOpacity(1.0f);
				image11.image=Resources.Load("game/CoutDown_3") as Texture;
				image11.fadeTo(0.0f,1.0f);
				
				g_nBattleStartCountDownStage=1;
				
				SndEffect_Play(0);
			}
			
			if(g_fBattleStartCountDown>2.0f&&g_fBattleStartCountDown<3.0f)
			{
				if(g_nBattleStartCountDownStage==1)
				{
					
					image11.setOpacity(1.0f);
					image11.image=Resources.Load("game/CoutDown_2") as Texture;
					image11.fadeTo(0.0f,1.0f);
					g_nBattleStartCountDownStage=2;
					
					SndEffect_Play(1);
				}
				image11.image=Resources.Load("game/CoutDown_2") as Texture;
			}
			else if(g_fBattleStartCountDown>3.0f&&g_fBattleStartCountDown<4.0f)
			{
				if(g_nBattleStartCountDownStage==2)
				{
					
					image11.setOpacity(1.0f);
					image11.image=Resources.Load("game/CoutDown_1") as Texture;
					image11.fadeTo(0.0f,1.0f);
					g_nBattleStartCountDownStage=3;
					
					SndEffect_Play(2);
				}
			}
			else if(g_fBattleStartCountDown>4.0f&&g_fBattleStartCountDown<5.0f)
			{
				if(g_nBattleStartCountDownStage==3)
				{
						g_nBattleStartCountDownStage=8;
					
					for(int i=0;i<g_nTotalCar;i++)
					{
						carAI = (CarAI)gobjs_Car[i].GetComponent("CarAI");
						carAI.RunStart(1);
						g_nBattleStart=1;
					}
					
					// Traps are only allowed once the cars are moving; reStartGame turns this off
					// again.
					CreateTraps.g_b_Allow=true;
					
					image11.setEnabled(false);
					
					image12.setEnabled(true);
					image12.setOpacity(1.0f);
					image12.setScale(1.0f);
					
					image12.fadeTo(0.0f,1.0f);
					image12.scaleTo(3.0f,1.0f);
					
					SndEffect_Play(3);
					
					if(g_nSet_SW_Music==1)
					{
						bgmMusic.Play();
						bgmMusic.loop=true;
					}
				}
			}
			else if(g_fBattleStartCountDown>7.0f&&g_nBattleStartCountDownStage==8)
			{
				
				g_nBattleStartCountDownStage=9;
				
				image12.setEnabled(false);
			}
		}
		
		
		MapPos_update();
		
		Meter_update();
		
		// After a press the counter counts 2..6 over the following frames and is then cleared.
		if(g_nItemClickTime>0)
			g_nItemClickTime+=1;
		
		if(g_nTurnClickTime>0)
			g_nTurnClickTime+=1;
		
		if(g_nItemClickTime>0&&g_nTurnClickTime>0&&g_nTurnClickTime<5)
			g_nTurnClickTime=0;
		
		if(g_nItemClickTime>5)
			g_nItemClickTime=0;
		
		g_nGlobalRunCount+=1;
		carAI = (CarAI)gobjs_Car[0].GetComponent("CarAI");
		
		// While the camera FOV is widened past 60.1 (during a boost), image13 shows on frames
		// whose count is a multiple of 6 and image14 on frames whose remainder by 6 is 3.
		if(camfollow.CamFOV>60.1f&&g_nBattleStart==1)
		{
			if(g_nGlobalRunCount%6==0)
			{
				image13.setEnabled(true);
				image14.setEnabled(false);
			}
			else if(g_nGlobalRunCount%6==3)
			{
				image13.setEnabled(false);
				image14.setEnabled(true);
			}
			else
			{
				image13.setEnabled(false);
				image14.setEnabled(false);
			}
		}
		else
		{
			image13.setEnabled(false);
			image14.setEnabled(false);
		}
		
		// Race time is accumulated here for every car still running in stage 1; mode 1's final
		// ranking compares these totals.
		for(int i=0;i<g_nTotalCar;i++)
		{
			carAI = (CarAI)gobjs_Car[i].GetComponent("CarAI");
			if(carAI.g_bRun==true&&carAI.g_nRunStage==1)
			{
				carAI.g_faccRaceTime+=Time.deltaTime;
			}
		}
		
		
		// Only touch control type 0 drives steering from here.
		if(g_nPlayerControlType==0)
		{
			if(g_nPlayerMoveDir==-1)
			{
				carAI = (CarAI)gobjs_Car[0].GetComponent("CarAI");
				carAI.Car_Touch_Ctrl(0);
			}
			
			if(g_nPlayerMoveDir==1)
			{
				carAI = (CarAI)gobjs_Car[0].GetComponent("CarAI");
				carAI.Car_Touch_Ctrl(1);
			}
			
			if(g_nPlayerMoveDir==0)
			{
				carAI = (CarAI)gobjs_Car[0].GetComponent("CarAI");
				carAI.Car_Touch_Ctrl(-1);
			}
		}
		
		
		
		label14.label.text=((CarAI)gobjs_Car[0].GetComponent("CarAI")).g_fRT_SteerAngle.ToString();
		
		
		g_nRunCount+=1;
		
		
		// The rest of Update runs every tenth frame, about three times a second at 30 fps, so
		// result handling is also only checked on those frames.
		if(g_nRunCount<10)
			return;
		
		g_nRunCount=0;
		carAI = (CarAI)gobjs_Car[0].GetComponent("CarAI");
		
		if(carAI.g_bReqUIUpdate==true)
		{
			carAI.g_bReqUIUpdate=false;
			
			g_nRec_Item_Gun=carAI.g_nItem_Gun;
			g_nRec_Item_Speed=carAI.g_nItem_Speed;
			g_nRec_Item_Missile=carAI.g_nItem_Missile;
			g_nRec_Item_Mine=carAI.g_nItem_Mine;
			
			button10.label.text=g_nRec_Item_Speed.ToString();
			button11.label.text=g_nRec_Item_Gun.ToString();
			button12.label.text=g_nRec_Item_Missile.ToString();
			button13.label.text=g_nRec_Item_Mine.ToString();
		}
		
		
		label1.label.text=carAI.g_nCircle.ToString()+"  /  "+carAI.g_nRace_TotalCircle.ToString();
		label4.label.text=Mathf.Round(carAI.rigidbody.velocity.magnitude*14.0f).ToString()+" km/h";
		
		// Example: 83.456 s gives minutes 1, seconds 23 and hundredths 45, shown as "1:23:45".
		int minutes = Mathf.FloorToInt(carAI.g_fCircleTime/60.0f); 
        int seconds = Mathf.FloorToInt(carAI.g_fCircleTime -minutes*60);
        int hundredths = Mathf.FloorToInt((carAI.g_fCircleTime - minutes*60 - seconds)*100); 
		
		string timeText = string.Format("{0:0}:{1:00}:{2:00}",  minutes,seconds, hundredths);

		label3.label.text=timeText;
		
		if(g_nGameMode==2)
		{
			progressBar1.value=carAI.g_nLife;
			print("Life "+carAI.g_nLife);
			label2.label.text=carAI.g_nScore.ToString();
			
			// Distance is scaled by 4 for display and clamped to 0. Passing the target stops the
			// player and marks the run as successful.
			float fPlayerDist=(carAI.g_Race_fAccDistance+carAI.g_Race_fRunLength)*4.0f;
			
			if(fPlayerDist<0)
				fPlayerDist=0;
			
			if(fPlayerDist>g_nTg_Dist)
			{
				
				fPlayerDist=g_nTg_Dist;
				carAI.g_bRun=false;
				
				bShowResult=true;
				
			}
			else
			{
				bShowResult=false;
			}
			
			label2.label.text=((int)fPlayerDist).ToString()+" / "+g_nTg_Dist.ToString();
		}
		
		if(g_nGameMode==3)
		{
			// The lead is the player's distance minus the opponent's; once it exceeds the target,
			// both cars stop and the run counts as won.
			float fPlayerDist=(carAI.g_Race_fAccDistance+carAI.g_Race_fRunLength)*4.0f;
		
			carAI = (CarAI)gobjs_Car[1].GetComponent("CarAI");
			
			float fOtherDist=(carAI.g_Race_fAccDistance+carAI.g_Race_fRunLength)*4.0f;
		
			float fGap=fPlayerDist-fOtherDist;
			
			label2.label.text=((int)fGap).ToString()+" / "+g_nTg_Dist.ToString()+"M";
			
			
			if(fGap>g_nTg_Dist)
			{	
				carAI.g_bRun=false;
				
				carAI = (CarAI)gobjs_Car[0].GetComponent("CarAI");
				carAI.g_bRun=false;
				
				bShowResult=true;
				
			}
			else
			{
				bShowResult=false;
			}
			
		}
		
		// Live rank starts at last place and improves by one for each CPU car with less distance;
		// for example, 5 cars with 3 behind the player gives rank 2.
		int nPlayerRank=g_nTotalCar;
		carAI = (CarAI)gobjs_Car[0].GetComponent("CarAI");
		
		if(carAI.g_bRun==true&&container2.enabled==false)
		{
			float fPlayerDist=(carAI.g_Race_fAccDistance+carAI.g_Race_fRunLength);
			
			if(g_nGameMode==1)
			{
				nPlayerRank=g_nTotalCar;
				
				for(int i=1;i<g_nTotalCar;i++)
				{
					carAI = (CarAI)gobjs_Car[i].GetComponent("CarAI");
					float fOtherDist=(carAI.g_Race_fAccDistance+carAI.g_Race_fRunLength);
					if(fPlayerDist>fOtherDist)
						nPlayerRank--;
				}
				
				label2.label.text=nPlayerRank.ToString();
				
				
				
				Monitor_CPU_Car_Speed(nPlayerRank);
				
				
				
				g_nPlayer_Rank=nPlayerRank;
			}
			
			
			g_strPlayer_Time=timeText;
		}
		
		carAI = (CarAI)gobjs_Car[0].GetComponent("CarAI");
		// The mode 3 result panel runs once, because enabling container2 fails the guard on later
		// frames. It is reached when the player's car stops, whether or not the lead target was
		// met.
		if(carAI.g_bRun==false&&container2.enabled==false&&g_nGameMode==3)
		{
			container1.setEnabled(false);
			container3.setEnabled(false);
			container2.setEnabled(true);
			
			
			image28.setEnabled(false);
			
			if(g_n_No_Restart==1)
			{
				image54.setEnabled(true);
				image35.setEnabled(false);
			}
			// 8 stands in as the best score when none is saved.
			int nBestScore=8; 
			string strTag;
			strTag="SS3_"+gDat_Battle.g_s_nSceneID;
			
			
			if(ES2.Exists("BattleCar.DAT?tag="+strTag))
			{
				nBestScore=ES2.Load<int>("BattleCar.DAT?tag="+strTag);
			}
			
			// Score is track length × 24 minus time × 50; a length of 200 and 50 s gives
			// 4800−2500=2300. A higher score replaces the saved best for this scene.
			carAI.g_nScore=(int)(gDat_Battle.g_fLen_Track*2.0f*3.0f*4.0f-carAI.g_fCircleTime*50.0f);
			
			if(nBestScore<carAI.g_nScore)
			{
				ES2.Save(carAI.g_nScore,"BattleCar.DAT?tag="+strTag);
				nBestScore=carAI.g_nScore;
			}
			
			label5.label.text=nBestScore.ToString();
			
			label6.label.text=carAI.g_nScore.ToString();
			label7.label.text=g_strPlayer_Time;
			
			if(bShowResult==true)
			{
				label8.label.text=g_nTg_Award.ToString();
		
				image27.image=Resources.Load("game/over_ui_good") as Texture;
				
				int nCoin=0;
			
				// Coins live in BattleCar.DAT tag 1 and the award total in BattleCar_RT.DAT tag
				// 10; both are increased by the award.
				if(ES2.Exists("BattleCar.DAT?tag=1"))
				{
					nCoin=ES2.Load<int>("BattleCar.DAT?tag=1");
				}
		
				nCoin+=g_nTg_Award;
				ES2.Save(nCoin,"BattleCar.DAT?tag=1");
				
				g_nRec_Acc_Score_New+=g_nTg_Award;
				ES2.Save(g_nRec_Acc_Score_New,"BattleCar_RT.DAT?tag=10");
				
				image34.setEnabled(false);
				
				// The next-track button only appears when a later scene exists.
				if(gDat_Battle.g_s_nSceneID<XML_DB.g_lis_Scene.Count-1)
				{
					image34.setEnabled(true);
				}
			}
			else
			{
				label8.label.text="0";
				image27.image=Resources.Load("game/over_ui_failure") as Texture;
				image34.setEnabled(false);
			}
			
			ES2.Save(g_nRec_Item_Gun,"BattleCar_RT.DAT?tag=2");
			ES2.Save(g_nRec_Item_Speed,"BattleCar_RT.DAT?tag=3");
			ES2.Save(g_nRec_Item_Missile,"BattleCar_RT.DAT?tag=4");
			ES2.Save(g_nRec_Item_Mine,"BattleCar_RT.DAT?tag=5");
		}
		
		// The mode 2 result counts as a success while life remains. The score is target minus time
		// × 20; a 3000 target and 90 s give 1200.
		if(carAI.g_bRun==false&&container2.enabled==false&&g_nGameMode==2)
		{
			container1.setEnabled(false);
			
			container2.setEnabled(true);
			
			image28.setEnabled(false);
			if(g_n_No_Restart==1)
			{
				image54.setEnabled(true);
				image35.setEnabled(false);
			}
			
			int nBestScore=8;
			string strTag;
			strTag="SS2_"+gDat_Battle.g_s_nSceneID;
			
			if(ES2.Exists("BattleCar.DAT?tag="+strTag))
			{
				nBestScore=ES2.Load<int>("BattleCar.DAT?tag="+strTag);
			}
						
			carAI.g_nScore=(int)(g_nTg_Dist-carAI.g_fCircleTime*20.0f);
			
			if(nBestScore<carAI.g_nScore)
			{
				ES2.Save(carAI.g_nScore,"BattleCar.DAT?tag="+strTag);
				nBestScore=carAI.g_nScore;
			}
			
			label5.label.text=nBestScore.ToString();
			
			label6.label.text=carAI.g_nScore.ToString();
			label7.label.text=g_strPlayer_Time;
			
			if(carAI.g_nLife>0)
			{
				label8.label.text=g_nTg_Award.ToString();
				
				int nCoin=0;
			
				if(ES2.Exists("BattleCar.DAT?tag=1"))
				{
					nCoin=ES2.Load<int>("BattleCar.DAT?tag=1");
				}
		
				nCoin+=g_nTg_Award;
				ES2.Save(nCoin,"BattleCar.DAT?tag=1");
				
				g_nRec_Acc_Score_New+=g_nTg_Award;
				ES2.Save(g_nRec_Acc_Score_New,"BattleCar_RT.DAT?tag=10");
				
				// "Perfect" is shown when this score equals the best, meaning it set or matched
				// the record.
				if(nBestScore==carAI.g_nScore)
				{
					image27.image=Resources.Load("game/over_ui_perfect") as Texture;
				}
				else
				{
					image27.image=Resources.Load("game/over_ui_good") as Texture;
				}
				
				image34.setEnabled(gDat_Battle.g_s_nSceneID < XML_DB.g_lis_Scene.Count - 1);
			}
			else
			{
				
				image27.image=Resources.Load("game/over_ui_failure") as Texture;
				image34.setEnabled(false);
			}
		
			ES2.Save(g_nRec_Item_Gun,"BattleCar_RT.DAT?tag=2");
			ES2.Save(g_nRec_Item_Speed,"BattleCar_RT.DAT?tag=3");
			ES2.Save(g_nRec_Item_Missile,"BattleCar_RT.DAT?tag=4");
			ES2.Save(g_nRec_Item_Mine,"BattleCar_RT.DAT?tag=5");
			
		}
		
		if(carAI.g_bRun==false&&container2.enabled==false&&g_nGameMode==1)
		{
			container1.setEnabled(false);
			container2.setEnabled(true);
			
			if(g_n_No_Restart==1)
			{
				image54.setEnabled(true);
				image35.setEnabled(false);
			}
			
			// Final rank counts the CPU cars whose accumulated time is larger than the player's.
			// Example: 4 cars, player at 60 s, others at 55, 65 and 70 s gives 4−2=2.
			float fPlayerTime=carAI.g_faccRaceTime;
			nPlayerRank=g_nTotalCar;
			
			for(int i=1;i<g_nTotalCar;i++)
			{
				carAI = (CarAI)gobjs_Car[i].GetComponent("CarAI");
				float fOtherTime=carAI.g_faccRaceTime;
				if(fOtherTime>fPlayerTime)
					nPlayerRank--;
			}
			
			
			g_nPlayer_Rank=nPlayerRank;
			// 8 is worse than any reachable rank, so the first finish is always saved as the best;
			// after that, a lower rank replaces it.
			int nBestScore=8;
			string strTag;
			strTag="SR"+gDat_Battle.g_s_nSceneID;
			
			if(ES2.Exists("BattleCar.DAT?tag="+strTag))
			{
				nBestScore=ES2.Load<int>("BattleCar.DAT?tag="+strTag);
			}
						
			if(g_nPlayer_Rank<nBestScore)
			{
				ES2.Save(g_nPlayer_Rank,"BattleCar.DAT?tag="+strTag);
				nBestScore=g_nPlayer_Rank;
			}
			
			label5.label.text=nBestScore.ToString();
			
			label6.label.text=g_nPlayer_Rank.ToString();
			label7.label.text=g_strPlayer_Time;
			
			// Only ranks 1–3 pay out, taking entry rank−1 of the "_"-separated PrizeType0 string;
			// item stock is saved only on this path.
			if(g_nPlayer_Rank<4)
			{
		
				string[] PrizeValues = XML_DB.g_lis_Scene[gDat_Battle.g_s_nSceneID].PrizeType0.Split( '_');
				label8.label.text=PrizeValues[g_nPlayer_Rank-1];
				
				int nCoin=0;
			
				if(ES2.Exists("BattleCar.DAT?tag=1"))
				{
					nCoin=ES2.Load<int>("BattleCar.DAT?tag=1");
				}
		
				nCoin+=int.Parse(PrizeValues[g_nPlayer_Rank-1]);
				ES2.Save(nCoin,"BattleCar.DAT?tag=1");
				
								
				g_nRec_Acc_Score_New+=int.Parse(PrizeValues[g_nPlayer_Rank-1]);
				ES2.Save(g_nRec_Acc_Score_New,"BattleCar_RT.DAT?tag=10");
				
					
				
				image34.setEnabled(false);
				image59.setEnabled(false);
				if(gDat_Battle.g_s_nSceneID<XML_DB.g_lis_Scene.Count-1)
				{
					image34.setEnabled(true);
					 
					int nNextSceneID=gDat_Battle.g_s_nSceneID+1;
					string strLockTag;
					strLockTag="SL"+nNextSceneID.ToString();
					
					
					// The first time a top-three finish meets a locked next scene, it is unlocked
					// and image59 is shown; later finishes find it already 0 and skip this.
					int nLockFlag=1;
					if(ES2.Exists("BattleCar.DAT?tag="+strLockTag))
					{
						nLockFlag=ES2.Load<int>("BattleCar.DAT?tag="+strLockTag);
					}
				
					if(nLockFlag==1)
					{
						image59.setEnabled(true);
						nLockFlag=0;
						ES2.Save(nLockFlag,"BattleCar.DAT?tag="+strLockTag);
						
					}
					
				}
				
				
				ES2.Save(g_nRec_Item_Gun,"BattleCar_RT.DAT?tag=2");
				ES2.Save(g_nRec_Item_Speed,"BattleCar_RT.DAT?tag=3");
				ES2.Save(g_nRec_Item_Missile,"BattleCar_RT.DAT?tag=4");
				ES2.Save(g_nRec_Item_Mine,"BattleCar_RT.DAT?tag=5");
			}
			
			image27.setEnabled(true);
			image28.setEnabled(true);
			
			
			
			// Ranks 1–3 pick the banner and rank image; the check below replaces both for any
			// worse rank.
			switch(g_nPlayer_Rank)
			{
				case 1:image27.image=Resources.Load("game/over_ui_perfect") as Texture;
				image28.image=Resources.Load("track/rank_1") as Texture;
				break;
				
				case 2:image27.image=Resources.Load("game/over_ui_ordinary") as Texture;
				image28.image=Resources.Load("track/rank_2") as Texture;
				break;
				
				case 3:image27.image=Resources.Load("game/over_ui_good") as Texture;
				image28.image=Resources.Load("track/rank_3") as Texture;
				break;
			}
		
			if(g_nPlayer_Rank>3)
			{
				image27.image=Resources.Load("game/over_ui_failure") as Texture;
				image28.setEnabled(false);
			}
			
		}
		
	}
	
	
	/// <summary>
	/// Scans markers SB_000 to SB_299 (names padded to three digits) and writes one WAYPOINT line
	/// per marker found. Each line holds the marker position raised 0.2 units, plus the hit points
	/// of 10-unit raycasts to the marker's right (x1..z1) and left (x2..z2). Missing markers are
	/// skipped, but found ones keep k as their ID.
	/// </summary>
	public void button7_ClickUp (iGUI.iGUIButton caller)
	{
		System.IO.StreamWriter  sw = null; 
		sw = System.IO.File.CreateText(@"e:\scene000.TXT"); 
		
		string strLine="aaaa";
		GameObject goMarker;
			
		Vector3 posObj_R=new Vector3();
		Vector3 posObj_L=new Vector3();
		
		Ray ray=new Ray();	
			
		RaycastHit hit;
			for(int k=0;k<300;k++)
			{
				if(k<10)
					goMarker = GameObject.Find("SB_00"+k.ToString());	
				else if(k>=10&&k<100)
					goMarker = GameObject.Find("SB_0"+k.ToString());
				else
					goMarker = GameObject.Find("SB_"+k.ToString());
				
			if(goMarker)
			{
			
				Vector3 v3Pos=goMarker.transform.position;
				
				v3Pos.y=v3Pos.y+0.2f;
				
				ray.origin=v3Pos;
			
				ray.direction=goMarker.transform.right;
		 	
				if (Physics.Raycast (ray, out hit,10.0f)) 
				{
					posObj_R=hit.point;
				}
				
				ray.direction=-goMarker.transform.right;
		 	
				if (Physics.Raycast (ray, out hit,10.0f)) 
				{
					posObj_L=hit.point;
				}
			
				strLine="<WAYPOINT ID=\""+k.ToString()+"\" "+"x0=\"" + v3Pos.x.ToString() + "\" y0=\"" + v3Pos.y.ToString() + "\" z0=\"" + v3Pos.z.ToString() + "\" x1=\"" + posObj_R.x.ToString() + "\" y1=\"" + posObj_R.y.ToString() + "\" z1=\"" + posObj_R.z.ToString() + "\" x2=\"" + posObj_L.x.ToString() + "\" y2=\"" + posObj_L.y.ToString() + "\" z2=\"" + posObj_L.z.ToString()+ "\" >"+k.ToString()+"</WAYPOINT>";
				
				sw.WriteLine(strLine);

			}
		}		
		
		
		sw.Close(); 
		
	}
}
