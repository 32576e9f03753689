/*
 * Runs the in-race HUD and controls for a car racing scene. Start loads settings, the chosen car
 * and item counts from ES2 keys. The first Update spawns the player car (slot 0) and the CPU cars
 * from the scene and car tables. After that, each frame runs the start countdown, sends touch or
 * keyboard input to the player's CarAI, moves the minimap markers and refreshes the HUD labels.
 * When the player car stops running, a branch for the game mode scores the result, saves the best
 * score, coins and items, and shows the result container. Pausing sets g_nPopUpMenuStage and
 * Time.timeScale; most input handlers return early while paused.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using System.Collections.Generic;
using iGUI;

/// <summary>
/// Each instance stores itself in the static instance field in Awake, so getInstance returns the
/// most recently awakened one.
/// </summary>
public class iGUICode_Scence3 : MonoBehaviour {

	/// <summary>
	/// Set to 888 by every handler that loads level 1; it starts at 123.
	/// </summary>
	public static int g_nTestValue = 123;
	/// <summary>
	/// Number of cars spawned. Every loop over gobjs_Car uses it as its bound, and that array has 7
	/// slots, so it must stay at 7 or below. Create_Cars overwrites it by mode and scene, for
	/// example mode 1 on scene 2 gives 5. In mode 1 a scene ID above 7 keeps the previous value.
	/// </summary>
	private int g_nTotalCar = 7;
	/// <summary>
	/// Switches where 1 means on. They are loaded from tags 102 to 104 in Start, and the sound and
	/// vibration values are copied into every spawned CarAI.
	/// </summary>
	private int g_nSet_SW_Snd = 1;
	private int g_nSet_SW_Music = 1;
	private int g_nSet_SW_Vibra = 1;
	/// <summary>
	/// Item counts carried between races. Start loads them from tags 2 to 5. They are copied into
	/// the player car when it spawns, read back after each use and written back when a result
	/// screen is shown.
	/// </summary>
	private int g_nRec_Item_Speed = 2;
	private int g_nRec_Item_Gun = 20;
	private int g_nRec_Item_Missile = 5;
	private int g_nRec_Item_Mine = 5;
	
	/// <summary>
	/// These widgets are assigned in the scene. container1 is shown during the race, container2 on
	/// the result screen and container3 while the game is paused.
	/// </summary>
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
	/// Started looping when the countdown reaches its go step, only if the music switch is 1.
	/// image40_Click stops it before a restart so that the countdown can start it again.
	/// </summary>
	public AudioSource bgmMusic;

	/// <summary>
	/// Makes the first Update spawn the cars and lay out the map and controls. That happens after
	/// Start has loaded the settings and allocated gobjs_Car.
	/// </summary>
	private bool g_bInitPlay = true;
	/// <summary>
	/// Screen centre of the minimap image and its pixels per world unit. Update_Image_PosMap sets
	/// them and MapPos_update uses them to place the car markers.
	/// </summary>
	private float g_fMap_Mid_X;
	private float g_fMap_Mid_Y;
	private float g_fMap_Mid_X_Ratio;
	private float g_fMap_Mid_Y_Ratio;
	
	/// <summary>
	/// Spawned cars, with index 0 always the player's car. Start allocates 7 slots; reStartGame
	/// destroys the cars and Create_Cars fills the slots again.
	/// </summary>
	private GameObject[] 	gobjs_Car;
    /// <summary>
    /// -1 steers left, 1 steers right and 0 means no steering. Update sends it to the player car
    /// each frame, but only for control type 0.
    /// </summary>
    private int      g_nPlayerMoveDir;
	/// <summary>
	/// Opacity of the control hint images, which Update lowers by 0.04 each frame. Starting from
	/// 1.5 it reaches zero after 38 frames, about 1.3 s at the 30 fps target, and steering is held
	/// at 0 during that time.
	/// </summary>
	private float    g_fEduOpt= 1.5f;
	public	static  bool g_bReqGotoTrackSel;
    /// <summary>
    /// Loaded from the NoRestart tag. When it is 1, every result screen shows image54 in place of
    /// image35, the restart button.
    /// </summary>
    private int    g_n_No_Restart;
    
    private int    g_nGameMode =1; // 1-race 2-endless 3-drag
	/// <summary>
	/// World size that the minimap image covers. The scene table replaces this default in
	/// Update_Image_PosMap.
	/// </summary>
	private float  g_fMapWidth = 100;

    /// <summary>
    /// When true, Create_Cars spawns two cars for a single lap and does not give the player car
    /// player control.
    /// </summary>
    private bool g_b_AutoRun;

    /// <summary>
    /// Loaded from tag 101, the same tag image37_Click saves the control type to, so the chosen
    /// control type carries over to the next race.
    /// </summary>
    private int  g_nSet_Ctrl;
    /// <summary>
    /// Running total of awards. It is loaded from tag 10, increased by each award, saved back to
    /// tag 10 and passed to level 1 through PlayerPrefs.
    /// </summary>
    private int  g_nRec_Acc_Score_New;
    private int    g_nPlayer_Rank;
    
    private static iGUICode_Scence3 instance;
    public static string g_strLabel4content;
    
    //------------------------   

    private int g_nPlayerControlType;
    //--------------------------
    private int g_nItemClickTime;
    /// <summary>
    /// Frame counters. An item press sets g_nItemClickTime to 1, Update increments it each frame
    /// and clears it once it passes 5.
    /// </summary>
    private int g_nTurnClickTime;
    private int g_nGlobalRunCount;
    private int   g_nBattleStart;
    /// <summary>
    /// 0 is running and 1 is paused. On Android, 11 and 10 hold the state while Escape or Menu
    /// stays pressed, so one press toggles only once. For example, a press at 0 pauses and sets 11,
    /// and release turns 11 into 1.
    /// </summary>
    private int   g_nPopUpMenuStage;
    /// <summary>
    /// Last formatted lap time recorded while the player was running; the result screen shows it.
    /// </summary>
    private string g_strPlayer_Time;
    private int   g_nSpeedUpStage;
    /// <summary>
    /// Counts frames so the label refresh part of Update runs only on every tenth frame.
    /// </summary>
    private int   g_nRunCount;
    /// <summary>
    /// Countdown seconds and step. The step goes 0, 1, 2, 3, then 8 once the cars start, then 9
    /// when the go image is hidden. Each step fires only once.
    /// </summary>
    private float g_fBattleStartCountDown;
    private int   g_nBattleStartCountDownStage ;
    
    /// <summary>
    /// Car model index for the player's car, loaded from run-time tag 1.
    /// </summary>
    private int g_nCarSel;
    /// <summary>
    /// Loaded from run-time tag 201, where image34_Click saves the next scene ID.
    /// </summary>
    private int g_nTrackSel;
    // real time for parameter setting
    private int g_nTg_Dist;
    private int g_nTg_Award;

	/////////////////////////////////   sound effect  ////////////////////////////////////
	AudioSource[] sSndEffect;
    //----------------------
    
    private void SndEffect_Init_T2()
    {
    	// Holds up to 12 clips, so the XML must list no more than 12 BATTLE entries.
    	// SndEffect_Play uses slots 0 to 3 for the countdown, 4 for menu clicks and 5 for the
    	// brake.
    	sSndEffect = new AudioSource[12];
    	TextAsset source = (TextAsset)Resources.Load("xml/UI_Snd", typeof (TextAsset));
		int nAddCount = 0;

    	string content = source.ToString();
		XMLInStream sr = new XMLInStream(content);
		// The delegate runs once for each BATTLE element. The captured nAddCount stores the clips
		// in file order, so the order of the XML sets which index plays which sound.
		sr.List("BATTLE", delegate(XMLInStream entryStream)
		{
			string NAME_entry;
			entryStream.Attribute("NAME", out NAME_entry);
			// Each clip gets its own new AudioSource on this object, so several effects can play
			// at once.
			sSndEffect[nAddCount] = gameObject.AddComponent("AudioSource") as AudioSource;
			AudioClip effect = (AudioClip)Resources.Load("snd/" + NAME_entry, typeof(AudioClip));
			sSndEffect[nAddCount].clip = effect;
			sSndEffect[nAddCount].volume = 1.0f;			
			nAddCount++;
			
			
			return ;				
		});
    }
    
	/// <summary>
	/// Loads the minimap texture and world size for the current scene, then derives the map centre
	/// and scale. For example, a 200x200 image at (600,20) with a world size of 400 gives a centre
	/// of (700,120) and 0.5 px per unit. It must run after Create_Cars because it reads the final
	/// g_nTotalCar.
	/// </summary>
	private void Update_Image_PosMap()
	{
		int nIdx = gDat_Battle.g_s_nSceneID;
		image4.image = Resources.Load("map/"+XML_DB.g_lis_Scene[nIdx].PosMapName) as Texture;
		g_fMapWidth = XML_DB.g_lis_Scene[nIdx].PosMapSize;
		
        Rect _rect = image4.getAbsoluteRect();
        g_fMap_Mid_X = _rect.x + _rect.width/2;
        g_fMap_Mid_Y = _rect.y + _rect.height/2;
       
        // Both axes divide by the same world size, so the map is treated as a square area of the
        // world.
        g_fMap_Mid_X_Ratio = _rect.width/g_fMapWidth;
        g_fMap_Mid_Y_Ratio = _rect.height/g_fMapWidth;
        // Hides the markers of unused car slots. With 5 cars, i runs 5 and 6, hiding image20 and
        // image21. Slots 0 and 1 have no case here.
        for(int i=g_nTotalCar;i<7;i++)
        {
        	switch(i)
        	{	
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
	/// Plays nothing while the sound switch is off; _ID must be a slot that SndEffect_Init_T2
	/// filled.
	/// </summary>
	private void SndEffect_Play(int _ID)
	{
	   if(g_nSet_SW_Snd ==1)	
           sSndEffect[_ID].Play();		
	}
    /// <summary>
    /// Lays out the controls for the current control type and passes that type to the player's
    /// CarAI. It also resets g_fEduOpt, so the hint images for that type fade out again.
    /// </summary>
    private void Touch_Disp_Update() 
    {
    	CarAI	carAI;
		carAI = gobjs_Car[0].GetComponent<CarAI>();
		Rect _Rect = button8.getAbsoluteRect();
		Rect _Rect1 = button9.getAbsoluteRect();
		Vector2 _pos;
		Vector2 _pos1;
		// Positions start from the buttons' current rects, so the offsets below are relative.
		// Button9's shifts in the two branches cancel each other out, while button8 is placed
		// absolutely in type 0.
		_pos.x = _Rect.x;
		_pos.y = _Rect.y;
		_pos1.x = _Rect1.x;
		_pos1.y = _Rect1.y;
		
    	if( g_nPlayerControlType == 1)
    	{
    		image37.image = Resources.Load("game/zhongli") as Texture;
    		carAI.g_PlayerControlType = 1;
    		// Integer division, for example 1280x720 gives offsets of 20 px sideways and 180 px
    		// up.
    		_pos.x -= (Screen.width/64);
			_pos.y -= Screen.height/4;
			button8.setPosition(_pos);
			button8.setOpacity(0.1f);
			button8.setScale(1.5f);
			
			_pos1.x += (Screen.width/64);
			_pos1.y -= Screen.height/4;
			button9.setPosition(_pos1);		
			button9.setOpacity(0.1f);
			button9.setScale(1.5f);
			
			image6.setEnabled(false);
			image7.setEnabled(false);
			image8.setEnabled(false);
			image9.setEnabled(false);
		    g_fEduOpt = 1.5f;
			image2.setEnabled(true);
		}	
		else
		{
			image37.image = Resources.Load("game/chuping") as Texture;
			carAI.g_PlayerControlType = 0;
    		
    		// For 1280x720, button8 becomes 182x160 at (36,560), in the bottom-left corner.
    		button8.setWidth(Screen.width/7);
    		button8.setHeight(Screen.width/8);	
    		_pos.x = Screen.width/35;
			_pos.y = Screen.height-Screen.width/8;
			button8.setPosition(_pos);			
			button8.setOpacity(1.0f);
			button8.setScale(1.0f);
			
			_pos1.x -= (Screen.width/64);
			_pos1.y += Screen.height/4;
			button9.setPosition(_pos1);	
			button9.setOpacity(1.0f);
			button9.setScale(1.0f);
			
			image6.setEnabled(true);
			image7.setEnabled(true);
			g_fEduOpt = 1.5f;
			image8.setEnabled(true);
			image9.setEnabled(true);	
			image2.setEnabled(false);
		}
    }

	void Awake ()
	{
		instance = this;
		// -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen from dimming during a
		// race.
		Screen.sleepTimeout = -1; 
	}

	public static iGUICode_Scence3 getInstance() 
	{
		return instance;
	}
	
	/// <summary>
	/// Cycles the camera view 0, 1, 2, 0, saves it to tag 100 and swaps the icon. It is ignored
	/// while paused.
	/// </summary>
	public void image3_Click (iGUIImage caller)
	{ 
		if(g_nPopUpMenuStage ==1)
			return;
			
		gDat_Battle.g_nSet_View ++;
		
		if(gDat_Battle.g_nSet_View > 2 )
			gDat_Battle.g_nSet_View = 0;
		
		ES2.Save(gDat_Battle.g_nSet_View,"BattleCar.DAT?tag=100");
		if(gDat_Battle.g_nSet_View == 0)
			image3.image = Resources.Load("game/eye_3") as Texture;
		else if(gDat_Battle.g_nSet_View == 1)
			image3.image = Resources.Load("game/eye_1_T0") as Texture;
		else if(gDat_Battle.g_nSet_View == 2)
			image3.image = Resources.Load("game/eye_1_T1") as Texture;
	}
	

	/// <summary>
	/// Hands the mode, item counts and accumulated score to level 1 through
	/// PreviewLabs.PlayerPrefs, sets g_bReqGotoTrackSel, then loads level 1.
	/// </summary>
	public void image33_Click (iGUIImage caller) 
	{ 
		g_nTestValue = 888;
		PreviewLabs.PlayerPrefs.SetInt("WordGUIStatus", 1); 
		PreviewLabs.PlayerPrefs.SetInt("GameMode", g_nGameMode); 
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Gun", g_nRec_Item_Gun); 
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Speed", g_nRec_Item_Speed); 
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Missile", g_nRec_Item_Missile);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Mine", g_nRec_Item_Mine);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Acc_Score_New", g_nRec_Acc_Score_New);
		
		print("g_nRec_Acc_Score_New   "+g_nRec_Acc_Score_New);


		g_bReqGotoTrackSel = true;
        Application.LoadLevel(1);	 
	}

	/// <summary>
	/// Does the same hand-off to level 1 as image33_Click.
	/// </summary>
	public void image53_Click (iGUIImage caller) 
	{ 
		g_nTestValue = 888;
		PreviewLabs.PlayerPrefs.SetInt("WordGUIStatus", 1); 
		PreviewLabs.PlayerPrefs.SetInt("GameMode", g_nGameMode); 
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Gun", g_nRec_Item_Gun); 
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Speed", g_nRec_Item_Speed); 
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Missile", g_nRec_Item_Missile);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Mine", g_nRec_Item_Mine);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Acc_Score_New", g_nRec_Acc_Score_New);
		
		print("g_nRec_Acc_Score_New   "+g_nRec_Acc_Score_New);


		g_bReqGotoTrackSel = true;
        Application.LoadLevel(1);	 
	}


	/// <summary>
	/// Opens the pause menu. timeScale 0 stops the countdown and physics because deltaTime becomes
	/// 0, but Update still runs.
	/// </summary>
	public void image5_Click (iGUIImage caller) 
	{ 
		if(g_nPopUpMenuStage ==1)
			return;
			
        SndEffect_Play(4);
        container3.setEnabled(true);
		Time.timeScale = 0;
		g_nPopUpMenuStage = 1;
	}

	/// <summary>
	/// Toggles between control types 0 and 1, lays out the controls again and saves the type to tag
	/// 101, which Start reads on the next race.
	/// </summary>
	public void image37_Click (iGUIImage caller) 
	{
		if(g_nPopUpMenuStage ==1)
			return;
			
        SndEffect_Play(4);	
		if(g_nPlayerControlType == 0)  // now is normal, we chanage to mount
		{
			g_nPlayerControlType = 1;
		}
		else
		{
			g_nPlayerControlType = 0;
		}
		
		Touch_Disp_Update() ;
        ES2.Save(g_nPlayerControlType,"BattleCar.DAT?tag=101");
	}

	/// <summary>
	/// Closes the pause menu and restores normal time.
	/// </summary>
	public void image38_Click (iGUIImage caller) 
	{ 
				g_nPopUpMenuStage = 0;

        SndEffect_Play(4);
        container3.setEnabled(false);
		Time.timeScale = 1;	
		g_nPopUpMenuStage = 0;
	}

	/// <summary>
	/// Restores timeScale before leaving, because Time.timeScale is global and would otherwise stay
	/// 0 in level 1.
	/// </summary>
	public void image39_Click (iGUIImage caller) 
	{ 
		
		g_nPopUpMenuStage = 0;

        SndEffect_Play(4);
        container3.setEnabled(false);
        Time.timeScale = 1;
       
        
		g_nTestValue = 888;
		PreviewLabs.PlayerPrefs.SetInt("WordGUIStatus", 1); 
		PreviewLabs.PlayerPrefs.SetInt("GameMode", g_nGameMode); 
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Gun", g_nRec_Item_Gun); 
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Speed", g_nRec_Item_Speed); 
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Missile", g_nRec_Item_Missile);
		PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Mine", g_nRec_Item_Mine);

		g_bReqGotoTrackSel = true;
        Application.LoadLevel(1);	
	}

	/// <summary>
	/// Restarts from the pause menu. The music is stopped because the replayed countdown starts it
	/// again.
	/// </summary>
	public void image40_Click (iGUIImage caller) 
	{ 
		g_nPopUpMenuStage = 0;

        SndEffect_Play(4);
      

		bgmMusic.Stop();
		container3.setEnabled(false);
		reStartGame();
		Time.timeScale = 1;
	
	}

	/// <summary>
	/// Goes to the next scene if it exists and is unlocked, otherwise returns to level 1. For
	/// example, from scene 2 it saves 3 to tag 201, reads lock key "SL3" (a missing key counts as
	/// locked) and, if that key is 0, loads level index 5, which is the scene ID plus 3.
	/// </summary>
	public void image34_Click (iGUIImage caller) 
	{ 
		int nSceneID = gDat_Battle.g_s_nSceneID + 3;
    	int nNewSceneID;
		nNewSceneID = gDat_Battle.g_s_nSceneID+1;

       	// The clamp keeps the ID saved for the next track inside the scene table.
       	if(nNewSceneID >= XML_DB.g_lis_Scene.Count )
			nNewSceneID = XML_DB.g_lis_Scene.Count-1;

		ES2.Save(nNewSceneID,"BattleCar_RT.DAT?tag=201");
		
		string strLabel = "SL"+nNewSceneID.ToString();
		int nLockState = 1;
     	if(ES2.Exists("BattleCar.DAT?tag="+strLabel)) 		
		    nLockState = ES2.Load<int>("BattleCar.DAT?tag="+strLabel);

        if(gDat_Battle.g_s_nSceneID + 1 < XML_DB.g_lis_Scene.Count && nLockState == 0)
        	Application.LoadLevel(nSceneID);
        else
        {
			g_nTestValue = 888;
			PreviewLabs.PlayerPrefs.SetInt("WordGUIStatus", 1); 
			PreviewLabs.PlayerPrefs.SetInt("GameMode", g_nGameMode); 
			PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Gun", g_nRec_Item_Gun); 
			PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Speed", g_nRec_Item_Speed); 
			PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Missile", g_nRec_Item_Missile);
			PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Mine", g_nRec_Item_Mine);
			PreviewLabs.PlayerPrefs.SetInt("g_nRec_Acc_Score_New", g_nRec_Acc_Score_New);
		
			g_bReqGotoTrackSel = true;
	        Application.LoadLevel(1);	
        }
	}
	
	
	/// <summary>
	/// Releasing a direction clears the steering and resets the arrow image. Pressing sets -1 or 1
	/// and enlarges the arrow to 1.2. All four handlers do nothing while paused.
	/// </summary>
	private void Act_Move_Left_KeyUp()
	{
		if(g_nPopUpMenuStage ==1)
			return;
		g_nPlayerMoveDir = 0;
		image7.setScale(1.0f);
	}
	
	private void Act_Move_Left_KeyDown()
	{
		if(g_nPopUpMenuStage ==1)
			return;
		g_nPlayerMoveDir = -1;
		image7.setScale(1.2f);	
	}
	
	public void button1_ClickUp (iGUIButton caller) 
	{ 
		Act_Move_Left_KeyUp();
	}
	
	public void button1_ClickDown (iGUIButton caller) 
	{ 
		Act_Move_Left_KeyDown();
	}
	
	private void Act_Move_Right_KeyUp()
	{
		if(g_nPopUpMenuStage ==1)
			return;			
		g_nPlayerMoveDir = 0;	
		image6.setScale(1.0f);
	}
	
	private void Act_Move_Right_KeyDown()
	{
		if(g_nPopUpMenuStage ==1)
			return;		
		g_nPlayerMoveDir = 1;
		image6.setScale(1.2f);	
	}
	
	public void  button2_ClickUp(iGUIButton caller) 
	{ 
		Act_Move_Right_KeyUp();
	}
	public void  button2_ClickDown(iGUIButton caller) 
	{ 
		Act_Move_Right_KeyDown();
	}

    /// <summary>
    /// Releasing any item button only clears the click counter.
    /// </summary>
    private void Act_SpeedUp_KeyUp()
    {
    	if(g_nPopUpMenuStage ==1)
			return;
		
		g_nItemClickTime = 0;
    }
    
    /// <summary>
    /// Sends code 5, the code this class uses for the speed item, only while the car has boosts
    /// left. It then copies the count the car reports to the record and the button label.
    /// </summary>
    private void Act_SpeedUp_KeyDown()
    {
    	if(g_nPopUpMenuStage ==1)
			return;
		g_nItemClickTime = 1;
		CarAI	carAI;
		carAI = gobjs_Car[0].GetComponent<CarAI>();
		if(carAI.g_nItem_Speed>0)
		{
				carAI.Car_Touch_Ctrl(5);
			g_nSpeedUpStage = 1;
		}	
		g_nRec_Item_Speed = carAI.g_nItem_Speed;	
		 button10.label.text =g_nRec_Item_Speed.ToString();
    }
    
	public void  button10_ClickUp(iGUIButton caller) 
	{ 
		Act_SpeedUp_KeyUp();
	}
	
	public void  button10_ClickDown(iGUIButton caller) 
	{  
		Act_SpeedUp_KeyDown();
	}

    private void Act_Gun_KeyUp()
    {
    	if(g_nPopUpMenuStage ==1)
			return;

		g_nItemClickTime = 0;
    }
    
    /// <summary>
    /// Uses the same pattern as the speed item with code 2; the label shows the car's gun count
    /// after the shot.
    /// </summary>
    private void Act_Gun_KeyDown()
    {
    	if(g_nPopUpMenuStage ==1)
			return;

		g_nItemClickTime = 1;
		CarAI	carAI;
		carAI = gobjs_Car[0].GetComponent<CarAI>();
		if(carAI.g_nItem_Gun>0)
		{
		    carAI.Car_Touch_Ctrl(2);
		}
		
		g_nRec_Item_Gun = carAI.g_nItem_Gun;	
		button11.label.text = g_nRec_Item_Gun.ToString();
    }
    
	public void  button11_ClickUp(iGUIButton caller) 
	{ 
		Act_Gun_KeyUp();
	}
	
	public void  button11_ClickDown(iGUIButton caller) 
	{ 
	     Act_Gun_KeyDown();
	}
	
	
	/// <summary>
	/// Toggled on each press, not held, and shared by button8, button9 and the S key. A press on
	/// any of them ends a brake started by another.
	/// </summary>
	private bool g_bBrake;

    /// <summary>
    /// Alternate presses start and end braking. The enlarged scale depends on the control type so
    /// that it matches Touch_Disp_Update's base scale of 1.0 or 1.5. Code 6 starts braking and code
    /// 7 ends it.
    /// </summary>
    private void Act_Brake_KeyDown()
    {    	
		if(g_nPopUpMenuStage ==1)
			return;
		
		if(g_bBrake == false)
			g_bBrake = true; 
		else
			g_bBrake = false;		

		CarAI	carAI;
		if(g_bBrake == true)
		{
			if( g_nPlayerControlType == 0)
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
		
		    carAI = gobjs_Car[0].GetComponent<CarAI>();
		    carAI.Car_Touch_Ctrl(6);		    				
		    
		}
		else
		{
			if(g_nPlayerControlType == 0)
			{
				button8.setScale(1.0f);
				button9.setScale(1.0f);
			}
			else
			{
				button8.setScale(1.5f);
				button9.setScale(1.5f);
			}
		    carAI = gobjs_Car[0].GetComponent<CarAI>();
		    carAI.Car_Touch_Ctrl(7);		    			
		}
    }
    
	/// <summary>
	/// Releasing the button has no effect because braking ends on the next press.
	/// </summary>
	public void  button8_ClickUp(iGUIButton caller) 
	{ 
	
	}
	
	public void  button8_ClickDown(iGUIButton caller) 
	{ 
		Act_Brake_KeyDown() ;
	}
	

    /// <summary>
    /// Does the same brake toggle as Act_Brake_KeyDown, reached from button9.
    /// </summary>
    private void Act_Brake_Left()
    {    	
		if(g_nPopUpMenuStage == 1) return;
		if(g_bBrake == false)
			g_bBrake = true; 
		else
			g_bBrake = false;		

		CarAI	carAI;
		if(g_bBrake == true)
		{	
			if(g_nPlayerControlType == 0)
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
		
		    carAI = gobjs_Car[0].GetComponent<CarAI>();
		    carAI.Car_Touch_Ctrl(6);		    				
		    
		}
		else
		{
			if(g_nPlayerControlType == 0)
			{
				button8.setScale(1.0f);
				button9.setScale(1.0f);
			}
			else
			{
				button8.setScale(1.5f);
				button9.setScale(1.5f);
			}
		    carAI = gobjs_Car[0].GetComponent<CarAI>();
		    carAI.Car_Touch_Ctrl(7);		    			
		}
    }
    
	public void  button9_ClickUp(iGUIButton caller) 
	{ 
	
	}
	
	public void  button9_ClickDown(iGUIButton caller) 
	{ 
		Act_Brake_Left() ;
	}



    private void Act_Missile_KeyUp()
    {
    	if(g_nPopUpMenuStage ==1)
			return;
		
		g_nItemClickTime = 0;
    }
    
    /// <summary>
    /// Uses the same pattern as the speed item with code 3 for the missile.
    /// </summary>
    private void Act_Missile_KeyDown()
    {
    	if(g_nPopUpMenuStage ==1)
			return;
		
		g_nItemClickTime = 1;
		CarAI	carAI;
		carAI = gobjs_Car[0].GetComponent<CarAI>();
		if(carAI.g_nItem_Missile>0)
		{
		    carAI.Car_Touch_Ctrl(3);
		}
	    g_nRec_Item_Missile = carAI.g_nItem_Missile;	
		button12.label.text = g_nRec_Item_Missile.ToString();
    }
    
	public void  button12_ClickUp(iGUIButton caller) 
	{ 
		Act_Missile_KeyUp();
	}
	
	public void  button12_ClickDown(iGUIButton caller) 
	{ 
		Act_Missile_KeyDown();
	}
	
	
    private void Act_Mine_KeyUp()
    {
    	if(g_nPopUpMenuStage ==1)
			return;

		g_nItemClickTime = 0;
    }
    
    /// <summary>
    /// Uses the same pattern as the speed item with code 4 for the mine.
    /// </summary>
    private void Act_Mine_KeyDown()
    {
    	if(g_nPopUpMenuStage ==1)
			return;
		
		g_nItemClickTime = 1;
		CarAI	carAI;
		carAI = gobjs_Car[0].GetComponent<CarAI>();
		if(carAI.g_nItem_Mine>0)
		{
		    carAI.Car_Touch_Ctrl(4);
		}
		g_nRec_Item_Mine = carAI.g_nItem_Mine;
		button13.label.text = g_nRec_Item_Mine.ToString();
    }
    
	public void  button13_ClickUp(iGUIButton caller) 
	{ 
		Act_Mine_KeyUp();
	}
	
	public void  button13_ClickDown(iGUIButton caller) 
	{ 
		Act_Mine_KeyDown();
	}


    /// <summary>
    /// Replaces all cars and rewinds the race to the start of the countdown. Update then replays
    /// the countdown, starts the cars again and re-enables traps. g_bInitPlay is not reset, so the
    /// minimap and control layout from the first frame are kept.
    /// </summary>
    private void reStartGame()
    {
    	camfollow.CamFOV = 60.0f;
     	
    	image13.setEnabled(false);
        image14.setEnabled(false);	
    	CreateTraps.g_b_Allow = false;
    	
		for(int i=0;i<g_nTotalCar;i++)
		{
			// Unity defers Destroy to the end of the frame, so the old cars stay in the scene
			// briefly next to the new ones.
			UnityEngine.Object.Destroy(gobjs_Car[i]);
		} 
		
		g_nItemClickTime = 0;
        g_nTurnClickTime = 0;
        Create_Cars();
       	container1.setEnabled(true);
		container2.setEnabled(false);
		g_fBattleStartCountDown = 0;
		g_nBattleStart = 0;
		g_nBattleStartCountDownStage=0;
		// Back to -1 so that Monitor_CPU_Car_Speed can retune the CPU cars in the new race.
		g_n_CPU_CAR_Speed=-1;
		g_bBrake=false;
    }
    
	public void  image35_Click(iGUIImage caller) 
	{ 
		reStartGame();
	}
	
	/// <summary>
	/// Chooses the car count by mode, then spawns each car at the object tagged "Pos"+index and
	/// sets it up from the car and scene tables. Slot 0 uses the player's selected model and
	/// recorded items; the others use the scene's NPC lists.
	/// </summary>
	private void Create_Cars()
	{
		GameObject 	gCar;
	  	Vector3     _pos;
	  	Quaternion  _q;
	  	int 		nTrackID ;
	   	GameObject 	_CarPrefab;
	   	
	   	nTrackID = gDat_Battle.g_s_nSceneID;

	   	string[]  strCarID;
	   	int       nCarTempID;
	   	string[]  strCarLineID;
	   	int       nCarLineTempID;
        
        int nCarModel;
        
        
        // Mode 2 spawns only the player and mode 3 the player plus one rival; auto run forces two
        // cars.
        if(g_nGameMode == 2)
        	g_nTotalCar = 1;
        else if(g_nGameMode == 3)
        	g_nTotalCar = 2;
        
        if(g_b_AutoRun)
            g_nTotalCar = 2;


        // Mode 1 adds a car every two scenes: scenes 0 and 1 have 4 cars, 2 and 3 have 5, 4 and 5
        // have 6, and 6 and 7 have 7.
        if(g_nGameMode == 1)
        {
        	switch(gDat_Battle.g_s_nSceneID)
			{
			case 0:
				g_nTotalCar = 4;
				break;
			case 1:
				g_nTotalCar = 4;
				break;
			case 2:
				g_nTotalCar = 5;
				break;
			case 3:
				g_nTotalCar = 5;
				break;
			case 4:
				g_nTotalCar = 6;
				break;
			case 5:
				g_nTotalCar = 6;
				break;
			case 6:
				g_nTotalCar = 7;
				break;
			case 7:
				g_nTotalCar = 7;
				break;    
			}        	
        }
        
		// If the scene ID is outside the table, no car is spawned.
		if(nTrackID >= 0 && nTrackID < XML_DB.g_lis_Scene.Count)
		{
		    for(int i=0;i<g_nTotalCar;i++)
		    {
		    	gCar = GameObject.FindWithTag("Pos" + i.ToString());
		    	
		    	// Mode 2 spawns its single car at Pos7. Mode 3 places the rival (i=1) there as
		    	// well.
		    	if(g_nGameMode == 2)
		    		gCar = GameObject.FindWithTag("Pos7");
		    	if(g_nGameMode == 3 && i == 1)
					gCar = GameObject.FindWithTag("Pos7");
		    		
		    	
		  		_pos = gCar.transform.position;

		  		Vector3  _angS =new Vector3(0,0,0);
		  		_q = Quaternion.Euler(_angS);	
		  		// Spawns 0.13 above the marker and unrotated; Set_Init_Rot then passes in the
		  		// marker's yaw.
		  		_pos.y += 0.13f;
		  		
		  		// NPC_Car lists one model per CPU car separated by '_', indexed i-1. For example,
		  		// "3_1_4" gives cars 1, 2 and 3 the models 3, 1 and 4. It needs at least
		  		// g_nTotalCar-1 entries.
		  		strCarID = XML_DB.g_lis_Scene[nTrackID].NPC_Car.Split(new Char [] { '_'});

				if(i == 0)
				{
					nCarModel = g_nCarSel;
				}
				else
				{
					string strCarID_entry = strCarID[i-1];
		    	   	nCarTempID = int.Parse(strCarID_entry);
		    	   	
		    	   	if( g_nGameMode == 3)
		    	   	{
		  				// The mode 3 rival ignores the list and uses model scene+1, clamped to the
		  				// last car in the table.
		  				nCarTempID =  gDat_Battle.g_s_nSceneID+1;
			    	
				    	if(nCarTempID >= XML_DB.g_lis_Car.Count)
							nCarTempID = XML_DB.g_lis_Car.Count - 1;		 		
					}
		    	   	
		    	    nCarModel = nCarTempID;
		    	}

		    	_CarPrefab = Resources.Load("PreFab/"+XML_DB.g_lis_Car[nCarModel].PreFabName, typeof(GameObject))  as  GameObject; 
		    	
                gobjs_Car[i] = Instantiate(_CarPrefab, _pos, _q) as GameObject;		
		    	
		    	CarAI	carAI;
		    	carAI = gobjs_Car[i].GetComponent<CarAI>();
		    	
		    	carAI.Set_Init_Rot(gCar.transform.eulerAngles.y);
			   	
			    carAI.nLine = i+1;
			    carAI.g_bPlayerControl = false;
			    carAI.g_nSet_SW_Snd = g_nSet_SW_Snd;
                carAI.g_nSet_SW_Vibra = g_nSet_SW_Vibra;    	

                // Laps in mode 1 are 1 for scenes 0 and 1, 2 for scenes 2 to 4, and 3 for scenes 5
                // to 7 and any other scene. Mode 2 uses 100 laps, mode 3 uses 6, and auto run
                // always uses 1.
                if(g_nGameMode == 1)
                {
			    	carAI.g_nRace_TotalCircle = 3;
			    	
			    	switch(gDat_Battle.g_s_nSceneID)
			    	{
				   	case 0:
					   	carAI.g_nRace_TotalCircle = 1;
					   	break;
				   	case 1:
					  	carAI.g_nRace_TotalCircle = 1;
					  	break;
				   	case 2:
					   	carAI.g_nRace_TotalCircle = 2;
					   	break;
				   	case 3:
					   	carAI.g_nRace_TotalCircle = 2;
					   	break;
				   	case 4:
					  	carAI.g_nRace_TotalCircle = 2;
					  	break;
				  	case 5:
					   	carAI.g_nRace_TotalCircle = 3;
					   	break;
				   	case 6:
					   	carAI.g_nRace_TotalCircle = 3;
					   	break;	
				   	case 7:
					  	carAI.g_nRace_TotalCircle = 3;
					  	break;			   	
			    	}
			    }
			    else if(g_nGameMode == 2)
			    	carAI.g_nRace_TotalCircle = 100;
			    else if(g_nGameMode == 3)
			    	carAI.g_nRace_TotalCircle = 6;
			    	
			    if(g_b_AutoRun)
			    	carAI.g_nRace_TotalCircle = 1;
			    
				if(i==0)
				{
					carAI.nSpeed = XML_DB.g_lis_Car[nCarModel].Speed;
				}
				else
				{
					carAI.nSpeed  = XML_DB.g_lis_Car[nCarModel].Speed;
				}

				carAI.g_nArmor =  XML_DB.g_lis_Car[nCarModel].Acc;
				carAI.g_nControl =  XML_DB.g_lis_Car[nCarModel].Control;					

				// CPU cars get large item stocks and 500 life, the same value as the progress
				// bar's starting value in mode 2.
				carAI.g_nItem_Gun = 1000;
				carAI.g_nItem_Speed = 100;
				carAI.g_nItem_Missile = 100;
				carAI.g_nItem_Mine = 100;	
				
				carAI.g_nRaceTrackLineID = 0;
				carAI.g_nGameMode = g_nGameMode;
				carAI.g_nLife = 500;
				
				if(i>0)
				{
					strCarLineID = XML_DB.g_lis_Scene[nTrackID].Car_LineID.Split(new Char [] { '_'});
					string   strCarLineID_entry = strCarLineID[i-1];
					nCarLineTempID = int.Parse(strCarLineID_entry);
				    carAI.g_nRaceTrackLineID = nCarLineTempID;
				}
				
							    	
				// Only slot 0 gets the recorded item counts, player control (unless auto run) and
				// the camera target.
				if(i==0)
				{
				   carAI.g_nItem_Gun = g_nRec_Item_Gun;
				   carAI.g_nItem_Speed = g_nRec_Item_Speed;
				   carAI.g_nItem_Missile = g_nRec_Item_Missile;
				   carAI.g_nItem_Mine = g_nRec_Item_Mine;	
				   if(g_b_AutoRun == true)
				       carAI.g_bPlayerControl = false;
				   else    
				       carAI.g_bPlayerControl = true;
				   carAI.g_PlayerControlType = g_nPlayerControlType;

				   camfollow CamScript = (camfollow)Camera.main.GetComponent(typeof(camfollow));
		           CamScript.target = gobjs_Car[0].transform;
				}
		    }
		}    
	}
	
	/// <summary>
	/// Loads the saved state before the first Update. A missing key leaves the field's initial
	/// value. Start also sets up the HUD for the game mode and allocates gobjs_Car, which
	/// Create_Cars needs on the first Update.
	/// </summary>
	private void Start () 
	{	 
		root1.dynamicFontResizing = true;
		
		image13.setEnabled(false);
        image14.setEnabled(false);	


        if(ES2.Exists("BattleCar_RT.DAT?tag=1")) 
    	    g_nCarSel = ES2.Load<int>("BattleCar_RT.DAT?tag=1");
        if(ES2.Exists("BattleCar_RT.DAT?tag=2")) 
    	    g_nRec_Item_Gun = ES2.Load<int>("BattleCar_RT.DAT?tag=2");	   
        if(ES2.Exists("BattleCar_RT.DAT?tag=3")) 
    	    g_nRec_Item_Speed = ES2.Load<int>("BattleCar_RT.DAT?tag=3");	   
        if(ES2.Exists("BattleCar_RT.DAT?tag=4")) 
    	    g_nRec_Item_Missile = ES2.Load<int>("BattleCar_RT.DAT?tag=4");	 
        if(ES2.Exists("BattleCar_RT.DAT?tag=5")) 
    	    g_nRec_Item_Mine = ES2.Load<int>("BattleCar_RT.DAT?tag=5");	      
        if(ES2.Exists("BattleCar.DAT?tag=101")) 
    	    g_nSet_Ctrl = ES2.Load<int>("BattleCar.DAT?tag=101");	 
        if(ES2.Exists("BattleCar.DAT?tag=102")) 
    	    g_nSet_SW_Snd = ES2.Load<int>("BattleCar.DAT?tag=102");	 	  	   
        if(ES2.Exists("BattleCar.DAT?tag=103")) 
    	    g_nSet_SW_Music = ES2.Load<int>("BattleCar.DAT?tag=103");	  		  
        if(ES2.Exists("BattleCar.DAT?tag=104")) 
    	    g_nSet_SW_Vibra = ES2.Load<int>("BattleCar.DAT?tag=104");
        if(ES2.Exists("BattleCar_RT.DAT?tag=200")) 
    	    g_nGameMode = ES2.Load<int>("BattleCar_RT.DAT?tag=200");	   
        if(ES2.Exists("BattleCar_RT.DAT?tag=201")) 
    	    g_nTrackSel = ES2.Load<int>("BattleCar_RT.DAT?tag=201");	

        if(ES2.Exists("BattleCar_RT.DAT?tag=NoRestart")) // 1 for no 
    	    g_n_No_Restart = ES2.Load<int>("BattleCar_RT.DAT?tag=NoRestart");	
		
		print("game mode   "+g_nGameMode);
			
		g_nPlayerControlType = g_nSet_Ctrl;
		if(g_nPlayerControlType == 1)
		{
			image37.image = Resources.Load("game/zhongli") as Texture;
		}
		else
			image37.image = Resources.Load("game/chuping") as Texture;
	
		// Mode 2 shows life and score, fills the life bar to 500 and hides the lap label and all
		// rival markers. Mode 3 hides the markers for slots 2 to 6, because it has only two cars.
		if(g_nGameMode == 2)
		{
			image22.image = Resources.Load("game/TEXT_Life") as Texture;
			image23.image = Resources.Load("game/TEXT_Score") as Texture;	
			progressBar1.setEnabled(true);
			progressBar1.value = 500;
			label1.setEnabled(false);	
			image16.setEnabled(false);	
        	image17.setEnabled(false);
        	image18.setEnabled(false);
        	image19.setEnabled(false);
        	image20.setEnabled(false);
        	image21.setEnabled(false);
        
		}
		
		else if(g_nGameMode == 3)
		{
			image17.setEnabled(false);
			image18.setEnabled(false);
			image19.setEnabled(false);
			image20.setEnabled(false);
			image21.setEnabled(false);
			image23.image = Resources.Load("game/TEXT_Distance") as Texture;
		}
		
		if(gDat_Battle.g_nSet_View == 0)
			image3.image = Resources.Load("game/eye_3") as Texture;
		else if(gDat_Battle.g_nSet_View == 1)
			image3.image = Resources.Load("game/eye_1_T0") as Texture;
		else if(gDat_Battle.g_nSet_View == 2)
			image3.image = Resources.Load("game/eye_1_T1") as Texture;
		
		
		// Many effects here are counted in frames (the 0.04 fade, the six-frame flash and the
		// ten-frame label refresh), so their timing depends on this rate.
		Application.targetFrameRate = 30;
		SndEffect_Init_T2();
		// Scales labels with screen width: 800 px gives 1.0, 1280 px gives 1.5 and 480 px about
		// 0.67.
		float fUI_scale = 1.0f + 0.5f*((float)(Screen.width-800))/480f;
				
		label1.setScale(fUI_scale);
		label2.setScale(fUI_scale);
		label3.setScale(fUI_scale);
		label4.setScale(fUI_scale);
		label5.setScale(fUI_scale);
		label6.setScale(fUI_scale);
		label7.setScale(fUI_scale);
		label8.setScale(fUI_scale);
		label9.setScale(fUI_scale);
		label10.setScale(fUI_scale);
		label11.setScale(fUI_scale);
		label12.setScale(fUI_scale);
		
		
        gobjs_Car = new GameObject[7];
        button10.label.text = g_nRec_Item_Speed.ToString();
		button11.label.text = g_nRec_Item_Gun.ToString();
		button12.label.text = g_nRec_Item_Missile.ToString();  
		button13.label.text = g_nRec_Item_Mine.ToString();
		
		if(ES2.Exists("BattleCar_RT.DAT?tag=10"))
		{
			g_nRec_Acc_Score_New = ES2.Load<int>("BattleCar_RT.DAT?tag=10");
			print("score new "+g_nRec_Acc_Score_New);
	    }
	}

	/// <summary>
	/// Turns the speed needle by 60 degrees plus the rounded speed, with velocity magnitude
	/// multiplied by 14. That factor is the same one used for the km/h label, so 5 units/s gives 70
	/// and a rotation of 130.
	/// </summary>
	private void Meter_update()
	{
		CarAI	carAI;
		carAI = gobjs_Car[0].GetComponent<CarAI>();
        float fSpeed = Mathf.Round(carAI.rigidbody.velocity.magnitude * 14);
        image41.setRotation(60+fSpeed);
	}
	
	/// <summary>
	/// Places one marker per car by scaling the car's world x and z and offsetting from the map
	/// centre. Each marker keeps its own size from its current rect.
	/// </summary>
	private void MapPos_update()
	{
        Rect _rect;
        float x,y;
        Vector2 _pos = new Vector2();
        
      
		_rect = image15.getAbsoluteRect();
        
        for(int i=0;i<g_nTotalCar;i++)
        {
        	switch(i)
        	{	
        	case 0:
        		_rect = image15.getAbsoluteRect();
        		break;
        	case 1:
        		_rect = image16.getAbsoluteRect();
        		break;
        	case 2:
        		_rect = image17.getAbsoluteRect();
        		break;
        	case 3:
        		_rect = image18.getAbsoluteRect();
        		break;
        	case 4:
        		_rect = image19.getAbsoluteRect();
        		break;  
        	case 5:
        		_rect = image20.getAbsoluteRect();
        		break; 
        	case 6:
        		_rect = image21.getAbsoluteRect();
        		break;     		
        	}
        	
        	x = gobjs_Car[i].transform.position.x * g_fMap_Mid_X_Ratio;
        	y = gobjs_Car[i].transform.position.z * g_fMap_Mid_Y_Ratio;
        	_rect.x = x;
        	_rect.y = y;
        	
        	// World x is negated and z is not. For example, with a ratio of 0.5, centre (700,120)
        	// and a 16x16 marker, a car at x=40, z=-20 lands at (672,102).
        	_pos.x = -_rect.x + g_fMap_Mid_X - _rect.width/2;
        	_pos.y =  _rect.y + g_fMap_Mid_Y - _rect.height/2;
        	
        	switch(i)
        	{
	        case 0:
	        	image15.setPosition(_pos);
	        	break;
	        case 1:
	        	image16.setPosition(_pos);
	        	break;
	        case 2:
	        	image17.setPosition(_pos);
	        	break;
	        case 3:
	        	image18.setPosition(_pos);
	        	break;
	        case 4:
	        	image19.setPosition(_pos);
	        	break;
	        case 5:
	        	image20.setPosition(_pos);
	        	break;
	        case 6:
	        	image21.setPosition(_pos);
	        	break;    		        	
	        }
        	
        }
	}

	private void Sim_Keyboard()
	{
		if(Input.GetKeyDown(KeyCode.Q))  // "q"
        {
			Act_SpeedUp_KeyDown();
        }
        if(Input.GetKeyUp(KeyCode.Q))
        {
			Act_SpeedUp_KeyUp();
        }        
        
        
		if(Input.GetKeyDown(KeyCode.S))  // "s"
        {
			Act_Gun_KeyDown();
        }
        if(Input.GetKeyUp(KeyCode.S))
        {
			Act_Gun_KeyUp();
        }

		if(Input.GetKeyDown(KeyCode.W))  // "w"
        {
			Act_Missile_KeyDown();
        }
        if(Input.GetKeyUp(KeyCode.W))
        {
			Act_Missile_KeyUp();
        }

		if(Input.GetKeyDown(KeyCode.E))  // "e"
        {
			Act_Mine_KeyDown();
        }
        if(Input.GetKeyUp(KeyCode.E))
        {
			Act_Mine_KeyUp();
        }
  
    
		if(Input.GetKeyDown(KeyCode.S))  // "s"
        {
			Act_Brake_KeyDown();
        }
        
        
		if(Input.GetKeyDown(KeyCode.A)) // a 
        {
			Act_Move_Left_KeyDown();
        }
        if(Input.GetKeyUp(KeyCode.A))
        {
			Act_Move_Left_KeyUp();
        }
        
		if(Input.GetKeyDown(KeyCode.D))   // "d"
        {
			Act_Move_Right_KeyDown();
        }
		if(Input.GetKeyUp(KeyCode.D))
        {
			Act_Move_Right_KeyUp();
        }  	
	}

	/// <summary>
	/// Adjusts the CPU speed factor with hysteresis. While in the -1 state, a player rank of 1 or 2
	/// raises it to 0.915+0.005 per scene (0.935 on scene 4) and switches to state 1. While in
	/// state 1, a rank of 4 or worse drops it to 0.85. Rank 3 changes nothing, and the cars are
	/// written only when the state flips.
	/// </summary>
	private void Monitor_CPU_Car_Speed(int _PlayerRank)
	{
		bool bContinue = false;
		float fCPU_Speed = 0.94f;
		
		if(g_n_CPU_CAR_Speed == -1)
		{
			if(_PlayerRank < 3)
			{
                g_n_CPU_CAR_Speed = 1;
                bContinue = true;
                fCPU_Speed = 0.915f + 0.005f*gDat_Battle.g_s_nSceneID;
                
			}
		}
		else if(g_n_CPU_CAR_Speed == 1)
		{
			if(_PlayerRank > 3)
			{
                g_n_CPU_CAR_Speed = -1;
                bContinue = true;
                fCPU_Speed = 0.850f ;
			}
		}
		if(bContinue == true)
		{
			CarAI	carAI;
			for(int i=1;i<g_nTotalCar;i++)
			{
		    	carAI = gobjs_Car[i].GetComponent<CarAI>();
		    	carAI.g_f_CPU_Car_Speed = fCPU_Speed;
			}
		}
	}
	
	private int g_n_CPU_CAR_Speed = -1;
	/// <summary>
	/// Each frame runs input, first-frame setup, the hint fade, the Android pause key, the
	/// countdown, the minimap and meter, click counters, the speed flash, race timers and steering.
	/// Every tenth frame it also refreshes the labels and checks the end of the race.
	/// </summary>
	private void	Update () 
	{	
		Sim_Keyboard();
        bool      bFinalFinished;
        bFinalFinished = false;
        
		if(g_bInitPlay == true)
		{
			
			g_bInitPlay = false;
			Create_Cars();
			Update_Image_PosMap();
			Touch_Disp_Update();
			
        	// Modes 2 and 3 read their target distance and award once, from PrizeType1 and
        	// PrizeType2.
        	string[] 	strCarID;
		    int 		nTrackID = gDat_Battle.g_s_nSceneID;
		    if(g_nGameMode == 2)
		    {		
		    	
		    	strCarID = XML_DB.g_lis_Scene[nTrackID].PrizeType1.Split(new Char [] { '_'});	

                g_nTg_Dist = int.Parse(strCarID[0]);
                g_nTg_Award = int.Parse(strCarID[1]);
				  
			}
			
			else if(g_nGameMode == 3)
			{
				strCarID = XML_DB.g_lis_Scene[nTrackID].PrizeType2.Split(new Char [] { '_'});	

                g_nTg_Dist = int.Parse(strCarID[0]);
                g_nTg_Award = int.Parse(strCarID[1]);
			}
			
		}
		
		if(g_fEduOpt >0)
		{
			g_fEduOpt -= 0.04f;
			
			if(g_nPlayerControlType == 0)
			{
				image8.setOpacity(g_fEduOpt);
				image9.setOpacity(g_fEduOpt);
				if(g_fEduOpt <= 0.0f)
			    {
				    image8.setEnabled(false);
				    image9.setEnabled(false);
			    }
			}
			else
			{
				image2.setOpacity(g_fEduOpt);
				if(g_fEduOpt <= 0.0f)
				    image2.setEnabled(false);
			}
			    
			// Steering is held at 0 while the hint is still fading.
			g_nPlayerMoveDir = 0;
		}
		
		if(Application.platform == RuntimePlatform.Android)
			{ 
				    
				    // Turns the held states 11 and 10 into 1 and 0 only after both keys are
				    // released, so a held key toggles the pause menu once.
				    if(Input.GetKey(KeyCode.Escape)==false && Input.GetKey(KeyCode.Menu)==false)
				    {
						if(g_nPopUpMenuStage == 11)
							g_nPopUpMenuStage = 1;
						else if(g_nPopUpMenuStage == 10)
							g_nPopUpMenuStage = 0;	
					}
				    
					if(Input.GetKey(KeyCode.Escape)==true || Input.GetKey(KeyCode.Menu)==true)
					{
						
						if(g_nPopUpMenuStage == 0)
						{
            				SndEffect_Play(4);
							container3.setEnabled(true);
							Time.timeScale = 0;
							g_nPopUpMenuStage = 11;
				
						}
						else if(g_nPopUpMenuStage == 1)
						{
            				SndEffect_Play(4);
							container3.setEnabled(false);
							Time.timeScale = 1;	
							g_nPopUpMenuStage = 10;
						}	
					}  
			}     
		
        CarAI 	carAI;
		// Countdown timeline: at 1 s it shows 3, from 2 to 3 s it shows 2, from 3 to 4 s it shows
		// 1, and from 4 to 5 s the cars start. After 7 s the go image is hidden. Each step's stage
		// check makes it fire once, and timeScale 0 freezes it while paused.
		if(g_nBattleStartCountDownStage < 9)
		{
			// Steering is held at 0 until the cars start.
			if(g_nBattleStart == 0) g_nPlayerMoveDir = 0;
			g_fBattleStartCountDown += Time.deltaTime;
			if(g_fBattleStartCountDown >= 1.0f && g_nBattleStartCountDownStage == 0)
			{
				image11.setEnabled(true);
				image11.setOpacity(1);
				image11.image = Resources.Load("game/CoutDown_3") as Texture;
				image11.fadeTo(0,1);
				g_nBattleStartCountDownStage = 1;
				
       			SndEffect_Play(0);
			}
			if(g_fBattleStartCountDown > 2.0f && g_fBattleStartCountDown < 3.0f)
			{
				if(g_nBattleStartCountDownStage == 1)
				{
					image11.setOpacity(1);
					image11.image = Resources.Load("game/CoutDown_2") as Texture;
					image11.fadeTo(0,1);
					g_nBattleStartCountDownStage = 2;
					
       				SndEffect_Play(1);
				}
				image11.image = Resources.Load("game/CoutDown_2") as Texture;
			}
			else if(g_fBattleStartCountDown > 3.0f && g_fBattleStartCountDown < 4.0f)
			{
				if(g_nBattleStartCountDownStage == 2)
				{
					image11.setOpacity(1);
					image11.image = Resources.Load("game/CoutDown_1") as Texture;
					image11.fadeTo(0,1);
					g_nBattleStartCountDownStage = 3;
					
       				SndEffect_Play(2);
				}
				
			}
			else if(g_fBattleStartCountDown > 4.0f && g_fBattleStartCountDown < 5.0f)
			{
				// Starts every car, allows traps and animates the go image by fading it out and
				// scaling it up over 1 s. The music starts here if its switch is on.
				if(g_nBattleStartCountDownStage == 3)
				{
					g_nBattleStartCountDownStage = 8;
					for(int i=0;i<g_nTotalCar;i++)
					{
			    		carAI = gobjs_Car[i].GetComponent<CarAI>();
			    		carAI.RunStart(1);
			    		g_nBattleStart = 1;
			    	}
			    	CreateTraps.g_b_Allow = true;
			    	
    				image11.setEnabled(false);
    				image12.setEnabled(true);
    				image12.setOpacity(1.0f);
    				image12.setScale(1.0f);
 					
    				image12.fadeTo(0,1);
    				image12.scaleTo(3,1);
    				
    				SndEffect_Play(3);
    				if(g_nSet_SW_Music == 1)
    				{
    				     bgmMusic.Play();
    				     bgmMusic.loop = true;
    				}
				}
				
			}
			else if(g_fBattleStartCountDown > 7.0f && g_nBattleStartCountDownStage == 8)
			{
				g_nBattleStartCountDownStage = 9;
				image12.setEnabled(false);
			}
		}
		MapPos_update();
		Meter_update();
		
		// An item press within the first 4 frames after a turn press cancels that turn counter.
		// The item counter clears once it passes 5 frames.
		if(g_nItemClickTime > 0)
			g_nItemClickTime++;
		if(g_nTurnClickTime > 0)
			g_nTurnClickTime++;
			
        if(g_nItemClickTime > 0 && g_nTurnClickTime > 0 && g_nTurnClickTime < 5 )
            g_nTurnClickTime = 0;
        
        if(g_nItemClickTime> 5)
        {
        	g_nItemClickTime = 0;
        	
        }
        
        g_nGlobalRunCount++;
        
        carAI = gobjs_Car[0].GetComponent<CarAI>();
		// While the camera FOV is above 60.1 after the start, image13 shows on frames where the
		// run count mod 6 is 0 and image14 where it is 3. Each image is shown one frame in six.
		if(camfollow.CamFOV > 60.1f && g_nBattleStart == 1)
		{
			if(g_nGlobalRunCount%6 == 0)
			{
				image13.setEnabled(true);
        		image14.setEnabled(false);		
			}
			else if(g_nGlobalRunCount%6 == 3)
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
    
         
        // Each car's race time grows only while it is running in run stage 1; the mode 1 ranking
        // at the end reads it.
        for(int i=0;i<g_nTotalCar;i++)
        {
        	
		    carAI = gobjs_Car[i].GetComponent<CarAI>();    
		    if(carAI.g_bRun == true )	
                if(carAI.g_nRunStage == 1)
		            carAI.g_faccRaceTime += Time.deltaTime;
        }
        
        // for touch screen
        if(g_nPlayerControlType == 0)
        {
			if(g_nPlayerMoveDir == -1)  //left
			{
				carAI = gobjs_Car[0].GetComponent<CarAI>();
				carAI.Car_Touch_Ctrl(0);
			}	
			
			if(g_nPlayerMoveDir == 1)  //right
			{
				carAI = gobjs_Car[0].GetComponent<CarAI>();
				carAI.Car_Touch_Ctrl(1);
			}	
			if(g_nPlayerMoveDir == 0)  
			{
				carAI = gobjs_Car[0].GetComponent<CarAI>();
				carAI.Car_Touch_Ctrl(-1);
			}		
        }

        // Shows the player car's current steering angle every frame.
        label14.label.text = gobjs_Car[0].GetComponent<CarAI>().g_fRT_SteerAngle.ToString();
        
		// Frames 1 to 9 return here, so the code below, including end-of-race detection, runs
		// about three times per second at 30 fps.
		g_nRunCount++;
		if(g_nRunCount < 10)
			return;
       	g_nRunCount = 0;
       	carAI = gobjs_Car[0].GetComponent<CarAI>();
        // The car raises this flag after its items change; it is cleared here once the counts are
        // copied to the HUD.
        if(carAI.g_bReqUIUpdate == true)
        {
			carAI.g_bReqUIUpdate = false;
			g_nRec_Item_Gun = carAI.g_nItem_Gun;
			g_nRec_Item_Speed = carAI.g_nItem_Speed;
			g_nRec_Item_Missile = carAI.g_nItem_Missile;
			g_nRec_Item_Mine = carAI.g_nItem_Mine;
			
			button10.label.text = g_nRec_Item_Speed.ToString();
			button11.label.text = g_nRec_Item_Gun.ToString();
			button12.label.text = g_nRec_Item_Missile.ToString();  
			button13.label.text = g_nRec_Item_Mine.ToString();
		}
		
		label1.label.text = carAI.g_nCircle.ToString()+"  /  "+carAI.g_nRace_TotalCircle.ToString();
		
	    float wSpeed = Mathf.Round(carAI.rigidbody.velocity.magnitude * 14);
        label4.label.text = wSpeed.ToString()+" km/h";
        
		int 	nSec;
		int 	nMin;
		int 	nHundredths;
		// Splits the lap time into minutes, seconds and hundredths, for example 83.456 s becomes
		// "1:23:45".
		nMin = Mathf.FloorToInt(carAI.g_fCircleTime/60.0f);
		nSec = Mathf.FloorToInt(carAI.g_fCircleTime - nMin*60);
		nHundredths = Mathf.FloorToInt((carAI.g_fCircleTime-nMin*60-nSec)*100);
		  
		string strLevelTime = string.Format("{0:0}:{1:00}:{2:00}", nMin, nSec, nHundredths);

		label3.label.text =  strLevelTime;
		
		if(g_nGameMode == 2)
		{
			progressBar1.value = carAI.g_nLife;
			print("Life "+carAI.g_nLife);
			label2.label.text = carAI.g_nScore.ToString();
			// Mode 2 distance is (accumulated distance + current run length) multiplied by 4,
			// clamped to at least 0. If it exceeds the target, it is capped and the player car is
			// stopped, which opens the results below. For example, with a target of 3000, a raw
			// value of 800 gives 3200, which is capped to 3000 and finishes the race.
			float fTempDist = (carAI.g_Race_fAccDistance+carAI.g_Race_fRunLength )*4.0f;
			if(fTempDist <0)
				fTempDist = 0;
			if(fTempDist > g_nTg_Dist)
			{
				fTempDist = g_nTg_Dist;
				carAI.g_bRun = false;
				bFinalFinished = true;
			}
			else
			{
				bFinalFinished = false;
			}
			label2.label.text = ((int)fTempDist).ToString()+" / "+ g_nTg_Dist.ToString();
		}	
		
		if(g_nGameMode == 3)
		{
			
			// Mode 3 compares the player's lead over the rival, both scaled by 4. When the lead
			// passes the target, both cars stop and the race counts as won.
			float fTempDist_Player = (carAI.g_Race_fAccDistance+carAI.g_Race_fRunLength )*4.0f;
			carAI = gobjs_Car[1].GetComponent<CarAI>();
			float fTempDist_AI = (carAI.g_Race_fAccDistance+carAI.g_Race_fRunLength )*4.0f;
			float fDiff = fTempDist_Player - fTempDist_AI;
			label2.label.text = ((int)fDiff).ToString()+" / "+ g_nTg_Dist.ToString()+"M";
			if(fDiff > g_nTg_Dist)
			{
				carAI.g_bRun = false;
                carAI = gobjs_Car[0].GetComponent<CarAI>();
                carAI.g_bRun = false;
                bFinalFinished = true;	
			}
			else
			{
				bFinalFinished = false;
			}		
		}	
		
		
		// Live mode 1 rank starts at the car count and drops by one for each CPU car with less
		// progress. For example, with 5 cars and the player ahead of 3, the rank is 2.
		int 	nPlayerRank = g_nTotalCar;
		
		
		carAI = gobjs_Car[0].GetComponent<CarAI>();
        if(carAI.g_bRun == true && container2.enabled == false)
        {
        	
        	float 	fPlayerProg = carAI.g_Race_fAccDistance+carAI.g_Race_fRunLength;
        	
        	if(g_nGameMode == 1)
        	{
        		nPlayerRank = g_nTotalCar;
				
				for(int i=1;i<g_nTotalCar;i++)
				{
 			    	carAI = gobjs_Car[i].GetComponent<CarAI>();
 			    	float fCarProg = carAI.g_Race_fAccDistance+carAI.g_Race_fRunLength;
 			    	if(fPlayerProg > fCarProg)
		        		nPlayerRank--;
		    	}
			
				label2.label.text = nPlayerRank.ToString();
				Monitor_CPU_Car_Speed(nPlayerRank );
				g_nPlayer_Rank = nPlayerRank;
			}
			g_strPlayer_Time = strLevelTime;				
		}			
		
		// carAI is the player car again, and the three result branches below use it. The
		// container2 check makes each branch run only once.
		carAI = gobjs_Car[0].GetComponent<CarAI>();
        if(carAI.g_bRun == false && container2.enabled == false && g_nGameMode== 3)
        {	
        	container1.setEnabled(false);
			container3.setEnabled(false);
			container2.setEnabled(true);
			image28.setEnabled(false);
         	if(g_n_No_Restart == 1)
         	{
				image54.setEnabled(true);   
				image35.setEnabled(false);   		
         	}	

        	// Best mode 3 score per scene, stored under "SS3_"+scene, defaulting to 8. The score
        	// is track length × 24 − lap time × 50 and is saved if it is higher.
        	int nBestScore = 8;
	    	if(ES2.Exists("BattleCar.DAT?tag=SS3_"+gDat_Battle.g_s_nSceneID))
				nBestScore = ES2.Load<int>("BattleCar.DAT?tag=SS3_"+gDat_Battle.g_s_nSceneID);
       		 
        	carAI.g_nScore = (int)(gDat_Battle.g_fLen_Track*6.0f*4.0f  - carAI.g_fCircleTime*50.0f);
       		if(nBestScore < carAI.g_nScore)
        	{
				ES2.Save(carAI.g_nScore,"BattleCar.DAT?tag=SS3_"+gDat_Battle.g_s_nSceneID);
				nBestScore = carAI.g_nScore;	
       		}	   	
			label5.label.text = nBestScore.ToString();
			label6.label.text = carAI.g_nScore.ToString();
			label7.label.text = g_strPlayer_Time;
			// Only a race won by lead pays the award into coins (tag 1) and the accumulated score
			// (tag 10). The next-track button appears unless this is the last scene.
			if(bFinalFinished == true)
			{
				label8.label.text = g_nTg_Award.ToString();	
				image27.image = Resources.Load("game/over_ui_good") as Texture;			
				int nCoin = 0;
		    	if(ES2.Exists("BattleCar.DAT?tag=1"))
			 		nCoin = ES2.Load<int>("BattleCar.DAT?tag=1");
			 		
			
				nCoin += g_nTg_Award;
				ES2.Save(nCoin,"BattleCar.DAT?tag=1");
				g_nRec_Acc_Score_New += g_nTg_Award;
		        ES2.Save(g_nRec_Acc_Score_New,"BattleCar_RT.DAT?tag=10");

				
				image34.setEnabled(false);
				if(gDat_Battle.g_s_nSceneID < XML_DB.g_lis_Scene.Count-1)
				    image34.setEnabled(true);
			}
		    else
		    {
		    	label8.label.text = "0";
		    	image27.image = Resources.Load("game/over_ui_failure") as Texture;
		    	image34.setEnabled(false);
		    }
						    		
		   		// Item counts are saved whether the race was won or lost.
		   		ES2.Save(g_nRec_Item_Gun,"BattleCar_RT.DAT?tag=2");	
		    	ES2.Save(g_nRec_Item_Speed,"BattleCar_RT.DAT?tag=3");	
		    	ES2.Save(g_nRec_Item_Missile,"BattleCar_RT.DAT?tag=4");	
		    	ES2.Save(g_nRec_Item_Mine,"BattleCar_RT.DAT?tag=5");		
        
        }
        
              
		if(carAI.g_bRun == false && container2.enabled == false && g_nGameMode== 2)
        {	
        	
        	container1.setEnabled(false);
			container2.setEnabled(true);
			image28.setEnabled(false);
         	if(g_n_No_Restart == 1)
         	{
				image54.setEnabled(true);   
				image35.setEnabled(false);   		
         	}

        	// Best mode 2 score per scene, stored under "SS2_"+scene, defaulting to 8. For
        	// example, a target of 3000 reached in 90 s scores 3000 − 1800 = 1200.
        	int nBestScore = 8;
	    	if(ES2.Exists("BattleCar.DAT?tag=SS2_"+gDat_Battle.g_s_nSceneID))
				nBestScore = ES2.Load<int>("BattleCar.DAT?tag=SS2_"+gDat_Battle.g_s_nSceneID);
				
                //score = Dinstance - Time 20
        	carAI.g_nScore = (int)(g_nTg_Dist   - carAI.g_fCircleTime*20.0f);
       		if(nBestScore < carAI.g_nScore)
        	{
				ES2.Save(carAI.g_nScore,"BattleCar.DAT?tag=SS2_"+gDat_Battle.g_s_nSceneID);
				nBestScore = carAI.g_nScore;	
       		}
			
			
			
			label5.label.text = nBestScore.ToString();
			label6.label.text = carAI.g_nScore.ToString();
			label7.label.text = g_strPlayer_Time;
			// Surviving with life left pays the award. A score equal to the best, whether new or
			// tied, shows the perfect image.
			if(carAI.g_nLife > 0)
		    {
		    	label8.label.text = g_nTg_Award.ToString();	
		    	
		    	int nCoin = 0;
		    	if(ES2.Exists("BattleCar.DAT?tag=1"))
			 		nCoin = ES2.Load<int>("BattleCar.DAT?tag=1");
			 		
			
				nCoin += g_nTg_Award;
				ES2.Save(nCoin,"BattleCar.DAT?tag=1");
				g_nRec_Acc_Score_New += g_nTg_Award;
		        ES2.Save(g_nRec_Acc_Score_New,"BattleCar_RT.DAT?tag=10");
				if(nBestScore == carAI.g_nScore)
		        	image27.image = Resources.Load("game/over_ui_perfect") as Texture;
		        else
		        	image27.image = Resources.Load("game/over_ui_good") as Texture;
		        image34.setEnabled(gDat_Battle.g_s_nSceneID < XML_DB.g_lis_Scene.Count - 1);
		    }
		    else
		    {
		    	image27.image = Resources.Load("game/over_ui_failure") as Texture;
		    	image34.setEnabled(false);
		    }

		   	ES2.Save(g_nRec_Item_Gun,"BattleCar_RT.DAT?tag=2");	
		    ES2.Save(g_nRec_Item_Speed,"BattleCar_RT.DAT?tag=3");	
		    ES2.Save(g_nRec_Item_Missile,"BattleCar_RT.DAT?tag=4");	
		    ES2.Save(g_nRec_Item_Mine,"BattleCar_RT.DAT?tag=5");		
        
        }
        
        if(carAI.g_bRun == false && container2.enabled == false && g_nGameMode == 1)
        {	
        	
        	container1.setEnabled(false);
			container2.setEnabled(true);

         	if(g_n_No_Restart == 1)
         	{
				image54.setEnabled(true);   
				image35.setEnabled(false);   		
         	}

			// Final mode 1 rank starts at the car count and drops for each CPU car with a larger
			// accumulated race time.
			float fPlayerTime;
			fPlayerTime = carAI.g_faccRaceTime;
			
			nPlayerRank = g_nTotalCar;
			
			for(int i=1;i<g_nTotalCar;i++)
			{
 		    	carAI = gobjs_Car[i].GetComponent<CarAI>();
 		    	float fCarTime = carAI.g_faccRaceTime;
 		    	if(fCarTime > fPlayerTime)
	        		nPlayerRank--;
	    	}
	    	
	    	g_nPlayer_Rank = nPlayerRank;
	    	
	    	// Best rank per scene, stored under "SR"+scene, where lower is better. The default of
	    	// 8 is worse than any possible rank, so the first finish always saves.
	    	int nBestScore = 8;
	    	if(ES2.Exists("BattleCar.DAT?tag=SR"+gDat_Battle.g_s_nSceneID))
				nBestScore = ES2.Load<int>("BattleCar.DAT?tag=SR"+gDat_Battle.g_s_nSceneID);
		
			if(g_nPlayer_Rank < nBestScore)
			{
				ES2.Save(g_nPlayer_Rank,"BattleCar.DAT?tag=SR"+gDat_Battle.g_s_nSceneID);
				nBestScore = g_nPlayer_Rank;
			}	    	
		
		       label5.label.text = nBestScore.ToString();		
        	label6.label.text =  g_nPlayer_Rank.ToString();
        
			
			label7.label.text = g_strPlayer_Time;			
			
			// Only ranks 1 to 3 pay. PrizeType0 lists the prizes by rank, so "300_200_100" pays
			// 200 for rank 2, added to both coins and the accumulated score.
			if(g_nPlayer_Rank < 4)
			{
				string[] 	strPrize;
			    strPrize = XML_DB.g_lis_Scene[gDat_Battle.g_s_nSceneID].PrizeType0.Split(new Char [] { '_'});	
				label8.label.text = strPrize[g_nPlayer_Rank-1];
				int nCoin = 0;
		    	if(ES2.Exists("BattleCar.DAT?tag=1"))
			 		nCoin = ES2.Load<int>("BattleCar.DAT?tag=1");
			 		
			
				nCoin += int.Parse(strPrize[g_nPlayer_Rank-1]);
				ES2.Save(nCoin,"BattleCar.DAT?tag=1");
				g_nRec_Acc_Score_New += int.Parse(strPrize[g_nPlayer_Rank-1]);
		        ES2.Save(g_nRec_Acc_Score_New,"BattleCar_RT.DAT?tag=10");
				image34.setEnabled(false);
				image59.setEnabled(false);
				// If a next scene exists, the next-track button is shown. The first top-3 finish
				// also unlocks that scene by setting "SL"+ID to 0, with image59 marking the
				// unlock.
				if(gDat_Battle.g_s_nSceneID < XML_DB.g_lis_Scene.Count-1)
					{
						image34.setEnabled(true);	
						int nNewSceneID;
						nNewSceneID = gDat_Battle.g_s_nSceneID+1;
			    	
				    	string strLabel = "SL"+nNewSceneID.ToString();
				    	int nLockState = 1;
     					if(ES2.Exists("BattleCar.DAT?tag="+strLabel)) 		
						    nLockState = ES2.Load<int>("BattleCar.DAT?tag="+strLabel);
		
				        if(nLockState == 1)
				        {
							image59.setEnabled(true);	
							nLockState = 0;
	     					ES2.Save(nLockState,"BattleCar.DAT?tag="+strLabel);						    
				        }						
					}
				// In mode 1 the item counts are saved only on a top-3 finish.
				ES2.Save(g_nRec_Item_Gun,"BattleCar_RT.DAT?tag=2");	
		    	ES2.Save(g_nRec_Item_Speed,"BattleCar_RT.DAT?tag=3");	
		    	ES2.Save(g_nRec_Item_Missile,"BattleCar_RT.DAT?tag=4");	
		    	ES2.Save(g_nRec_Item_Mine,"BattleCar_RT.DAT?tag=5");	
			}
		   				
			image27.setEnabled(true);
			image28.setEnabled(true);
			// Ranks 1 to 3 pick their own result image and rank badge; a worse rank shows the
			// failure image and hides the badge.
			switch(g_nPlayer_Rank)
			{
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
			if(g_nPlayer_Rank > 3)
			{
				image27.image = Resources.Load("game/over_ui_failure") as Texture;				
				image28.setEnabled(false);
			}
        }
	}

	/// <summary>
	/// Writes one WAYPOINT line for each object named SB_000 to SB_299 that exists. Each line holds
	/// the object's position and the points hit by 10-unit rays cast to its right and left.
	/// </summary>
	public void	button7_ClickUp(iGUIButton caller) 
	{ 
	 	System.IO.StreamWriter FILE=null; // declare file object 

		FILE=System.IO.File.CreateText("e:\\scene000.TXT");  

		string 	waypoint_str = "aaaa";   
		GameObject _obj;
		
		Vector3 _pos;
		Vector3 hitpoint_right;
		hitpoint_right = new Vector3(0,0,0);
		Vector3 hitpoint_left;
		hitpoint_left = new Vector3(0,0,0);
		Ray _ray = new Ray();

		for(int j=0;j<300;j++)
		{
			 
            // Builds a three-digit zero-padded index, for example 7 becomes "SB_007" and 42
            // becomes "SB_042".
            if(j < 10)
            _obj  = GameObject.Find("SB_00" + j.ToString());
            else if(j >=10 && j < 100)
            _obj  = GameObject.Find("SB_0" + j.ToString());
            else
            _obj  = GameObject.Find("SB_" + j.ToString());
            	
         	if(_obj)
            {
            	
            	_pos = _obj.transform.position;

            	// The rays start 0.2 above the object's position.
            	_pos.y += 0.2f;
            	_ray.origin =  _pos ;
                _ray.direction = _obj.transform.right ;
            	
                RaycastHit hit;
                // If a ray hits nothing, the previous hit point is written again, or the zero
                // vector for the first object.
                if (Physics.Raycast(_ray, out hit, 10.0f)) 
           		{
                    hitpoint_right = hit.point ;
            	}  
            	

            	_ray.direction = -_obj.transform.right ;
                if (Physics.Raycast(_ray, out hit, 10.0f)) 
            	{
            		hitpoint_left= hit.point ;
            	}  
            	
            	
              	waypoint_str = string.Format("<WAYPOINT ID=\""+j.ToString()+"\" x0=\""+_pos.x.ToString()+"\" y0=\""+_pos.y.ToString()+"\" z0=\""+_pos.z.ToString()+"\" x1=\""
						+hitpoint_right.x.ToString()+"\" y1=\""+hitpoint_right.y.ToString()+"\" z1=\""+hitpoint_right.z.ToString()+"\" x2=\""
						+hitpoint_left.x.ToString()+"\" y2=\""+hitpoint_left.y.ToString()+"\" z2=\""+hitpoint_left.z.ToString())  + "\" >"+j.ToString()+"</WAYPOINT>";						
			     FILE.WriteLine(waypoint_str);                           
            }	
		}    
		   
	    // The file is closed only after the whole loop has finished.
	    FILE.Close();
	}
	
}
