/*
 * Runs the heads-up display and race flow for one driving scene. On its first Update it builds the
 * player car and the CPU cars from the XML_DB scene and car tables, then lays out the minimap and
 * the touch controls. After that, each frame runs the start countdown, passes touch and keyboard
 * input to the player's CarAI, and refreshes the minimap dots, speedometer and labels. When the
 * player's car stops running, it shows a results panel. Start reads settings, item counts and
 * progress from ES2 tags, which are written back on results and on scene changes, while
 * PlayerPrefs carries values to the scene at build index 1. g_nPopUpMenuStage gates most input,
 * and Start must allocate gobjs_Car before Update calls Create_Cars.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using iGUI;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class iGUICode_Scence2 : MonoBehaviour
{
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
	/// Static, so its value survives Application.LoadLevel; every handler that returns to build
	/// index 1 sets it to 888 first.
	/// </summary>
	public static int g_nTestValue=123;
	/// <summary>
	/// Started and set to loop at the end of the countdown, and only when g_nSet_SW_Music is 1;
	/// image40_Click stops it before a restart.
	/// </summary>
	public AudioSource bgmMusic;
	
	/// <summary>
	/// Number of live cars. It also bounds every loop over gobjs_Car, which Start allocates with 7
	/// slots, so it must stay between 1 and 7. Create_Cars replaces the initial 7 according to game
	/// mode and scene.
	/// </summary>
	private int g_nTotalCar=7;
	/// <summary>
	/// Screen-pixel centre of the minimap image (image4), set in Update_Image_PosMap and used by
	/// MapPos_update to place the car dots.
	/// </summary>
	private float 	g_fMap_Mid_X;
	private float 	g_fMap_Mid_Y;
	/// <summary>
	/// Pixels per world unit on each minimap axis: the image4 width or height divided by the
	/// scene's PosMapSize. A 200-pixel map with PosMapSize 100 gives 2.
	/// </summary>
	private float 	g_fMap_Mid_X_Ratio;
	private float 	g_fMap_Mid_Y_Ratio;

	/// <summary>
	/// Index 0 is always the player's car and indices 1 and up are CPU cars; entries are destroyed
	/// and refilled by reStartGame.
	/// </summary>
	private GameObject[]	gobjs_Car;
	/// <summary>
	/// -1 steers left, 1 steers right and 0 means no steering. Update turns it into a CarAI command
	/// only when g_nPlayerControlType is 0.
	/// </summary>
	private int 			g_nPlayerMoveDir;
	/// <summary>
	/// Switches where 1 means on. Start loads them from tags 102 to 104, and Create_Cars copies the
	/// sound and vibration switches into every CarAI.
	/// </summary>
	private int   			g_nSet_SW_Snd=1;
	private int				g_nSet_SW_Music=1;
	private int				g_nSet_SW_Vibra=1;
	
	/// <summary>
	/// Player item stocks. Start overwrites these defaults from BattleCar_RT tags 2 to 5, they
	/// follow CarAI counts during play, and results and scene changes write them back.
	/// </summary>
	private int 			g_nRec_Item_Speed=2;
	private int 			g_nRec_Item_Gun=20;
	private int 			g_nRec_Item_Missile=5;
	private int 			g_nRec_Item_Mine=5;
	
	/// <summary>
	/// Lets the first Update do the one-time car creation and layout, which runs after Start has
	/// allocated gobjs_Car and loaded the game mode.
	/// </summary>
	private bool			g_bInitPlay=true;
	/// <summary>
	/// 1 is the lap race ranked by position, 2 the single-car run with life and a target distance,
	/// and 3 the run against one CPU car measured by distance gap; loaded from BattleCar_RT tag
	/// 200.
	/// </summary>
	private int				g_nGameMode=1;
	/// <summary>
	/// Opacity of the control hint overlay. Update lowers it by 0.04 per frame from 1.5, so the
	/// hint stays fully opaque for about 13 frames and disappears after 38 frames, near 1.3 seconds
	/// at the 30 fps target.
	/// </summary>
	private float 			g_fEduOpt = 1.5f;
	/// <summary>
	/// World size that the minimap image covers, taken from the scene's PosMapSize.
	/// </summary>
	private float			g_fMapWidth = 100.0f;
	/// <summary>
	/// Static flag set to true just before loading build index 1.
	/// </summary>
	public static bool      g_bReqGotoTrackSel;
	
	/// <summary>
	/// When 1, the results panel shows image54 and hides image35, the restart image.
	/// </summary>
	private int				g_n_No_Restart=0; 
	/// <summary>
	/// When true, Create_Cars uses two cars and one lap and leaves the player car off player
	/// control.
	/// </summary>
	private bool			g_b_AutoRun;
	/// <summary>
	/// Control type saved under tag 101; Start copies it into g_nPlayerControlType.
	/// </summary>
	private int				g_nSet_Ctrl;
	/// <summary>
	/// Running total of awards. Start loads it from BattleCar_RT tag 10, each successful result
	/// adds to it and saves it, and the exit handlers pass it on through PlayerPrefs.
	/// </summary>
	private int 			g_nRec_Acc_Score_New;
	
	/// <summary>
	/// 1 means first place. Mode 1 sets it live from distance and again at the finish from race
	/// time.
	/// </summary>
	private int				g_nPlayer_Rank;
	/// <summary>
	/// 0 means this class sends steering commands from g_nPlayerMoveDir every frame and shows the
	/// arrow images. 1 means it sends no steering and shows enlarged, faded brake buttons instead;
	/// the value is also copied into CarAI.g_PlayerControlType.
	/// </summary>
	private int				g_nPlayerControlType;
	/// <summary>
	/// Frame counters. Update advances them while nonzero, clears the item counter after 5 frames,
	/// and clears the turn counter when an item press lands within its first 4 frames.
	/// </summary>
	private int				g_nItemClickTime;
	private int				g_nTurnClickTime;
	/// <summary>
	/// Frame counter used only to flash image13 and image14 in a six-frame cycle.
	/// </summary>
	private int				g_nGlobalRunCount;
	/// <summary>
	/// Becomes 1 when the countdown releases the cars; reStartGame sets it back to 0.
	/// </summary>
	private int				g_nBattleStart;
	/// <summary>
	/// 0 means the menu is closed and 1 means it is open; most handlers return early at 1. On
	/// Android, 11 and 10 are held while Escape or Menu is still down, so one long press opens or
	/// closes the menu once instead of every frame.
	/// </summary>
	private int				g_nPopUpMenuStage;
	/// <summary>
	/// Copy of the lap time text, refreshed while the player still runs and shown on the results
	/// panel.
	/// </summary>
	private string			g_strPlayer_Time;
	private int				g_nSpeedUpStage;
	/// <summary>
	/// Counts frames so the label and result section of Update runs only on every tenth frame.
	/// </summary>
	private int				g_nRunCount;
	/// <summary>
	/// Seconds since the countdown began and the countdown's progress: 0, then 1, 2 and 3 as each
	/// number shows, 8 once cars are released and 9 when the start banner is gone.
	/// </summary>
	private float			g_fBattleStartCountDown;
	private int				g_nBattleStartCountDownStage;
	private int				g_nTrackSel;
	/// <summary>
	/// Target distance and award for modes 2 and 3, parsed from the scene's PrizeType1 or
	/// PrizeType2 text in the form distance_award.
	/// </summary>
	private int				g_nTg_Dist;
	private int				g_nTg_Award;
	/// <summary>
	/// Twelve sound slots filled in XML order. Index 0 to 3 are the countdown and start sounds, 4
	/// the menu click and 5 the brake.
	/// </summary>
	private AudioSource[]	sSndEffect;
	/// <summary>
	/// Set in Awake and returned by getInstance.
	/// </summary>
	private static iGUICode_Scence2 instance;
	/// <summary>
	/// Index into XML_DB.g_lis_Car for the player's car, loaded from BattleCar_RT tag 1 and 0 if
	/// that tag is missing.
	/// </summary>
	private int				g_nCarSel;
	/// <summary>
	/// Shared by both brake buttons, so a press on either one flips the same state.
	/// </summary>
	private bool			g_bBrake;
	public static string	g_strLabel4content;
	
	
	// 最初のステージは
	private int				g_n_CPU_CAR_Speed=-1;
	
	
	/////////////////////////////////
	// sound setting
	private void SndEffect_Init_T2()
	{
		// Adds one AudioSource to this GameObject for each BATTLE entry in the xml/UI_Snd text
		// asset, with the clip loaded from snd/ plus the entry's NAME. Entry order becomes the
		// sound ID used by SndEffect_Play, and the file must list at most 12 entries to fit the
		// array.
		sSndEffect = new AudioSource[12];
		
		TextAsset txtRef = (TextAsset)Resources.Load("xml/UI_Snd",typeof(TextAsset));
		int 		nAddCount=0;
		
		string xmlStr = txtRef.ToString();
		XMLInStream fileStream = new XMLInStream( xmlStr );
		// The lambda runs once per BATTLE element and advances nAddCount, so slots fill from 0
		// upward.
		fileStream.List("BATTLE", (XMLInStream entryStream)=>{
			string strSndName;
			entryStream.Attribute("NAME", out strSndName);
			
			sSndEffect[nAddCount] = (AudioSource)gameObject.AddComponent("AudioSource");
			AudioClip sSndClip = (AudioClip)Resources.Load("snd/" + strSndName, typeof(AudioClip));
			sSndEffect[nAddCount].clip = sSndClip;
			sSndEffect[nAddCount].volume = 1.0f;
			nAddCount++;
		});
	}
	
	private void Update_Image_PosMap()
	{
		// Loads the scene's minimap texture and then derives the centre and scale from image4's
		// on-screen rect, so it must run after the GUI is laid out. Update calls it once on the
		// first frame.
		int		nSceneID = gDat_Battle.g_s_nSceneID;
		
		image4.image = Resources.Load("map/" + XML_DB.g_lis_Scene[nSceneID].PosMapName) as Texture;
		g_fMapWidth = XML_DB.g_lis_Scene[nSceneID].PosMapSize;
		
		Rect rcMap = image4.getAbsoluteRect();
		g_fMap_Mid_X       = rcMap.x + rcMap.width/2;
		g_fMap_Mid_Y       = rcMap.y + rcMap.height/2;
		// Example: a 300-pixel wide map with PosMapSize 150 gives a ratio of 2, so 10 world units
		// move a dot 20 pixels.
		g_fMap_Mid_X_Ratio = rcMap.width/g_fMapWidth;
		g_fMap_Mid_Y_Ratio = rcMap.height/g_fMapWidth;
		
		// Hides the dots of unused car slots from g_nTotalCar up to 6. With 4 cars, i runs 4 to 6
		// and hides image19 to image21. Slots 0 and 1 have no case, so they are never hidden here.
		for (int i=g_nTotalCar; i<7; i++)
		{
			switch(i)
			{
			case 2:	image17.setEnabled(false);	break;
			case 3:	image18.setEnabled(false);	break;
			case 4:	image19.setEnabled(false);	break;
			case 5:	image20.setEnabled(false);	break;
			case 6:	image21.setEnabled(false);	break;
			}
		}
	}
	/// <summary>
	/// Silent when the sound switch is off; _ID must be a slot that SndEffect_Init_T2 filled.
	/// </summary>
	private void SndEffect_Play(int _ID)
	{
		if (g_nSet_SW_Snd==1)
		{
			sSndEffect[_ID].Play();
		}
	}
	
	/// <summary>
	/// Lays out the brake buttons and hint images for the current control type and restarts the
	/// hint fade by setting g_fEduOpt to 1.5. In type 1, both buttons move relative to where they
	/// are now. In type 0, button8 is placed absolutely at the bottom left and button9 is moved
	/// back by the same offsets, so switching types back and forth undoes the shift.
	/// </summary>
	private void Touch_Disp_Update()
	{
		CarAI	carAI = gobjs_Car[0].GetComponent<CarAI>();
		Rect	left = button8.getAbsoluteRect();
		Rect	right= button9.getAbsoluteRect();
		Vector2	vPos = new Vector2();
		Vector2	vPos2 = new Vector2();
		vPos.x = left.x;
		vPos.y = left.y;
		vPos2.x= right.x;
		vPos2.y= right.y;
		
		if (g_nPlayerControlType == 1)
		{
			image37.image = Resources.Load("game/zhongli") as Texture;
			carAI.g_PlayerControlType = 1;
			
			// Screen.width/64 and Screen.height/4 use integer division. On 1280x720 the buttons
			// move 20 pixels sideways and 180 pixels up.
			vPos.x -= Screen.width/64;
			vPos.y -= Screen.height/4;
			button8.setPosition(vPos);
			button8.setOpacity(0.1f);
			button8.setScale(1.5f);
			vPos2.x += Screen.width/64;
			vPos2.y -= Screen.height/4;
			button9.setPosition(vPos2);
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
			
			// The button is sized from screen width in both directions. On a 1400 pixel wide
			// screen it is 200 by 175 and sits 28 pixels from the left edge, with its bottom on
			// the screen bottom.
			button8.setWidth(Screen.width/7);
			button8.setHeight(Screen.width/8);
			vPos.x = Screen.width/35;
			vPos.y = Screen.height-Screen.width/8;
			button8.setPosition(vPos);
			button8.setOpacity(1);
			button8.setScale(1);
			vPos2.x -= Screen.width/64;
			vPos2.y += Screen.height/4;
			button9.setPosition(vPos2);
			button9.setOpacity(1);
			button9.setScale(1);
			image6.setEnabled(true);
			image7.setEnabled(true);
			
			g_fEduOpt = 1.5f;
			image8.setEnabled(true);
			image9.setEnabled(true);
			
			image2.setEnabled(false);
		}
	}
	
	/// <summary>
	/// Returns the component last set by Awake; null before any instance has woken.
	/// </summary>
	public static iGUICode_Scence2 getInstance()
	{
		return instance;
	}
	
	void Awake()
	{
		instance = this;
		// Keeps the display awake for the whole race.
		Screen.sleepTimeout = (int) SleepTimeout.NeverSleep; 
	}
	

	/// <summary>
	/// Cycles the camera view 0, 1, 2 and back to 0, saves it under tag 100 so later races start
	/// with it, and swaps the eye icon to match. Does nothing while the menu is open.
	/// </summary>
	public void image3_Click(iGUIImage caller)
	{
		if (g_nPopUpMenuStage == 1)		return;
		
		gDat_Battle.g_nSet_View ++;
		if (gDat_Battle.g_nSet_View > 2)		gDat_Battle.g_nSet_View = 0;
		ES2.Save(gDat_Battle.g_nSet_View, "BattleCar.DAT?tag=100");
		
		if (gDat_Battle.g_nSet_View==0)
		{
			image3.image = Resources.Load("game/eye_3")    as Texture;
		}
		else if (gDat_Battle.g_nSet_View==1)
		{
			image3.image = Resources.Load("game/eye_1_T0")    as Texture;
		}
		else if (gDat_Battle.g_nSet_View==2)
		{
			image3.image = Resources.Load("game/eye_1_T1")    as Texture;
		}
		
	}

	/// <summary>
	/// Hands the mode, item stocks and award total to the selection scene through PlayerPrefs and
	/// then loads build index 1. image53_Click does the same.
	/// </summary>
	public void image33_Click(iGUIImage caller)
	{
		// 再選択画面
		g_nTestValue = 888;
		PlayerPrefs.SetInt ("WordGUIStatus",1);
		PlayerPrefs.SetInt ("GameMode",g_nGameMode);
		PlayerPrefs.SetInt ("g_nRec_Item_Gun",g_nRec_Item_Gun);
		PlayerPrefs.SetInt ("g_nRec_Item_Speed",g_nRec_Item_Speed);
		PlayerPrefs.SetInt ("g_nRec_Item_Missile",g_nRec_Item_Missile);
		PlayerPrefs.SetInt ("g_nRec_Item_Mine",g_nRec_Item_Mine);
		PlayerPrefs.SetInt ("g_nRec_Acc_Score_New",g_nRec_Acc_Score_New);
		print("g_nRec_Acc_Score_New   " + g_nRec_Acc_Score_New);
		
		// 画面をリセット
		g_bReqGotoTrackSel = true;
		Application.LoadLevel(1);
	}
	public void image53_Click(iGUIImage caller)
	{
		// 再選択画面
		g_nTestValue = 888;
		PlayerPrefs.SetInt ("WordGUIStatus",1);
		PlayerPrefs.SetInt ("GameMode",g_nGameMode);
		PlayerPrefs.SetInt ("g_nRec_Item_Gun",g_nRec_Item_Gun);
		PlayerPrefs.SetInt ("g_nRec_Item_Speed",g_nRec_Item_Speed);
		PlayerPrefs.SetInt ("g_nRec_Item_Missile",g_nRec_Item_Missile);
		PlayerPrefs.SetInt ("g_nRec_Item_Mine",g_nRec_Item_Mine);
		PlayerPrefs.SetInt ("g_nRec_Acc_Score_New",g_nRec_Acc_Score_New);
		print("g_nRec_Acc_Score_New   " + g_nRec_Acc_Score_New);
		
		// 画面をリセット
		g_bReqGotoTrackSel = true;
		Application.LoadLevel(1);
	}
	
	/// <summary>
	/// Opens the pause menu. Time.timeScale 0 freezes physics and the countdown, which adds
	/// Time.deltaTime.
	/// </summary>
	public void image5_Click(iGUIImage caller)
	{
		// ポップアップメニュー
		if (g_nPopUpMenuStage == 1)		return;
		
		SndEffect_Play(4);
		container3.setEnabled(true);
		Time.timeScale = 0.0f;
		g_nPopUpMenuStage = 1;
	}

	/// <summary>
	/// Toggles between the two control types, re-lays the buttons and saves the choice under tag
	/// 101, which Start reads on the next race.
	/// </summary>
	public void image37_Click(iGUIImage caller)
	{
		if (g_nPopUpMenuStage == 1)		return;
		
		SndEffect_Play(4);
		if (g_nPlayerControlType == 0)
		{
			g_nPlayerControlType = 1;
		}
		else
		{
			g_nPlayerControlType = 0;
		}
		
		Touch_Disp_Update();
		ES2.Save(g_nPlayerControlType, "BattleCar.DAT?tag=101");
	}
	/// <summary>
	/// Closes the menu and restores normal time.
	/// </summary>
	public void image38_Click(iGUIImage caller)
	{
		g_nPopUpMenuStage = 0;
		SndEffect_Play(4);
		container3.setEnabled(false);
		Time.timeScale = 1.0f;
		
		g_nPopUpMenuStage = 0;
	}
	
	/// <summary>
	/// Restores Time.timeScale before leaving, because the time scale is global and would otherwise
	/// stay at 0 in the loaded scene. Unlike image33_Click, it does not write the award total to
	/// PlayerPrefs.
	/// </summary>
	public void image39_Click(iGUIImage caller)
	{
		g_nPopUpMenuStage = 0;
		SndEffect_Play(4);
		container3.setEnabled(false);
		Time.timeScale = 1.0f;
		
		g_nTestValue = 888;
		PlayerPrefs.SetInt ("WordGUIStatus",1);
		PlayerPrefs.SetInt ("GameMode",g_nGameMode);
		PlayerPrefs.SetInt ("g_nRec_Item_Gun",g_nRec_Item_Gun);
		PlayerPrefs.SetInt ("g_nRec_Item_Speed",g_nRec_Item_Speed);
		PlayerPrefs.SetInt ("g_nRec_Item_Missile",g_nRec_Item_Missile);
		PlayerPrefs.SetInt ("g_nRec_Item_Mine",g_nRec_Item_Mine);
		
		// 画面をリセット
		g_bReqGotoTrackSel = true;
		Application.LoadLevel(1);
	}

	/// <summary>
	/// Restarts from the pause menu. The music is stopped here and plays again when the reset
	/// countdown reaches the start.
	/// </summary>
	public void image40_Click(iGUIImage caller)
	{
		g_nPopUpMenuStage = 0;
		SndEffect_Play(4);
		bgmMusic.Stop();
		container3.setEnabled(false);
		reStartGame();
		Time.timeScale = 1.0f;
	}

	/// <summary>
	/// Moves to the next stage. Scene ID n maps to build index n+3, so scene 0 goes to level 3. The
	/// next scene ID, clamped to the last table entry, is saved as the track selection. The next
	/// level loads only if a next scene exists and its SL tag reads 0. A missing tag counts as 1,
	/// so otherwise the player returns to the selection scene.
	/// </summary>
	public void image34_Click(iGUIImage caller)
	{
		int			nNextLevel = gDat_Battle.g_s_nSceneID + 3;
		
		int 		nNextScene = gDat_Battle.g_s_nSceneID + 1;
		// With 8 scenes and scene ID 7, nNextScene clamps to 7 and the check below fails because 8
		// < 8 is false.
		if (nNextScene >= XML_DB.g_lis_Scene.Count)
		{
			nNextScene = XML_DB.g_lis_Scene.Count-1;
		}
		ES2.Save(nNextScene, "BattleCar_RT.DAT?tag=201");
		
		string	strDataTag = "SL" + nNextScene.ToString();
		int		nUnlock=1;
		if (ES2.Exists("BattleCar.DAT?tag=" + strDataTag))
		{
			nUnlock = ES2.Load<int>("BattleCar.DAT?tag=" + strDataTag);
		}
		
		if (gDat_Battle.g_s_nSceneID + 1 < XML_DB.g_lis_Scene.Count && nUnlock==0)
		{
			Application.LoadLevel(nNextLevel);
		}
		else
		{
			// 再選択画面
			g_nTestValue = 888;
			PlayerPrefs.SetInt ("WordGUIStatus",1);
			PlayerPrefs.SetInt ("GameMode",g_nGameMode);
			PlayerPrefs.SetInt ("g_nRec_Item_Gun",g_nRec_Item_Gun);
			PlayerPrefs.SetInt ("g_nRec_Item_Speed",g_nRec_Item_Speed);
			PlayerPrefs.SetInt ("g_nRec_Item_Missile",g_nRec_Item_Missile);
			PlayerPrefs.SetInt ("g_nRec_Item_Mine",g_nRec_Item_Mine);
			PlayerPrefs.SetInt ("g_nRec_Acc_Score_New",g_nRec_Acc_Score_New);
			
			// 画面をリセット
			g_bReqGotoTrackSel = true;
			Application.LoadLevel(1);
		}
	}
	
	/// <summary>
	/// Releasing a steering key clears the direction and returns the arrow image to normal size;
	/// pressing enlarges it to 1.2. These take effect only in control type 0.
	/// </summary>
	private void Act_Move_Left_KeyUp()
	{
		if (g_nPopUpMenuStage == 1)		return;	
		
		g_nPlayerMoveDir = 0;
		image7.setScale(1.0f);
	}
	private void Act_Move_Left_KeyDown()
	{
		if (g_nPopUpMenuStage == 1)		return;	
		
		g_nPlayerMoveDir = -1;
		image7.setScale(1.2f);
	}
	public void button1_ClickUp(iGUIButton caller)
	{
		Act_Move_Left_KeyUp();
	}
	public void button1_ClickDown(iGUIButton caller)
	{
		Act_Move_Left_KeyDown();
	}
	private void Act_Move_Right_KeyUp()
	{
		if (g_nPopUpMenuStage == 1)		return;	
		
		g_nPlayerMoveDir = 0;
		image6.setScale(1.0f);
	}
	private void Act_Move_Right_KeyDown()
	{
		if (g_nPopUpMenuStage == 1)		return;	
		
		g_nPlayerMoveDir = 1;
		image6.setScale(1.2f);
	}
	public void button2_ClickUp(iGUIButton caller)
	{
		Act_Move_Right_KeyUp();
	}
	public void button2_ClickDown(iGUIButton caller)
	{
		Act_Move_Right_KeyDown();
	}

	/// <summary>
	/// Releasing any item key only clears the item frame counter.
	/// </summary>
	private void Act_SpeedUp_KeyUp()
	{
		if (g_nPopUpMenuStage == 1)		return;	
		
		g_nItemClickTime = 0;
	}
	
	/// <summary>
	/// Sends command 5 to the player's CarAI only when it still has speed items. The label is
	/// refreshed from CarAI's count either way, so it shows the value after any use.
	/// </summary>
	private void Act_SpeedUp_KeyDown()
	{
		if (g_nPopUpMenuStage == 1)		return;	
		
		g_nItemClickTime = 1;
		
		CarAI		carAI = gobjs_Car[0].GetComponent<CarAI>();
		                            
		if (carAI.g_nItem_Speed>0)
		{
			carAI.Car_Touch_Ctrl (5);
			g_nSpeedUpStage = 1;
		}
		
		g_nRec_Item_Speed = carAI.g_nItem_Speed;
		button10.label.text = g_nRec_Item_Speed.ToString();
	}
	public void button10_ClickUp(iGUIButton caller)
	{
		Act_SpeedUp_KeyUp();
	}
	public void button10_ClickDown(iGUIButton caller)
	{
		Act_SpeedUp_KeyDown();
	}
	

	private void Act_Gun_KeyUp()
	{
		if (g_nPopUpMenuStage == 1)		return;	
		
		g_nItemClickTime = 0;
	}
	
	/// <summary>
	/// Same pattern as the speed item: command 2 is sent only with gun stock left, and the count is
	/// read back from CarAI.
	/// </summary>
	private void Act_Gun_KeyDown()
	{
		if (g_nPopUpMenuStage == 1)		return;	
		
		g_nItemClickTime = 1;
		
		CarAI		carAI = gobjs_Car[0].GetComponent<CarAI>();
		                            
		if (carAI.g_nItem_Gun>0)
		{
			carAI.Car_Touch_Ctrl (2);
		}
		
		g_nRec_Item_Gun = carAI.g_nItem_Gun;
		button11.label.text = g_nRec_Item_Gun.ToString();
	}
	public void button11_ClickUp(iGUIButton caller)
	{
		Act_Gun_KeyUp();
	}
	public void button11_ClickDown(iGUIButton caller)
	{
		Act_Gun_KeyDown();
	}
	
	/// <summary>
	/// Brake is a toggle on key down, so key up does nothing. The scale values for on/off depend on
	/// the control type. Act_Brake_Left duplicates this for button9.
	/// </summary>
	private void Act_Brake_KeyDown()
	{
		if (g_nPopUpMenuStage == 1)		return;	
		
		if (g_bBrake==false)
		{
			g_bBrake = true;
		}
		else
		{
			g_bBrake = false;
		}
		
		// The "off" scales of 1.0 and 1.5 match the sizes Touch_Disp_Update gives each control
		// type, so turning the brake off restores the layout size.
		if (g_bBrake)
		{
			if (g_nPlayerControlType == 0)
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
			CarAI		playerAI = gobjs_Car[0].GetComponent<CarAI>();
			// Command 6 is sent when the brake turns on and command 7 when it turns off.
			playerAI.Car_Touch_Ctrl (6);
		}
		else
		{
			if (g_nPlayerControlType == 0)
			{
				button8.setScale(1.0f);
				button9.setScale(1.0f);
			}
			else
			{
				button8.setScale(1.5f);
				button9.setScale(1.5f);
			}
			
			CarAI		playerAI = gobjs_Car[0].GetComponent<CarAI>();
			playerAI.Car_Touch_Ctrl (7);
		}
	}
	public void button8_ClickUp(iGUIButton caller)
	{
	}
	public void button8_ClickDown(iGUIButton caller)
	{
		Act_Brake_KeyDown();
	}
	
	/// <summary>
	/// Flips the same g_bBrake as Act_Brake_KeyDown, so the two buttons always show and send one
	/// shared state.
	/// </summary>
	private void Act_Brake_Left()
	{
		if (g_nPopUpMenuStage == 1)		return;
		if (g_bBrake==false)
		{
			g_bBrake = true;
		}
		else
		{
			g_bBrake = false;
		}
		
		if (g_bBrake)
		{
			if (g_nPlayerControlType == 0)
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
			CarAI		playerAI = gobjs_Car[0].GetComponent<CarAI>();
			playerAI.Car_Touch_Ctrl (6);
		}
		else
		{
			if (g_nPlayerControlType == 0)
			{
				button8.setScale(1.0f);
				button9.setScale(1.0f);
			}
			else
			{
				button8.setScale(1.5f);
				button9.setScale(1.5f);
			}
			
			CarAI		playerAI = gobjs_Car[0].GetComponent<CarAI>();
			playerAI.Car_Touch_Ctrl (7);
		}
	}
	public void button9_ClickUp(iGUIButton caller)
	{
	}
	public void button9_ClickDown(iGUIButton caller)
	{
		Act_Brake_Left();
	}

	
	private void Act_Missile_KeyUp()
	{
		if (g_nPopUpMenuStage == 1)		return;	
		
		g_nItemClickTime = 0;
	}
	
	/// <summary>
	/// Missile item: command 3 is sent only while stock remains, then the label is synced from
	/// CarAI.
	/// </summary>
	private void Act_Missile_KeyDown()
	{
		if (g_nPopUpMenuStage == 1)		return;	
		
		g_nItemClickTime = 1;
		
		CarAI		carAI = gobjs_Car[0].GetComponent<CarAI>();
		                            
		if (carAI.g_nItem_Missile>0)
		{
			carAI.Car_Touch_Ctrl (3);
		}
		
		g_nRec_Item_Missile = carAI.g_nItem_Missile;
		button12.label.text = g_nRec_Item_Missile.ToString();
	}
	public void button12_ClickUp(iGUIButton caller)
	{
		Act_Missile_KeyUp();
	}
	public void button12_ClickDown(iGUIButton caller)
	{
		Act_Missile_KeyDown();
	}
	
	private void Act_Mine_KeyUp()
	{
		if (g_nPopUpMenuStage == 1)		return;	
		
		g_nItemClickTime = 0;
	}
	
	/// <summary>
	/// Mine item: command 4 is sent only while stock remains, then the label is synced from CarAI.
	/// </summary>
	private void Act_Mine_KeyDown()
	{
		if (g_nPopUpMenuStage == 1)		return;	
		
		g_nItemClickTime = 1;
		
		CarAI		carAI = gobjs_Car[0].GetComponent<CarAI>();
		                            
		if (carAI.g_nItem_Mine>0)
		{
			carAI.Car_Touch_Ctrl (4);
		}
		
		g_nRec_Item_Mine = carAI.g_nItem_Mine;
		button13.label.text = g_nRec_Item_Mine.ToString();
	}
	public void button13_ClickUp(iGUIButton caller)
	{
		Act_Mine_KeyUp();
	}
	public void button13_ClickDown(iGUIButton caller)
	{
		Act_Mine_KeyDown();
	}

	/// <summary>
	/// Resets the race in place. The camera FOV returns to 60, which stops the image13/14 flashing
	/// that needs more than 60.1. Traps are disabled, the cars are destroyed and rebuilt, and the
	/// countdown fields are zeroed so the 3-2-1 sequence and release run again. The rebuilt player
	/// car gets the current g_nRec_Item stocks, so items already used stay used.
	/// </summary>
	void reStartGame()
	{
		camfollow.CamFOV =60.0f;
		image13.setEnabled (false);
		image14.setEnabled (false);
		
		CreateTraps.g_b_Allow = false;
		
		for (int i=0; i<g_nTotalCar; i++)
		{
			// Runs with the current g_nTotalCar, before Create_Cars may recompute it.
			Destroy (gobjs_Car[i]);			
		}
		
		g_nItemClickTime =0;
		g_nTurnClickTime =0;
		
		Create_Cars ();
		
		container1.setEnabled (true);
		container2.setEnabled (false);
		
		g_fBattleStartCountDown=0.0f;
		g_nBattleStart = 0;
		g_nBattleStartCountDownStage=0;
		g_n_CPU_CAR_Speed=-1;
		g_bBrake=false;
	}
	
	/// <summary>
	/// Restarts without stopping the music or changing Time.timeScale, unlike image40_Click.
	/// </summary>
	public void image35_Click(iGUIImage caller)
	{
		
		reStartGame();
	}
	/// <summary>
	/// Spawns g_nTotalCar cars at objects tagged Pos0, Pos1 and so on. Car 0 uses the player's
	/// selection and stocks, and CPU car i uses entry i-1 of the scene's NPC_Car and Car_LineID
	/// lists. Each CarAI gets its lap count, stats and items. The player's CarAI also gets player
	/// control and becomes the camera target. Nothing is created when the scene ID is outside the
	/// scene table.
	/// </summary>
	private void Create_Cars()
	{
		GameObject		gobjStart;
		int				nCreateCar;
		string[]		strItems;
		string[]		strItems2;
		int				i;
	
		int			nSceneID = gDat_Battle.g_s_nSceneID;
		
		int				nValNPC=0;
		int				nValCar=0;
		
		// Later rules override earlier ones: AutoRun forces 2 cars, then mode 1 sets 4 to 7 cars
		// by scene ID. A mode 1 scene ID above 7 keeps whatever count was set before.
		if (g_nGameMode==2)
		{
			g_nTotalCar = 1;
		}
		else if (g_nGameMode==3)
		{
			g_nTotalCar = 2;
		}
		
		if (g_b_AutoRun == true)
		{
			g_nTotalCar = 2;
		}
		
		if (g_nGameMode==1)
		{
			switch(gDat_Battle.g_s_nSceneID)
			{
				case 0:	  g_nTotalCar = 4; 		break;
				case 1:	  g_nTotalCar = 4; 		break;
				case 2:	  g_nTotalCar = 5; 		break;
				case 3:	  g_nTotalCar = 5; 		break;
				case 4:	  g_nTotalCar = 6; 		break;
				case 5:	  g_nTotalCar = 6; 		break;
				case 6:	  g_nTotalCar = 7; 		break;
				case 7:	  g_nTotalCar = 7; 		break;
			}
		}
	
		if (nSceneID>=0 && nSceneID<XML_DB.g_lis_Scene.Count)
		{
			for (i=0; i<g_nTotalCar; i++)
			{
				// Mode 2 puts its single car at Pos7, and mode 3 puts the CPU car at Pos7.
				gobjStart = GameObject.FindWithTag ("Pos" + i.ToString());
				
				if (g_nGameMode==2)
				{
					// 単一の目的地に到達が目標
					gobjStart = GameObject.FindWithTag ("Pos7");
				}
				if (g_nGameMode==3 && i==1)
				{
					// 逆走コース
					gobjStart = GameObject.FindWithTag ("Pos7");
				}
				
				Vector3		v3Creator = gobjStart.transform.position;
				Vector3 	euler = new Vector3(0, 0, 0);
				Quaternion 	angle = Quaternion.Euler(euler);
			
				// Lifts the spawn point slightly above the marker.
				v3Creator.y += 0.13f;
				
				strItems =  XML_DB.g_lis_Scene[nSceneID].NPC_Car.Split ('_');
				
				if (i==0)
				{
					// 主角だけ選択した車種
					nCreateCar = g_nCarSel;
				}
				else
				{
					string strValue = strItems[i-1];
					// NPC_Car must hold at least g_nTotalCar-1 underscore-separated integers.
					// int.Parse throws on a missing or non-numeric entry, and this parse also runs
					// in mode 3 before its value is replaced.
					nValNPC = int.Parse(strValue);
					
					if (g_nGameMode==3)
					{
						// 一番目のNPCを使いまって、以下のステージNPCはAIモードに変更する
						nValNPC = gDat_Battle.g_s_nSceneID + 1;
						
						if (nValNPC >= XML_DB.g_lis_Car.Count)
						{
							nValNPC = XML_DB.g_lis_Car.Count - 1;
						}
					}
					
					nCreateCar = nValNPC;
				}
				
				// The prefab comes from PreFab/ plus the car's PreFabName. Resources.Load returns
				// null when no such asset exists, and then Instantiate fails.
				GameObject 	carRes   = (GameObject)Resources.Load("PreFab/" + XML_DB.g_lis_Car[nCreateCar].PreFabName,typeof(GameObject));
				gobjs_Car[i]     = Instantiate(carRes, v3Creator, angle) as GameObject;
				
				CarAI carAI = gobjs_Car[i].GetComponent<CarAI>();
				carAI.Set_Init_Rot (gobjStart.transform.eulerAngles.y);
				
				// Lane numbers start at 1 for the player's car.
				carAI.nLine   			= i+1;
				carAI.g_bPlayerControl 	= false;
				
				carAI.g_nSet_SW_Snd   = g_nSet_SW_Snd;
				carAI.g_nSet_SW_Vibra = g_nSet_SW_Vibra;
				
				// Mode 1 laps by scene: 1 for scenes 0-1, 2 for scenes 2-4, and 3 for scenes 5-7
				// and any other ID. Mode 2 uses 100, mode 3 uses 6, and AutoRun overrides all of
				// these with 1.
				if (g_nGameMode==1)
				{
					carAI.g_nRace_TotalCircle = 3;
					switch(gDat_Battle.g_s_nSceneID)
					{
						case 0:	  carAI.g_nRace_TotalCircle = 1; 		break;
						case 1:	  carAI.g_nRace_TotalCircle = 1; 		break;
						case 2:	  carAI.g_nRace_TotalCircle = 2; 		break;
						case 3:	  carAI.g_nRace_TotalCircle = 2; 		break;
						case 4:	  carAI.g_nRace_TotalCircle = 2; 		break;
						case 5:	  carAI.g_nRace_TotalCircle = 3; 		break;
						case 6:	  carAI.g_nRace_TotalCircle = 3; 		break;
						case 7:	  carAI.g_nRace_TotalCircle = 3; 		break;
					}
				}
				else if (g_nGameMode==2)
				{
					carAI.g_nRace_TotalCircle = 100;		
				}
				else if (g_nGameMode==3)
				{
					carAI.g_nRace_TotalCircle = 6;		
				}
				
				if (g_b_AutoRun == true)
				{
					carAI.g_nRace_TotalCircle = 1;		
				}
				
				if (i==0)
				{
					carAI.nSpeed     		  = XML_DB.g_lis_Car[nCreateCar].Speed;
				}
				else
				{
					carAI.nSpeed     		  = XML_DB.g_lis_Car[nCreateCar].Speed;
				}
				
				carAI.g_nArmor     		= XML_DB.g_lis_Car [nCreateCar].Acc;
				carAI.g_nControl   		= XML_DB.g_lis_Car [nCreateCar].Control;
				
				
				// These large stocks apply to CPU cars; car 0 has them replaced by the recorded
				// player stocks below.
				carAI.g_nItem_Gun   	= 1000;
				carAI.g_nItem_Speed 	= 100;
				carAI.g_nItem_Missile   = 100;
				carAI.g_nItem_Mine  	= 100;
				
				////////////////////////////////////////
				// レースコース設定
				carAI.g_nRaceTrackLineID = 0;
				carAI.g_nGameMode 		 = g_nGameMode;
				
				// Starting life of 500 matches the value Start gives progressBar1 in mode 2.
				carAI.g_nLife            =500;
				
				if (i>0)
				{
					strItems2 =  XML_DB.g_lis_Scene[nSceneID].Car_LineID.Split ('_');
					string strValue2 = strItems2[i-1];
					nValCar = int.Parse(strValue2);
					carAI.g_nRaceTrackLineID = nValCar;
				}
				
				if (i==0)
				{
					carAI.g_nItem_Gun   	= g_nRec_Item_Gun   ;
					carAI.g_nItem_Speed 	= g_nRec_Item_Speed ;
					carAI.g_nItem_Missile   = g_nRec_Item_Missile;
					carAI.g_nItem_Mine  	= g_nRec_Item_Mine  ;
					
					if (g_b_AutoRun == true)
					{
						carAI.g_bPlayerControl 	= false;
					}
					else
					{
						carAI.g_bPlayerControl 	= true;
					}
				
					carAI.g_PlayerControlType = g_nPlayerControlType;
					
					// Needs the main camera to carry a camfollow component; the camera then
					// follows car 0.
					camfollow carScr = Camera.main.GetComponent(typeof(camfollow)) as camfollow;
					carScr.target = gobjs_Car[0].transform;
				}
			}
		}
	}
	
	/// <summary>
	/// Reads every persisted value before the first Update builds the race. Each ES2 tag is loaded
	/// only if it exists, so missing data keeps the field defaults. BattleCar_RT holds per-run
	/// values: car, items, mode, track, no-restart flag and award total. BattleCar holds settings:
	/// control type and the sound, music and vibration switches.
	/// </summary>
	void Start ()
	{
		root1.dynamicFontResizing = true;
		image13.setEnabled (false);
		image14.setEnabled (false);
		
		
		/////////////////////////////////
		// 車種= preload時間永久保管
		if (ES2.Exists("BattleCar_RT.DAT?tag=1"))
		{
			g_nCarSel	= ES2.Load<int>("BattleCar_RT.DAT?tag=1");
		}
	
		if (ES2.Exists("BattleCar_RT.DAT?tag=2"))
		{
			g_nRec_Item_Gun 	= ES2.Load<int>("BattleCar_RT.DAT?tag=2");
		}
		
		if (ES2.Exists("BattleCar_RT.DAT?tag=3"))
		{
			g_nRec_Item_Speed 	= ES2.Load<int>("BattleCar_RT.DAT?tag=3");
		}
		
		if (ES2.Exists("BattleCar_RT.DAT?tag=4"))
		{
			g_nRec_Item_Missile 		= ES2.Load<int>("BattleCar_RT.DAT?tag=4");
		}
		if (ES2.Exists("BattleCar_RT.DAT?tag=5"))
		{
			g_nRec_Item_Mine 		= ES2.Load<int>("BattleCar_RT.DAT?tag=5");
		}
		
		if (ES2.Exists("BattleCar.DAT?tag=101"))
		{
			g_nSet_Ctrl 		= ES2.Load<int>("BattleCar.DAT?tag=101");
		}
		
		////////////////////////////////
		// system setting
		if (ES2.Exists("BattleCar.DAT?tag=102"))
		{
			g_nSet_SW_Snd 		= ES2.Load<int>("BattleCar.DAT?tag=102");
		}
		if (ES2.Exists("BattleCar.DAT?tag=103"))
		{
			g_nSet_SW_Music 		= ES2.Load<int>("BattleCar.DAT?tag=103");
		}
		if (ES2.Exists("BattleCar.DAT?tag=104"))
		{
			g_nSet_SW_Vibra 		= ES2.Load<int>("BattleCar.DAT?tag=104");
		}
		
		// 上一個画面から受け取る
		if (ES2.Exists("BattleCar_RT.DAT?tag=200"))
		{
			g_nGameMode 		= ES2.Load<int>("BattleCar_RT.DAT?tag=200");
		}
		
		if (ES2.Exists("BattleCar_RT.DAT?tag=201"))
		{
			g_nTrackSel 		= ES2.Load<int>("BattleCar_RT.DAT?tag=201");
		}
		
		if (ES2.Exists("BattleCar_RT.DAT?tag=NoRestart"))
		{
			g_n_No_Restart 		= ES2.Load<int>("BattleCar_RT.DAT?tag=NoRestart");
		}
		
		print("game mode   " + g_nGameMode);
		
		g_nPlayerControlType = g_nSet_Ctrl;
		if (g_nPlayerControlType == 1)
		{
			image37.image = Resources.Load("game/zhongli") as Texture;
		}
		else
		{
			image37.image = Resources.Load("game/chuping") as Texture;
		}
		
		// Mode 2 has only the player's car, so every CPU dot including image16 is hidden. Mode 3
		// keeps image16 for its single CPU car.
		if (g_nGameMode == 2)
		{
			image22.image = Resources.Load("game/TEXT_Life")  as Texture;
			image23.image = Resources.Load("game/TEXT_Score") as Texture;
			
			progressBar1.setEnabled(true);
			progressBar1.value=500.0f;
		
			label1.setEnabled(false);
			
			image16.setEnabled(false);
			image17.setEnabled(false);
			image18.setEnabled(false);
			image19.setEnabled(false);
			image20.setEnabled(false);
			image21.setEnabled(false);
		}
		else if (g_nGameMode == 3)
		{
			image17.setEnabled(false);
			image18.setEnabled(false);
			image19.setEnabled(false);
			image20.setEnabled(false);
			image21.setEnabled(false);
			
			image23.image = Resources.Load("game/TEXT_Distance") as Texture;
		}
		
		// Chooses the eye icon from the saved view setting, matching image3_Click.
		if (gDat_Battle.g_nSet_View==0)
		{
			image3.image = Resources.Load("game/eye_3")    as Texture;
		}
		else if (gDat_Battle.g_nSet_View==1)
		{
			image3.image = Resources.Load("game/eye_1_T0")    as Texture;
		}
		else if (gDat_Battle.g_nSet_View==2)
		{
			image3.image = Resources.Load("game/eye_1_T1")    as Texture;
		}
		
		// The hint fade and the ten-frame UI throttle count frames, so their timing assumes this
		// rate.
		Application.targetFrameRate = 30;
		
		////////////////////////////////
		// sound setting
		SndEffect_Init_T2();

		////////////////////////////////
		// GUI resizeing
		float fSizeCommon;
		
		// Scales labels linearly with screen width: 800 pixels gives 1.0, 1280 gives 1.5 and 320
		// gives 0.5.
		fSizeCommon = 1.0f+0.5f*(Screen.width-800)/480.0f;
		
		label1.setScale(fSizeCommon);
		label2.setScale(fSizeCommon);
		label3.setScale(fSizeCommon);
		label4.setScale(fSizeCommon);
		label5.setScale(fSizeCommon);
		label6.setScale(fSizeCommon);
		label7.setScale(fSizeCommon);
		label8.setScale(fSizeCommon);
		label9.setScale(fSizeCommon);
		label10.setScale(fSizeCommon);
		label11.setScale(fSizeCommon);
		label12.setScale(fSizeCommon);
		
		////////////////////////////////
		// get create prefab ready
		gobjs_Car = new GameObject[7];
		
		
		//////////////////////////
		// UI update
		button10.label.text = g_nRec_Item_Speed.ToString();
		button11.label.text = g_nRec_Item_Gun.ToString();
		button12.label.text = g_nRec_Item_Missile.ToString();
		button13.label.text = g_nRec_Item_Mine.ToString();
		
		if (ES2.Exists("BattleCar_RT.DAT?tag=10"))
		{
			g_nRec_Acc_Score_New 		= ES2.Load<int>("BattleCar_RT.DAT?tag=10");
			print("score new " + g_nRec_Acc_Score_New);
		}
	}
	
	/// <summary>
	/// Turns the speedometer needle to 60 degrees plus the rounded speed, where speed is velocity
	/// magnitude times 14, the same value label4 shows as km/h. At 5 units per second the speed
	/// reads 70 and the needle sits at 130.
	/// </summary>
	private void Meter_update()
	{
		CarAI		playerAI   = gobjs_Car[0].GetComponent<CarAI>();
		
		float		fSpeed;
		
		fSpeed = Mathf.Round(playerAI.rigidbody.velocity.magnitude * 14);
		image41.setRotation (60+fSpeed);
	}
	
	/// <summary>
	/// Places one minimap dot per car from its world x and z. x is negated and z added around the
	/// map centre, and half the dot size is subtracted so the dot is centred. Example: ratio 2,
	/// centre (400, 300), dot 20x20 and car at x 10, z 5 give position (370, 300).
	/// </summary>
	private void MapPos_update()
	{
		Rect		imgRec;
		float		fX;
		float		fY;
		
		Vector2		newPos = new Vector2();
		
		imgRec = image15.getAbsoluteRect();
		
		for (int i=0; i<g_nTotalCar; i++)
		{
			switch(i)
			{
				case 0:		imgRec = image15.getAbsoluteRect();		break;
				case 1:		imgRec = image16.getAbsoluteRect();		break;
				case 2:		imgRec = image17.getAbsoluteRect();		break;
				case 3:		imgRec = image18.getAbsoluteRect();		break;	
				case 4:		imgRec = image19.getAbsoluteRect();		break;				
				case 5:		imgRec = image20.getAbsoluteRect();		break;				
				case 6:		imgRec = image21.getAbsoluteRect();		break;	
			}
			
			fX = gobjs_Car[i].transform.position.x * g_fMap_Mid_X_Ratio;
			fY = gobjs_Car[i].transform.position.z * g_fMap_Mid_Y_Ratio;
			imgRec.x = fX;
			imgRec.y = fY;
			newPos.x = -imgRec.x + g_fMap_Mid_X-imgRec.width/2;
			newPos.y =  imgRec.y + g_fMap_Mid_Y-imgRec.height/2;
			
			switch(i)
			{
				case 0:		image15.setPosition(newPos);		break;
				case 1:		image16.setPosition(newPos);		break;
				case 2:		image17.setPosition(newPos);		break;
				case 3:		image18.setPosition(newPos);		break;		
				case 4:		image19.setPosition(newPos);		break;				
				case 5:		image20.setPosition(newPos);		break;					
				case 6:		image21.setPosition(newPos);		break;					
			}
		}
	}
	
	/////////////////////////////////
	// シミュレーター くるま操作
	void Sim_Keyboard()
	{
		if (Input.GetKeyDown(KeyCode.Q))
		{
			Act_SpeedUp_KeyDown();
		}
		if (Input.GetKeyUp(KeyCode.Q))
		{
			Act_SpeedUp_KeyUp();
		}
		
		if (Input.GetKeyDown(KeyCode.S))
		{
			Act_Gun_KeyDown();
		}
		if (Input.GetKeyUp(KeyCode.S))
		{
			Act_Gun_KeyUp();
		}
		
		if (Input.GetKeyDown(KeyCode.W))
		{
			Act_Missile_KeyDown();
		}
		if (Input.GetKeyUp(KeyCode.W))
		{
			Act_Missile_KeyUp();
		}
		
		if (Input.GetKeyDown(KeyCode.E))
		{
			Act_Mine_KeyDown();
		}
		if (Input.GetKeyUp(KeyCode.E))
		{
			Act_Mine_KeyUp();
		}
		
		if (Input.GetKeyDown(KeyCode.S))
		{
			Act_Brake_KeyDown();
		}
		
		if (Input.GetKeyDown(KeyCode.A))
		{
			Act_Move_Left_KeyDown();
		}
		if (Input.GetKeyUp(KeyCode.A))
		{
			Act_Move_Left_KeyUp();
		}
		
		if (Input.GetKeyDown(KeyCode.D))
		{
			Act_Move_Right_KeyDown();
		}
		if (Input.GetKeyUp(KeyCode.D))
		{
			Act_Move_Right_KeyUp();
		}
	}
	
	/// <summary>
	/// Sets CPU speed with hysteresis. Reaching 1st or 2nd switches CPU cars to 0.915 plus 0.005
	/// per scene ID, which is 0.935 at scene 4. Falling below 3rd returns them to 0.85. 3rd place
	/// keeps the current setting, and the value is pushed to CPU CarAIs only when the state
	/// changes.
	/// </summary>
	private void Monitor_CPU_Car_Speed(int _PlayerRank)
	{
		bool	bChg=false;
		float	fCPU_Speed = 0.94f;
		
		if (g_n_CPU_CAR_Speed==-1 && _PlayerRank<3)
		{
			g_n_CPU_CAR_Speed = 1;
			bChg = true;
			fCPU_Speed = 0.915f + 0.005f * gDat_Battle.g_s_nSceneID; 
		}
		else if (g_n_CPU_CAR_Speed==1 && _PlayerRank>3)
		{
			g_n_CPU_CAR_Speed = -1;
			bChg = true;
			fCPU_Speed = 0.85f; 
		}
		
		if (bChg == true)
		{
			CarAI	cpuAI;
			for (int i=1; i<g_nTotalCar; i++)
			{
				cpuAI = gobjs_Car[i].GetComponent<CarAI>();
				cpuAI.g_f_CPU_Car_Speed = fCPU_Speed;
			}
		}
	}
	
	void Update ()
	{
		
		Sim_Keyboard();
		
		bool	bPlayerGood = false;
		
		// One-time setup on the first frame, after Start has loaded the mode and allocated
		// gobjs_Car.
		if (g_bInitPlay == true)
		{
			g_bInitPlay = false;
			
			Create_Cars ();
			
			// Map　位置の表示
			Update_Image_PosMap();
			
			// タッチメニューの表示変更
			Touch_Disp_Update();
			
			string[]	strItems;
			int       nSceneID = gDat_Battle.g_s_nSceneID;
			
			if (g_nGameMode == 2)
			{
				// The prize text must have two underscore-separated integers; for example
				// "1000_50" sets a target distance of 1000 and an award of 50.
				strItems =  XML_DB.g_lis_Scene [nSceneID].PrizeType1.Split ('_');
				g_nTg_Dist  = int.Parse(strItems[0]);
				g_nTg_Award = int.Parse(strItems[1]);
			}
			else if (g_nGameMode == 3)
			{
				strItems =  XML_DB.g_lis_Scene [nSceneID].PrizeType2.Split ('_');
				g_nTg_Dist  = int.Parse(strItems[0]);
				g_nTg_Award = int.Parse(strItems[1]);
			}
			
		}
		
		//////////////////////////
		// タッチパネルメニュー消し
		if (g_fEduOpt > 0)
		{
			g_fEduOpt -= 0.04f;
			
			if (g_nPlayerControlType == 0)
			{
				image8.setOpacity(g_fEduOpt);
				image9.setOpacity(g_fEduOpt);
				if (g_fEduOpt <= 0)
				{
					image8.setEnabled(false);
					image9.setEnabled(false);
				}
			}
			else
			{
				image2.setOpacity(g_fEduOpt);
				if (g_fEduOpt <= 0)
				{
					image2.setEnabled(false);
				}
			}
			
			g_nPlayerMoveDir = 0;
		}
		
		//////////////////////////
		// Android menu mode control
		if (Application.platform == RuntimePlatform.Android)
		{
			if (Input.GetKey(KeyCode.Escape) == false && Input.GetKey(KeyCode.Menu) == false)
			{
				if (g_nPopUpMenuStage == 11)
				{
					g_nPopUpMenuStage = 1;
				}
				else if (g_nPopUpMenuStage == 10)
				{
					g_nPopUpMenuStage = 0;
				}
			}
			
			if (Input.GetKey(KeyCode.Escape) == true || Input.GetKey(KeyCode.Menu) == true)
			{
				if (g_nPopUpMenuStage == 0)
				{
					// ポップアップメニュー
					SndEffect_Play(4);
					container3.setEnabled(true);
					Time.timeScale = 0.0f;
					g_nPopUpMenuStage = 11;
				}
				else if (g_nPopUpMenuStage == 1)
				{
					SndEffect_Play(4);
					container3.setEnabled(false);
					Time.timeScale = 1.0f;
					g_nPopUpMenuStage = 10;
				}
			}
		}
		
		int 			i=0;
		CarAI			carAI;
		
		//////////////////////////
		// 画面の開始時１
		if (g_nBattleStartCountDownStage<9)
		{
			// Before release, steering is held at 0.
			if (g_nBattleStart == 0) g_nPlayerMoveDir = 0;
			g_fBattleStartCountDown+= Time.deltaTime;
			if (g_fBattleStartCountDown>=1.0f && g_nBattleStartCountDownStage==0)
			{
				image11.setEnabled (true);
				image11.setOpacity (1.0f);
				image11.image = Resources.Load("game/CoutDown_3") as Texture;
				image11.fadeTo (0.0f, 1.0f);
				g_nBattleStartCountDownStage = 1;
				SndEffect_Play(0);
			}
			if (g_fBattleStartCountDown>2.0f && g_fBattleStartCountDown<3.0f)
			{
				if (g_nBattleStartCountDownStage == 1)
				{
					image11.setOpacity (1.0f);
					image11.image = Resources.Load("game/CoutDown_2") as Texture;
					image11.fadeTo (0.0f, 1.0f);
					g_nBattleStartCountDownStage = 2;
					SndEffect_Play(1);
				}
				image11.image = Resources.Load("game/CoutDown_2") as Texture;
			}
			else if (g_fBattleStartCountDown>3.0f && g_fBattleStartCountDown<4)
			{
				if (g_nBattleStartCountDownStage == 2)
				{
					image11.setOpacity (1.0f);
					image11.image = Resources.Load("game/CoutDown_1") as Texture;
					image11.fadeTo (0.0f, 1.0f);
					g_nBattleStartCountDownStage = 3;
					SndEffect_Play(2);
				}
			}
			else if (g_fBattleStartCountDown>4.0f && g_fBattleStartCountDown<5)
			{
				if (g_nBattleStartCountDownStage == 3)
				{
					g_nBattleStartCountDownStage = 8;
					
					for (i=0; i<g_nTotalCar; i++)
					{
						carAI = gobjs_Car[i].GetComponent<CarAI>();
						// Releases every car and allows traps; image12 then grows threefold while
						// fading over one second.
						carAI.RunStart(1);
						g_nBattleStart = 1;
					}
					
					CreateTraps.g_b_Allow = true;
					
					image11.setEnabled (false);
					image12.setEnabled (true);
					image12.setOpacity (1.0f);
					image12.setScale (1.0f);
					image12.fadeTo (0.0f, 1.0f);
					image12.scaleTo (3.0f, 1.0f);
					
					SndEffect_Play(3);
					
					if (g_nSet_SW_Music==1)
					{
						bgmMusic.Play ();
						bgmMusic.loop = true;
					}
				}
			}
			else if (g_fBattleStartCountDown>7.0f && g_nBattleStartCountDownStage==8)
			{
				g_nBattleStartCountDownStage = 9;
				image12.setEnabled (false);
			}
		}
		
		//////////////////////////
		// 動作
		MapPos_update ();
		Meter_update ();
		
		
		// Advances the frame counters; a new item press within four frames of a turn press clears
		// the turn counter.
		if (g_nItemClickTime > 0)		g_nItemClickTime++;
		if (g_nTurnClickTime > 0)		g_nTurnClickTime++;
		
		if (g_nItemClickTime>0 && g_nTurnClickTime>0 && g_nTurnClickTime<5)
		{
			g_nTurnClickTime = 0;
		}
		
		if (g_nItemClickTime>5)		g_nItemClickTime =0;
		
		g_nGlobalRunCount ++;
		carAI = gobjs_Car[0].GetComponent<CarAI>();
		// While FOV is above 60.1 after the start, image13 shows on frames where the counter mod 6
		// is 0 and image14 where it is 3, so each appears one frame in six.
		if (camfollow.CamFOV>60.1f && g_nBattleStart==1)
		{
			if (g_nGlobalRunCount%6==0)
			{
				image13.setEnabled (true);
				image14.setEnabled (false);
			}
			else if (g_nGlobalRunCount%6==3)
			{
				image13.setEnabled (false);
				image14.setEnabled (true);
			}
			else
			{
				image13.setEnabled (false);
				image14.setEnabled (false);
			}
		}
		else
		{
			image13.setEnabled (false);
			image14.setEnabled (false);
		}
		
		/////////////////////////////////
		// ゲームプレイの主処理
		for (i=0; i<g_nTotalCar; i++)
		{
			carAI = gobjs_Car[i].GetComponent<CarAI>();
			
			if (carAI.g_bRun == true && carAI.g_nRunStage == 1)
			{
				carAI.g_faccRaceTime += Time.deltaTime;
			}
		}
		
		// In control type 0, a steering command goes out every frame: 0 left, 1 right, -1 none.
		if (g_nPlayerControlType==0)
		{
			if (g_nPlayerMoveDir == -1)
			{
				carAI = gobjs_Car[0].GetComponent<CarAI>();
				carAI.Car_Touch_Ctrl (0);
			}
			
			if (g_nPlayerMoveDir == 1)
			{
				carAI = gobjs_Car[0].GetComponent<CarAI>();
				carAI.Car_Touch_Ctrl (1);
			}
			
			if (g_nPlayerMoveDir == 0)
			{
				carAI = gobjs_Car[0].GetComponent<CarAI>();
				carAI.Car_Touch_Ctrl (-1);
			}
		}

		// Shows the player's current steer angle every frame.
		label14.label.text = gobjs_Car[0].GetComponent<CarAI>().g_fRT_SteerAngle.ToString();
		
		/////////////////////////////////
		// UPDATE UI
		g_nRunCount ++;
		// Everything below runs on every tenth frame only, about three times a second at 30 fps,
		// including detection of the end of the race.
		if (g_nRunCount < 10)	return;
		g_nRunCount = 0;
		
		carAI = gobjs_Car[0].GetComponent<CarAI>();
		
		// CarAI sets this flag when its item counts change; it is cleared here after the stocks
		// and button labels are synced.
		if (carAI.g_bReqUIUpdate == true)
		{
			carAI.g_bReqUIUpdate = false;
			
			g_nRec_Item_Gun   	= carAI.g_nItem_Gun;
			g_nRec_Item_Speed 	= carAI.g_nItem_Speed;
			g_nRec_Item_Missile	= carAI.g_nItem_Missile;
			g_nRec_Item_Mine  	= carAI.g_nItem_Mine;
			
			button10.label.text = g_nRec_Item_Speed.ToString();
			button11.label.text = g_nRec_Item_Gun.ToString();
			button12.label.text = g_nRec_Item_Missile.ToString();
			button13.label.text = g_nRec_Item_Mine.ToString();
		}
		
		label1.label.text = carAI.g_nCircle.ToString() + "  /  " + carAI.g_nRace_TotalCircle.ToString();
		label4.label.text = Mathf.Round(carAI.rigidbody.velocity.magnitude * 14).ToString() + " km/h";
		
		// Splits lap time into minutes, seconds and hundredths: 83.456 seconds gives 1, 23 and 45,
		// shown as "1:23:45".
		int nMin  = Mathf.FloorToInt(carAI.g_fCircleTime / 60F);
		int nSec  = Mathf.FloorToInt(carAI.g_fCircleTime - nMin * 60);
		int nHundredths = Mathf.FloorToInt((carAI.g_fCircleTime - nMin * 60 - nSec) * 100);
		string strTimeLabel = string.Format("{0:0}:{1:00}:{2:00}", nMin, nSec, nHundredths);
		label3.label.text = strTimeLabel;
		if (g_nGameMode==2)
		{
			// Life
			progressBar1.value  = carAI.g_nLife;
			print ("Life " + carAI.g_nLife);
			// Score
			label2.label.text = carAI.g_nScore.ToString();
			// Distance
			float Distance = (carAI.g_Race_fAccDistance + carAI.g_Race_fRunLength)*4.0f;
			
			if (Distance < 0)	Distance = 0;
			
			if (Distance > g_nTg_Dist)
			{
				Distance = g_nTg_Dist;
				carAI.g_bRun = false;
				bPlayerGood = true;
			}
			else
			{
				bPlayerGood = false;
			}
			
			label2.label.text = ((int)Distance).ToString() + " / " + g_nTg_Dist.ToString();
		}
		if (g_nGameMode==3)
		{
			float player_Distance;
			float npc_Distance;
			float total_Distance;

			player_Distance = (carAI.g_Race_fAccDistance + carAI.g_Race_fRunLength)*4.0f;
			
			carAI = gobjs_Car[1].GetComponent<CarAI>();
			npc_Distance    = (carAI.g_Race_fAccDistance + carAI.g_Race_fRunLength)*4.0f;
			
			// Mode 3 measures the player's lead over the single CPU car, on the same four-times
			// scale as mode 2.
			total_Distance = player_Distance - npc_Distance;
			label2.label.text = ((int)total_Distance).ToString() + " / " + g_nTg_Dist.ToString() + "M";
			
			// carAI still points at car 1 here, so the first stop applies to the CPU car
			// before the player's car is stopped.
			if (total_Distance > g_nTg_Dist)
			{
				carAI.g_bRun = false;
				
				carAI = gobjs_Car[0].GetComponent<CarAI>();
				carAI.g_bRun = false;
				bPlayerGood = true;
			}
			else
			{
				bPlayerGood = false;
			}
		}
		
		// Live rank starts at the car count and drops by one for each CPU car the player has
		// passed by distance: with 4 cars and two passed, rank is 2. It is computed only while
		// running and before results show.
		int nPlayerRank = g_nTotalCar;
		carAI = gobjs_Car[0].GetComponent<CarAI>();
		
		if (carAI.g_bRun && container2.enabled==false)
		{
			float PlayerDistance;
			
			PlayerDistance = (carAI.g_Race_fAccDistance + carAI.g_Race_fRunLength);
			if (g_nGameMode == 1)
			{
				nPlayerRank = g_nTotalCar;
				
				CarAI	otherAI;
				float	OtherPlayerDistance;
				for (i=1; i<g_nTotalCar; i++)
				{
					otherAI = gobjs_Car[i].GetComponent<CarAI>();
					OtherPlayerDistance = (otherAI.g_Race_fAccDistance + otherAI.g_Race_fRunLength);
					if (PlayerDistance > OtherPlayerDistance)
					{
						nPlayerRank--;
					}
				}
				label2.label.text = nPlayerRank.ToString();
				
				Monitor_CPU_Car_Speed(nPlayerRank);
				g_nPlayer_Rank = nPlayerRank;
			}
			
			g_strPlayer_Time = strTimeLabel;
		}
		
		carAI = gobjs_Car[0].GetComponent<CarAI>();
		// Mode 3 results. The container2 check makes this run once. Success comes from
		// bPlayerGood, which is set only when this same pass saw the lead exceed the target.
		if (carAI.g_bRun==false && container2.enabled==false && g_nGameMode == 3)
		{
			container1.setEnabled (false);
			container3.setEnabled (false);
			container2.setEnabled (true);
			
			image28.setEnabled(false);
			
			if (g_n_No_Restart==1)
			{
				image54.setEnabled(true);
				image35.setEnabled(false);
			}
			
			// Score
			int     myBestScore = 8;
			if (ES2.Exists("BattleCar.DAT?tag=SS3_" + gDat_Battle.g_s_nSceneID))
			{
				myBestScore = ES2.Load<int>("BattleCar.DAT?tag=SS3_" + gDat_Battle.g_s_nSceneID);
			}
			// Higher is better: track length times 24 minus 50 per second. Length 200 and 60
			// seconds give 4800 - 3000 = 1800. The stored best starts at 8 when no record exists.
			carAI.g_nScore = (int)(gDat_Battle.g_fLen_Track * 6.0f * 4.0f - carAI.g_fCircleTime*50.0f);
			if (myBestScore < carAI.g_nScore)
			{
				ES2.Save(carAI.g_nScore, "BattleCar.DAT?tag=SS3_" + gDat_Battle.g_s_nSceneID);
				myBestScore = carAI.g_nScore;
			}
			
			label5.label.text = myBestScore.ToString();
			label6.label.text = carAI.g_nScore.ToString();
			label7.label.text = g_strPlayer_Time;
			
			if (bPlayerGood == true)
			{
				label8.label.text = g_nTg_Award.ToString();
				image27.image     = Resources.Load("game/over_ui_good") as Texture;
				
				int		nTmpScore = 0;
				// BattleCar tag 1 keeps the lifetime award total, while BattleCar_RT tag 10 keeps
				// this run's total.
				if (ES2.Exists("BattleCar.DAT?tag=1"))
				{
					nTmpScore = ES2.Load<int>("BattleCar.DAT?tag=1");
				}
				nTmpScore += g_nTg_Award;
				ES2.Save (nTmpScore, "BattleCar.DAT?tag=1");
				
				g_nRec_Acc_Score_New += g_nTg_Award;
				ES2.Save (g_nRec_Acc_Score_New, "BattleCar_RT.DAT?tag=10");
				
				image34.setEnabled (false); 
				// The next-stage image appears only when a later scene exists.
				if (gDat_Battle.g_s_nSceneID < XML_DB.g_lis_Scene.Count-1)
				{
					image34.setEnabled (true);
				}
			}
			else
			{
				label8.label.text = "0";
				image27.image     = Resources.Load("game/over_ui_failure") as Texture;
				
				image34.setEnabled (false);
			}
			
			// save 
			ES2.Save (g_nRec_Item_Gun, "BattleCar_RT.DAT?tag=2");
			ES2.Save (g_nRec_Item_Speed, "BattleCar_RT.DAT?tag=3");
			ES2.Save (g_nRec_Item_Missile, "BattleCar_RT.DAT?tag=4");
			ES2.Save (g_nRec_Item_Mine, "BattleCar_RT.DAT?tag=5");
		}
		// Mode 2 results. Success is judged by remaining life rather than bPlayerGood, so stopping
		// with life left always pays the award.
		if (carAI.g_bRun==false && container2.enabled==false && g_nGameMode == 2)
		{
			container1.setEnabled (false);
			container2.setEnabled (true);
			
			image28.setEnabled(false);
			
			if (g_n_No_Restart==1)
			{
				image54.setEnabled(true);
				image35.setEnabled(false);
			}
			
			// Score
			int     myBestScore = 8;
			if (ES2.Exists("BattleCar.DAT?tag=SS2_" + gDat_Battle.g_s_nSceneID))
			{
				myBestScore = ES2.Load<int>("BattleCar.DAT?tag=SS2_" + gDat_Battle.g_s_nSceneID);
			}
			// Higher is better: target distance minus 20 per second. A target of 1000 reached in
			// 30 seconds scores 400.
			carAI.g_nScore = (int)(g_nTg_Dist - carAI.g_fCircleTime*20.0f);
			if (myBestScore < carAI.g_nScore)
			{
				ES2.Save(carAI.g_nScore, "BattleCar.DAT?tag=SS2_" + gDat_Battle.g_s_nSceneID);
				myBestScore = carAI.g_nScore;
			}
			
			label5.label.text = myBestScore.ToString();
			label6.label.text = carAI.g_nScore.ToString();
			label7.label.text = g_strPlayer_Time;
			
			
			if (carAI.g_nLife>0)
			{
				label8.label.text = g_nTg_Award.ToString();
				
				int		nTmpScore = 0;
				if (ES2.Exists("BattleCar.DAT?tag=1"))
				{
					nTmpScore = ES2.Load<int>("BattleCar.DAT?tag=1");
				}
				nTmpScore += g_nTg_Award;
				ES2.Save (nTmpScore, "BattleCar.DAT?tag=1");
				
				g_nRec_Acc_Score_New += g_nTg_Award;
				ES2.Save (g_nRec_Acc_Score_New, "BattleCar_RT.DAT?tag=10");
				
				// The "perfect" image is shown when this score equals the stored best, which
				// includes setting a new best and tying it.
				if (myBestScore == carAI.g_nScore)
				{
					image27.image = Resources.Load("game/over_ui_perfect") as Texture;
				}
				else
				{
					image27.image = Resources.Load("game/over_ui_good") as Texture;
				}
				
				image34.setEnabled(gDat_Battle.g_s_nSceneID < XML_DB.g_lis_Scene.Count - 1); 
			}
			else
			{
				image27.image     = Resources.Load("game/over_ui_failure") as Texture;
				
				image34.setEnabled (false);
			}
			
			// save 
			ES2.Save (g_nRec_Item_Gun, "BattleCar_RT.DAT?tag=2");
			ES2.Save (g_nRec_Item_Speed, "BattleCar_RT.DAT?tag=3");
			ES2.Save (g_nRec_Item_Missile, "BattleCar_RT.DAT?tag=4");
			ES2.Save (g_nRec_Item_Mine, "BattleCar_RT.DAT?tag=5");
		}
		// Mode 1 results. Final rank starts at the car count and drops by one for each CPU car
		// whose accumulated race time is larger than the player's.
		if (carAI.g_bRun==false && container2.enabled==false && g_nGameMode == 1)
		{
			container1.setEnabled(false);
			container2.setEnabled (true);
			
			if (g_n_No_Restart==1)
			{
				image54.setEnabled(true);
				image35.setEnabled(false);
			}
			
			float	playerTime;
			playerTime = carAI.g_faccRaceTime;
			nPlayerRank = g_nTotalCar;
			
			CarAI	otherAI;
			float	otherPlayerTime;
			for (i=1; i<g_nTotalCar; i++)
			{
				otherAI = gobjs_Car[i].GetComponent<CarAI>();
				otherPlayerTime = otherAI.g_faccRaceTime;
				if (otherPlayerTime > playerTime)
				{
					nPlayerRank--;
				}
			}
			
			g_nPlayer_Rank = nPlayerRank;
			
			
			
			// Score
			int     myBestScore = 8;
			if (ES2.Exists("BattleCar.DAT?tag=SR" + gDat_Battle.g_s_nSceneID))
			{
				myBestScore = ES2.Load<int>("BattleCar.DAT?tag=SR" + gDat_Battle.g_s_nSceneID);
			}
			if (g_nPlayer_Rank < myBestScore)
			{
				ES2.Save(g_nPlayer_Rank, "BattleCar.DAT?tag=SR" + gDat_Battle.g_s_nSceneID);
				myBestScore = g_nPlayer_Rank;
			}
			
			
			label5.label.text = myBestScore.ToString();
			label6.label.text = g_nPlayer_Rank.ToString();
			label7.label.text = g_strPlayer_Time;
			
			/////////
			// NEXT STAGE
			if (g_nPlayer_Rank < 4)
			{
				string[]	strItems =  XML_DB.g_lis_Scene [gDat_Battle.g_s_nSceneID].PrizeType0.Split ('_');
				label8.label.text   = strItems[g_nPlayer_Rank-1];
				
				int		nTmpScore = 0;
				if (ES2.Exists("BattleCar.DAT?tag=1"))
				{
					nTmpScore = ES2.Load<int>("BattleCar.DAT?tag=1");
				}
				nTmpScore += int.Parse(strItems[g_nPlayer_Rank-1]);
				ES2.Save(nTmpScore, "BattleCar.DAT?tag=1");
				
				g_nRec_Acc_Score_New += int.Parse(strItems[g_nPlayer_Rank-1]);
				ES2.Save (g_nRec_Acc_Score_New, "BattleCar_RT.DAT?tag=10");
				
				image34.setEnabled (false); 
				image59.setEnabled (false);
			
				if (gDat_Battle.g_s_nSceneID < XML_DB.g_lis_Scene.Count-1)
				{
					image34.setEnabled (true);
					
					int 	nChkScene = gDat_Battle.g_s_nSceneID+1;
					string	strDataTag = "SL" + nChkScene.ToString();
					int		nUnlock=1;
					// A missing SL tag counts as locked. Reaching the top 3 unlocks the next scene
					// by saving 0, which image34_Click accepts, and image59 shows only on that
					// first unlock.
					if (ES2.Exists("BattleCar.DAT?tag=" + strDataTag))
					{
						nUnlock = ES2.Load<int>("BattleCar.DAT?tag=" + strDataTag);
					}
					
					if (nUnlock == 1)
					{
						image59.setEnabled (true);
						nUnlock = 0;
						ES2.Save(nUnlock, "BattleCar.DAT?tag=" + strDataTag);
					}
				}
				
				// save 
				ES2.Save (g_nRec_Item_Gun, "BattleCar_RT.DAT?tag=2");
				ES2.Save (g_nRec_Item_Speed, "BattleCar_RT.DAT?tag=3");
				ES2.Save (g_nRec_Item_Missile, "BattleCar_RT.DAT?tag=4");
				ES2.Save (g_nRec_Item_Mine, "BattleCar_RT.DAT?tag=5");
			}
			
			//////////
			// disp judge image
			image27.setEnabled (true);
			image28.setEnabled (true);
			// Ranks 1 to 3 get a judge image and rank badge; any lower rank gets the failure image
			// and no badge.
			switch(g_nPlayer_Rank)
			{
				case 1:		image27.image = Resources.Load("game/over_ui_perfect") as Texture;
							image28.image = Resources.Load("track/rank_1") as Texture;
							break;
				case 2:		image27.image = Resources.Load("game/over_ui_ordinary") as Texture;
							image28.image = Resources.Load("track/rank_2") as Texture;
							break;
				case 3:		image27.image = Resources.Load("game/over_ui_good") as Texture;
							image28.image = Resources.Load("track/rank_3") as Texture;
							break;
			}
			
			if (g_nPlayer_Rank > 3)
			{
				image27.image = Resources.Load("game/over_ui_failure") as Texture;
				image28.setEnabled(false);
			}
		}
	}
	
	/// <summary>
	/// Writes one WAYPOINT line for each object named SB_000 to SB_299, zero-padded to three
	/// digits, to a fixed text file path. From 0.2 above each object it casts 10-unit rays along
	/// and against the object's right axis. The hits go into x1..z1 and x2..z2, and a missed ray
	/// keeps the previous hit or zero.
	/// </summary>
	public void button7_ClickUp(iGUIButton caller)
	{
		StreamWriter 	sw = null;
		sw = File.CreateText("e:\\scene000.TXT");
		
		string		strWork="aaaa";
		GameObject	gobjFind;
		
		Vector3		vecPos = new Vector3 ();
		Vector3		vecLeft = new Vector3 ();
		Vector3		vecRight = new Vector3 ();
		Ray			ray            = new Ray();
		
		for (int i=0; i<300; i++)
		{
			if (i<10)
			{
				gobjFind = GameObject.Find ("SB_00" + i.ToString());
			}
			else if (i>=10 && i<100)
			{
				gobjFind = GameObject.Find ("SB_0" + i.ToString());
			}
			else
			{
				gobjFind = GameObject.Find ("SB_" + i.ToString());
			}
				
			if (gobjFind)
			{
				vecPos = gobjFind.transform.position;
				vecPos.y+=0.2f;
				
				ray.origin    = vecPos;
			
				RaycastHit	hitInfo;
				ray.direction = gobjFind.transform.right;
				if (Physics.Raycast (ray, out hitInfo, 10.0f))
				{
					vecLeft = hitInfo.point;
				}
				
				ray.direction = -gobjFind.transform.right;
				if (Physics.Raycast (ray, out hitInfo, 10.0f))
				{
					vecRight = hitInfo.point;
				}
				
				// The text is built by concatenation before string.Format, so the ID, coordinates
				// and hit points are already inside it.
				strWork = string.Format("<WAYPOINT ID=\"" +i.ToString () + "\" x0=\"" + vecPos.x.ToString() + "\" y0=\"" + vecPos.y.ToString() + "\" z0=\"" + vecPos.z.ToString() + 
				"\" x1=\"" + vecLeft.x.ToString() + "\" y1=\"" + vecLeft.y.ToString() + "\" z1=\"" + vecLeft.z.ToString() + 
				"\" x2=\"" + vecRight.x.ToString() + "\" y2=\"" + vecRight.y.ToString() + "\" z2=\"" + vecRight.z.ToString()
				) + "\" >" +i.ToString () +"</WAYPOINT>";
				
				sw.WriteLine(strWork);
			}
		}
		
		sw.Close();
	}
	
	
	
	
}
