/*
 * Runs the in-race screen of a car game. Start reads saved settings and item counts, the first
 * Update spawns the player car and CPU cars from the XML_DB scene and car tables, and later frames
 * run a start countdown, steering, a minimap, a speed needle and a results panel. Touch buttons
 * and keyboard keys go through Act_* methods, which, together with Update, send numeric commands
 * to the player's CarAI via Car_Touch_Ctrl and copy item counts back to button labels. Most state
 * lives in fields shared by these methods; g_nPopUpMenuStage blocks input while the pause menu is
 * open and Time.timeScale is 0. When the player car stops running, results are computed once
 * (container2 still hidden), saved through ES2, and the navigation handlers then pass values on
 * through PreviewLabs.PlayerPrefs and load level 1.
 */
using UnityEngine;
using iGUI;
using System.IO;
public class iGUICode_Scence1 : MonoBehaviour {
  #region UI Objects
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

  #endregion
    #region Sound Define
  /// <summary>
  /// Started and set to loop when the countdown reaches its start stage and the music switch is 1;
  /// the menu restart handler stops it so the next countdown can start it again.
  /// </summary>
  public AudioSource  bgmMusic;
  
    #endregion
  #region Global Define
	/// <summary>
	/// Number of cars in the current race, and the upper bound of every gobjs_Car loop. Create_Cars
	/// overwrites it by game mode and scene. gobjs_Car is allocated with 7 slots, so the value has
	/// to stay at 7 or below.
	/// </summary>
	int g_nTotalCar= 7;
	/// <summary>
	/// Screen-space centre of the minimap image image4, set by Update_Image_PosMap and read by
	/// MapPos_update to place the car icons.
	/// </summary>
	float g_fMap_Mid_X;
	float g_fMap_Mid_Y;
	/// <summary>
	/// Pixels per world unit on the minimap: the image4 rectangle size divided by the scene's
	/// PosMapSize.
	/// </summary>
	float g_fMap_Mid_X_Ratio;
	float g_fMap_Mid_Y_Ratio;
	GameObject[] gobjs_Car;

	/// <summary>
	/// Control style loaded from ES2 tag 101 in Start and copied into g_nPlayerControlType;
	/// image37_Click saves back to the same tag.
	/// </summary>
	int g_nSet_Ctrl;
	/// <summary>
	/// Switches where 1 means on. Sound is checked by SndEffect_Play, music at race start, and
	/// sound and vibration are copied into every CarAI in Create_Cars.
	/// </summary>
	int g_nSet_SW_Snd=1;
	int g_nSet_SW_Music=1;
	int g_nSet_SW_Vibra=1;

	/// <summary>
	/// Steering request from the touch buttons: -1 left, 1 right, 0 none. Update turns it into
	/// Car_Touch_Ctrl calls each frame in control type 0, and forces it to 0 while the hint fade
	/// runs or before the race starts.
	/// </summary>
	int g_nPlayerMoveDir ;
	/// <summary>
	/// Player item counts. These defaults apply only when no saved count exists, because Start
	/// overwrites them from BattleCar_RT tags 2 to 5. Results handling saves them back.
	/// </summary>
	int g_nRec_Item_Speed = 2;
	int g_nRec_Item_Gun = 20;
	int g_nRec_Item_Missile = 5;
	int g_nRec_Item_Mine = 5;
	
	/// <summary>
	/// True until the first Update, which does the setup that needs Start to have run first (car
	/// creation, minimap, touch layout).
	/// </summary>
	bool g_bInitPlay=true;
	/// <summary>
	/// Static, so the value survives Application.LoadLevel; every navigation handler sets it to
	/// true before loading level 1.
	/// </summary>
	public static bool g_bReqGotoTrackSel=false;
	/// <summary>
	/// Loaded from the NoRestart tag; when 1, the results panel shows image54 and hides image35.
	/// </summary>
	int g_n_No_Restart=0;
	/// <summary>
	/// When true, Create_Cars builds two cars racing one lap and gives the player car no player
	/// control.
	/// </summary>
	bool g_b_AutoRun=false;
    /// <summary>
    /// Loaded from tag 200. Mode 1 ranks up to seven cars over laps set per scene; mode 2 runs one
    /// car with a life bar toward a target distance; mode 3 runs the player against one rival and
    /// measures the distance gap.
    /// </summary>
    int g_nGameMode=1;
	/// <summary>
	/// Opacity of the control-hint images. Update lowers it by 0.04 per frame, so from 1.5 it
	/// reaches zero after 38 frames, about 1.3 seconds at the 30 fps target.
	/// </summary>
	float g_fEduOpt=1.5f;     
    /// <summary>
    /// World extent that the minimap image covers; replaced by the scene's PosMapSize.
    /// </summary>
    float g_fMapWidth = 100; 
	/// <summary>
	/// CPU pacing state for Monitor_CPU_Car_Speed: -1 is the slow setting and 1 the fast one.
	/// reStartGame sets it back to -1.
	/// </summary>
	int g_n_CPU_CAR_Speed=-1;

	/// <summary>
	/// Running coin total for this session. It is loaded from BattleCar_RT tag 10, raised by each
	/// prize, saved back to tag 10 and handed to level 1 through PlayerPrefs.
	/// </summary>
	int g_nRec_Acc_Score_New=0;
  int g_nPlayer_Rank=0;
  int g_nPlayerControlType = 0;

  /// <summary>
  /// Frame counter started at 1 by an item key press; Update advances it and clears it once it
  /// passes 5.
  /// </summary>
  int g_nItemClickTime=0;
  int g_nTurnClickTime=0;
  int g_nGlobalRunCount=0;
  int g_nBattleStart=0;

  /// <summary>
  /// Pause-menu state: 0 closed, 1 open. On Android, 11 and 10 mark a menu just opened or closed by
  /// a key that is still held, so a held key toggles the menu only once.
  /// </summary>
  int g_nPopUpMenuStage=0;
  string g_strPlayer_Time;
  int g_nSpeedUpStage=0;
  int g_nRunCount=0;
  /// <summary>
  /// Seconds since the countdown began. It grows with Time.deltaTime, so it stops while
  /// Time.timeScale is 0.
  /// </summary>
  float g_fBattleStartCountDown;
  int g_nBattleStartCountDownStage=0;
	
  /// <summary>
  /// Loaded from tag 201, the same tag that image34_Click writes the next track index to.
  /// </summary>
  int g_nTrackSel=0;
  int g_nCarSel;

  int g_nTg_Dist;    //  Track distance
   /// <summary>
   /// Coins granted for a successful run in modes 2 and 3. Update parses it, together with
   /// g_nTg_Dist, from the scene's PrizeType1 or PrizeType2 string on the first frame.
   /// </summary>
   int g_nTg_Award;
   public static int g_nTestValue=123;
   public static string g_strLabel4content;

   // Sound effect play 
    AudioSource[] sSndEffect; 
	// Sound effect Init 
    void SndEffect_Init_T2()
    {
        // Fixed capacity of 12 channels: one AudioSource is added per BATTLE entry, so a
        // thirteenth entry would index past the array.
        sSndEffect = new AudioSource[12]; 
    	// Channel 0 - 11 
         TextAsset sOutBuf_T2;
         // The order of BATTLE entries sets channel indices. This class plays 0 to 2 for the
         // countdown digits, 3 at the start, 4 for menu taps and 5 for braking.
         sOutBuf_T2=(TextAsset)Resources.Load("xml/UI_Snd",typeof(TextAsset));
        int nAddCount=0;
        string szBuf_T2=sOutBuf_T2.ToString();
        XMLInStream inXML = new XMLInStream(szBuf_T2);
        inXML.List("BATTLE", delegate(XMLInStream entryStream) {
            string _szSound;
            entryStream.Attribute("NAME", out _szSound);
 
           // Each entry adds its own AudioSource to this GameObject, so effects can overlap
           // instead of cutting each other off.
           sSndEffect[nAddCount] =( AudioSource)gameObject.AddComponent("AudioSource");
           AudioClip _aclip;
            _aclip=(AudioClip)Resources.Load("snd/"+_szSound, typeof(AudioClip));
            sSndEffect[nAddCount].clip=_aclip;
            sSndEffect[nAddCount].volume=1.0f;
            // nAddCount is captured by the delegate, so each list entry fills the next slot.
            nAddCount++;
            });
    }
  #endregion

  #region Routine
   /// <summary>
   /// Loads the scene's minimap texture and scale, then works out the map centre and the ratios
   /// MapPos_update uses. Update calls it after Create_Cars because it reads the final g_nTotalCar.
   /// </summary>
   void Update_Image_PosMap()
   {    int _sidx=gDat_Battle.g_s_nSceneID;
       // gDat_Battle.g_s_nSceneID indexes XML_DB.g_lis_Scene here and in Create_Cars, so it must
       // lie within that list.
       image4.image=Resources.Load("map/" + XML_DB.g_lis_Scene[_sidx].PosMapName)  as Texture;
       g_fMapWidth= XML_DB.g_lis_Scene[_sidx].PosMapSize; 

       Rect _r;
       _r= image4.getAbsoluteRect();
       g_fMap_Mid_X = _r.x + _r.width / 2.0f;
       g_fMap_Mid_Y = _r.y + _r.height / 2.0f;
       // Example: a 200-pixel-wide image with a PosMapSize of 100 gives 2 pixels per world unit on
       // both axes, because both ratios divide by the same width.
       g_fMap_Mid_X_Ratio =_r.width /  g_fMapWidth;
       g_fMap_Mid_Y_Ratio = _r.height / g_fMapWidth;
      // Hides the minimap icons of cars that are not in the race. The switch covers indices 2 to 6
      // only, so image15 and image16 are never hidden here (Start hides image16 in mode 2).
      for(int i=g_nTotalCar;i< 7;i++)
       switch (i)
      { 
           case 2:    image17.setEnabled(false);    break;
           case 3:    image18.setEnabled(false); break;
           case 4:    image19.setEnabled(false); break;
           case 5:    image20.setEnabled(false);    break;
           case 6:    image21.setEnabled(false);    break;
      } 
   }
	// Sound effect play 
    void SndEffect_Play(int _ID)
    {
        // Plays nothing when the sound switch is off; _ID must be a channel filled by
        // SndEffect_Init_T2.
        if (g_nSet_SW_Snd == 1)
        {
           sSndEffect[_ID].Play();
        }
    } 
   /// <summary>
   /// Lays out the touch controls for the current g_nPlayerControlType, tells the player CarAI
   /// which style is active, and restarts the hint fade. It reads gobjs_Car[0], so cars must
   /// already exist.
   /// </summary>
   void Touch_Disp_Update()
   {   
       CarAI car_ai = gobjs_Car[0].GetComponent<CarAI>();
       Rect _r0,_r1;
       _r0 = button8.getAbsoluteRect();
       _r1 = button9.getAbsoluteRect();

       Vector2 _pos0, _pos1;
       _pos0.x = _r0.x;
       _pos0.y = _r0.y;
       _pos1.x = _r1.x;
       _pos1.y = _r1.y;
       if (g_nPlayerControlType == 1 )
       {
           image37.image = Resources.Load("game/zhongli") as Texture;
           car_ai.g_PlayerControlType = 1;
           // Screen sizes are ints, so these offsets use integer division; at 1280x720 the shift
           // is 20 pixels across and 180 up.
           _pos0.x -= Screen.width / 64;
           _pos0.y -= Screen.height / 4;
           button8.setPosition(_pos0);
           button8.setOpacity(0.1f);
           button8.setScale(1.5f);
           _pos1.x += Screen.width / 64;
           _pos1.y -= Screen.height / 4;
           button9.setPosition(_pos1);
           button9.setOpacity(0.1f);
           button9.setScale(1.5f);
           image6.setEnabled(false);
           image7.setEnabled(false);
           image8.setEnabled(false);
           image9.setEnabled(false);

           // Restarting the fade at 1.5 makes Update show the hint images again and fade them out
           // over the next frames.
           g_fEduOpt = 1.5f;
           image2.setEnabled(true);


       }
       else
       {
           image37.image = Resources.Load("game/chuping") as Texture;
           car_ai.g_PlayerControlType = 0;
           button8.setWidth(Screen.width / 7);
           button8.setHeight(Screen.width / 8);

           // In control type 0, button8 is placed at an absolute spot near the bottom-left corner,
           // sized from the screen width.
           _pos0.x = Screen.width / 35;
           _pos0.y = Screen.height - Screen.width / 8;
           button8.setPosition(_pos0);
           button8.setOpacity(1.0f);
           button8.setScale(1.0f);
           // button9 is moved relative to where it is now; the type-1 shift (+w/64, -h/4) and this
           // one (-w/64, +h/4) undo each other over a toggle pair.
           _pos1.x -= Screen.width / 64;
           _pos1.y += Screen.height / 4;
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
   /// <summary>
   /// Set in Awake so other scripts can reach the running screen through getInstance.
   /// </summary>
   private static iGUICode_Scence1 instance;
	void Awake() {
        instance = this;
        // -1 keeps the device screen from dimming while racing.
        Screen.sleepTimeout=-1;
        
    } 
    public static iGUICode_Scence1 getInstance() { return instance; } 
	// Select Play View 
   public void image3_Click(iGUIImage caller)
   {  if(g_nPopUpMenuStage==1) return; 
     // Cycles the camera view 0, 1, 2 and back to 0; the value lives in gDat_Battle so the next
     // race starts with it, and tag 100 keeps it across runs.
     gDat_Battle.g_nSet_View=gDat_Battle.g_nSet_View+1;
    if(gDat_Battle.g_nSet_View>2)
     {
         gDat_Battle.g_nSet_View=0;
     }
    ES2.Save(gDat_Battle.g_nSet_View,  "BattleCar.DAT?tag=100");
    if(gDat_Battle.g_nSet_View==0)
    {
        image3.image = Resources.Load("game/eye_3")as Texture;
    }
     else if(gDat_Battle.g_nSet_View==1)
     {
        image3.image = Resources.Load("game/eye_1_T0")as Texture;
    }
     else if(gDat_Battle.g_nSet_View==2)
    {
        image3.image = Resources.Load("game/eye_1_T1")as Texture;
     }
   }
	// Lose containter replay 
   public void image33_Click(iGUIImage caller)
   {    g_nTestValue = 888;
        // Hands the mode, item counts and coin total to level 1 through PreviewLabs.PlayerPrefs
        // before loading it; the static flag tells the next scene to go to track selection.
        PreviewLabs.PlayerPrefs.SetInt("WordGUIStatus", 1);
        PreviewLabs.PlayerPrefs.SetInt("GameMode", g_nGameMode);
        PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Gun", g_nRec_Item_Gun);
        PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Speed", g_nRec_Item_Speed);
        PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Missile", g_nRec_Item_Missile);
        PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Mine", g_nRec_Item_Mine);
        PreviewLabs.PlayerPrefs.SetInt("g_nRec_Acc_Score_New", g_nRec_Acc_Score_New);
        print("g_nRec_Acc_Score_New   " + g_nRec_Acc_Score_New);
        g_bReqGotoTrackSel = true; 
        Application.LoadLevel(1);
   }
	// Winner container replay 
   public void image53_Click(iGUIImage caller)
   {    g_nTestValue = 888;
        // Same hand-off as image33_Click, reached from the results panel.
        PreviewLabs.PlayerPrefs.SetInt("WordGUIStatus", 1);
        PreviewLabs.PlayerPrefs.SetInt("GameMode", g_nGameMode);
        PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Gun", g_nRec_Item_Gun);
        PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Speed", g_nRec_Item_Speed);
        PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Missile", g_nRec_Item_Missile);
        PreviewLabs.PlayerPrefs.SetInt("g_nRec_Item_Mine", g_nRec_Item_Mine);
        PreviewLabs.PlayerPrefs.SetInt("g_nRec_Acc_Score_New", g_nRec_Acc_Score_New);
        print("g_nRec_Acc_Score_New   " + g_nRec_Acc_Score_New);
        g_bReqGotoTrackSel = true; 
        Application.LoadLevel(1);
   }
// Open PopUpMenu container 
   public void image5_Click(iGUIImage caller)
   {  if(g_nPopUpMenuStage==1) return; 
       // Opening the menu sets Time.timeScale to 0, which freezes physics and the countdown; every
       // close path sets it back to 1.
       SndEffect_Play(4);
      container3.setEnabled(true);
      Time.timeScale = 0.0f;
      g_nPopUpMenuStage=1;
   }
// Switch Player control style 
   public void image37_Click(iGUIImage caller)
   {  if(g_nPopUpMenuStage==1) return; 
         SndEffect_Play(4);
        // Toggles between control types 0 and 1, applies the new layout right away and saves it to
        // tag 101 for the next race.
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
// Close PopUpMenu container 
   public void image38_Click(iGUIImage caller)
   {
     // No stage check here, since this is the control that closes the menu; the stage goes back to
     // 0 so the race input guards stop blocking.
     g_nPopUpMenuStage=0;
     SndEffect_Play(4);
      container3.setEnabled(false);
      Time.timeScale = 1.0f;
      g_nPopUpMenuStage=0;
   }
// Open track select view 
   public void image39_Click(iGUIImage caller)
   { 
     // Leaves the menu for track selection. Time.timeScale goes back to 1 because the value is
     // global and would otherwise stay 0 in the next scene; the coin total is not written on this
     // path.
     g_nPopUpMenuStage=0;
      SndEffect_Play(4);
      container3.setEnabled(false);
      Time.timeScale = 1.0f;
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
    // Restart game 
   public void image40_Click(iGUIImage caller)
   {
       // Restarts from the menu: music stops, the cars are rebuilt and the countdown replays, with
       // time running again.
       g_nPopUpMenuStage=0;
       SndEffect_Play(4);
       bgmMusic.Stop();
      container3.setEnabled(false);
      reStartGame();
      Time.timeScale = 1.0f;
   }
   // Open next track 
   public void image34_Click(iGUIImage caller)
   {
       // Goes straight to the next scene when one exists and its SL tag reads 0; otherwise falls
       // back to track selection like the other navigation handlers.
       int _nNextSel;
       int _nNextScene;
       // The level index loaded is the scene ID plus 3, while the stored track selection is the
       // scene ID plus 1.
       _nNextScene = gDat_Battle.g_s_nSceneID + 3;   // goto next map 
        _nNextSel=gDat_Battle.g_s_nSceneID+1;
        // Clamped to the last scene, so on the final track the saved selection stays on it.
        if(_nNextSel>=XML_DB.g_lis_Scene.Count)
        {
               _nNextSel=XML_DB.g_lis_Scene.Count-1;
        }
        ES2.Save(_nNextSel,  "BattleCar_RT.DAT?tag=201");
        string _szTag = "SL" + _nNextSel;
        int _nState=1;
        // A missing SL tag counts as 1; only a stored 0 lets the direct load happen.
        if (ES2.Exists("BattleCar.DAT?tag=" + _szTag))
        {
            _nState = ES2.Load<int>("BattleCar.DAT?tag=" + _szTag);
        }
        // Checks the unclamped next index, so on the last scene the direct load is skipped even if
        // its own tag reads 0.
        if (gDat_Battle.g_s_nSceneID + 1 < XML_DB.g_lis_Scene.Count && _nState == 0)
        {
            Application.LoadLevel(_nNextScene);     
            return;
        }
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
 // On mover left key event 
   void Act_Move_Left_KeyUp()
   {  if(g_nPopUpMenuStage==1) return; 
       // Key release stops steering and resets the arrow image scale; the 1.2 scale on press works
       // as pressed feedback.
       g_nPlayerMoveDir=0;
       image7.setScale(1.0f);
   }
     // On mover left key event 
   void Act_Move_Left_KeyDown()
   {  if(g_nPopUpMenuStage==1) return; 
       g_nPlayerMoveDir=-1;
       image7.setScale(1.2f);
   }
   // Left mover 
   public void button1_ClickUp(iGUIButton caller)
   {
       Act_Move_Left_KeyUp();
   }  
   public void button1_ClickDown(iGUIButton caller)
   {
       Act_Move_Left_KeyDown();
   }
   // On mover Right key event 
   void Act_Move_Right_KeyUp()
   {  if(g_nPopUpMenuStage==1) return; 
        g_nPlayerMoveDir=0;
       image6.setScale(1.0f);
       }
     // On mover Right key event 
   void Act_Move_Right_KeyDown()
   {  if(g_nPopUpMenuStage==1) return; 
        g_nPlayerMoveDir=1;
       image6.setScale(1.2f);
   } 
   // Right mover 
   public void button2_ClickUp(iGUIButton caller)
   {
       Act_Move_Right_KeyUp();
   } 
   public void button2_ClickDown(iGUIButton caller)
   {
       Act_Move_Right_KeyDown();
   } 
// On Speedup key event 
   void Act_SpeedUp_KeyUp()
   {  if(g_nPopUpMenuStage==1) return; 
       // Clearing the item counter on release; Update also clears it on its own after five frames.
       g_nItemClickTime=0;
   }
     // On SpeedUp key event 
   void Act_SpeedUp_KeyDown()
   {  if(g_nPopUpMenuStage==1) return; 
     // Marks an item press, uses a speed boost only when the car still has one, and then refreshes
     // the label from the CarAI count, which may have gone down.
     g_nItemClickTime=1;
     CarAI _car_ai = gobjs_Car[0].GetComponent<CarAI>();
     
     if (_car_ai.g_nItem_Speed > 0 )
    {
        
         // Command 5 is the boost; the other item keys send 2 (gun), 3 (missile) and 4 (mine), and
         // Update sends 0, 1 and -1 for steering.
         _car_ai.Car_Touch_Ctrl(5);
         g_nSpeedUpStage=1;
     }
    g_nRec_Item_Speed = _car_ai.g_nItem_Speed;
    button10.label.text = g_nRec_Item_Speed.ToString();

   }
   // SpeedUp key 
   public void button10_ClickUp(iGUIButton caller)
   {
       Act_SpeedUp_KeyUp();
   } 
   public void button10_ClickDown(iGUIButton caller)
   {
       Act_SpeedUp_KeyDown();
   } 
  // On Gun key event 
   void Act_Gun_KeyUp()
   {  if(g_nPopUpMenuStage==1) return; 
       g_nItemClickTime=0;
   } 
     // On Gun key event 
   void Act_Gun_KeyDown()
   {  if(g_nPopUpMenuStage==1) return; 
     // Same pattern as the boost key: fire only while the CarAI gun count is above zero, then
     // mirror that count into g_nRec_Item_Gun and button11.
     g_nItemClickTime=1;
     CarAI _car_ai = gobjs_Car[0].GetComponent<CarAI>();
     if (_car_ai.g_nItem_Gun > 0)
    {
         _car_ai.Car_Touch_Ctrl(2);
    }
    g_nRec_Item_Gun = _car_ai.g_nItem_Gun;
    button11.label.text = g_nRec_Item_Gun.ToString();
     
   }
    // gun key 
   public void button11_ClickUp(iGUIButton caller)
   {
       Act_Gun_KeyUp();
   }  
   public void button11_ClickDown(iGUIButton caller)
   {
       Act_Gun_KeyDown();
   }
   /// <summary>
   /// Brake latch shared by both brake buttons, so a press on either one flips the same state;
   /// reStartGame clears it.
   /// </summary>
   bool g_bBrake=false;
// On brake key event 
   void Act_Brake_KeyDown()
   {  
       if(g_nPopUpMenuStage==1) return;
       // Each press toggles: braking on sends command 6, braking off sends command 7.
       if(g_bBrake==false)
       {
           g_bBrake=true;
       }
        else
       {
           g_bBrake=false;
       }
       if (g_bBrake)
        {   
            // Pressed scale depends on the layout, because control type 1 rests at 1.5 while type
            // 0 rests at 1.0.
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
            CarAI _car_ai = gobjs_Car[0].GetComponent<CarAI>();
            _car_ai.Car_Touch_Ctrl(6);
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
            CarAI _car_ai = gobjs_Car[0].GetComponent<CarAI>();
            _car_ai.Car_Touch_Ctrl(7);
        }
   }
    /// <summary>
    /// Reached from button9 and behaves exactly like Act_Brake_KeyDown on the shared latch.
    /// </summary>
    void Act_Brake_Left()
   {   
       if(g_nPopUpMenuStage==1) return;
       if(g_bBrake==false)
        {
           g_bBrake=true;
        }
        else
        {
           g_bBrake=false;
        }
       if (g_bBrake)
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
            CarAI _car_ai = gobjs_Car[0].GetComponent<CarAI>();
            _car_ai.Car_Touch_Ctrl(6);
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
            CarAI _car_ai = gobjs_Car[0].GetComponent<CarAI>();
            _car_ai.Car_Touch_Ctrl(7);
        }
   }
   // Brake key 
   public void button8_ClickUp(iGUIButton caller)
   {
   } 
   public void button8_ClickDown(iGUIButton caller)
   {
       Act_Brake_KeyDown();
   }
     /// <summary>
     /// Release does nothing, so the brake stays in its toggled state until the next press.
     /// </summary>
     public void button9_ClickUp(iGUIButton caller)
   {
   } 
   public void button9_ClickDown(iGUIButton caller)
   {
       Act_Brake_Left();
   }
// On Missile key event 
   void Act_Missile_KeyUp()
   {  if(g_nPopUpMenuStage==1) return; 
       g_nItemClickTime=0;
   }
     // On Missile key event 
   void Act_Missile_KeyDown()
   {  if(g_nPopUpMenuStage==1) return; 
     // Fires a missile only while the CarAI count is above zero, then mirrors the count into
     // g_nRec_Item_Missile and button12.
     g_nItemClickTime=1;
     CarAI _car_ai = gobjs_Car[0].GetComponent<CarAI>();
     if (_car_ai.g_nItem_Missile > 0)
    {
         _car_ai.Car_Touch_Ctrl(3);
    }
    g_nRec_Item_Missile = _car_ai.g_nItem_Missile;
    button12.label.text = g_nRec_Item_Missile.ToString();
     
   }
   // Missile key
   public void button12_ClickUp(iGUIButton caller)
   {
       Act_Missile_KeyUp();
   } 
   public void button12_ClickDown(iGUIButton caller)
   {
       Act_Missile_KeyDown();
   } 
// On Mine key event 
   void Act_Mine_KeyUp()
   {  if(g_nPopUpMenuStage==1) return; 
       g_nItemClickTime=0;
   }
     // On Mine key event 
   void Act_Mine_KeyDown()
   {  if(g_nPopUpMenuStage==1) return; 
     // Drops a mine only while the CarAI count is above zero, then mirrors the count into
     // g_nRec_Item_Mine and button13.
     g_nItemClickTime=1;
     CarAI _car_ai = gobjs_Car[0].GetComponent<CarAI>();
     if (_car_ai.g_nItem_Mine > 0)
    {
         _car_ai.Car_Touch_Ctrl(4);
    }
    g_nRec_Item_Mine = _car_ai.g_nItem_Mine;
    button13.label.text = g_nRec_Item_Mine.ToString();
     
   }
   // Mine key 
   public void button13_ClickUp(iGUIButton caller)
   {
       Act_Mine_KeyUp();
   }  
   public void button13_ClickDown(iGUIButton caller)
   {
       Act_Mine_KeyDown();
   } 

   /// <summary>
   /// Destroys the current cars, rebuilds them and resets every countdown field, so the next Update
   /// frames replay the start sequence from stage 0.
   /// </summary>
   void reStartGame()
   {
        // Resets the camera field of view, which also stops the image13/image14 flashing in Update
        // because that needs a value above 60.1.
        camfollow.CamFOV = 60.0f;
       image13.setEnabled(false);
       image14.setEnabled(false);
       // Traps stay off until the countdown sets this back to true at race start.
       CreateTraps.g_b_Allow=false;
	    for(int i=0;i<g_nTotalCar;i++)
	    {
		    // Uses the old g_nTotalCar, before Create_Cars recomputes it, so each car spawned last
		    // time is destroyed.
		    Destroy(gobjs_Car[i]);
	    }	
        g_nItemClickTime=0;
        g_nTurnClickTime=0;

        Create_Cars();

       container1.setEnabled(true);
       // Hides the results panel, which re-arms the end-of-race checks in Update since they
       // require container2 to be disabled.
       container2.setEnabled(false);
       g_fBattleStartCountDown = 0.0f;
       g_nBattleStart = 0;
       g_nBattleStartCountDownStage = 0;
       g_n_CPU_CAR_Speed = -1;
       g_bBrake = false;
       
   }
   // Go again ( lose container box ) 
   public void image35_Click(iGUIImage caller)
   {
       reStartGame();
    }
	/// <summary>
	/// Spawns g_nTotalCar cars at tagged spawn points and sets up each CarAI from the XML_DB car
	/// and scene tables. Slot 0 is the player car and the camera target; slots 1 and up are CPU
	/// cars.
	/// </summary>
	void Create_Cars()
	{
        GameObject _go;
        
        int _team_id;

        int _nNPC_ID;
        string[] _szaNPCCar,_szalineid;
       int _nSceneIdx=gDat_Battle.g_s_nSceneID;

        _nNPC_ID=0;
        // Car count by mode: 1 in mode 2, 2 in mode 3 or autorun, and in mode 1 it goes from 4 on
        // scenes 0 and 1 up to 7 on scenes 6 and 7. Mode 1 scenes past 7 keep the previous value.
        if (g_nGameMode == 2) g_nTotalCar = 1;
        else if (g_nGameMode == 3) g_nTotalCar = 2;

        if (g_b_AutoRun == true) { g_nTotalCar = 2;  }

        if (g_nGameMode == 1)
        {
            switch (gDat_Battle.g_s_nSceneID)
            {
                case 0: g_nTotalCar = 4;  break;
                case 1: g_nTotalCar = 4; break;
                case 2: g_nTotalCar = 5; break;
                case 3: g_nTotalCar = 5; break;
                case 4: g_nTotalCar = 6; break;
                case 5: g_nTotalCar = 6; break;
                case 6: g_nTotalCar = 7; break;
                case 7: g_nTotalCar = 7; break;

            }

        }

       // An out-of-range scene index spawns nothing and leaves gobjs_Car empty.
       if (_nSceneIdx >= 0 && _nSceneIdx < XML_DB.g_lis_Scene.Count)
       {
           for (int t = 0; t < g_nTotalCar; t++)
           {
               // Spawn points are found by tag Pos0, Pos1, and so on. Mode 2's lone car and mode
               // 3's rival both use Pos7 instead.
               _go = GameObject.FindWithTag("Pos" + t);
               if (g_nGameMode == 2) _go = GameObject.FindWithTag("Pos7");
               if (g_nGameMode == 3 && t == 1) _go = GameObject.FindWithTag("Pos7");


               Vector3 _pos;
               _pos = _go.transform.position;
                 Vector3 _v3Euler = new Vector3(0,  0, 0);
                 Quaternion _qt = Quaternion.Euler(_v3Euler);
                // Raised 0.13 units above the spawn marker; the rotation starts at zero and the
                // yaw is handed to CarAI through Set_Init_Rot.
                _pos.y += 0.13f;
               // NPC_Car is an underscore-separated list of car indices, one per CPU slot, so car
               // t takes entry t-1; it needs at least g_nTotalCar-1 entries.
               _szaNPCCar = XML_DB.g_lis_Scene[_nSceneIdx].NPC_Car.Split('_');
                string _szTeamID;
                if (t == 0) { _nNPC_ID=g_nCarSel; }
                else
                {
                    _szTeamID = _szaNPCCar[t - 1];
                    _team_id= int.Parse(_szTeamID);
                    // In mode 3 the rival's car index is the scene ID plus 1, clamped to the last
                    // car. Example: scene 2 uses car 3, as long as at least four cars exist.
                    if (g_nGameMode == 3) {_team_id=gDat_Battle.g_s_nSceneID+1; if(_team_id>=XML_DB.g_lis_Car.Count) {_team_id=XML_DB.g_lis_Car.Count-1;}   }
                    _nNPC_ID=_team_id;
                }
                			// The prefab name comes from the chosen car entry; the player car uses
                			// g_nCarSel loaded in Start.
                			GameObject _carPrefab =(GameObject)Resources.Load("PreFab/"+ XML_DB.g_lis_Car[_nNPC_ID].PreFabName, typeof(GameObject));
                			gobjs_Car[t]=(GameObject)Instantiate(_carPrefab,_pos, _qt);
                // add ai 
                CarAI _car_ai = gobjs_Car[t].GetComponent<CarAI>();
                _car_ai.Set_Init_Rot(_go.transform.eulerAngles.y);
                _car_ai.nLine = t+1;
                _car_ai.g_bPlayerControl = false;
                _car_ai.g_nSet_SW_Snd = g_nSet_SW_Snd;
                _car_ai.g_nSet_SW_Vibra = g_nSet_SW_Vibra;
                if (g_nGameMode == 1)
                {
                    // Lap counts: mode 1 uses 1, 1, 2, 2, 2, 3, 3, 3 for scenes 0 to 7 and 3
                    // otherwise; mode 2 uses 100, mode 3 uses 6, and autorun overrides all of them
                    // with 1.
                    _car_ai.g_nRace_TotalCircle = 3;
                    switch (gDat_Battle.g_s_nSceneID)
                    {
                        case 0: _car_ai.g_nRace_TotalCircle = 1; break;
                        case 1: _car_ai.g_nRace_TotalCircle = 1; break;
                        case 2: _car_ai.g_nRace_TotalCircle = 2; break;
                        case 3: _car_ai.g_nRace_TotalCircle = 2; break;
                        case 4: _car_ai.g_nRace_TotalCircle = 2; break;
                        case 5: _car_ai.g_nRace_TotalCircle = 3; break;
                        case 6: _car_ai.g_nRace_TotalCircle = 3; break;
                        case 7: _car_ai.g_nRace_TotalCircle = 3; break;

                    }
                    
                }
                else if(g_nGameMode==2)
                {
                     _car_ai.g_nRace_TotalCircle = 100;
                 }
                else if(g_nGameMode==3)
                {
                    _car_ai.g_nRace_TotalCircle = 6;
                }
                if (g_b_AutoRun == true) _car_ai.g_nRace_TotalCircle = 1;

                // Both branches give the same speed; stats come straight from the car table entry.
                if (t == 0) _car_ai.nSpeed = XML_DB.g_lis_Car[_nNPC_ID].Speed;
                else _car_ai.nSpeed =XML_DB.g_lis_Car[_nNPC_ID].Speed;
                _car_ai.g_nArmor = XML_DB.g_lis_Car[_nNPC_ID].Acc;
                _car_ai.g_nControl = XML_DB.g_lis_Car[_nNPC_ID].Control;
                // These item stocks and the 500 life go to every car; the player's items are
                // replaced with the saved counts below. The 500 matches the progress bar's
                // starting value in Start.
                _car_ai.g_nItem_Gun = 1000;
                _car_ai.g_nItem_Speed = 100;
                _car_ai.g_nItem_Missile = 100;
                _car_ai.g_nItem_Mine = 100;
                _car_ai.g_nRaceTrackLineID = 0;
                _car_ai.g_nGameMode = g_nGameMode;
                 _car_ai.g_nLife = 500;
                if (t > 0)
                {

                    // CPU cars follow the racing line listed at position t-1 in the scene's
                    // Car_LineID string.
                    _szalineid = XML_DB.g_lis_Scene[_nSceneIdx].Car_LineID.Split('_');

                    string _szLineID = _szalineid[t - 1];
                    int _raceLineId = int.Parse(_szLineID);
                    _car_ai.g_nRaceTrackLineID = _raceLineId;
                }


                
                // Only the player car gets the saved item counts, player control (unless autorun)
                // and the camera.
                if (t == 0)
                {
                     
                    _car_ai.g_nItem_Gun = g_nRec_Item_Gun;
                    _car_ai.g_nItem_Speed = g_nRec_Item_Speed;
                    _car_ai.g_nItem_Missile = g_nRec_Item_Missile;
                     _car_ai.g_nItem_Mine = g_nRec_Item_Mine;
                     if (g_b_AutoRun == false ) _car_ai.g_bPlayerControl = true;
                    else _car_ai.g_bPlayerControl = false;

                    _car_ai.g_PlayerControlType = g_nPlayerControlType;
                    camfollow _scriptcam = Camera.main.GetComponent(typeof(camfollow)) as camfollow;
                    _scriptcam.target = gobjs_Car[0].transform;
                }

            }
         }
		
    }
	/// <summary>
	/// Restores saved progress and settings, sets up the HUD for the game mode and allocates
	/// gobjs_Car. Cars are not created here; the first Update does that, which Unity runs after
	/// Start.
	/// </summary>
	void Start () {
        root1.dynamicFontResizing = true;
        image13.setEnabled(false);
        image14.setEnabled(false);

         // Every load is guarded by ES2.Exists, so a missing tag leaves the field at its default.
         if (ES2.Exists("BattleCar_RT.DAT?tag=1"))
        g_nCarSel = ES2.Load<int>("BattleCar_RT.DAT?tag=1"); 
        if (ES2.Exists("BattleCar_RT.DAT?tag=2"))
        g_nRec_Item_Gun = ES2.Load<int>("BattleCar_RT.DAT?tag=2");    
        if (ES2.Exists("BattleCar_RT.DAT?tag=3"))
        g_nRec_Item_Speed = ES2.Load<int>("BattleCar_RT.DAT?tag=3");
        if (ES2.Exists("BattleCar_RT.DAT?tag=4"))
        g_nRec_Item_Missile = ES2.Load<int>("BattleCar_RT.DAT?tag=4");
        if (ES2.Exists("BattleCar_RT.DAT?tag=5"))
        g_nRec_Item_Mine = ES2.Load<int>("BattleCar_RT.DAT?tag=5");
        
         if (ES2.Exists("BattleCar.DAT?tag=101"))
            g_nSet_Ctrl = ES2.Load<int>("BattleCar.DAT?tag=101");
        if (ES2.Exists("BattleCar.DAT?tag=102"))
            g_nSet_SW_Snd = ES2.Load<int>("BattleCar.DAT?tag=102");
        if (ES2.Exists("BattleCar.DAT?tag=103"))
            g_nSet_SW_Music = ES2.Load<int>("BattleCar.DAT?tag=103");
        if (ES2.Exists("BattleCar.DAT?tag=104"))
            g_nSet_SW_Vibra = ES2.Load<int>("BattleCar.DAT?tag=104");
          if (ES2.Exists("BattleCar_RT.DAT?tag=200"))
            g_nGameMode = ES2.Load<int>("BattleCar_RT.DAT?tag=200");
          if (ES2.Exists("BattleCar_RT.DAT?tag=201"))
            g_nTrackSel = ES2.Load<int>("BattleCar_RT.DAT?tag=201");
          if (ES2.Exists("BattleCar_RT.DAT?tag=NoRestart"))
              g_n_No_Restart = ES2.Load<int>("BattleCar_RT.DAT?tag=NoRestart");

         print("game mode   " + g_nGameMode); 
         // The saved control style becomes the active one, and the control-style icon is set to
         // match.
         g_nPlayerControlType = g_nSet_Ctrl;
       if (g_nPlayerControlType == 1)
       {
           image37.image = Resources.Load("game/zhongli") as Texture;
       }
       else
       {
           image37.image = Resources.Load("game/chuping") as Texture;
       }
       // Mode 2 replaces the HUD captions with life and score images, shows the life bar and hides
       // the lap label and every minimap icon but the player's.
       if(g_nGameMode==2)
       {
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
        else if(g_nGameMode==3)
       {
           
            // Mode 3 has two cars, so the icons for cars 2 to 6 are hidden.
            image17.setEnabled(false);
            image18.setEnabled(false);
            image19.setEnabled(false);
            image20.setEnabled(false);
            image21.setEnabled(false);
           image23.image = Resources.Load("game/TEXT_Distance") as Texture;
          
       }
        if (gDat_Battle.g_nSet_View == 0)
        {
            image3.image = Resources.Load("game/eye_3") as Texture;
        }
        else if (gDat_Battle.g_nSet_View == 1)
        {
            image3.image = Resources.Load("game/eye_1_T0") as Texture;
        }
        else if (gDat_Battle.g_nSet_View == 2)
         {
            image3.image = Resources.Load("game/eye_1_T1") as Texture;
        }
        // Caps the frame rate at 30, which also sets the pace of the frame-counted timers in
        // Update.
        Application.targetFrameRate = 30;
        SndEffect_Init_T2();
        
        float _fLabelScale;
            // Scales the labels linearly from screen width: 800 pixels gives 1.0, 1280 gives 1.5,
            // 320 gives 0.5.
            _fLabelScale=1 + 0.5f*(Screen.width-800)/((float)(800-320)) ;

			label1.setScale(_fLabelScale);        
            label2.setScale(_fLabelScale);
			label3.setScale(_fLabelScale);        
			label4.setScale(_fLabelScale);
			label5.setScale(_fLabelScale);        
			label6.setScale(_fLabelScale);
			label7.setScale(_fLabelScale);        
			label8.setScale(_fLabelScale);
			label9.setScale(_fLabelScale);        
			label10.setScale(_fLabelScale);
			label11.setScale(_fLabelScale);        
            label12.setScale(_fLabelScale);
       
     // Sized for the largest field of seven cars regardless of mode.
     gobjs_Car = new GameObject[7];
      button10.label.text = g_nRec_Item_Speed.ToString();
      button11.label.text = g_nRec_Item_Gun.ToString();
        button12.label.text = g_nRec_Item_Missile.ToString();
        button13.label.text = g_nRec_Item_Mine.ToString();
        // Picks up the session coin total saved after earlier races.
        if (ES2.Exists("BattleCar_RT.DAT?tag=10"))
        {
            g_nRec_Acc_Score_New = ES2.Load<int>("BattleCar_RT.DAT?tag=10");
            print("score new " + g_nRec_Acc_Score_New);
        }

    }
	/// <summary>
	/// Turns the player car's speed into a needle angle: the speed is velocity magnitude times 14,
	/// rounded, plus a 60-degree offset. Example: 5 units per second gives 70, so a rotation of
	/// 130.
	/// </summary>
	void Meter_update()
	{
        CarAI _car_ai = gobjs_Car[0].GetComponent<CarAI>();
        float _fSpeed=Mathf.Round(_car_ai.rigidbody.velocity.magnitude * 14f);    
        image41.setRotation(60+_fSpeed);
    }
    /// <summary>
    /// Moves each car's minimap icon to match its world position. Each icon's rectangle supplies
    /// only the width and height used to centre the icon on the computed point.
    /// </summary>
    void MapPos_update()
    {   
        Rect _r;
        float _x,_y;
        Vector2 _pos; _pos=new Vector2();
        _r = image15.getAbsoluteRect();
        for (int i = 0; i < g_nTotalCar; i++)
        {
            switch (i)
            {
                case 0: _r = image15.getAbsoluteRect();     break;
                case 1: _r = image16.getAbsoluteRect();     break;
                case 2: _r = image17.getAbsoluteRect();     break;
                case 3: _r = image18.getAbsoluteRect();     break;
                case 4: _r = image19.getAbsoluteRect();     break;
                case 5: _r = image20.getAbsoluteRect();     break;
                case 6: _r = image21.getAbsoluteRect();     break;

            }
            // World x maps to the icon's horizontal offset and world z to its vertical offset,
            // both scaled by the ratios from Update_Image_PosMap.
            _x = gobjs_Car[i].transform.position.x * g_fMap_Mid_X_Ratio;
            _y = gobjs_Car[i].transform.position.z * g_fMap_Mid_Y_Ratio;
            _r.x = _x;
            _r.y = _y;
            // The x offset is subtracted and the y offset added around the map centre. Example:
            // ratio 2, car at x=10, icon width 16 gives a screen x of mid-x minus 28.
            _pos.x = -_r.x + g_fMap_Mid_X - _r.width / 2.0f;
            _pos.y = _r.y + g_fMap_Mid_Y - _r.height / 2.0f;
            switch (i)
            {
                case 0:  image15.setPosition(_pos);  break;
                case 1:  image16.setPosition(_pos);   break;
                case 2:  image17.setPosition(_pos);  break;
                case 3: image18.setPosition(_pos);   break;
                case 4:  image19.setPosition(_pos);  break;
                case 5:  image20.setPosition(_pos);   break;
                case 6:  image21.setPosition(_pos);   break;

            }

        }
    }
    // Simulator key input event North windows debug 
    void Sim_Keyboard()
    {   
    
       if (Input.GetKeyDown(KeyCode.Q)) { Act_SpeedUp_KeyDown(); }   
       if (Input.GetKeyUp(KeyCode.Q)) { Act_SpeedUp_KeyUp();  } 

       if (Input.GetKeyDown(KeyCode.S)) { Act_Gun_KeyDown(); }
       if (Input.GetKeyUp(KeyCode.S)) { Act_Gun_KeyUp(); }

       if (Input.GetKeyDown(KeyCode.W)) { Act_Missile_KeyDown(); }   
       if (Input.GetKeyUp(KeyCode.W)) { Act_Missile_KeyUp();  } 

       if (Input.GetKeyDown(KeyCode.E)) { Act_Mine_KeyDown(); }   
       if (Input.GetKeyUp(KeyCode.E)) { Act_Mine_KeyUp();  }   

       if (Input.GetKeyDown(KeyCode.S)) { Act_Brake_KeyDown(); }   

       if (Input.GetKeyDown(KeyCode.A)) { Act_Move_Left_KeyDown(); }   
       if (Input.GetKeyUp(KeyCode.A)) { Act_Move_Left_KeyUp(); } 

       if (Input.GetKeyDown(KeyCode.D)) { Act_Move_Right_KeyDown(); }   
       if (Input.GetKeyUp(KeyCode.D)) { Act_Move_Right_KeyUp();  }  
      
    }
   /// <summary>
   /// Adjusts every CPU car's speed factor according to the player's rank, with a gap between the
   /// two thresholds so it does not flip every check.
   /// </summary>
   void Monitor_CPU_Car_Speed(int _PlayerRank)
   {  bool _bChange=false;
       float _fNewCarSpeed=0.94f;
       // Switches to the fast setting when the player reaches the top two; the factor grows by
       // 0.005 per scene, so scene 2 gives 0.925.
       if (g_n_CPU_CAR_Speed == -1 && _PlayerRank<3)
       { g_n_CPU_CAR_Speed = 1; _bChange = true; _fNewCarSpeed =0.915f  + 0.005f* gDat_Battle.g_s_nSceneID; }
       else if (g_n_CPU_CAR_Speed == 1 && _PlayerRank>3)
       { g_n_CPU_CAR_Speed=-1; _bChange = true;_fNewCarSpeed=0.85f;      }

       // Writes to the CPU cars only on a change, and rank 3 never causes one. Example: rank 2
       // switches to fast, rank 3 keeps it, rank 4 drops back to 0.85.
       if (_bChange)
       {
           CarAI _ai;
           for (int i = 1; i < g_nTotalCar; i++)
           {
               _ai = gobjs_Car[i].GetComponent<CarAI>();
               _ai.g_f_CPU_Car_Speed = _fNewCarSpeed;
           }
       }
   }
	/// <summary>
	/// Per-frame driver. Input, one-time setup, hint fade, Android menu key, countdown, minimap,
	/// needle and steering run every frame; HUD labels and end-of-race handling run every tenth
	/// frame.
	/// </summary>
	void Update() {
 
       Sim_Keyboard();
        bool _bFinish=false;
       // One-time setup on the first frame. Create_Cars has to come first because the minimap and
       // touch layout read the cars it makes.
       if (g_bInitPlay)
       {
           g_bInitPlay = false;
           Create_Cars();
           Update_Image_PosMap();
           Touch_Disp_Update();
          
           string[] _aTrackPrizeType;
           int _idx;
           _idx=gDat_Battle.g_s_nSceneID;     

           // Target distance and award come from an underscore pair in the scene's prize string;
           // mode 1 uses PrizeType0 later for its rank prizes.
           if(g_nGameMode ==2)
           {
                _aTrackPrizeType = XML_DB.g_lis_Scene[_idx].PrizeType1.Split('_');   
                g_nTg_Dist = int.Parse(_aTrackPrizeType[0]);
                g_nTg_Award = int.Parse(_aTrackPrizeType[1]);
           }
           else if(g_nGameMode ==3)
           {
               _aTrackPrizeType = XML_DB.g_lis_Scene[_idx].PrizeType2.Split('_');
               g_nTg_Dist = int.Parse(_aTrackPrizeType[0]);
               g_nTg_Award = int.Parse(_aTrackPrizeType[1]);
           }


       }
       // Fades the hint images of the current layout and hides them once the opacity reaches zero.
       if (g_fEduOpt > 0.0f)
       {        g_fEduOpt -= 0.04f;     
           if (g_nPlayerControlType == 0)
           {
               image8.setOpacity(g_fEduOpt);
               image9.setOpacity(g_fEduOpt);
                          if (g_fEduOpt <= 0.0f)
                           {
                                 image8.setEnabled(false); 
                                 image9.setEnabled(false);  
                            }
           
           }
           else
           {
               image2.setOpacity(g_fEduOpt);
               if (g_fEduOpt <= 0.0f)
               {
                   image2.setEnabled(false);
               }
           } 
           // Steering is held off for the whole fade, so the player can't steer until the hints
           // have gone.
           g_nPlayerMoveDir = 0;
          }
       if (Application.platform == RuntimePlatform.Android)
       {
           
           // Once the key is released, the held-key states settle: 11 (just opened) becomes 1, and
           // 10 (just closed) becomes 0.
           if ((!Input.GetKey(KeyCode.Escape))&&(!Input.GetKey(KeyCode.Menu)))
           {
               if(g_nPopUpMenuStage==11) g_nPopUpMenuStage=1;
               else if (g_nPopUpMenuStage == 10) g_nPopUpMenuStage = 0;
           }
          // A held key toggles the menu only from the settled states 0 and 1; the 10/11 states
          // make later frames of the same press do nothing.
          if ((Input.GetKey(KeyCode.Escape))||(Input.GetKey(KeyCode.Menu)))
        {
            if (g_nPopUpMenuStage == 0)
            {
                SndEffect_Play(4);
                container3.setEnabled(true);
                Time.timeScale = 0.0f;
                g_nPopUpMenuStage = 11;
            }
            else if(g_nPopUpMenuStage == 1)
            {
                SndEffect_Play(4);
                container3.setEnabled(false);
                Time.timeScale = 1.0f;
                g_nPopUpMenuStage=10;

            }
        }
       }
       // Countdown stages: 0 waiting, 1 to 3 showing the digits, 8 racing with the start image
       // shown, 9 done.
       if (g_nBattleStartCountDownStage<9)
       {   if (g_nBattleStart == 0) g_nPlayerMoveDir = 0;
           g_fBattleStartCountDown += Time.deltaTime;
           // At one second, shows the "3" image, fades it out over a second and plays channel 0.
           if (g_fBattleStartCountDown >= 1.0f && g_nBattleStartCountDownStage==0)
           {         image11.setEnabled(true);       
               image11.setOpacity(1.0f);
               image11.image = Resources.Load("game/CoutDown_3") as Texture;
               image11.fadeTo(0.0f, 1.0f);
               g_nBattleStartCountDownStage = 1;
               SndEffect_Play(0);
           }
           // The later windows use strict bounds, and each stage advances only from the one before
           // it, so every one-second window needs at least one frame in it.
           if (g_fBattleStartCountDown > 2.0f && g_fBattleStartCountDown < 3.0f)
           {
               if (g_nBattleStartCountDownStage == 1)
               {
                   image11.setOpacity(1.0f);
                   image11.image = Resources.Load("game/CoutDown_2") as Texture;
                   image11.fadeTo(0.0f, 1.0f);
                   g_nBattleStartCountDownStage = 2;
                   SndEffect_Play(1);
               }
               image11.image = Resources.Load("game/CoutDown_2") as Texture;
           }
           else if (g_fBattleStartCountDown > 3.0f && g_fBattleStartCountDown < 4.0f)
           {
               if (g_nBattleStartCountDownStage == 2)
               {
                   image11.setOpacity(1.0f);
                   image11.image = Resources.Load("game/CoutDown_1") as Texture;
                   image11.fadeTo(0.0f, 1.0f);
                   g_nBattleStartCountDownStage = 3;
                   SndEffect_Play(2);
               }
           }
           else if (g_fBattleStartCountDown > 4.0f && g_fBattleStartCountDown < 5.0f)
           {
               if (g_nBattleStartCountDownStage == 3)
               {
                   // Between 4 and 5 seconds every car is started, traps are allowed and the start
                   // image grows and fades.
                   g_nBattleStartCountDownStage = 8;

                   for (int i = 0; i < g_nTotalCar; i++)
                   {
                       CarAI _ai;
                       _ai = gobjs_Car[i].GetComponent<CarAI>();
                       _ai.RunStart(1);
                       // Also releases the g_nBattleStart guard that forces steering to zero
                       // during the countdown.
                       g_nBattleStart = 1;
                   }
                   CreateTraps.g_b_Allow = true;
                    image11.setEnabled(false);
                   image12.setEnabled(true);
                   image12.setOpacity(1.0f);
                   image12.setScale(1.0f);
                   image12.fadeTo(0.0f, 1.0f);
                   image12.scaleTo(3.0f, 1.0f);
                   SndEffect_Play(3);

                   if (g_nSet_SW_Music == 1)
                   {
                       bgmMusic.Play();
                       bgmMusic.loop = true;
                   }

               }
           }
           else if (g_fBattleStartCountDown > 7.0f && g_nBattleStartCountDownStage == 8)
           {
               g_nBattleStartCountDownStage = 9;
               image12.setEnabled(false);
           }
       }
      
       // These run every frame and read gobjs_Car, so they need the cars made on the first frame.
       MapPos_update();
       Meter_update();
        // Item and turn counters go up once per frame after being set to 1; the item counter is
        // cleared after passing 5 frames.
        if (g_nItemClickTime>0)
        {
            g_nItemClickTime++;
        }
        if (g_nTurnClickTime > 0)
        {
            g_nTurnClickTime++;
        }
        if ((g_nItemClickTime > 0) && (g_nTurnClickTime > 0) && (g_nTurnClickTime < 5))
        {
             
         g_nTurnClickTime=0;
        }
         if (g_nItemClickTime>5)
        {
            g_nItemClickTime=0;
        }   
        // Frame count used for the flashing pattern below.
        g_nGlobalRunCount++;
        CarAI _car_ai = gobjs_Car[0].GetComponent<CarAI>();
       if (camfollow.CamFOV > 60.1f && g_nBattleStart == 1)
       {

           // image13 shows on frames whose count is a multiple of 6 and image14 on those 3 past
           // one, while the field of view is widened during the race.
           if ((g_nGlobalRunCount % 6) == 0)
           {
               image13.setEnabled(true);
               image14.setEnabled(false);
           }
           else if ((g_nGlobalRunCount % 6) == 3)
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
       // Race time builds up only for cars that are running and in run stage 1; mode 1 ranks by
       // this total at the end.
       for (int i = 0; i < g_nTotalCar; i++)
       {
           _car_ai = gobjs_Car[i].GetComponent<CarAI>();
           if (_car_ai.g_bRun && _car_ai.g_nRunStage==1)
           {
               _car_ai.g_faccRaceTime += Time.deltaTime;
           }
       }
       // Only touch layout 0 steers from here; every frame sends left (0), right (1) or no
       // steering (-1) to the player CarAI.
       if (g_nPlayerControlType == 0)
       {
           if (g_nPlayerMoveDir == -1)
           {
               _car_ai = gobjs_Car[0].GetComponent<CarAI>();
               _car_ai.Car_Touch_Ctrl(0);
           }
           if (g_nPlayerMoveDir == 1)
           {
               _car_ai = gobjs_Car[0].GetComponent<CarAI>();
               _car_ai.Car_Touch_Ctrl(1);
           }
           if (g_nPlayerMoveDir == 0)
           {
               _car_ai = gobjs_Car[0].GetComponent<CarAI>();
               _car_ai.Car_Touch_Ctrl(-1);
           }
       }
        

       label14.label.text=gobjs_Car[0].GetComponent<CarAI>().g_fRT_SteerAngle.ToString();
       g_nRunCount++;
       // Everything below runs on every tenth frame only; at 30 fps that is three times a second.
       if (g_nRunCount < 10) { return; }
       g_nRunCount = 0;

      _car_ai = gobjs_Car[0].GetComponent<CarAI>();
    // CarAI raises this flag when item counts change on their own; the counts are copied back and
    // the labels refreshed once.
    if (_car_ai.g_bReqUIUpdate)
    {
        _car_ai.g_bReqUIUpdate = false;
        g_nRec_Item_Gun=_car_ai.g_nItem_Gun;
        g_nRec_Item_Speed=_car_ai.g_nItem_Speed;
        g_nRec_Item_Missile=_car_ai.g_nItem_Missile ;
        g_nRec_Item_Mine=_car_ai.g_nItem_Mine  ;
        button10.label.text = g_nRec_Item_Speed.ToString();
        button11.label.text = g_nRec_Item_Gun.ToString();
        button12.label.text = g_nRec_Item_Missile.ToString();
        button13.label.text = g_nRec_Item_Mine.ToString();
    }

    // Lap shown as "current / total" from the player's CarAI.
    label1.label.text=_car_ai.g_nCircle.ToString() + "  /  " + _car_ai.g_nRace_TotalCircle.ToString();
    label4.label.text = Mathf.Round(_car_ai.rigidbody.velocity.magnitude * 14f).ToString() + " km/h";
    // Formats lap time as minutes:seconds:hundredths. Example: 75.437 gives 1 minute, 15 seconds
    // and 43 hundredths, shown "1:15:43".
    int _nMinutes = Mathf.FloorToInt(_car_ai.g_fCircleTime / 60.0f);
    float _fTime = _car_ai.g_fCircleTime - _nMinutes * 60;
    int _nSeconds = Mathf.FloorToInt(_fTime);
    int _nHundredths = Mathf.FloorToInt((_fTime - _nSeconds) * 100f);
    string _szFormat=string.Format("{0:0}:{1:00}:{2:00}", _nMinutes, _nSeconds, _nHundredths);
     label3.label.text=_szFormat;
    // Mode 2 shows life on the bar and distance travelled (run length times 4) against the target
    // in label2.
    if (g_nGameMode == 2)
    {
        progressBar1.value = _car_ai.g_nLife;
        print("Life " + _car_ai.g_nLife);
        label2.label.text = _car_ai.g_nScore.ToString();
        float _distance;
        _distance = (_car_ai.g_Race_fAccDistance + _car_ai.g_Race_fRunLength) * 4.0f;
        if (_distance < 0) _distance = 0;
        // Going past the target stops the player car and marks this check as finished; the shown
        // distance is clamped to the target.
        if (_distance > g_nTg_Dist)
        {
            _distance = g_nTg_Dist;
            _car_ai.g_bRun = false;
            _bFinish = true;

        }
        else
        {
            _bFinish = false;
        }
        label2.label.text = ((int)(_distance)).ToString() + " / " + g_nTg_Dist.ToString();

    }
    // Mode 3 compares the player's distance with the rival's; a lead above the target stops both
    // cars and counts as a finish.
    if (g_nGameMode == 3)
    {
        float _fDisA, _fDisB;
        _fDisA = (_car_ai.g_Race_fAccDistance + _car_ai.g_Race_fRunLength) * 4.0f;
        _car_ai = gobjs_Car[1].GetComponent<CarAI>();
        _fDisB = (_car_ai.g_Race_fAccDistance + _car_ai.g_Race_fRunLength) * 4.0f;
        // The gap can be negative when the rival is ahead, and it is shown that way.
        float _distance = _fDisA - _fDisB;
        label2.label.text = ((int)_distance).ToString() + " / " + g_nTg_Dist.ToString() + "M";

        if (_distance > g_nTg_Dist)
        {
            _car_ai.g_bRun = false;
            _car_ai = gobjs_Car[0].GetComponent<CarAI>();
            _car_ai.g_bRun = false;
            _bFinish = true;
        }
        else
            _bFinish = false;
        
    }
    // Live rank starts at the car count and drops by one for each CPU car the player is ahead of
    // by distance. Example: four cars with two behind gives rank 2.
    int _nPlayerRank = g_nTotalCar;
       _car_ai = gobjs_Car[0].GetComponent<CarAI>();
       if (_car_ai.g_bRun && container2.enabled==false)
        {
            
            float _fPlayerDis =_car_ai.g_Race_fAccDistance+_car_ai.g_Race_fRunLength;
           if(g_nGameMode==1)
           {
                _nPlayerRank = g_nTotalCar;
                for (int i = 1; i < g_nTotalCar; i++)
                {
                    _car_ai = gobjs_Car[i].GetComponent<CarAI>();
                    float _fOtherCarDis = _car_ai.g_Race_fAccDistance + _car_ai.g_Race_fRunLength;
                    if (_fPlayerDis > _fOtherCarDis)
                    {
                        _nPlayerRank--;
                    }

                }
                label2.label.text = _nPlayerRank.ToString();
                // Live rank also drives CPU pacing and is shown in label2 in mode 1.
                Monitor_CPU_Car_Speed(_nPlayerRank);
                g_nPlayer_Rank = _nPlayerRank;
            }
            // The time string is saved only while the player is still running, so the results show
            // the last running time.
            g_strPlayer_Time=_szFormat;
        }
       _car_ai = gobjs_Car[0].GetComponent<CarAI>();

        // Results for mode 3. This block runs once because it shows container2, which it also
        // checks.
        if (_car_ai.g_bRun == false && container2.enabled==false && g_nGameMode==3)
        {
           
           container1.setEnabled(false);
           container3.setEnabled(false);
           container2.setEnabled(true);
           image28.setEnabled(false);
           if (g_n_No_Restart == 1)
           {
               image54.setEnabled(true);
               image35.setEnabled(false);
           }
           // Best scores start at 8 when nothing is saved; in modes 2 and 3 higher is better.
           int _nBestScore=8;
           
             if (ES2.Exists("BattleCar.DAT?tag=SS3_" + gDat_Battle.g_s_nSceneID))
                 _nBestScore = ES2.Load<int>("BattleCar.DAT?tag=SS3_" + gDat_Battle.g_s_nSceneID);
            
             // Distance-mode score rises with track length and drops by 50 points per second of
             // race time. A run can score below zero; it is saved as a best only above the stored
             // best, or above 8 when none is stored.
             _car_ai.g_nScore = (int)(gDat_Battle.g_fLen_Track * 6 * 4 - _car_ai.g_fCircleTime * 50.0f);
             if (_nBestScore < _car_ai.g_nScore)
             {
                 ES2.Save(_car_ai.g_nScore, "BattleCar.DAT?tag=SS3_" + gDat_Battle.g_s_nSceneID);           
                 _nBestScore = _car_ai.g_nScore;
             }
            label5.label.text = _nBestScore.ToString();
            label6.label.text =  _car_ai.g_nScore.ToString();
            label7.label.text = g_strPlayer_Time;
            
            // _bFinish is set again on every check, so only a stop caused by passing the lead
            // target counts as success; any other stop shows the failure image with no award.
            if (_bFinish)
            {
                label8.label.text = g_nTg_Award.ToString();      
                image27.image = Resources.Load("game/over_ui_good") as Texture;

                int _nCoin = 0;
                // Coin total (tag 1) and session total (tag 10) both grow by the award.
                if (ES2.Exists("BattleCar.DAT?tag=1"))
                {
                    _nCoin = ES2.Load<int>("BattleCar.DAT?tag=1");
                }
                _nCoin += g_nTg_Award;
                ES2.Save(_nCoin, "BattleCar.DAT?tag=1");
                g_nRec_Acc_Score_New += g_nTg_Award;
                ES2.Save(g_nRec_Acc_Score_New, "BattleCar_RT.DAT?tag=10");
                image34.setEnabled(false);
                // The next-track button is shown only when a later scene exists.
                if (gDat_Battle.g_s_nSceneID < XML_DB.g_lis_Scene.Count - 1)
                {
                    image34.setEnabled(true);
                }

             
            }
            else
            {
                 label8.label.text ="0";
                image27.image = Resources.Load("game/over_ui_failure") as Texture;

                image34.setEnabled(false);
            }
         
            // Item counts are saved whatever the result, so the next race starts with what
            // remains.
            ES2.Save(g_nRec_Item_Gun, "BattleCar_RT.DAT?tag=2");

            ES2.Save(g_nRec_Item_Speed, "BattleCar_RT.DAT?tag=3");
            ES2.Save(g_nRec_Item_Missile, "BattleCar_RT.DAT?tag=4");
            ES2.Save(g_nRec_Item_Mine, "BattleCar_RT.DAT?tag=5");
        }
        // Results for mode 2, handled like mode 3, except that success depends on life remaining
        // rather than on the finish flag.
        if (_car_ai.g_bRun == false && container2.enabled == false && g_nGameMode == 2)
        {

            container1.setEnabled(false);
            container2.setEnabled(true);
            image28.setEnabled(false);
            if (g_n_No_Restart == 1)
            {
                image54.setEnabled(true);
                image35.setEnabled(false);
            }
            int _nBestScore =8;
            if (ES2.Exists("BattleCar.DAT?tag=SS2_" + gDat_Battle.g_s_nSceneID))
                _nBestScore = ES2.Load<int>("BattleCar.DAT?tag=SS2_" + gDat_Battle.g_s_nSceneID);
            
            // Score is the target distance minus 20 points per second. Example: target 1000 and 30
            // seconds give 400.
            _car_ai.g_nScore = (int)(g_nTg_Dist  - _car_ai.g_fCircleTime * 20.0f);
            if (_nBestScore < _car_ai.g_nScore)
            {
                _nBestScore = _car_ai.g_nScore;
                ES2.Save(_nBestScore, "BattleCar.DAT?tag=SS2_" + gDat_Battle.g_s_nSceneID);           
                
            }

            label5.label.text = _nBestScore.ToString() ;
            label6.label.text = _car_ai.g_nScore.ToString();
            label7.label.text = g_strPlayer_Time; 
            
            if (_car_ai.g_nLife > 0)
            {
                label8.label.text = g_nTg_Award.ToString();          
                int _nCoin = 0;
                if (ES2.Exists("BattleCar.DAT?tag=1"))
                {
                    _nCoin = ES2.Load<int>("BattleCar.DAT?tag=1");
                }
                _nCoin += g_nTg_Award;
                ES2.Save(_nCoin, "BattleCar.DAT?tag=1");
                g_nRec_Acc_Score_New += g_nTg_Award;
                ES2.Save(g_nRec_Acc_Score_New, "BattleCar_RT.DAT?tag=10");
                // The perfect image shows when this run equals the best, which also covers a tie
                // with the stored best.
                if (_nBestScore == _car_ai.g_nScore)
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
                image27.image = Resources.Load("game/over_ui_failure") as Texture;
                image34.setEnabled(false);
            }
            
            ES2.Save(g_nRec_Item_Gun, "BattleCar_RT.DAT?tag=2");
            ES2.Save(g_nRec_Item_Speed, "BattleCar_RT.DAT?tag=3");
            ES2.Save(g_nRec_Item_Missile, "BattleCar_RT.DAT?tag=4");
            ES2.Save(g_nRec_Item_Mine, "BattleCar_RT.DAT?tag=5");
        }

        // Results for mode 1: rank is fixed from the accumulated race times, and lower ranks are
        // better.
        if (_car_ai.g_bRun == false && container2.enabled==false && g_nGameMode==1)
        {
           
           container1.setEnabled(false);
           container2.setEnabled(true);
           if (g_n_No_Restart == 1)
           {
               image54.setEnabled(true);
               image35.setEnabled(false);
           }
           float _fMePlayerTime=_car_ai.g_faccRaceTime;
            _nPlayerRank = g_nTotalCar;
            // Rank drops by one for each CPU car with a longer race time. Example: six cars with
            // four slower gives rank 2.
            for (int i = 1; i < g_nTotalCar; i++)
            {
                _car_ai = gobjs_Car[i].GetComponent<CarAI>();
                float _fOtherCarTime = _car_ai.g_faccRaceTime;
                if (_fOtherCarTime > _fMePlayerTime)
                {
                    _nPlayerRank--;
                }

            }
            g_nPlayer_Rank=_nPlayerRank;
            // Best rank defaults to 8 when none is saved; a lower rank replaces it.
            int _nBestScore=8;
             if (ES2.Exists("BattleCar.DAT?tag=SR" + gDat_Battle.g_s_nSceneID))
                _nBestScore = ES2.Load<int>("BattleCar.DAT?tag=SR" + gDat_Battle.g_s_nSceneID);
            if (g_nPlayer_Rank < _nBestScore)
            {
                ES2.Save(g_nPlayer_Rank, "BattleCar.DAT?tag=SR" + gDat_Battle.g_s_nSceneID);               
                _nBestScore = g_nPlayer_Rank;
            }
            label5.label.text = _nBestScore.ToString();
            label6.label.text = g_nPlayer_Rank.ToString();
           label7.label.text = g_strPlayer_Time;

           // Only ranks 1 to 3 earn a prize, taken from PrizeType0 at index rank minus 1. Example:
           // "a_b_c" at rank 2 gives b.
           if (g_nPlayer_Rank < 4)
           {
               string[] _aTrackPrizeType;
               _aTrackPrizeType = XML_DB.g_lis_Scene[gDat_Battle.g_s_nSceneID].PrizeType0.Split('_');
               label8.label.text = _aTrackPrizeType[g_nPlayer_Rank-1];
               int _nCoin = 0;
               if (ES2.Exists("BattleCar.DAT?tag=1"))
               {
                   _nCoin = ES2.Load<int>("BattleCar.DAT?tag=1");
               }
               _nCoin += int.Parse(_aTrackPrizeType[g_nPlayer_Rank-1]);
               ES2.Save(_nCoin, "BattleCar.DAT?tag=1");
               g_nRec_Acc_Score_New += int.Parse(_aTrackPrizeType[g_nPlayer_Rank-1]);
               ES2.Save(g_nRec_Acc_Score_New, "BattleCar_RT.DAT?tag=10");
               image34.setEnabled(false);
               image59.setEnabled(false);
               // When a later scene exists, its SL tag is set to 0 if it read 1 or was missing,
               // and image59 appears only on that first change; image34_Click needs a 0 here to
               // load that scene directly.
               if (gDat_Battle.g_s_nSceneID < XML_DB.g_lis_Scene.Count - 1)
               {
                   image34.setEnabled(true);
                   int _nNextSel;
                   _nNextSel = gDat_Battle.g_s_nSceneID+1;
                   string _szTag = "SL" + _nNextSel;
                   int _nState=1;
                   if (ES2.Exists("BattleCar.DAT?tag=" + _szTag))
                   {
                       _nState = ES2.Load<int>("BattleCar.DAT?tag=" + _szTag);
                   }
                   if (_nState == 1)
                   {
                       image59.setEnabled(true);
                      _nState=0;
                       ES2.Save(_nState, "BattleCar.DAT?tag=" + _szTag);
                   }

               }


            
               // In mode 1, item counts are saved only on a prize-winning rank.
               ES2.Save(g_nRec_Item_Gun, "BattleCar_RT.DAT?tag=2");
               ES2.Save(g_nRec_Item_Speed, "BattleCar_RT.DAT?tag=3");
               ES2.Save(g_nRec_Item_Missile, "BattleCar_RT.DAT?tag=4");
               ES2.Save(g_nRec_Item_Mine, "BattleCar_RT.DAT?tag=5");
           }
           image27.setEnabled(true);
           image28.setEnabled(true);
          // Rank images for places 1 to 3; any lower place gets the failure image and no rank
          // image.
          switch (g_nPlayer_Rank)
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
            if (g_nPlayer_Rank > 3) 
            {
                    image27.image = Resources.Load("game/over_ui_failure") as Texture;
                    image28.setEnabled(false);
            }
        }
    }
   #endregion

    /// <summary>
    /// Writes one WAYPOINT line to a text file for each SB_ object found, with the object's
    /// position and the points hit by rays cast to either side.
    /// </summary>
    public void button7_ClickUp(iGUIButton caller)
    {
        StreamWriter strFileWrite;


        strFileWrite = File.CreateText("e:\\scene000.TXT"); 


        string szBuf = "aaaa";
       GameObject _go;
       Vector3 _objPos;
       Vector3 _lineLeft=new Vector3();
       Vector3 _lineRight=new Vector3();
       Ray _ray=new Ray();
        // Looks up names SB_000 to SB_299 with three-digit padding: 7 gives SB_007, 42 gives
        // SB_042, 123 gives SB_123; missing names are skipped.
        for(int j=0;j<300;j++)  // load way point file 
         {
               if(j<10)_go = GameObject.Find("SB_00"+j.ToString() );
                 else if(j>=10 && j<100)_go = GameObject.Find("SB_0"+j.ToString());
                 else _go = GameObject.Find("SB_"+j.ToString());
           if(_go)
           {
               _objPos=_go.transform.position;
               _objPos.y += 0.2f;
               // Each ray starts 0.2 units above the waypoint and reaches 10 units along the
               // object's right axis, then along its left.
               _ray.origin = _objPos; _ray.direction = _go.transform.right;
               RaycastHit _rayhit;
               // On a miss the point from an earlier waypoint stays, or zero before the first hit,
               // because the vectors live outside the loop.
               if (Physics.Raycast(_ray,out _rayhit, 10))
               {
                   _lineLeft = _rayhit.point;
               }
               _ray.direction = -_go.transform.right;
               if (Physics.Raycast(_ray, out _rayhit, 10))
               {
                   _lineRight = _rayhit.point;
               }
               // The x1/y1/z1 attributes hold the hit along transform.right and x2/y2/z2 the hit
               // along -transform.right.
               szBuf = string.Format("<WAYPOINT ID=\"" + j.ToString() + "\" x0=\"" + _objPos.x.ToString() + "\" y0=\"" + _objPos.y.ToString() + "\" z0=\"" + _objPos.z.ToString() + "\" x1=\""+ _lineLeft.x.ToString() + "\" y1=\""+ _lineLeft.y.ToString() + "\" z1=\""+ _lineLeft.z.ToString() + "\" x2=\""+ _lineRight.x.ToString() + "\" y2=\""+ _lineRight.y.ToString() + "\" z2=\""+ _lineRight.z.ToString() );
               szBuf += "\" >" + j.ToString() + "</WAYPOINT>";
               strFileWrite.WriteLine(szBuf);
           }

         }
       
        // The writer is closed only after all 300 names have been checked.
        strFileWrite.Close();
    }
}
