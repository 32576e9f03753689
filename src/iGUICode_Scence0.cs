/*
 * Runs the in-race HUD of a Unity car battle scene and the race loop behind it. Start loads saved
 * settings and carried-over values through ES2 and builds the sound sources. The first Update then
 * spawns the cars into the array that Start allocates, sizes the minimap and lays out the touch
 * controls. After that, each frame reads keyboard and Android back-key input, runs the start
 * countdown, moves the minimap markers and speed needle and steers the player car. Every tenth
 * frame refreshes labels and ranks, and once the player car stops it shows the result panel and
 * stores coins, records and unlocks. Click handlers share fields such as g_nPopUpMenuStage,
 * g_bBrake and g_nPlayerMoveDir, and the exit and next-track handlers write PlayerPrefs or ES2
 * before loading another level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using iGUI;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

/// <summary>
/// Awake stores the running instance in the static field instance, so other scripts can reach it
/// through getInstance.
/// </summary>
public class iGUICode_Scence0 : MonoBehaviour {
	/// <summary>
	/// The widget fields below are public but hidden from the Inspector; the code drives all its
	/// on-screen elements through these references.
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
	/// Background track. It starts looping when the countdown ends if the music switch is on, and
	/// image40_Click stops it before a restart.
	/// </summary>
	public AudioSource bgmMusic;
	/// <summary>
	/// Screen-space centre of the minimap image image4. Update_Image_PosMap sets it, and
	/// MapPos_update uses it as the origin for car markers.
	/// </summary>
	private float g_fMap_Mid_X=0;
	private float g_fMap_Mid_Y=0;
	/// <summary>
	/// Pixels per world unit on the minimap: image4's width and height, each divided by the same
	/// g_fMapWidth.
	/// </summary>
	private float g_fMap_Mid_X_Ratio=0;
	private float g_fMap_Mid_Y_Ratio=0;
	/// <summary>
	/// Car objects for this race. Slot 0 is the player car and slots 1 and up are rivals. Start
	/// allocates 7 slots, so g_nTotalCar has to stay at 7 or below.
	/// </summary>
	private GameObject[] gobjs_Car;
	/// <summary>
	/// Steering request for touch control: -1 left, 0 none, 1 right. Update turns it into
	/// Car_Touch_Ctrl codes 0, 1 or -1.
	/// </summary>
	private int g_nPlayerMoveDir=0;
	/// <summary>
	/// Static, so it keeps its value across the Application.LoadLevel(1) calls that set it.
	/// </summary>
	public static bool g_bReqGotoTrackSel;
	/// <summary>
	/// Loaded from the NoRestart tag. When it is 1, the result panel shows image54 in place of the
	/// restart image image35.
	/// </summary>
	private int g_n_No_Restart=0;
	/// <summary>
	/// When true, Create_Cars gives every car one lap and leaves slot 0 without player control.
	/// </summary>
	private bool g_b_AutoRun=false;
	private int g_nSet_Ctrl=0;
	private int g_nRec_Acc_Score_New=0;
	private int g_nPlayer_Rank=0;
	private int g_nPlayerControlType = 0;
	/// <summary>
	/// Frame counter started by an item press, which sets it to 1. Update increments it while it is
	/// above 0 and clears it once it passes 5.
	/// </summary>
	private int g_nItemClickTime = 0;
	private int g_nTurnClickTime = 0;
	private int g_nGlobalRunCount=0;
	private int g_nBattleStart=0;
	/// <summary>
	/// Pause state: 0 running, 1 menu open. On Android, 11 and 10 mark a back or menu key press
	/// that opened or closed the menu and is still held; Update turns them into 1 and 0 on release.
	/// </summary>
	private int g_nPopUpMenuStage=0;
	private string g_strPlayer_Time;
	private int g_nSpeedUpStage=0;
	private int g_nRunCount=0;
	/// <summary>
	/// The clock counts seconds since the race was built. The stage goes 0 waiting, 1 to 3 for the
	/// numbers 3, 2 and 1, 8 racing while the start image fades, and 9 done.
	/// </summary>
	private float g_fBattleStartCountDown=0;
	private int g_nBattleStartCountDownStage=0;
	private int g_nTrackSel=0;
	/// <summary>
	/// Number of cars in the race. Create_Cars sets it by mode and scene; in mode 1 the default 7
	/// stays for a scene id outside 0 to 7.
	/// </summary>
	private int g_nTotalCar = 7;
	public static int g_nTestValue = 123;
	private int g_nSet_SW_Snd = 1;
	private int g_nSet_SW_Music = 1;
	private int g_nSet_SW_Vibra = 1;
	private int g_nTg_Dist=0;
	private int g_nTg_Award=0;
	/// <summary>
	/// One AudioSource per BATTLE entry of the sound list, in file order; SndEffect_Play indexes it
	/// directly.
	/// </summary>
	private AudioSource[] sSndEffect;
	
	/// <summary>
	/// Player item stock carried between races. These defaults hold only until Start finds saved
	/// values under RT tags 2 to 5.
	/// </summary>
	private int g_nRec_Item_Speed = 2;
	private int g_nRec_Item_Gun = 20;
	private int g_nRec_Item_Missile = 5;
	private int g_nRec_Item_Mine = 5;

	/// <summary>
	/// Makes the first Update call build the race once.
	/// </summary>
	private bool g_bInitPlay = true;
	
	private static iGUICode_Scence0 instance;
	
	private int g_nCarSel = 0;
	
	private bool g_bBrake = false;
	
	/// <summary>
	/// Race mode, loaded from RT tag 200. Mode 1 is a lap race ranked by position, 2 a distance run
	/// with a life bar, and 3 a chase won by lead distance over one rival.
	/// </summary>
	private int g_nGameMode = 1;
	
	/// <summary>
	/// Opacity of the control hint images. Update subtracts 0.04 each frame and hides the hint once
	/// the value reaches 0, which from 1.5 takes 38 frames.
	/// </summary>
	private float g_fEduOpt = 1.5f;
	
	/// <summary>
	/// World size of the track area the minimap covers, taken from the scene's PosMapSize.
	/// </summary>
	private float g_fMapWidth = 100.0f;
	
	/// <summary>
	/// Rival speed state for Monitor_CPU_Car_Speed: -1 before any raise or after a fall back, 1
	/// while raised. reStartGame resets it to -1.
	/// </summary>
	private int g_n_CPU_CAR_Speed=-1;
	
	
	public static string g_strLabel4content;
	
		
	
	/// <summary>
	/// sound effect init
	/// </summary>
	private void SndEffect_Init_T2 () {
		
		// Counts the entries read so far and marks the next free slot in sSndEffect. The array has
		// 12 slots, so the list can hold at most 12 BATTLE entries.
		int nAddCount = 0;
		
		sSndEffect = new AudioSource[12];		
		
		// Loads the sound list text from Resources. Each BATTLE element's NAME attribute names a
		// clip under snd/.
		TextAsset asset = (TextAsset)Resources.Load("xml/UI_Snd", typeof(TextAsset));

		XMLInStream inStream =new XMLInStream ( asset.ToString() );

		inStream.List("BATTLE",  entryStream => {
			
			string strName;
		
			entryStream.Attribute("NAME", out strName);
			
			// Each sound gets its own AudioSource on this object, so several effects can play at
			// the same time without restarting one another.
			sSndEffect[nAddCount] = gameObject.AddComponent("AudioSource") as AudioSource;
			
			AudioClip audioClip =  (AudioClip)Resources.Load("snd/"+strName, typeof(AudioClip));
			
			sSndEffect[nAddCount].clip = audioClip;
			
			sSndEffect[nAddCount].volume = 1.0f;
			
			
			
			nAddCount++;			
			
			
		    });	
	}	
	
	
	/// <summary>
	/// Loads the current scene's minimap texture and works out the screen centre and scale that
	/// MapPos_update uses. It reads g_nTotalCar, so it must run after Create_Cars; the first Update
	/// calls them in that order.
	/// </summary>
	private void Update_Image_PosMap () {
	
		
		//加入地图动态载入
		
		int nID = gDat_Battle.g_s_nSceneID;
	
		image4.image = Resources.Load("map/" + XML_DB.g_lis_Scene[nID].PosMapName) as Texture;
	
		g_fMapWidth = XML_DB.g_lis_Scene[nID].PosMapSize;
	
		// Absolute screen rect of the map image. For example, a 200 px wide map with PosMapSize
		// 100 gives 2 px per world unit.
		Rect rect = image4.getAbsoluteRect();
		
		//the relative map mid postion on screen
    	g_fMap_Mid_X = rect.x + rect.width/2;
		
    	g_fMap_Mid_Y = rect.y + rect.height/2;

		
		//ratio between screen and map
		g_fMap_Mid_X_Ratio = rect.width/g_fMapWidth;
    	g_fMap_Mid_Y_Ratio = rect.height/g_fMapWidth;
		
		
		//加入 敌车数量
		for (int i = g_nTotalCar ; i < 7 ; i++) {
		
			// Hides the markers for car slots the race does not use. With 4 cars, i runs from 4 to
			// 6 and hides image19, image20 and image21. Slots 0 and 1 have no case, so their
			// markers stay visible.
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
	/// Runs before Start. It registers this instance and keeps the screen from sleeping during the
	/// race, since -1 is Unity's never-sleep value.
	/// </summary>
	private void Awake () {
		
		instance = this;
		
		Screen.sleepTimeout = -1;
		
	}
	
	/// <summary>
	/// Returns the last instance whose Awake ran, or null before any has.
	/// </summary>
	public static iGUICode_Scence0 getInstance () {
		return instance;
	}	
	
	
	
	/// <summary>
	/// play sound effect
	/// </summary>
	private void SndEffect_Play (int _ID){
		
		// Plays only when the sound switch loaded from tag 102 is 1. _ID is an index into
		// sSndEffect in sound-list order.
		if (g_nSet_SW_Snd == 1)
		sSndEffect[_ID].Play();	
	}
	
	/// <summary>
	/// Lays out button8, button9 and the hint images for the current control type, passes the type
	/// to the player car and restarts the hint fade. It needs the player car, so it runs after
	/// Create_Cars in the first Update and again on each toggle in image37_Click.
	/// </summary>
	private void Touch_Disp_Update () {
		
		CarAI carAI = gobjs_Car[0].GetComponent<CarAI>();
		
		// Both buttons are placed relative to their current rects, so the offsets below build on
		// whatever layout the last call left.
		Rect rect1 = button8.getAbsoluteRect();
		Rect rect2 = button9.getAbsoluteRect();
		
		Vector2 pos;
		pos.x = rect1.x;
		pos.y = rect1.y;
		
		Vector2 pos2;
		pos2.x = rect2.x;
		pos2.y = rect2.y;
		
		if (g_nPlayerControlType == 1) {
			
			
			//compatible the keyboard mouse
			
			image37.image = Resources.Load("game/zhongli") as Texture;
			carAI.g_PlayerControlType = 1;
			// Type 1 turns the two buttons into large, nearly transparent areas. They shift
			// sideways by width/64 and up by height/4 in integer pixels (20 and 180 on a 1280x720
			// screen), with scale 1.5 and opacity 0.1.
			pos.x -= (Screen.width / 64);
			pos.y -= (Screen.height / 4);
			
			button8.setPosition(pos);
			button8.setOpacity(0.1f);
			button8.setScale(1.5f);
		
			pos2.x += (Screen.width / 64);
			pos2.y -= (Screen.height / 4);
			
			button9.setPosition(pos2);
			button9.setOpacity(0.1f);
			button9.setScale(1.5f);	
			
			image6.setEnabled(false);
			image7.setEnabled(false);	
			image8.setEnabled(false);
			image9.setEnabled(false);	
			
			// Resetting the fade value makes the hint for the new control type fully visible
			// again.
			g_fEduOpt = 1.5f;
			image2.setEnabled(true);
			
		} else {
			
			
			//compatible the keyboard mouse
			
			image37.image = Resources.Load("game/chuping") as Texture;
			
			carAI.g_PlayerControlType = 0;
						
			// Type 0 sizes button8 to a seventh by an eighth of the screen width and pins it at
			// the bottom left. On 1280x720 that is 182x160 at (36, 560), with integer division
			// dropping fractions.
			button8.setWidth( Screen.width/7);
			button8.setHeight(Screen.width/8);
			
			pos.x = Screen.width / 35;
			pos.y = Screen.height - Screen.width/8;
			
			button8.setPosition(pos);
			button8.setOpacity(1.0f);
			button8.setScale(1);
		
			pos2.x -= (Screen.width / 64);
			pos2.y += (Screen.height / 4);
			
			button9.setPosition(pos2);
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

	/// <summary>
	/// Cycles the camera view 0, 1, 2, 0 in the shared gDat_Battle setting, saves it under tag 100
	/// and swaps the eye icon to match. It is ignored while the pause menu is open.
	/// </summary>
	public void image3_Click( iGUIImage caller) {
		
		if (g_nPopUpMenuStage == 1) return;
		
		gDat_Battle.g_nSet_View++;
		
		if(gDat_Battle.g_nSet_View > 2)
		{
			gDat_Battle.g_nSet_View= 0;	
		}
		
		
		ES2.Save(gDat_Battle.g_nSet_View,"BattleCar.DAT?tag=100");
		
		
		if (gDat_Battle.g_nSet_View == 0) {
		
			image3.image = Resources.Load("game/eye_3") as Texture;	
			
		} else if (gDat_Battle.g_nSet_View == 1)
		{
			image3.image = Resources.Load("game/eye_1_T0") as Texture;
		} else if (gDat_Battle.g_nSet_View == 2)
		{
			image3.image = Resources.Load("game/eye_1_T1") as Texture;
		}
		
	}	
	
	/// <summary>
	/// Leaves the race for level 1. It sets the static flags and writes mode, item stock and
	/// accumulated score to PlayerPrefs before loading.
	/// </summary>
	public void image33_Click( iGUIImage caller) {
		
		g_nTestValue = 888;
		
				
		PlayerPrefs.SetInt("WordGUIStatus",1);
		
		PlayerPrefs.SetInt("GameMode",g_nGameMode);
		PlayerPrefs.SetInt("g_nRec_Item_Gun",g_nRec_Item_Gun);
		PlayerPrefs.SetInt("g_nRec_Item_Speed",g_nRec_Item_Speed);
		PlayerPrefs.SetInt("g_nRec_Item_Missile",g_nRec_Item_Missile);
		PlayerPrefs.SetInt("g_nRec_Item_Mine",g_nRec_Item_Mine);
		
		PlayerPrefs.SetInt("g_nRec_Acc_Score_New",g_nRec_Acc_Score_New);
		print("g_nRec_Acc_Score_New   " + g_nRec_Acc_Score_New);
		
		g_bReqGotoTrackSel = true;
		
		Application.LoadLevel(1);
	}
	/// <summary>
	/// Does the same steps as image33_Click.
	/// </summary>
	public void image53_Click( iGUIImage caller) {
		
		g_nTestValue = 888;
		
				
		PlayerPrefs.SetInt("WordGUIStatus",1);
		
		PlayerPrefs.SetInt("GameMode",g_nGameMode);
		PlayerPrefs.SetInt("g_nRec_Item_Gun",g_nRec_Item_Gun);
		PlayerPrefs.SetInt("g_nRec_Item_Speed",g_nRec_Item_Speed);
		PlayerPrefs.SetInt("g_nRec_Item_Missile",g_nRec_Item_Missile);
		PlayerPrefs.SetInt("g_nRec_Item_Mine",g_nRec_Item_Mine);
		
		PlayerPrefs.SetInt("g_nRec_Acc_Score_New",g_nRec_Acc_Score_New);
		
		print("g_nRec_Acc_Score_New   " + g_nRec_Acc_Score_New);
		
		g_bReqGotoTrackSel = true;
		
		Application.LoadLevel(1);
		
	}	

	/// <summary>
	/// Opens the pause menu: it shows container3 and freezes game time with Time.timeScale 0. Stage
	/// 1 makes the other play handlers return early until a close handler sets it back to 0.
	/// </summary>
	public void image5_Click( iGUIImage caller) {
		
		if (g_nPopUpMenuStage == 1) return;
		
		SndEffect_Play(4);
		
		container3.setEnabled(true);
		
		
		Time.timeScale = 0;
		
		g_nPopUpMenuStage = 1;
		
	}
	
	/// <summary>
	/// Toggles the touch control type between 0 and 1, lays the controls out again and saves the
	/// choice under tag 101, which Start reads into g_nSet_Ctrl on the next race.
	/// </summary>
	public void image37_Click( iGUIImage caller) {
		
		if (g_nPopUpMenuStage == 1) return;
		
		SndEffect_Play(4);
		
		if (g_nPlayerControlType == 0) {
			
			g_nPlayerControlType = 1;
		
		} else {
			
			g_nPlayerControlType = 0;
			
		}
		
		Touch_Disp_Update();
		
		ES2.Save(g_nPlayerControlType,"BattleCar.DAT?tag=101");
	}	


	/// <summary>
	/// Closes the pause menu and resumes time. It has no stage check, so it works while paused.
	/// </summary>
	public void image38_Click( iGUIImage caller) {
		
		g_nPopUpMenuStage = 0;
		
		SndEffect_Play(4);
		
		container3.setEnabled(false);
		
		Time.timeScale = 1;
		
		g_nPopUpMenuStage = 0;
	}	


	
	/// <summary>
	/// Quits from the pause menu to level 1. Time.timeScale is global, so it is restored to 1
	/// before the load. It writes the same PlayerPrefs keys as image33_Click except the accumulated
	/// score.
	/// </summary>
	public void image39_Click( iGUIImage caller) {
		
		g_nPopUpMenuStage = 0;

		SndEffect_Play(4);
		
		container3.setEnabled(false);
		
		Time.timeScale = 1;
		
		g_nTestValue = 888;
		
		PlayerPrefs.SetInt("WordGUIStatus",1);
		PlayerPrefs.SetInt("GameMode",g_nGameMode);		
		PlayerPrefs.SetInt("g_nRec_Item_Gun",g_nRec_Item_Gun);
		PlayerPrefs.SetInt("g_nRec_Item_Speed",g_nRec_Item_Speed);
		PlayerPrefs.SetInt("g_nRec_Item_Missile",g_nRec_Item_Missile);
		PlayerPrefs.SetInt("g_nRec_Item_Mine",g_nRec_Item_Mine);
		
		g_bReqGotoTrackSel = true;
		
		Application.LoadLevel(1);
		
	}		
	
	/// <summary>
	/// Restarts from the pause menu. It stops the music so the next countdown can start it again,
	/// rebuilds the race and resumes time.
	/// </summary>
	public void image40_Click( iGUIImage caller) {
		
		g_nPopUpMenuStage = 0;
		
		SndEffect_Play(4);
		
		bgmMusic.Stop();
		container3.setEnabled(false);
		
		reStartGame();
		
		Time.timeScale = 1;
		
	}

	/// <summary>
	/// Moves on after a race. It stores the next scene id, capped at the last scene, under RT tag
	/// 201 and reads that scene's SL flag, which counts as 1 when missing.
	/// </summary>
	public void image34_Click( iGUIImage caller) {
		
		int nNextLevel = gDat_Battle.g_s_nSceneID + 3 ;
		
		int nNextSceneID = gDat_Battle.g_s_nSceneID + 1 ;
		
		if (nNextSceneID >= XML_DB.g_lis_Scene.Count) {
			nNextSceneID = XML_DB.g_lis_Scene.Count - 1;
		}
		
		
		ES2.Save(nNextSceneID,"BattleCar_RT.DAT?tag=201");
		
		string strSL = "SL" + nNextSceneID.ToString();
		
		int nSL = 1;
		if (ES2.Exists("BattleCar.DAT?tag="+strSL))
		{
			nSL = ES2.Load<int>("BattleCar.DAT?tag="+strSL);
		}
		
		// The next scene's build index is its scene id plus 3, counting from the current scene (id
		// + 1 + 3 - 1 = nNextLevel). The scene loads only when its SL flag is 0 (unlocked). Otherwise
		// play returns to level 1 with the current progress stored in PlayerPrefs.
		if (gDat_Battle.g_s_nSceneID + 1 < XML_DB.g_lis_Scene.Count && nSL == 0) {
		
			Application.LoadLevel(nNextLevel);
		
		} else
		{
			
			g_nTestValue = 888;
			
			PlayerPrefs.SetInt("WordGUIStatus",1);
			
			PlayerPrefs.SetInt("GameMode",g_nGameMode);
			PlayerPrefs.SetInt("g_nRec_Item_Gun",g_nRec_Item_Gun);
			PlayerPrefs.SetInt("g_nRec_Item_Speed",g_nRec_Item_Speed);
			PlayerPrefs.SetInt("g_nRec_Item_Missile",g_nRec_Item_Missile);
			PlayerPrefs.SetInt("g_nRec_Item_Mine",g_nRec_Item_Mine);
			PlayerPrefs.SetInt("g_nRec_Acc_Score_New",g_nRec_Acc_Score_New);
			
			g_bReqGotoTrackSel = true;
		
			Application.LoadLevel(1);
		}
		
			
	}
	
	
	/// <summary>
	/// Releasing left clears the steering request and restores the arrow scale; Update then sends
	/// code -1.
	/// </summary>
	private void Act_Move_Left_KeyUp () {
		
		if (g_nPopUpMenuStage == 1) return;
		
		g_nPlayerMoveDir = 0;
		
		image7.setScale(1);
			
	}
	
	/// <summary>
	/// Pressing left requests -1 and enlarges image7 to 1.2 as press feedback.
	/// </summary>
	private void Act_Move_Left_KeyDown () {
		
		
		if (g_nPopUpMenuStage == 1) return;
		
		g_nPlayerMoveDir = -1;
		
		image7.setScale(1.2f);
		
	}		
	
	
	/// <summary>
	/// The touch press and release events forward to the same action methods that Sim_Keyboard
	/// calls for keys.
	/// </summary>
	public void button1_ClickUp( iGUIButton caller) {
		Act_Move_Left_KeyUp ();
	}
	
	public void button1_ClickDown( iGUIButton caller) {
		Act_Move_Left_KeyDown ();
	}
	
	private void Act_Move_Right_KeyUp () {
		
		if (g_nPopUpMenuStage == 1) return;
		
		g_nPlayerMoveDir = 0;
		
		image6.setScale(1);
			
	}
	
	private void Act_Move_Right_KeyDown () {
		
		if (g_nPopUpMenuStage == 1) return;
		
		g_nPlayerMoveDir = 1;
		
		image6.setScale(1.2f);
			
	}
	
	public void button2_ClickUp( iGUIButton caller) {
		
		Act_Move_Right_KeyUp ();	
		
	}
	public void button2_ClickDown( iGUIButton caller) {
		Act_Move_Right_KeyDown ();
	}
	
	/// <summary>
	/// Release clears the item press counter early.
	/// </summary>
	private void Act_SpeedUp_KeyUp () {
		
		if (g_nPopUpMenuStage == 1) return;
		
		g_nItemClickTime = 0;
	}
	
	/// <summary>
	/// Uses a speed item with code 5 only when the car has one, and sets g_nSpeedUpStage. The count
	/// is copied back from the car either way, so the carried stock and the button label match the
	/// car.
	/// </summary>
	private void Act_SpeedUp_KeyDown () {
		
		if (g_nPopUpMenuStage == 1) return;
		
		g_nItemClickTime = 1;
		
		CarAI carAI = gobjs_Car[0].GetComponent<CarAI>();
		
		if (carAI.g_nItem_Speed > 0) {
				
			carAI.Car_Touch_Ctrl(5);
			g_nSpeedUpStage = 1;
				
		}
			
		g_nRec_Item_Speed = carAI.g_nItem_Speed;
			
		button10.label.text = g_nRec_Item_Speed.ToString();
		
	}	
	
	public void button10_ClickUp( iGUIButton caller) {
		
		Act_SpeedUp_KeyUp ();
	}
	public void button10_ClickDown( iGUIButton caller) {
		
		Act_SpeedUp_KeyDown ();
		
	}
	
	private void Act_Gun_KeyUp () {
		
		if (g_nPopUpMenuStage == 1) return;
		
		g_nItemClickTime = 0;
		
	}
	
	/// <summary>
	/// Fires with code 2 only when the car has gun ammo, then copies the remaining count to the
	/// carried stock and the button label.
	/// </summary>
	private void Act_Gun_KeyDown () {
		
		if (g_nPopUpMenuStage == 1) return;
		
		g_nItemClickTime = 1;
		
		CarAI carAI = gobjs_Car[0].GetComponent<CarAI>();
			
		if (carAI.g_nItem_Gun > 0) {
				
			carAI.Car_Touch_Ctrl(2);
				
		}
		
		g_nRec_Item_Gun = carAI.g_nItem_Gun;
			
		button11.label.text = g_nRec_Item_Gun.ToString();
		
	}
	public void button11_ClickUp( iGUIButton caller) {
		Act_Gun_KeyUp ();
	}
	
	public void button11_ClickDown( iGUIButton caller) {
		Act_Gun_KeyDown ();
	}
	
	/// <summary>
	/// Each press flips the brake. On, it sends code 6, plays sound 5 and enlarges both brake
	/// buttons; off, it sends code 7 and restores their scale. The restore values 1 and 1.5 match
	/// the scales Touch_Disp_Update sets for control types 0 and 1.
	/// </summary>
	private void Act_Brake_KeyDown () {
		
		
		if (g_nPopUpMenuStage == 1) return;
		
		if (g_bBrake == false) {
			g_bBrake = true;
		} else {
			g_bBrake = false;
		}
			 
		if (g_bBrake) {
			
			if (g_nPlayerControlType == 0) {
				button8.setScale(1.2f);
				button9.setScale(1.2f);
			} else {			
				button8.setScale(1.8f);
				button9.setScale(1.8f);
			}	
	
			SndEffect_Play(5);
			
			CarAI carAI = gobjs_Car[0].GetComponent<CarAI>();
			carAI.Car_Touch_Ctrl(6);
		} else {						
			if (g_nPlayerControlType == 0) {
				button8.setScale(1);
				button9.setScale(1);
			} else {			
				button8.setScale(1.5f);
				button9.setScale(1.5f);
			}
			
			
			
			CarAI carAI = gobjs_Car[0].GetComponent<CarAI>();
			carAI.Car_Touch_Ctrl(7);
			
		}
		
			
			
		
	}
	
	/// <summary>
	/// The brake is a toggle, so release does nothing.
	/// </summary>
	public void button8_ClickUp( iGUIButton caller) {
		
	}
	public void button8_ClickDown( iGUIButton caller) {
		Act_Brake_KeyDown ();
	}	
	
	/// <summary>
	/// Does the same toggle on the shared g_bBrake as Act_Brake_KeyDown, so button8 and button9
	/// switch a single brake state.
	/// </summary>
	private void Act_Brake_Left () {
		if (g_nPopUpMenuStage == 1) return;
		
		if (g_bBrake == false) {
			g_bBrake = true;
		} else {
			g_bBrake = false;
		}
			 
		if (g_bBrake) {
			
			if (g_nPlayerControlType == 0) {
				button8.setScale(1.2f);
				button9.setScale(1.2f);
			} else {			
				button8.setScale(1.8f);
				button9.setScale(1.8f);
			}
			
			
			SndEffect_Play(5);
			
			CarAI carAI = gobjs_Car[0].GetComponent<CarAI>();
			carAI.Car_Touch_Ctrl(6);
		} else {						
			if (g_nPlayerControlType == 0) {
				button8.setScale(1);
				button9.setScale(1);
			} else {			
				button8.setScale(1.5f);
				button9.setScale(1.5f);
			}
			
			CarAI carAI = gobjs_Car[0].GetComponent<CarAI>();
			carAI.Car_Touch_Ctrl(7);
			
		}
		
			
			
		
	}
	
	public void button9_ClickUp( iGUIButton caller) {

	}
	public void button9_ClickDown( iGUIButton caller) {
		Act_Brake_Left ();
	}	
	
	private void Act_Missile_KeyUp () {
		
		if (g_nPopUpMenuStage == 1) return;
		
		g_nItemClickTime = 0;
		
	}
	
	/// <summary>
	/// Code 3, with the same stock check and label update as the gun.
	/// </summary>
	private void Act_Missile_KeyDown () {
		
		if (g_nPopUpMenuStage == 1) return;
		
		g_nItemClickTime = 1;
		
		CarAI carAI = gobjs_Car[0].GetComponent<CarAI>();
			
		if (carAI.g_nItem_Missile > 0) {
				
				carAI.Car_Touch_Ctrl(3);
				
		}
		
		g_nRec_Item_Missile = carAI.g_nItem_Missile;
			
		button12.label.text = g_nRec_Item_Missile.ToString();
		
	}
	
	public void button12_ClickUp( iGUIButton caller) {
		Act_Missile_KeyUp ();
	}
	
	public void button12_ClickDown( iGUIButton caller) {
		Act_Missile_KeyDown ();
	}
	
	
	private void Act_Mine_KeyUp () {
		
		if (g_nPopUpMenuStage == 1) return;
		
		g_nItemClickTime = 0;
		
	}
	
	/// <summary>
	/// Code 4, with the same stock check and label update as the gun.
	/// </summary>
	private void Act_Mine_KeyDown () {
		
		if (g_nPopUpMenuStage == 1) return;
		
		g_nItemClickTime = 1;
		
		CarAI carAI = gobjs_Car[0].GetComponent<CarAI>();
			
		if (carAI.g_nItem_Mine > 0) {
				
			carAI.Car_Touch_Ctrl(4);
				
		}	
		
		g_nRec_Item_Mine = carAI.g_nItem_Mine;
			
		button13.label.text = g_nRec_Item_Mine.ToString();	
		
	}
	public void button13_ClickUp( iGUIButton caller) {
		Act_Mine_KeyUp ();
	}
	
	public void button13_ClickDown( iGUIButton caller) {
		Act_Mine_KeyDown ();
	}
	
	
	
	
	/// <summary>
	/// Tears down and rebuilds the race in place. It destroys the current cars, spawns new ones and
	/// resets the countdown so Update replays 3, 2, 1. Setting FOV back to 60 keeps the flash
	/// images hidden, and traps stay off until the countdown allows them again.
	/// </summary>
	private void reStartGame () {
		
		camfollow.CamFOV =60;
		
		image13.setEnabled(false);
		image14.setEnabled(false);
		
		CreateTraps.g_b_Allow = false;
		
		// Destroy takes effect at the end of the frame. Create_Cars overwrites the array slots
		// right away.
		for (int i = 0 ; i < g_nTotalCar ;i++) {
			
			Destroy(gobjs_Car[i]);		
			
		}
		
		g_nItemClickTime = 0;
		
		g_nTurnClickTime = 0;
		
		Create_Cars ();
		
		// Shows the race HUD again and hides the result panel. The result blocks in Update need
		// container2 disabled, so this also lets them run for the new race.
		container1.setEnabled(true);
		container2.setEnabled(false);
		
		g_fBattleStartCountDown = 0;
		g_nBattleStart = 0;
		g_nBattleStartCountDownStage = 0;
		g_n_CPU_CAR_Speed = -1;
		g_bBrake = false;
		
	}


	/// <summary>
	/// Restart the game.
	/// </summary>
	public void image35_Click( iGUIImage caller) {
		
		reStartGame();
		
	}
	
	
	
	/// <summary>
	/// Chooses the car count, spawns each car at its start marker and sets up its CarAI from the
	/// scene and car tables. Slot 0 gets the selected model, the carried item stock and the camera;
	/// the other slots are rivals from the scene's NPC list. Nothing spawns when the scene id is
	/// outside the scene list.
	/// </summary>
	private void Create_Cars () {
			
		
		
		GameObject gObj;		
		
		int nID = gDat_Battle.g_s_nSceneID;
		
		int nCarID = 0;
		
		
		// Car count: mode 2 runs alone, mode 3 against one rival, and auto run with two. In mode 1
		// the scene table comes last and gives 4, 4, 5, 5, 6, 6, 7, 7 for ids 0 to 7, replacing
		// the auto-run value.
		if (g_nGameMode == 2) {
			g_nTotalCar = 1;
		} else if (g_nGameMode == 3) {
			g_nTotalCar = 2;
		}
		
		if (g_b_AutoRun) {
			g_nTotalCar = 2;
		}
		
		if (g_nGameMode == 1 ) {
		
			switch (gDat_Battle.g_s_nSceneID) {
			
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
		
		
		
		if (nID >= 0 && nID < XML_DB.g_lis_Scene.Count) {
		
		for (int i = 0 ; i < g_nTotalCar ; i++) {
				
			// Start markers are found by tag Pos0, Pos1 and so on. Mode 2, and the rival in mode
			// 3, use Pos7 instead.
			gObj = GameObject.FindWithTag("Pos" + i.ToString ());
	
			if (g_nGameMode == 2) {
				gObj = GameObject.FindWithTag("Pos7" );
			}
			
			if (g_nGameMode == 3 &&  i == 1) {
				gObj = GameObject.FindWithTag("Pos7" );
			}
			
			
			
        	Vector3 pos = gObj.transform.position;
		
		
        	Vector3 v3Euler = new Vector3(0, 0, 0);
		
        	Quaternion rotation = Quaternion.Euler(v3Euler);
		
			// Lifts the car 0.13 above its marker.
			pos.y =pos.y + 0.13f;

			// NPC_Car lists rival car ids separated by underscores, and rival i reads entry i-1,
			// so 3_1_5 gives car 1 to slot 2. Mode 3 ignores the list and uses the scene id plus
			// 1, capped at the last car.
			string[] sNPCCars = XML_DB.g_lis_Scene[nID].NPC_Car.Split('_');	
			
			
			if (i == 0) {
				
				nCarID = g_nCarSel; 
				
			} else {
			
				string strID = sNPCCars[i-1];
				
				nCarID = int.Parse(strID);
				
				if (g_nGameMode == 3) {
					
					nCarID = gDat_Battle.g_s_nSceneID + 1 ;
		
					if (nCarID >= XML_DB.g_lis_Car.Count) {
					nCarID = XML_DB.g_lis_Car.Count - 1 ;
					}
				}
			}				
			
			// The prefab comes from the car table. The spawn rotation is zero, so the marker's y
			// angle goes to Set_Init_Rot instead.
			GameObject prefab = (GameObject)Resources.Load ("PreFab/" + XML_DB.g_lis_Car[nCarID].PreFabName , typeof(GameObject));	
			
        	gobjs_Car[i] = (GameObject)Instantiate(prefab,pos, rotation);
		
			CarAI script_CarAI = gobjs_Car[i].GetComponent<CarAI>();
			
			script_CarAI.Set_Init_Rot( gObj.transform.eulerAngles.y);
			
			// nLine is the 1-based slot number.
			script_CarAI.nLine = i+1;
			
			script_CarAI.g_bPlayerControl =false;
			
			script_CarAI.g_nSet_SW_Snd = g_nSet_SW_Snd;
	
			script_CarAI.g_nSet_SW_Vibra = g_nSet_SW_Vibra;
			
			
			// Laps per race: mode 1 uses 1, 1, 2, 2, 2, 3, 3, 3 for scene ids 0 to 7 and 3
			// otherwise; mode 2 uses 100, mode 3 uses 6, and auto run uses 1.
			if (g_nGameMode == 1) {
				
				script_CarAI.g_nRace_TotalCircle = 3;
				
				switch (gDat_Battle.g_s_nSceneID )
				{
					
					case 0:
					script_CarAI.g_nRace_TotalCircle = 1;
					break;
					
					case 1:
					script_CarAI.g_nRace_TotalCircle = 1;
					break;
					
					case 2:
					script_CarAI.g_nRace_TotalCircle = 2;
					break;
					
					case 3:
					script_CarAI.g_nRace_TotalCircle = 2;
					break;
					
					case 4:
					script_CarAI.g_nRace_TotalCircle = 2;
					break;
					
					case 5:
					script_CarAI.g_nRace_TotalCircle = 3;
					break;					
					
					case 6:
					script_CarAI.g_nRace_TotalCircle = 3;
					break;
					
					case 7:
					script_CarAI.g_nRace_TotalCircle = 3;
					break;
					
				}
				
			} else if (g_nGameMode == 2){
				
				script_CarAI.g_nRace_TotalCircle = 100;
				
			} else if (g_nGameMode == 3) {

				script_CarAI.g_nRace_TotalCircle = 6;
			}
			
			if (g_b_AutoRun) {
				
				script_CarAI.g_nRace_TotalCircle = 1;
				
			}
			
			// Speed, armor and control come from the car table; both branches set speed the same
			// way.
			if (i==0) {
				
				script_CarAI.nSpeed = XML_DB.g_lis_Car[nCarID].Speed ;	
				
			} else {
				
				script_CarAI.nSpeed = XML_DB.g_lis_Car[nCarID].Speed ;
			}
			
			
			script_CarAI.g_nArmor = XML_DB.g_lis_Car[nCarID].Acc ;
			script_CarAI.g_nControl = XML_DB.g_lis_Car[nCarID].Control ;
			
			// Every car first gets large fixed item stocks and 500 life. Slot 0 has its stock
			// replaced by the carried counts below.
			script_CarAI.g_nItem_Gun = 1000;
			script_CarAI.g_nItem_Speed = 100;
			script_CarAI.g_nItem_Missile = 100;
			script_CarAI.g_nItem_Mine = 100;
			
			script_CarAI.g_nRaceTrackLineID = 0;
			
			script_CarAI.g_nGameMode = g_nGameMode;
			
			script_CarAI.g_nLife = 500;
			
			if (i > 0) {	
				
				string[] sLineIDs = XML_DB.g_lis_Scene[nID].Car_LineID.Split('_');	
			
				string strID = sLineIDs[i-1];
				
				int nLineID = int.Parse(strID);
				
				script_CarAI.g_nRaceTrackLineID = nLineID;
				
			}
			
			
			if (i==0) {
				
				script_CarAI.g_nItem_Gun = g_nRec_Item_Gun;
				script_CarAI.g_nItem_Speed = g_nRec_Item_Speed;
				script_CarAI.g_nItem_Missile = g_nRec_Item_Missile;
				script_CarAI.g_nItem_Mine = g_nRec_Item_Mine;
				
				
				if (g_b_AutoRun) {
				script_CarAI.g_bPlayerControl =false;
				} else {
				script_CarAI.g_bPlayerControl =true;		
				}
				
				script_CarAI.g_PlayerControlType = g_nPlayerControlType;
				
				// The main camera's follow script tracks the player car.
				camfollow scriptCam = (camfollow)Camera.main.GetComponent(typeof(camfollow));
			
				scriptCam.target = gobjs_Car[0].transform;
			}
			
		}
		}
		
	}
	
	/// <summary>
	/// Reads persisted settings and carried-over values before the first Update builds the race.
	/// Each ES2 load runs only when its tag exists, so a missing tag keeps the field's default. It
	/// then sets up the HUD for the mode, builds the sound sources, scales the labels and allocates
	/// the 7-slot car array.
	/// </summary>
	void Start () {
		
		root1.dynamicFontResizing = true;
		
		image13.setEnabled(false);
		image14.setEnabled(false);

		
		// RT tags 1 to 5 hold the selected car and item stock; RT tags 200 and 201 hold the mode
		// and track.
		if (ES2.Exists("BattleCar_RT.DAT?tag=1")) {
            g_nCarSel = ES2.Load<int>("BattleCar_RT.DAT?tag=1");
        }	
		
		if (ES2.Exists("BattleCar_RT.DAT?tag=2")) {
            g_nRec_Item_Gun = ES2.Load<int>("BattleCar_RT.DAT?tag=2");
        }	
		if (ES2.Exists("BattleCar_RT.DAT?tag=3")) {
            g_nRec_Item_Speed = ES2.Load<int>("BattleCar_RT.DAT?tag=3");
        }
		if (ES2.Exists("BattleCar_RT.DAT?tag=4")) {
            g_nRec_Item_Missile = ES2.Load<int>("BattleCar_RT.DAT?tag=4");
        }
		if (ES2.Exists("BattleCar_RT.DAT?tag=5")) {
            g_nRec_Item_Mine = ES2.Load<int>("BattleCar_RT.DAT?tag=5");
        }
		
		//控制模式
		if (ES2.Exists("BattleCar.DAT?tag=101")) {
            g_nSet_Ctrl = ES2.Load<int>("BattleCar.DAT?tag=101");
        }	
		//音效开关
		if (ES2.Exists("BattleCar.DAT?tag=102")) {
            g_nSet_SW_Snd = ES2.Load<int>("BattleCar.DAT?tag=102");
        }			
		//背景音乐开关
		if (ES2.Exists("BattleCar.DAT?tag=103")) {
            g_nSet_SW_Music = ES2.Load<int>("BattleCar.DAT?tag=103");
        }	
		//振动开关
		if (ES2.Exists("BattleCar.DAT?tag=104")) {
            g_nSet_SW_Vibra= ES2.Load<int>("BattleCar.DAT?tag=104");
        }	
		
		//当前游戏模式
		if (ES2.Exists("BattleCar_RT.DAT?tag=200")) {
            g_nGameMode= ES2.Load<int>("BattleCar_RT.DAT?tag=200");
        }
		
		if (ES2.Exists("BattleCar_RT.DAT?tag=201")) {
            g_nTrackSel= ES2.Load<int>("BattleCar_RT.DAT?tag=201");
        }		
		
		if (ES2.Exists("BattleCar_RT.DAT?tag=NoRestart")) {
            g_n_No_Restart= ES2.Load<int>("BattleCar_RT.DAT?tag=NoRestart");
        }		
		
		//加入界面模式
		
		print("game mode   " + g_nGameMode);
		
		// The control type starts from the saved setting; image37_Click changes it later.
		g_nPlayerControlType = g_nSet_Ctrl;
		
		if (g_nPlayerControlType == 1) {
			image37.image = Resources.Load("game/zhongli") as Texture;	
		} else {
			image37.image = Resources.Load("game/chuping") as Texture;
		}
		
		
		// Mode 2 relabels the HUD for life and score and fills the life bar to 500, matching the
		// life Create_Cars gives, and hides the lap label and rival markers. Mode 3 hides the
		// markers for slots 2 to 6 and shows a distance caption.
		if (g_nGameMode == 2) {
			image22.image = Resources.Load("game/TEXT_Life") as Texture;	
			image23.image = Resources.Load("game/TEXT_Score") as Texture;
			
		//使用血槽	
		progressBar1.setEnabled(true);
	    progressBar1.value = 500;	
			
		label1.setEnabled(false);
		image16.setEnabled(false);
		image17.setEnabled(false);
		image18.setEnabled(false);
		image19.setEnabled(false);
		image20.setEnabled(false);
		image21.setEnabled(false);
	
		} else if  (g_nGameMode == 3) {
				
		image17.setEnabled(false);
		image18.setEnabled(false);
		image19.setEnabled(false);
		image20.setEnabled(false);
		image21.setEnabled(false);
				
		image23.image = Resources.Load("game/TEXT_Distance") as Texture;		
			
		}
		
		
		if (gDat_Battle.g_nSet_View == 0) {
		
			image3.image = Resources.Load("game/eye_3") as Texture;	
			
		} else if (gDat_Battle.g_nSet_View == 1)
		{
			image3.image = Resources.Load("game/eye_1_T0") as Texture;
		} else if (gDat_Battle.g_nSet_View == 2)
		{
			image3.image = Resources.Load("game/eye_1_T1") as Texture;
		}
		
		Application.targetFrameRate = 30;
		
		SndEffect_Init_T2();
		
		// Label scale grows by 0.5 for every 480 px of width past 800. That gives 1.0 at 800 and
		// 1.5 at 1280, and drops below 1 on narrower screens.
		float fGUIScale = 1 + 0.5f * (Screen.width - 800)/480;
		
		
		label1.setScale(fGUIScale);
		
		label2.setScale(fGUIScale);
		
		label3.setScale(fGUIScale);
		
		label4.setScale(fGUIScale);
		
		label5.setScale(fGUIScale);
		
		label6.setScale(fGUIScale);
		
		
		label7.setScale(fGUIScale);
		
		label8.setScale(fGUIScale);
		
		label9.setScale(fGUIScale);
		
		label10.setScale(fGUIScale);
		
		label11.setScale(fGUIScale);
		
		label12.setScale(fGUIScale);
		
		
		// Has to exist before the first Update calls Create_Cars.
		gobjs_Car = new GameObject[7];
		
		button10.label.text = g_nRec_Item_Speed.ToString();
			
		button11.label.text = g_nRec_Item_Gun.ToString();
			
		button12.label.text = g_nRec_Item_Missile.ToString();
			
		button13.label.text = g_nRec_Item_Mine.ToString();
		
		
		// The exit handlers pass the accumulated score on, and race prizes add to it.
		if (ES2.Exists("BattleCar_RT.DAT?tag=10")) {
            g_nRec_Acc_Score_New = ES2.Load<int>("BattleCar_RT.DAT?tag=10");
			
			print("score new " + g_nRec_Acc_Score_New);
			
        }
		
	}
	
	
	/// <summary>
	/// Turns needle image41 by the player's speed: velocity magnitude times 14, rounded, plus 60
	/// degrees. At 10 units per second the needle sits at 200. Update uses the same factor for the
	/// km/h label.
	/// </summary>
	private void Meter_update () {
		
		CarAI carAI = gobjs_Car[0].GetComponent<CarAI>();
		
		float fRotationMeter = Mathf.Round(carAI.rigidbody.velocity.magnitude * 14f);

   		image41.setRotation(60 +fRotationMeter);
	}
	
	
	
	private  void MapPos_update () {
		
		Rect rect;
		float x1, y1;
		
		Vector2 pos;
		pos = new Vector2();
		
		// Each slot has its own marker: image15 for the player and image16 to image21 for rivals.
		// The rect supplies only the marker's size.
		rect = image15.getAbsoluteRect();
		
		for (int i = 0; i < g_nTotalCar; i++) {
			
			switch ( i )
			{
				case 0:
				rect = image15.getAbsoluteRect();
				break;
				
				case 1:
				rect = image16.getAbsoluteRect();
				break;
				
				case 2:
				rect = image17.getAbsoluteRect();
				break;
				
				case 3:
				rect = image18.getAbsoluteRect();
				break;				
				
				case 4:
				rect = image19.getAbsoluteRect();
				break;
				
				case 5:
				rect = image20.getAbsoluteRect();
				break;
				
				case 6:
				rect = image21.getAbsoluteRect();
				break;
			}
		
		x1 = gobjs_Car[i].transform.position.x * g_fMap_Mid_X_Ratio ;
		y1 = gobjs_Car[i].transform.position.z * g_fMap_Mid_Y_Ratio ;
		
		rect.x = x1;
		rect.y = y1;
		
		// x is negated and z is added, so world +x moves the marker left and +z moves it down.
		// With ratio 2, a car at x 10, z -5 sits 20 px left of and 10 px above the centred
		// position.
		pos.x = - rect.x + g_fMap_Mid_X - rect.width/2;
		pos.y =  rect.y + g_fMap_Mid_Y  - rect.height/2;
		
		switch ( i )
			{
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
	/// Sims the keyboard for PC Mac.
	/// </summary>
	private void Sim_Keyboard() {
		
		// Maps keys to the touch actions: Q speed, S gun and brake, W missile, E mine, A and D
		// steer. Pressing S calls both Act_Gun_KeyDown and Act_Brake_KeyDown in the same frame.
		if (Input.GetKeyDown(KeyCode.Q)) {
			Act_SpeedUp_KeyDown();
		}
		if (Input.GetKeyUp(KeyCode.Q)) {
			Act_SpeedUp_KeyUp();
		}
		
		if (Input.GetKeyDown(KeyCode.S)) {
			
			Act_Gun_KeyDown();
		}		
		if (Input.GetKeyUp(KeyCode.S))	{
			Act_Gun_KeyUp();
		}
		
		if (Input.GetKeyDown(KeyCode.W))	{
			
			Act_Missile_KeyDown();
		}
		if (Input.GetKeyUp(KeyCode.W))	{
			Act_Missile_KeyUp();
		}
		
		if (Input.GetKeyDown(KeyCode.E))	{
			
			Act_Mine_KeyDown();
		}
		if (Input.GetKeyUp(KeyCode.E))	{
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
		
		if (Input.GetKeyDown(KeyCode.D)){
			Act_Move_Right_KeyDown();
		}
		
		if (Input.GetKeyUp(KeyCode.D)){
			Act_Move_Right_KeyUp();
		}
		
		
	}
	

	
	
	/// <summary>
	/// Sets every rival's speed factor from the player's rank, with a gap between thresholds. Rank
	/// 1 or 2 raises it once to 0.915 plus 0.005 per scene id (0.935 in scene 4), and rank 4 or
	/// lower brings it back to 0.85. Rank 3 changes nothing, and the factor is written only on a
	/// change.
	/// </summary>
	private void Monitor_CPU_Car_Speed (int _PlayerRank) {
	
		bool bChange = false;
		
		float fCPU_Speed = 0.94f;
		
		if (g_n_CPU_CAR_Speed == -1 && _PlayerRank < 3) {
			g_n_CPU_CAR_Speed = 1;
			bChange = true;
			
			fCPU_Speed = 0.915f + 0.005f * gDat_Battle.g_s_nSceneID;
		} else if (g_n_CPU_CAR_Speed == 1 && _PlayerRank > 3) {
			g_n_CPU_CAR_Speed = -1;
			bChange = true;
			
			fCPU_Speed = 0.85f;
		}
		
        if (bChange)
		{
			for (int i = 1 ; i < g_nTotalCar ; i++) {
		
				CarAI script_CarAI  = gobjs_Car[i].GetComponent<CarAI>();
			
				script_CarAI.g_f_CPU_Car_Speed = fCPU_Speed;
			}
		}
	
	}
	
	
	/// <summary>
	/// Handle User Touch
	/// </summary>	
	void Update () {
		
		// Keyboard input is handled first, so a key acts in the same frame as the touch event it
		// mirrors.
		Sim_Keyboard();
		
		
		bool bWin = false;

		
		// Order matters here: the cars come first, then the minimap, which reads g_nTotalCar, and
		// then the touch layout, which needs the player car.
		if (g_bInitPlay) {
			
			g_bInitPlay = false;
			
			
			Create_Cars ();

			Update_Image_PosMap();

			Touch_Disp_Update();
			
			
			//加入距离奖赏设定
			
			string[] sPrize;
			
			int nSceneID = gDat_Battle.g_s_nSceneID;
			
			// PrizeType1 (mode 2) and PrizeType2 (mode 3) hold a target and an award separated by
			// an underscore, so 800_50 gives a target of 800 and an award of 50.
			if (g_nGameMode == 2) {
				//距离松
				sPrize = XML_DB.g_lis_Scene[nSceneID].PrizeType1.Split('_');	
		
	
				g_nTg_Dist = int.Parse( sPrize[0]);
				g_nTg_Award = int.Parse( sPrize[1]);
				
				
			} else if (g_nGameMode == 3) {
				//追车
				sPrize = XML_DB.g_lis_Scene[nSceneID ].PrizeType2.Split('_');	
		
	
				g_nTg_Dist = int.Parse( sPrize[0]);
				g_nTg_Award = int.Parse( sPrize[1]);
				
				
			}
			
		}

		// Fades the hint for the active control type and holds steering at 0 while the hint shows.
		if (g_fEduOpt > 0) {
			
			g_fEduOpt = g_fEduOpt - 0.04f;
			
			
			if (g_nPlayerControlType == 0) {
				image8.setOpacity(g_fEduOpt);
				image9.setOpacity(g_fEduOpt);
					
				if (g_fEduOpt <= 0) {
					image8.setEnabled(false);
					image9.setEnabled(false);
				}
			} else {
				image2.setOpacity(g_fEduOpt);
				
				if (g_fEduOpt <= 0) {
					image2.setEnabled(false);
				}
			}

			g_nPlayerMoveDir = 0;
			
		}	
		
		// The Android back and menu keys toggle the pause menu. GetKey is true on every frame the
		// key is held, so a press only moves stage 0 to 11 or 1 to 10, and the release completes
		// the move to 1 or 0; a held key therefore toggles the menu once.
		if (Application.platform == RuntimePlatform.Android) {
		
			if (!Input.GetKey(KeyCode.Escape) && !Input.GetKey(KeyCode.Menu) ) {
			
				if (g_nPopUpMenuStage == 11) {
				
					g_nPopUpMenuStage = 1;
				} else if (g_nPopUpMenuStage == 10)
				{
					g_nPopUpMenuStage = 0;
				}
			}
		
			if (Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Menu) ) {
		
				if (g_nPopUpMenuStage == 0) {
			
				SndEffect_Play(4);
		
				container3.setEnabled(true);
				
				Time.timeScale = 0;
			
				g_nPopUpMenuStage = 11;
			
				} else if (g_nPopUpMenuStage == 1)
				{
					SndEffect_Play(4);
		
					container3.setEnabled(false);
				
					Time.timeScale = 1;	
				
					g_nPopUpMenuStage = 10;
				}
			
			}
		
		}
		
		

		
		// The countdown runs until stage 9, and steering stays at 0 until the race starts.
		if (g_nBattleStartCountDownStage < 9) {
			
			if (g_nBattleStart == 0) g_nPlayerMoveDir = 0;
			
			g_fBattleStartCountDown = g_fBattleStartCountDown + Time.deltaTime;
			// Each stage fires once as the clock enters its window: 3 at 1 s, 2 between 2 and 3 s,
			// 1 between 3 and 4 s, and the start between 4 and 5 s. Images fade out over 1 s and
			// sounds 0 to 3 play in turn. Time.deltaTime is 0 while timeScale is 0, so the clock
			// stops while paused.
			if (g_fBattleStartCountDown >= 1 && g_nBattleStartCountDownStage == 0) {
				
				image11.setEnabled(true);
				image11.setOpacity(1f);
				image11.image = Resources.Load("game/CoutDown_3") as Texture;
				image11.fadeTo(0,1);
				
				g_nBattleStartCountDownStage = 1;
				
				SndEffect_Play(0);
			}

			
			
			if (g_fBattleStartCountDown > 2 && g_fBattleStartCountDown < 3) {
				
				if (g_nBattleStartCountDownStage == 1) {
					image11.setOpacity(1f);
					image11.image = Resources.Load("game/CoutDown_2") as Texture;
					image11.fadeTo(0,1);
					g_nBattleStartCountDownStage = 2;
					
					SndEffect_Play(1);
				}
				
				image11.image = Resources.Load("game/CoutDown_2") as Texture;
				
			} else if (g_fBattleStartCountDown > 3 && g_fBattleStartCountDown < 4) {
				if (g_nBattleStartCountDownStage == 2) {
					image11.setOpacity(1f);
					image11.image = Resources.Load("game/CoutDown_1") as Texture;
					image11.fadeTo(0,1);
					g_nBattleStartCountDownStage = 3;
					
					SndEffect_Play(2);
				}
			} else if (g_fBattleStartCountDown > 4 && g_fBattleStartCountDown < 5 ) {
				
				
				if (g_nBattleStartCountDownStage == 3) {
					g_nBattleStartCountDownStage = 8;
					
					// All cars start together through RunStart(1); traps, the start image and the
					// looping music follow.
					for (int i = 0 ; i < g_nTotalCar ; i++) {
			
						CarAI script_CarAI  = gobjs_Car[i].GetComponent<CarAI>();
			
						script_CarAI.RunStart(1);
			
						// Setting g_nBattleStart ends the steering hold and enables the FOV
						// flash effect below.
						g_nBattleStart = 1;
					}
					
					CreateTraps.g_b_Allow = true;
					image11.setEnabled(false);
					
					image12.setEnabled(true);
					image12.setOpacity(1f);
					image12.setScale(1f);
					image12.fadeTo(0,1);
					image12.scaleTo(3f,1);
					
					
					SndEffect_Play(3);
					
					if (g_nSet_SW_Music==1) {
						
						bgmMusic.Play();	
						
						bgmMusic.loop = true;
						
					}
					
				}
			} else if (g_fBattleStartCountDown > 7 && g_nBattleStartCountDownStage == 8) {
				// Hides the start image once 7 s have passed on the countdown clock.
				g_nBattleStartCountDownStage = 9;
				image12.setEnabled(false);
			}
			
			
		}

		MapPos_update ();
		
		Meter_update ();
		
		// The item press counter rises each frame after a press and clears once it passes 5.
		// Within that window, a turn counter below 5 is cleared.
		if (g_nItemClickTime > 0) {
			g_nItemClickTime++;
		}
		
		if (g_nTurnClickTime > 0) {
			g_nTurnClickTime++;
		}	
		
		if (g_nItemClickTime > 0 && g_nTurnClickTime > 0 && g_nTurnClickTime <5) {
			
			g_nTurnClickTime = 0;
		}
		
		if (g_nItemClickTime > 5) {
			g_nItemClickTime = 0;
		}
		
		g_nGlobalRunCount++;
		
		
		CarAI playerAI  = gobjs_Car[0].GetComponent<CarAI>();

		
		if (camfollow.CamFOV > 60.1f && g_nBattleStart == 1) {
			
			// While the camera FOV is widened past 60, image13 and image14 take turns every third
			// frame. Otherwise both flash images stay hidden.
			if (g_nGlobalRunCount % 6 == 0) {
				
				image13.setEnabled(true);
				image14.setEnabled(false);
				
			} else if (g_nGlobalRunCount % 6 == 3) {
				image13.setEnabled(false);
				
				image14.setEnabled(true);
				
			} else {
				image13.setEnabled(false);
				
				image14.setEnabled(false);
				
			}
				
		} else {
		
			image13.setEnabled(false);
			
			image14.setEnabled(false);
			
		}
		
		
		for (int i = 0; i < g_nTotalCar ;i++) {
			
			CarAI carAI_i  = gobjs_Car[i].GetComponent<CarAI>();
			
			// Race time builds up only while a car is running in stage 1. The finishing order in
			// the race result below depends on this.
			if (carAI_i.g_bRun && carAI_i.g_nRunStage == 1) {

				carAI_i.g_faccRaceTime += Time.deltaTime;
			}
		}
		
		// Only control type 0 steers from g_nPlayerMoveDir, and it sends code -1 on each frame
		// with no direction held.
		if (g_nPlayerControlType == 0) {
			
			if (g_nPlayerMoveDir == -1) {
				
				playerAI = gobjs_Car[0].GetComponent<CarAI>();
				playerAI.Car_Touch_Ctrl(0);
			}
		
			if (g_nPlayerMoveDir == 1) {
				
				playerAI = gobjs_Car[0].GetComponent<CarAI>();
				playerAI.Car_Touch_Ctrl(1);
			}
		
			if (g_nPlayerMoveDir == 0) {
				playerAI = gobjs_Car[0].GetComponent<CarAI>();
				playerAI.Car_Touch_Ctrl(-1);
			}
			
		}
		
		
		// label14 shows the player's raw steering angle every frame.
		label14.label.text = playerAI.g_fRT_SteerAngle.ToString();
		
		
		//以下每10帧执行一次程序
		g_nRunCount++;
		
		// Returning here skips the rest on nine frames out of ten. At the 30 fps target, labels,
		// ranks and result checks update three times a second.
		if (g_nRunCount < 10) {
			
			return;		
		}
		
		g_nRunCount = 0;
		
		
		
		CarAI carAI = gobjs_Car[0].GetComponent<CarAI>();
		
		
		// When the player car raises g_bReqUIUpdate, its item counts are copied into the carried
		// stock and button labels. The flag is cleared so each request is handled once.
		if ( carAI.g_bReqUIUpdate ) {
			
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
		
		label1.label.text = carAI.g_nCircle.ToString() + "  /  " + carAI.g_nRace_TotalCircle.ToString();
		// km/h is the velocity magnitude times 14, the same as the needle.
		label4.label.text = Mathf.Round (carAI.rigidbody.velocity.magnitude * 14f).ToString() + " km/h";
	    
		
		
		// Splits the lap time into minutes, seconds and hundredths: 75.5 s gives 1, 15 and 50,
		// shown as 1:15:50.
		int nMinuteT = Mathf.FloorToInt(carAI.g_fCircleTime / 60);
		int nSecondT = Mathf.FloorToInt(carAI.g_fCircleTime - nMinuteT * 60);
		int nHundredthT = Mathf.FloorToInt((carAI.g_fCircleTime - nMinuteT * 60 -nSecondT ) * 100);

		string strShowTime = string.Format("{0:0}:{1:00}:{2:00}",nMinuteT,nSecondT,nHundredthT);
		
		label3.label.text = strShowTime;
		
		// In mode 2 the run is won once the distance passes the target. The distance is the car's
		// two distance values summed, times 4, and the displayed value is clamped to 0 and to the
		// target.
		if (g_nGameMode == 2) {
			
			progressBar1.value = carAI.g_nLife;
			
			print("Life " + carAI.g_nLife);
			
			label2.label.text = carAI.g_nScore.ToString();
			
			
			//计算Distance
			float fDistance = (carAI.g_Race_fAccDistance + carAI.g_Race_fRunLength) * 4;			
			
			if (fDistance < 0) {
				
				fDistance = 0;
			}
			
			
			if (fDistance > g_nTg_Dist ) {
				
				fDistance = g_nTg_Dist;
				
				carAI.g_bRun = false;
				
				bWin = true;
				
			} else {
				
				bWin = false;
			}
			
			label2.label.text = ((int) fDistance).ToString() + " / " + g_nTg_Dist.ToString();
			
		}
		
		// In mode 3 the lead is the player's distance minus the rival's, both times 4; 1200
		// against 900 gives 300. A lead past the target stops both cars and counts as a win.
		if (g_nGameMode == 3) {
		
			float fDistance1 = (carAI.g_Race_fAccDistance + carAI.g_Race_fRunLength) * 4;	
			
			
			CarAI rivalAI  = gobjs_Car[1].GetComponent<CarAI>();
			float fDistance2 = (rivalAI.g_Race_fAccDistance + rivalAI.g_Race_fRunLength) * 4;	
			
			float fDistanceX = fDistance1 - fDistance2;
			
			label2.label.text = ((int) fDistanceX ).ToString() + " / " + g_nTg_Dist.ToString() + "M" ;
			
			if (fDistanceX  > g_nTg_Dist ) {
				
				rivalAI.g_bRun = false;
				
				carAI.g_bRun = false;
				
				bWin = true;
				
			} else {
				
				bWin = false;
			}

		}
		
		
		
		// Live rank in mode 1 starts at last place and moves up one for each rival with less
		// distance covered. With 5 cars and 3 rivals behind, the rank is 2.
		int Rank = g_nTotalCar;
		
		carAI = gobjs_Car[0].GetComponent<CarAI>();
		
		
		// Runs only while the player car is running and before the result panel is up.
		if (carAI.g_bRun &&  container2.enabled == false) {
			
			float fPlayerDist =  carAI.g_Race_fAccDistance +  carAI.g_Race_fRunLength ;
			
			if (g_nGameMode == 1) {
		
				Rank = g_nTotalCar;
			
				for (int i = 1 ; i < g_nTotalCar; i++) {
				
					carAI  = gobjs_Car[i].GetComponent<CarAI>();
					float fOtherDist =  carAI.g_Race_fAccDistance +  carAI.g_Race_fRunLength ;
				
					if (fPlayerDist > fOtherDist) {
						Rank--;	
					}
				}
			
				label2.label.text = Rank.ToString();
			
				Monitor_CPU_Car_Speed(Rank);
				
				g_nPlayer_Rank = Rank;
			}
			
			// Keeps the last shown time for the result panel.
			g_strPlayer_Time = strShowTime;
			
		}
		
		
		carAI = gobjs_Car[0].GetComponent<CarAI>();
		
		// Each result block runs once: it enables container2, and its condition requires
		// container2 to be disabled.
		if ( carAI.g_bRun == false && container2.enabled == false && g_nGameMode == 3) {
			
			//check success
			container1.setEnabled(false);
			
			container3.setEnabled(false);
			
			container2.setEnabled(true);
			
			
			image28.setEnabled(false);
			
			if ( g_n_No_Restart == 1 ) {
				image54.setEnabled(true);
				image35.setEnabled(false);			
			}				
			
			
			// Best score for mode 3 is stored per scene under tag SS3_ plus the scene id. A
			// missing record counts as 8, so a score must beat 8 to be saved.
			int nSceneScore = 8 ;
			
			if (ES2.Exists("BattleCar.DAT?tag=SS3_" + gDat_Battle.g_s_nSceneID )) {
            	nSceneScore  = ES2.Load<int>("BattleCar.DAT?tag=SS3_" +  gDat_Battle.g_s_nSceneID);
        	}
			
			// The score is g_fLen_Track times 24 minus 50 per second of lap time, so a track
			// length of 100 and 30 s give 2400 - 1500 = 900.
			carAI.g_nScore = (int) (gDat_Battle.g_fLen_Track * 6 * 4 - (carAI.g_fCircleTime * 50));
			
			if (nSceneScore < carAI.g_nScore) {
				
				ES2.Save(carAI.g_nScore,"BattleCar.DAT?tag=SS3_" + gDat_Battle.g_s_nSceneID);
				
				nSceneScore = carAI.g_nScore;
			}
			
			
			label5.label.text = nSceneScore.ToString();
			
						
			label6.label.text = carAI.g_nScore.ToString();
		
			
			label7.label.text = g_strPlayer_Time;
			
			if (bWin) {
				
				
				
				
				// A win adds g_nTg_Award to the saved coins under tag 1 and to the accumulated
				// score under RT tag 10. The next-track button shows only when a later scene
				// exists.
				label8.label.text =  g_nTg_Award.ToString(); 
				
				image27.image = Resources.Load("game/over_ui_good") as Texture;
				
				
				//success add coin
				int nCoin = 0;
				if (ES2.Exists("BattleCar.DAT?tag=1")) {
           	 		nCoin = ES2.Load<int>("BattleCar.DAT?tag=1");
        		}					
				nCoin = nCoin + g_nTg_Award;
				ES2.Save(nCoin,"BattleCar.DAT?tag=1");
				
				g_nRec_Acc_Score_New = g_nRec_Acc_Score_New + g_nTg_Award;
				ES2.Save(g_nRec_Acc_Score_New,"BattleCar_RT.DAT?tag=10");
				
				
				image34.setEnabled(false);
				
				if (gDat_Battle.g_s_nSceneID < XML_DB.g_lis_Scene.Count - 1) {
				
				image34.setEnabled(true);
				
				}					
				
			} else {
				
				label8.label.text = "0" ;
				
				image27.image = Resources.Load("game/over_ui_failure") as Texture;
				
				image34.setEnabled(false);

			}
			
			// The item stock is saved under RT tags 2 to 5 on a win or a loss, so Start reloads it
			// for the next race.
			ES2.Save(g_nRec_Item_Gun,"BattleCar_RT.DAT?tag=2");
			ES2.Save(g_nRec_Item_Speed,"BattleCar_RT.DAT?tag=3");
			ES2.Save(g_nRec_Item_Missile,"BattleCar_RT.DAT?tag=4");
			ES2.Save(g_nRec_Item_Mine,"BattleCar_RT.DAT?tag=5");
			
		}
		
		carAI = gobjs_Car[0].GetComponent<CarAI>();
		
		if ( carAI.g_bRun == false && container2.enabled == false && g_nGameMode == 2) {
			
			//check success
			container1.setEnabled(false);
			
			container2.setEnabled(true);
			
			
			image28.setEnabled(false);
			
			if ( g_n_No_Restart == 1 ) {
				image54.setEnabled(true);
				image35.setEnabled(false);			
			}				
			
			
			int nSceneScore = 8 ;
			
			if (ES2.Exists("BattleCar.DAT?tag=SS2_" + gDat_Battle.g_s_nSceneID )) {
            	nSceneScore  = ES2.Load<int>("BattleCar.DAT?tag=SS2_" +  gDat_Battle.g_s_nSceneID);
        	}
			
			// The mode 2 score is the target distance minus 20 per second, so a target of 1000 and
			// 30 s give 400.
			carAI.g_nScore = (int) (g_nTg_Dist - (carAI.g_fCircleTime * 20));
			
			if (nSceneScore < carAI.g_nScore) {
				
				ES2.Save(carAI.g_nScore,"BattleCar.DAT?tag=SS2_" + gDat_Battle.g_s_nSceneID);
				
				nSceneScore = carAI.g_nScore;
			}
			
			
			label5.label.text = nSceneScore.ToString();
						
			label6.label.text = carAI.g_nScore.ToString();
		
			
			label7.label.text = g_strPlayer_Time;
			
			// Mode 2 counts as won while the car still has life left.
			if (carAI.g_nLife > 0) {
				
				
				
				
				label8.label.text =  g_nTg_Award.ToString(); 
				
				//add coin
				int nCoin = 0;

				if (ES2.Exists("BattleCar.DAT?tag=1")) {
           	 		nCoin = ES2.Load<int>("BattleCar.DAT?tag=1");
        		}					
				
				
				nCoin = nCoin + g_nTg_Award;
				ES2.Save(nCoin,"BattleCar.DAT?tag=1");
				g_nRec_Acc_Score_New = g_nRec_Acc_Score_New + g_nTg_Award;
				ES2.Save(g_nRec_Acc_Score_New,"BattleCar_RT.DAT?tag=10");
				
				// A score equal to the stored best, which includes a best just saved above, earns
				// the perfect banner.
				if (nSceneScore == carAI.g_nScore) {
					image27.image = Resources.Load("game/over_ui_perfect") as Texture;
				} else {
					image27.image = Resources.Load("game/over_ui_good") as Texture;
				}
				
				image34.setEnabled(gDat_Battle.g_s_nSceneID < XML_DB.g_lis_Scene.Count - 1);
				
			} else {
				
				image27.image = Resources.Load("game/over_ui_failure") as Texture;
				
				image34.setEnabled(false);
			}
			
			ES2.Save(g_nRec_Item_Gun,"BattleCar_RT.DAT?tag=2");
			ES2.Save(g_nRec_Item_Speed,"BattleCar_RT.DAT?tag=3");
			ES2.Save(g_nRec_Item_Missile,"BattleCar_RT.DAT?tag=4");
			ES2.Save(g_nRec_Item_Mine,"BattleCar_RT.DAT?tag=5");
			
		}
		// The mode 1 final rank compares accumulated race time, which grows only while a car runs
		// in stage 1. A rival with more time than the player counts as behind.
		carAI = gobjs_Car[0].GetComponent<CarAI>();
		
		//计算成绩
		if ( carAI.g_bRun == false && container2.enabled == false && g_nGameMode == 1) {
			
			//check success
			container1.setEnabled(false);
			
			container2.setEnabled(true);
			
			if ( g_n_No_Restart == 1 ) {
				image54.setEnabled(true);
				image35.setEnabled(false);			
			}		


			//计算名次
			
			float fFinishTime = 	carAI.g_faccRaceTime;
			
			// Rank starts at last place and moves up for each rival with a larger time, so 4 cars
			// with two larger times give rank 2.
			Rank = g_nTotalCar;
			
			for (int i = 1 ; i < g_nTotalCar; i++) {
			
				carAI  = gobjs_Car[i].GetComponent<CarAI>();
				float fOtherFinishTime  = carAI.g_faccRaceTime;
				
				if (fOtherFinishTime > fFinishTime) {
						Rank--;	
					}
				}
			
			g_nPlayer_Rank = Rank;
			
			//存储记录
			int nSceneScore = 8 ;
			
			// Best rank is stored per scene under tag SR plus the scene id, and lower is better. A
			// missing record counts as 8, above any rank with at most 7 cars, so the first finish
			// is always saved.
			if (ES2.Exists("BattleCar.DAT?tag=SR" + gDat_Battle.g_s_nSceneID )) {
            	nSceneScore  = ES2.Load<int>("BattleCar.DAT?tag=SR" +  gDat_Battle.g_s_nSceneID);
        	}
			
			if (g_nPlayer_Rank < nSceneScore) {
				
				ES2.Save(g_nPlayer_Rank,"BattleCar.DAT?tag=SR" + gDat_Battle.g_s_nSceneID);
				
				nSceneScore = g_nPlayer_Rank;
			}
			
			
			label5.label.text = nSceneScore.ToString();
			
						
			label6.label.text = g_nPlayer_Rank.ToString();
		
			
			label7.label.text = g_strPlayer_Time;
			
			
			// Ranks 1 to 3 earn a prize. PrizeType0 lists three awards separated by underscores
			// and rank r takes entry r-1, so 100_60_30 gives 60 for second place. The award goes
			// to both the coins and the accumulated score.
			if (g_nPlayer_Rank < 4) {

				
				
				string[] sPrize = XML_DB.g_lis_Scene[gDat_Battle.g_s_nSceneID].PrizeType0.Split('_');
				
				label8.label.text =  sPrize[g_nPlayer_Rank -1]; 
				
				//success add coin
				int nCoin = 0;
				if (ES2.Exists("BattleCar.DAT?tag=1")) {
           	 		nCoin = ES2.Load<int>("BattleCar.DAT?tag=1");
        		}					
				nCoin = nCoin + int.Parse(sPrize[g_nPlayer_Rank -1]);
				ES2.Save(nCoin,"BattleCar.DAT?tag=1");
				
				g_nRec_Acc_Score_New = g_nRec_Acc_Score_New + int.Parse(sPrize[g_nPlayer_Rank -1]);
				ES2.Save(g_nRec_Acc_Score_New,"BattleCar_RT.DAT?tag=10");
				
				image34.setEnabled(false);
				image59.setEnabled(false);
				
				// A podium finish before the last scene clears the next scene's SL flag to 0, the
				// value image34_Click needs to load that scene. image59 shows only when this
				// unlock is new.
				if (gDat_Battle.g_s_nSceneID < XML_DB.g_lis_Scene.Count - 1) {
				
				image34.setEnabled(true);
				
				int nNextSceneID = gDat_Battle.g_s_nSceneID + 1;
				
				string strSL = "SL" + nNextSceneID.ToString();
				
				int nSL = 1;
				if (ES2.Exists("BattleCar.DAT?tag="+strSL))
				{
				nSL = ES2.Load<int>("BattleCar.DAT?tag="+strSL);
				}				
				
				if (nSL == 1) {
					image59.setEnabled(true);
					nSL=0;
					ES2.Save(nSL,"BattleCar.DAT?tag="+strSL);
				}
				
				}	
				
				
				// In mode 1 the item stock is saved only on a podium finish.
				ES2.Save(g_nRec_Item_Gun,"BattleCar_RT.DAT?tag=2");
				ES2.Save(g_nRec_Item_Speed,"BattleCar_RT.DAT?tag=3");
				ES2.Save(g_nRec_Item_Missile,"BattleCar_RT.DAT?tag=4");
				ES2.Save(g_nRec_Item_Mine,"BattleCar_RT.DAT?tag=5");
				
			}
			
			image27.setEnabled(true);
			image28.setEnabled(true);
			
			// Picks the banner and rank image for each place. Ranks above 3 get the failure
			// banner, and the rank image is hidden.
			switch (g_nPlayer_Rank) {
			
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
			
			if (g_nPlayer_Rank > 3) {
				
				image27.image = Resources.Load("game/over_ui_failure") as Texture;
				
				image28.setEnabled(false);
			}
			
		}
		
	}
	
	//生成路边的坐标函数
	public void button7_ClickUp( iGUIButton caller) {
		
		// Writes trackside coordinates for up to 300 waypoint objects to a fixed text file.
		// Objects are named SB_ plus the index padded to three digits, such as SB_007, SB_042 and
		// SB_123, and missing ones are skipped.
		System.IO.StreamWriter objWriter = null;
		
		objWriter = System.IO.File.CreateText("e:\\scene000.TXT"); 
		
		
		string sRecord = "aaaa";
		
		GameObject gOBJ;
		
		Vector3   vPOSL = new Vector3();
		Vector3 	vPOSR = new Vector3();
		Ray	r1 = new Ray();
		
		
		for ( int i = 0 ; i< 300 ; i ++) {
			
			if (i<10) {
				gOBJ = GameObject.Find("SB_00" + i);	
			}else if ( i >=10 && i<100) {
				gOBJ = GameObject.Find("SB_0" + i);	
			}
			else 
			{
				gOBJ = GameObject.Find("SB_" + i);		
			}
				
			if (gOBJ) {
				
				// Casts 10 units along the object's right and left from 0.2 above it. A miss keeps
				// the previous waypoint's hit point, or zero for the first.
				Vector3 S0 = gOBJ.transform.position;
				
				S0.y = S0.y + 0.2f;
				r1.origin = S0;
				r1.direction = gOBJ.transform.right;
				RaycastHit rcHit;
					if (Physics.Raycast(r1, out rcHit, 10)) {
    					vPOSL = rcHit.point;
						
				}
				
				r1.direction = -1 * gOBJ.transform.right;
				if (Physics.Raycast(r1, out rcHit, 10)) {
    					vPOSR = rcHit.point;
						
				}				
				

			// Each line is one WAYPOINT element, with the centre as x0 to z0 and the two hits as
			// x1 to z1 and x2 to z2.
			sRecord = string.Format("<WAYPOINT ID=\""
									+i.ToString()  
									+"\" x0=\""+ S0.x.ToString()+"\" y0=\""+ S0.y.ToString()+"\" z0=\""+ S0.z.ToString()
									+"\" x1=\""+ vPOSL.x.ToString() +"\" y1=\""+ vPOSL.y.ToString() +"\" z1=\""+ vPOSL.z.ToString()
									+"\" x2=\""+ vPOSR.x.ToString() +"\" y2=\""+ vPOSR.y.ToString() +"\" z2=\""+ vPOSR.z.ToString()
									);
									
									
									
			sRecord = sRecord + "\" >" + i.ToString()+ "</WAYPOINT>";	
				
			objWriter.WriteLine(sRecord); 	
			}
		}
		
		
		objWriter.Close(); 			
		
	}
}
