/*
 * Runs the HUD, input and race flow for one race scene. Start reads saved settings, item stocks
 * and the game mode through ES2, and the first Update spawns the cars, lays out the minimap and
 * fits the touch controls to the control type. After that, each frame runs the start countdown,
 * keyboard and touch input, the minimap markers, the speedometer and the steering. Every 10th
 * frame it refreshes the labels and checks whether the race has ended for mode 1 (ranked race),
 * mode 2 (distance with life) or mode 3 (gap to a rival); at the end it stores results, coins and
 * item stocks. The methods share the gobjs_Car array, where slot 0 is the player's car.
 * g_nPopUpMenuStage and Time.timeScale pause play, and every way back to the menu writes
 * PlayerPrefs before loading level 1.
 */
using UnityEngine;
using System;
using System.IO;

using iGUI;
using PlayerPrefs = PreviewLabs.PlayerPrefs;
public class iGUICode_Scence7 : MonoBehaviour {

    /// <summary>
    /// Shown on the mode-1 results only when this finish also unlocked the next scene.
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

    /// <summary>
    /// Mine button; its label shows the player's mine stock.
    /// </summary>
    [HideInInspector]
    public iGUIButton button13;

    /// <summary>
    /// Missile button; its label shows the player's missile stock.
    /// </summary>
    [HideInInspector]
    public iGUIButton button12;

    /// <summary>
    /// Gun button; its label shows the player's gun stock.
    /// </summary>
    [HideInInspector]
    public iGUIButton button11;

    [HideInInspector]
    public iGUIImage image45;

    /// <summary>
    /// Speed-boost button; its label shows the player's boost stock.
    /// </summary>
    [HideInInspector]
    public iGUIButton button10;

    [HideInInspector]
    public iGUIImage image44;

    [HideInInspector]
    public iGUIImage image43;

    [HideInInspector]
    public iGUIImage image42;

    /// <summary>
    /// Second brake button. It toggles the same g_bBrake state as button8, so both scale together.
    /// </summary>
    [HideInInspector]
    public iGUIButton button9;

    /// <summary>
    /// Brake button. Touch_Disp_Update moves and rescales it for each control type.
    /// </summary>
    [HideInInspector]
    public iGUIButton button8;

    /// <summary>
    /// Life bar, enabled only in mode 2 and fed from the player's CarAI.g_nLife.
    /// </summary>
    [HideInInspector]
    public iGUIProgressBar progressBar1;

    /// <summary>
    /// Speedometer needle, rotated each frame by Meter_update.
    /// </summary>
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

    /// <summary>
    /// Pause panel. It is enabled when play is paused with Time.timeScale at 0 and disabled on
    /// resume, restart or quit.
    /// </summary>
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

    /// <summary>
    /// Results panel. Being enabled also marks the race as finished: each end-of-race block checks
    /// !container2.enabled, so it runs once.
    /// </summary>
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

    /// <summary>
    /// In-race HUD panel, hidden when results show and re-enabled by reStartGame.
    /// </summary>
    [HideInInspector]
    public iGUIContainer container1;

    [HideInInspector]
    public iGUIRoot root1;

    /// <summary>
    /// Race music, started at the end of the countdown only when the music switch is 1.
    /// </summary>
    public AudioSource bgmMusic;

    /// <summary>
    /// Screen-space centre of the minimap image4, set in Update_Image_PosMap and used as the origin
    /// for car markers.
    /// </summary>
    private float g_fMap_Mid_X;
    private float g_fMap_Mid_Y;
    /// <summary>
    /// Screen pixels per world unit on the minimap: image width (or height) divided by g_fMapWidth.
    /// </summary>
    private float g_fMap_Mid_X_Ratio;
    private float g_fMap_Mid_Y_Ratio;
    /// <summary>
    /// Spawned cars. Slot 0 is the player and slots 1 to g_nTotalCar-1 are CPU cars. Start
    /// allocates 7 slots, which is the largest count Create_Cars picks.
    /// </summary>
    private GameObject[] gobjs_Car;

    /// <summary>
    /// Number of cars in this race. Create_Cars overwrites it by mode and scene, and every per-car
    /// loop is bounded by it.
    /// </summary>
    private int g_nTotalCar = 7;

    /// <summary>
    /// Steering request from the touch or keyboard handlers: -1 left, 1 right, 0 none. Update turns
    /// it into a Car_Touch_Ctrl call.
    /// </summary>
    private int g_nPlayerMoveDir;

    /// <summary>
    /// True until the first Update has done the one-time setup (cars, minimap, controls, prize
    /// targets).
    /// </summary>
    private bool g_bInitPlay = true;



    /// <summary>
    /// Static flag set to true just before every load of level 1 from this scene.
    /// </summary>
    public static bool g_bReqGotoTrackSel = false;


    /// <summary>
    /// Game mode loaded from BattleCar_RT.DAT tag 200: 1 is a ranked race, 2 is a distance run with
    /// life, 3 is a gap run against one rival.
    /// </summary>
    private int g_nGameMode = 1;

    /// <summary>
    /// When 1, the results panel shows image54 in place of the restart image35.
    /// </summary>
    private int g_n_No_Restart = 0;
    /// <summary>
    /// When true, Create_Cars spawns two cars for one lap and does not give the player control of
    /// slot 0.
    /// </summary>
    private bool g_b_AutoRun = false;

    /// <summary>
    /// Saved control type (BattleCar.DAT tag 101), copied into g_nPlayerControlType in Start.
    /// </summary>
    private int g_nSet_Ctrl = 0;



    /// <summary>
    /// Opacity of the control hint images. Update lowers it by 0.04 a frame, so 1.5 lasts 38
    /// frames, and steering is held at 0 until it reaches 0.
    /// </summary>
    private float g_fEduOpt = 1.5f;


    /// <summary>
    /// Sound, music and vibration switches, each 1 for on, loaded from tags 102 to 104.
    /// </summary>
    private int g_nSet_SW_Snd = 1;
    private int g_nSet_SW_Music = 1;
    private int g_nSet_SW_Vibra = 1;
    /// <summary>
    /// Running reward total, kept in BattleCar_RT.DAT tag 10 and raised by every award paid at race
    /// end.
    /// </summary>
    private int g_nRec_Acc_Score_New=0;
    /// <summary>
    /// Player item stocks, with defaults used when BattleCar_RT.DAT tags 2 to 5 are missing. They
    /// are copied into the player's CarAI at spawn and read back from it after use.
    /// </summary>
    private int g_nRec_Item_Speed = 2;
    private int g_nRec_Item_Gun = 20;
    private int g_nRec_Item_Missile = 5;
    private int g_nRec_Item_Mine = 5;
    /// <summary>
    /// Player rank, where 1 is best. It is set during mode-1 races and finalised by finish time.
    /// </summary>
    private int g_nPlayer_Rank = 0;

    /// <summary>
    /// 0 selects the on-screen steering buttons driven from Update; 1 selects the other layout,
    /// where steering is left to CarAI through g_PlayerControlType.
    /// </summary>
    private int g_nPlayerControlType = 0;
    /// <summary>
    /// Frame counter started at 1 by an item press. Update advances it each frame and clears it
    /// once it passes 5.
    /// </summary>
    private int g_nItemClickTime = 0;
    private int g_nTurnClickTime = 0;
    /// <summary>
    /// Frame counter whose value modulo 6 drives the boost flash images.
    /// </summary>
    private int g_nGlobalRunCount = 0;

    /// <summary>
    /// 0 during the countdown and 1 once cars have been released. It gates the boost flash and the
    /// steering hold.
    /// </summary>
    private int g_nBattleStart = 0;

    /// <summary>
    /// World extent shown by the minimap, from the scene's PosMapSize.
    /// </summary>
    private float g_fMapWidth = 100f;
    /// <summary>
    /// Pause state: 0 is playing and 1 is paused. On Android, 11 and 10 mark a pause or resume made
    /// with a key that is still held.
    /// </summary>
    private int g_nPopUpMenuStage = 0;

    /// <summary>
    /// Lap time text captured each tenth frame while the player runs, shown on the results panel.
    /// </summary>
    private string g_strPlayer_Time = "";

    private int g_nSpeedUpStage = 0;
    /// <summary>
    /// Counts frames so the label, ranking and end-of-race work runs only every 10th frame.
    /// </summary>
    private int g_nRunCount = 0;


    /// <summary>
    /// CPU pace state for Monitor_CPU_Car_Speed: -1 is the slower setting and 1 the faster one.
    /// </summary>
    private int g_n_CPU_CAR_Speed = -1;



    /// <summary>
    /// Seconds elapsed in the start countdown. It grows with Time.deltaTime, so it stops while
    /// paused.
    /// </summary>
    float g_fBattleStartCountDown = 0;
    /// <summary>
    /// Countdown step: 0 waiting, 1 to 3 digits shown, 8 cars released, 9 countdown finished.
    /// </summary>
    int g_nBattleStartCountDownStage = 0;

    /// <summary>
    /// Track index loaded from BattleCar_RT.DAT tag 201.
    /// </summary>
    private int g_nTrackSel = 0;
    /// <summary>
    /// Target distance and coin award for modes 2 and 3, parsed on the first frame from the scene's
    /// "distance_award" prize string.
    /// </summary>
    private int g_nTg_Dist = 0;
    private int g_nTg_Award = 0;

    /// <summary>
    /// Builds one AudioSource per BATTLE entry in the xml/UI_Snd resource. Entry order fixes the
    /// sound indices used here: 0 to 2 countdown, 3 start, 4 menu clicks, 5 brake.
    /// </summary>
    private void SndEffect_Init_T2()
    {
        // Room for 12 sounds. A 13th BATTLE entry would index past the array and throw.
        sSndEffect = new AudioSource[12];
        TextAsset xmlFile = (TextAsset)Resources.Load("xml/UI_Snd", typeof(TextAsset));

        int nAddCount = 0;
        string strSource = xmlFile.ToString();
        XMLInStream xmlDB = new XMLInStream(strSource);
        xmlDB.List("BATTLE", delegate(XMLInStream entryStream)
        {
            
            string strSndName1;
            entryStream.Attribute("NAME", out strSndName1);
            // nAddCount is captured by the delegate, so each listed entry fills the next slot.
            sSndEffect[nAddCount] = (AudioSource)gameObject.AddComponent("AudioSource");
            AudioClip sndClip = (AudioClip)Resources.Load("snd/" + strSndName1, typeof(AudioClip));
            sSndEffect[nAddCount].clip = sndClip;
            sSndEffect[nAddCount].volume = 1.0f;
            nAddCount++;
            return;
        });

    }

    /// <summary>
    /// Loads the scene's minimap texture and scale, then hides the marker images for car slots that
    /// are not spawned. It reads g_nTotalCar, so it must run after Create_Cars.
    /// </summary>
    private void Update_Image_PosMap()
    {
        int iScene = gDat_Battle.g_s_nSceneID;

        image4.image = Resources.Load("map/"+XML_DB.g_lis_Scene[iScene].PosMapName) as Texture;
        g_fMapWidth = XML_DB.g_lis_Scene[iScene].PosMapSize;


        // Example: a 200×200 px map with PosMapSize 100 gives a ratio of 2 px per world unit and a
        // centre 100 px in from the rect's corner.
        Rect rcMap = image4.getAbsoluteRect();
        g_fMap_Mid_X = rcMap.x + rcMap.width / 2;
        g_fMap_Mid_Y = rcMap.y + rcMap.height / 2;
         
        g_fMap_Mid_X_Ratio = rcMap.width / g_fMapWidth;
        g_fMap_Mid_Y_Ratio = rcMap.height / g_fMapWidth;

        // Hides the markers from slot g_nTotalCar up to 6. With 4 cars, slots 4, 5 and 6 hide
        // image19, image20 and image21. Slots 0 and 1 have no case, so their markers stay visible.
        for (int nAdd = g_nTotalCar; nAdd < 1 + 6; nAdd++)
        {
            switch (nAdd)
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

    private AudioSource[] sSndEffect;


    /// <summary>
    /// Plays the effect only when the sound switch is 1. _ID must be below the number of entries
    /// loaded by SndEffect_Init_T2.
    /// </summary>
    private void SndEffect_Play(int _ID)
    {
        if (g_nSet_SW_Snd == 1)
             sSndEffect[_ID].Play();
    }


    /// <summary>
    /// Applies the current control type to the HUD: icon, CarAI control type, brake button
    /// placement and which hint images show. It also restarts the hint fade, so steering is held
    /// again for about 38 frames.
    /// </summary>
    private void Touch_Disp_Update()
    {
        CarAI carAI = gobjs_Car[0].GetComponent<CarAI>();

        // Both button positions start from where the buttons currently sit, so the result depends
        // on earlier calls.
        Rect rc8 = button8.getAbsoluteRect();
        Rect rc9 = button9.getAbsoluteRect();
        Vector2 pos8 = new Vector2();
        pos8.x = rc8.x;
        pos8.y = rc8.y;

        Vector2 pos9 = new Vector2();
        pos9.x = rc9.x;
        pos9.y = rc9.y;

        if (g_nPlayerControlType == 1)
        {
            image37.image = Resources.Load("game/zhongli") as Texture;

            carAI.g_PlayerControlType = 1;

            // Integer division: on a 1280×720 screen button8 moves 20 px left and 180 px up, and
            // button9 moves the same amount right and up.
            pos8.x -= Screen.width / 64;
            pos8.y -= Screen.height / 4;
            button8.setPosition(pos8);
            button8.setOpacity(0.1f);
            button8.setScale(1.5f);


            pos9.x += Screen.width / 64;
            pos9.y -= Screen.height / 4;

            button9.setPosition(pos9);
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

            // In this branch button8 gets an absolute size and position in the lower-left corner,
            // but button9 is moved back by the same offsets the other branch applied. A type-1
            // call followed by a type-0 call therefore returns button9 to where it was.
            button8.setWidth(Screen.width / 7);
            button8.setHeight(Screen.width / 8);

            pos8.x = Screen.width / 35;
            pos8.y = Screen.height - Screen.width / 8;
            button8.setPosition(pos8);
            button8.setOpacity(1.0f);
            button8.setScale(1.0f);



            pos9.x -= Screen.width / 64;
            pos9.y += Screen.height / 4;

            button9.setPosition(pos9);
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



    private int g_nCarSel = 0;
    private bool g_bBrake = false;

    public static string g_strLabel4content;

    void Awake()
    {
        // Stores this component for getInstance. The static keeps whichever instance woke last.
        instance = this;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }



    /// <summary>
    /// Returns the instance stored in Awake, or null before any Awake has run.
    /// </summary>
    public static iGUICode_Scence7 getInstance()
    {
        return iGUICode_Scence7.instance;
    }




    /// <summary>
    /// Cycles the shared camera view setting 0→1→2→0, saves it to BattleCar.DAT tag 100 and swaps
    /// the eye icon to match. It is ignored while paused.
    /// </summary>
    public void image3_Click(iGUIImage caller)
    {
        if (g_nPopUpMenuStage == 1)
            return;

        gDat_Battle.g_nSet_View++;
        if (gDat_Battle.g_nSet_View > 2) gDat_Battle.g_nSet_View = 0;

        ES2.Save(gDat_Battle.g_nSet_View, "BattleCar.DAT?tag=100");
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

    }

    public static int g_nTestValue = 123;

    /// <summary>
    /// Leaves the race for level 1 after writing mode, item stocks and reward total to PlayerPrefs
    /// and raising g_bReqGotoTrackSel. image53_Click repeats the same steps.
    /// </summary>
    public void image33_Click(iGUIImage caller)
    {
        g_nTestValue = 888;

        PlayerPrefs.SetInt("WordGUIStatus", 1);
        PlayerPrefs.SetInt("GameMode", g_nGameMode);
        
        PlayerPrefs.SetInt("g_nRec_Item_Gun", g_nRec_Item_Gun);
        PlayerPrefs.SetInt("g_nRec_Item_Speed", g_nRec_Item_Speed);
        PlayerPrefs.SetInt("g_nRec_Item_Missile", g_nRec_Item_Missile);
        PlayerPrefs.SetInt("g_nRec_Item_Mine", g_nRec_Item_Mine);
        PlayerPrefs.SetInt("g_nRec_Acc_Score_New", g_nRec_Acc_Score_New);
        print("g_nRec_Acc_Score_New   " + g_nRec_Acc_Score_New);
        g_bReqGotoTrackSel = true;
        Application.LoadLevel(1);
    }

    public void image53_Click(iGUIImage caller)
    {

        g_nTestValue = 888;

        PlayerPrefs.SetInt("WordGUIStatus", 1);
        PlayerPrefs.SetInt("GameMode", g_nGameMode);

        PlayerPrefs.SetInt("g_nRec_Item_Gun", g_nRec_Item_Gun);
        PlayerPrefs.SetInt("g_nRec_Item_Speed", g_nRec_Item_Speed);
        PlayerPrefs.SetInt("g_nRec_Item_Missile", g_nRec_Item_Missile);
        PlayerPrefs.SetInt("g_nRec_Item_Mine", g_nRec_Item_Mine);
        PlayerPrefs.SetInt("g_nRec_Acc_Score_New", g_nRec_Acc_Score_New);
        print("g_nRec_Acc_Score_New   " + g_nRec_Acc_Score_New);
        g_bReqGotoTrackSel = true;
        Application.LoadLevel(1);
    }

    /// <summary>
    /// Opens the pause panel. Time.timeScale 0 freezes physics and the deltaTime-driven countdown
    /// until a resume sets it back to 1.
    /// </summary>
    public void image5_Click(iGUIImage caller)
    {
        if (g_nPopUpMenuStage == 1)
            return;

        SndEffect_Play(4);

        container3.setEnabled(true);
        Time.timeScale = 0.0f;
        g_nPopUpMenuStage = 1;
    }

    /// <summary>
    /// Switches between the two control types, relays out the controls and saves the choice to
    /// BattleCar.DAT tag 101, the tag Start reads back.
    /// </summary>
    public void image37_Click(iGUIImage caller)
    {
        if (g_nPopUpMenuStage == 1)
            return;
        SndEffect_Play(4);
        if (g_nPlayerControlType == 0)
            g_nPlayerControlType = 1;
        else
            g_nPlayerControlType = 0;

        Touch_Disp_Update();
        ES2.Save(g_nPlayerControlType, "BattleCar.DAT?tag=101");


    }



    /// <summary>
    /// Resumes from the pause panel by hiding it and restoring Time.timeScale to 1.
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
    /// Quits from the pause panel to level 1. Unlike image33_Click, it does not write
    /// g_nRec_Acc_Score_New to PlayerPrefs.
    /// </summary>
    public void image39_Click(iGUIImage caller)
    {
        g_nPopUpMenuStage = 0;
        SndEffect_Play(4);
        container3.setEnabled(false);
        Time.timeScale = 1.0f;


        g_nTestValue = 888;

        PlayerPrefs.SetInt("WordGUIStatus", 1);
        PlayerPrefs.SetInt("GameMode", g_nGameMode);

        PlayerPrefs.SetInt("g_nRec_Item_Gun", g_nRec_Item_Gun);
        PlayerPrefs.SetInt("g_nRec_Item_Speed", g_nRec_Item_Speed);
        PlayerPrefs.SetInt("g_nRec_Item_Missile", g_nRec_Item_Missile);
        PlayerPrefs.SetInt("g_nRec_Item_Mine", g_nRec_Item_Mine);
        g_bReqGotoTrackSel = true;
        Application.LoadLevel(1);
    }

    /// <summary>
    /// Restarts from the pause panel. The music is stopped here and starts again when the new
    /// countdown releases the cars.
    /// </summary>
    public void image40_Click(iGUIImage caller)
    {
        g_nPopUpMenuStage = 0;
        SndEffect_Play(4);
        bgmMusic.Stop();
        container3.setEnabled(false);
        reStartGame();
        // Set after reStartGame, so the rebuilt race runs at normal speed even though it was
        // requested while time was frozen.
        Time.timeScale = 1.0f;

    }



    /// <summary>
    /// Goes on to the next scene when it exists and is unlocked, and otherwise back to level 1.
    /// Scene i maps to build index i+3, so scene 2 continues to level 5.
    /// </summary>
    public void image34_Click(iGUIImage caller)
    {
        int nNextLevel = gDat_Battle.g_s_nSceneID + 3;

        int nNextSceneID = gDat_Battle.g_s_nSceneID + 1;
        // The scene ID stored for the track selector is clamped to the last scene. Example: on the
        // last of 8 scenes it stays 7.
        if (nNextSceneID >= XML_DB.g_lis_Scene.Count)
            nNextSceneID = (XML_DB.g_lis_Scene.Count - 1);


        ES2.Save(nNextSceneID, "BattleCar_RT.DAT?tag=201");
        string strTag = "SL" + nNextSceneID.ToString();

        // A missing "SL<n>" tag counts as locked (1). Only a stored 0 lets the next level load.
        int nLockFlag = 1;
	    if(ES2.Exists("BattleCar.DAT?tag=" + strTag))
        {
            nLockFlag = ES2.Load<int>("BattleCar.DAT?tag=" + strTag);

        }


        if (gDat_Battle.g_s_nSceneID + 1 < XML_DB.g_lis_Scene.Count && nLockFlag == 0)
        {
            Application.LoadLevel(nNextLevel);
        }
        else
        {
            g_nTestValue = 888;

            PlayerPrefs.SetInt("WordGUIStatus", 1);
            PlayerPrefs.SetInt("GameMode", g_nGameMode);

            PlayerPrefs.SetInt("g_nRec_Item_Gun", g_nRec_Item_Gun);
            PlayerPrefs.SetInt("g_nRec_Item_Speed", g_nRec_Item_Speed);
            PlayerPrefs.SetInt("g_nRec_Item_Missile", g_nRec_Item_Missile);
            PlayerPrefs.SetInt("g_nRec_Item_Mine", g_nRec_Item_Mine);
            PlayerPrefs.SetInt("g_nRec_Acc_Score_New", g_nRec_Acc_Score_New);
            g_bReqGotoTrackSel = true;
            Application.LoadLevel(1);
        }

    }



    /// <summary>
    /// Releasing left steering clears the direction and resets the left arrow's scale. It is
    /// ignored while paused.
    /// </summary>
    private void Act_Move_Left_KeyUp()
    {
        if (g_nPopUpMenuStage == 1)
            return;
        g_nPlayerMoveDir = 0;
        image7.setScale(1.0f);
    }



    /// <summary>
    /// Pressing left steering sets direction -1 and enlarges the left arrow image7 as feedback.
    /// </summary>
    private void Act_Move_Left_KeyDown()
    {
        if (g_nPopUpMenuStage == 1)
            return;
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

    /// <summary>
    /// Right-steering pair, mirroring the left one with direction 1 and image6.
    /// </summary>
    private void Act_Move_Right_KeyUp()
    {
        if (g_nPopUpMenuStage == 1)
            return;
        g_nPlayerMoveDir = 0;
        image6.setScale(1.0f);
    }
    private void Act_Move_Right_KeyDown()
    {
        if (g_nPopUpMenuStage == 1)
            return;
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



    private void Act_SpeedUp_KeyUp()
    {
        if (g_nPopUpMenuStage == 1)
            return;
        g_nItemClickTime = 0;
    }

    /// <summary>
    /// Fires a boost through Car_Touch_Ctrl(5) only when the player's CarAI reports stock, then
    /// reads the stock back from CarAI into the field and the button label.
    /// </summary>
    private void Act_SpeedUp_KeyDown()
    {
        if (g_nPopUpMenuStage == 1)
            return;

        g_nItemClickTime = 1;
        CarAI carAI = gobjs_Car[0].GetComponent<CarAI>();
        if (carAI.g_nItem_Speed > 0)
        {
            carAI.Car_Touch_Ctrl(5);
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
        if (g_nPopUpMenuStage == 1)
            return;
        g_nItemClickTime = 0;
    }
    /// <summary>
    /// Gun press, using the same steps as the boost: Car_Touch_Ctrl(2) only with stock, then the
    /// label refreshes from CarAI.
    /// </summary>
    private void Act_Gun_KeyDown()
    {
        if (g_nPopUpMenuStage == 1)
            return;

        g_nItemClickTime = 1;
        CarAI carAI = gobjs_Car[0].GetComponent<CarAI>();
        if (carAI.g_nItem_Gun > 0)
        {
            carAI.Car_Touch_Ctrl(2);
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
    /// Each press flips the brake. On, it enlarges both brake buttons, plays sound 5 and sends
    /// Car_Touch_Ctrl(6); off, it restores their scale and sends 7. The scales 1.2/1.0 and 1.8/1.5
    /// are relative to the base 1.0 and 1.5 that Touch_Disp_Update sets for each control type.
    /// </summary>
    private void Act_Brake_KeyDown()
    {
        if (g_nPopUpMenuStage == 1)
            return;

        if (!g_bBrake)  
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
            CarAI carAI = gobjs_Car[0].GetComponent<CarAI>();
            carAI.Car_Touch_Ctrl(6);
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


            CarAI carAI = gobjs_Car[0].GetComponent<CarAI>();
            carAI.Car_Touch_Ctrl(7);
        }
    }

    /// <summary>
    /// Left empty because braking toggles on press, not on release.
    /// </summary>
    public void button8_ClickUp(iGUIButton caller)
    {
    }
    public void button8_ClickDown(iGUIButton caller)
    {
        Act_Brake_KeyDown();
    }

    

    /// <summary>
    /// Same toggle as Act_Brake_KeyDown, for button9.
    /// </summary>
    private void Act_Brake_Left()
    {
        // Shares g_bBrake with Act_Brake_KeyDown, so pressing button8 and then button9 turns the
        // brake on and then off.
        if (g_nPopUpMenuStage == 1) return;

        if (!g_bBrake)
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


            CarAI carAI = gobjs_Car[0].GetComponent<CarAI>();
            carAI.Car_Touch_Ctrl(6);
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

            CarAI carAI = gobjs_Car[0].GetComponent<CarAI>();
            carAI.Car_Touch_Ctrl(7);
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
        if (g_nPopUpMenuStage == 1)
            return;
        g_nItemClickTime = 0;
    }
    /// <summary>
    /// Missile press: Car_Touch_Ctrl(3) only with stock, then the label refreshes from CarAI.
    /// </summary>
    private void Act_Missile_KeyDown()
    {
        if (g_nPopUpMenuStage == 1)
            return;

        g_nItemClickTime = 1;
        CarAI carAI = gobjs_Car[0].GetComponent<CarAI>();
        if (carAI.g_nItem_Missile > 0)
        {
            carAI.Car_Touch_Ctrl(3);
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
        if (g_nPopUpMenuStage == 1)
            return;
        g_nItemClickTime = 0;
    }
    /// <summary>
    /// Mine press: Car_Touch_Ctrl(4) only with stock, then the label refreshes from CarAI.
    /// </summary>
    private void Act_Mine_KeyDown()
    {
        if (g_nPopUpMenuStage == 1)
            return;

        g_nItemClickTime = 1;
        CarAI carAI = gobjs_Car[0].GetComponent<CarAI>();
        if (carAI.g_nItem_Mine > 0)
        {
            carAI.Car_Touch_Ctrl(4);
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
    /// Rebuilds the race in place: it destroys the current cars, spawns a fresh set and resets the
    /// countdown state, so Update replays the 3-2-1 start. The camera FOV goes back to 60, which
    /// stops the boost flash, and traps stay off until the next release.
    /// </summary>
    private void reStartGame()
    {
        camfollow.CamFOV = 60;
        image13.setEnabled(false);
        image14.setEnabled(false);
        CreateTraps.g_b_Allow = false;

        // Uses the current g_nTotalCar. Create_Cars recomputes it from the same mode and scene, so
        // the count is unchanged.
        for (int nAdd = 0; nAdd < g_nTotalCar; nAdd++)
        {
            Destroy(gobjs_Car[nAdd]);
        }
        g_nItemClickTime = 0;
        g_nTurnClickTime = 0;

        Create_Cars();

        container1.setEnabled(true);
        container2.setEnabled(false);

        g_fBattleStartCountDown = 0f;
        g_nBattleStart = 0;
        g_nBattleStartCountDownStage = 0;
        g_n_CPU_CAR_Speed = -1;
        g_bBrake = false;
        
    }

    public void image35_Click(iGUIImage caller)
    {
        reStartGame();
    }

    /// <summary>
    /// Spawns every car for this scene and mode at the "Pos&lt;n&gt;" tagged markers and configures
    /// each CarAI. Slot 0 gets the selected car, the saved item stocks and the camera; the other
    /// slots take car IDs and line IDs from the scene XML.
    /// </summary>
    private void Create_Cars()
    {
        int nSceneID = gDat_Battle.g_s_nSceneID;
        int nCarID = 0;
        int nEntry=0;

        GameObject goMarker;


        // Car count: mode 2 has 1 car and mode 3 has 2. Mode 1 follows the scene (4, 4, 5, 5, 6,
        // 6, 7, 7 for scenes 0 to 7), and a mode-1 scene above 7 keeps the previous count.
        if (g_nGameMode == 2)
        {
            g_nTotalCar = 1;
        }
        else if (g_nGameMode == 3)
        {
            g_nTotalCar = 2;
        }

        if (g_b_AutoRun)
        {
            g_nTotalCar = 2;
            
        }

        if (g_nGameMode == 1)
        {
            switch (gDat_Battle.g_s_nSceneID)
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

        // An out-of-range scene ID spawns nothing, leaving gobjs_Car slots null.
        if (nSceneID < 0 || nSceneID >= XML_DB.g_lis_Scene.Count)
        {
        }
        else
        {
            for (int nAdd = 0; nAdd < g_nTotalCar; nAdd++)
            {

                goMarker = GameObject.FindWithTag("Pos" + nAdd);

                // Mode 2 puts its single car on the Pos7 marker, and mode 3 puts the rival there.
                if (g_nGameMode == 2)
                {
                    goMarker = GameObject.FindWithTag("Pos7");
                }

                if (g_nGameMode == 3 && nAdd == 1)
                {
                    goMarker = GameObject.FindWithTag("Pos7");
                }

                Vector3 v3Spawn = goMarker.transform.position;
                Vector3 v3Euler = new Vector3(0f, 0f, 0f);
                Quaternion rot = Quaternion.Euler(v3Euler);
                // Raises the spawn point 0.13 above the marker. The heading comes from the marker
                // through Set_Init_Rot, not from the spawn rotation.
                v3Spawn.y += 0.13f;

                // NPC_Car is "_"-separated car IDs for slots 1 and up. With "3_1_2", slot 1 uses
                // car 3 and slot 3 uses car 2, so the string needs at least g_nTotalCar-1 entries.
                string[] strNPC_Cars = XML_DB.g_lis_Scene[nSceneID].NPC_Car.Split('_');
                if (nAdd == 0)
                {
                    nCarID = g_nCarSel;
                }
                else
                {
                    string strEntry = strNPC_Cars[nAdd - 1];
                    nEntry = int.Parse(strEntry);


                    if (g_nGameMode == 3)
                    {
                        // In mode 3 the rival's car is scene ID + 1, clamped to the last car in
                        // the list.
                        nEntry = gDat_Battle.g_s_nSceneID + 1;
                        if (nEntry >= XML_DB.g_lis_Car.Count)
                            nEntry = (XML_DB.g_lis_Car.Count - 1);
                    }

                    nCarID = nEntry;
                }

                GameObject carPrefab = Resources.Load("PreFab/" + XML_DB.g_lis_Car[nCarID].PreFabName, typeof(GameObject)) as GameObject;
                gobjs_Car[nAdd] = Instantiate(carPrefab, v3Spawn, rot) as GameObject;


                CarAI carAI = gobjs_Car[nAdd].GetComponent<CarAI>();
                carAI.Set_Init_Rot(goMarker.transform.eulerAngles.y);
                // nLine is 1-based: slot 0 gets 1.
                carAI.nLine = nAdd + 1;
                carAI.g_bPlayerControl = false;


                carAI.g_nSet_SW_Snd = g_nSet_SW_Snd;

                carAI.g_nSet_SW_Vibra = g_nSet_SW_Vibra;
                

                // Lap counts: mode 1 uses 1, 1, 2, 2, 2, 3, 3, 3 for scenes 0 to 7 and 3 above
                // that. Mode 2 uses 100 and mode 3 uses 6, and auto-run overrides all of these
                // with 1.
                if (g_nGameMode == 1)
                {
                    carAI.g_nRace_TotalCircle = 3;
                    switch (gDat_Battle.g_s_nSceneID)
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
                else if (g_nGameMode == 2)
                {
                    carAI.g_nRace_TotalCircle = 100;
                }
                else if (g_nGameMode == 3)
                {
                    carAI.g_nRace_TotalCircle = 6;
                }

                if (g_b_AutoRun)
                {
                    carAI.g_nRace_TotalCircle = 1;
                }


                if (nAdd == 0)
                {
                    carAI.nSpeed = XML_DB.g_lis_Car[nCarID].Speed;
                }
                else
                {
                    carAI.nSpeed = XML_DB.g_lis_Car[nCarID].Speed;
                }

                carAI.g_nArmor = XML_DB.g_lis_Car[nCarID].Acc;
                carAI.g_nControl = XML_DB.g_lis_Car[nCarID].Control;

                // CPU cars keep these large item stocks. Slot 0 is overwritten below with the
                // saved player stocks.
                carAI.g_nItem_Gun = 1000;
                carAI.g_nItem_Speed = 100;
                carAI.g_nItem_Missile = 100;
                carAI.g_nItem_Mine = 100;
                carAI.g_nRaceTrackLineID = 0;
                carAI.g_nGameMode = g_nGameMode;
                carAI.g_nLife = 500;

                if (nAdd > 0)
                {
                    // Car_LineID holds "_"-separated line IDs in the same slot order as NPC_Car.
                    string[] strCar_LineIDs = XML_DB.g_lis_Scene[nSceneID].Car_LineID.Split('_');

                    string strEntry = strCar_LineIDs[nAdd - 1];
                    nEntry = int.Parse(strEntry);
                    carAI.g_nRaceTrackLineID = nEntry;

                }

                if (nAdd == 0)
                {


                    carAI.g_nItem_Gun = g_nRec_Item_Gun;
                    carAI.g_nItem_Speed = g_nRec_Item_Speed;
                    carAI.g_nItem_Missile = g_nRec_Item_Missile;
                    carAI.g_nItem_Mine = g_nRec_Item_Mine;

                    if (g_b_AutoRun)
                    {
                        carAI.g_bPlayerControl = false;
                    }
                    else
                    {
                        carAI.g_bPlayerControl = true;
                    }
                    carAI.g_PlayerControlType = g_nPlayerControlType;
                    // The main camera's camfollow follows the player's car.
                    camfollow targetCamera = Camera.main.GetComponent(typeof(camfollow)) as camfollow;
                    targetCamera.target = gobjs_Car[0].transform;
                }



            }
        }
    }

    /// <summary>
    /// Loads the saved state before anything is spawned. Each ES2 tag is read only if it exists, so
    /// the field defaults apply on a first run. Then it sets up the mode-specific HUD, sounds and
    /// label scale, and allocates gobjs_Car for the first Update.
    /// </summary>
    private void Start()
    {
        root1.dynamicFontResizing = true;


        image13.setEnabled(false);
        image14.setEnabled(false);

        if (ES2.Exists("BattleCar_RT.DAT?tag=1"))
        {
            g_nCarSel = ES2.Load<int>("BattleCar_RT.DAT?tag=1");
        }
        if(ES2.Exists("BattleCar_RT.DAT?tag=2"))
        {
            g_nRec_Item_Gun = ES2.Load<int>("BattleCar_RT.DAT?tag=2");
        }
        if (ES2.Exists("BattleCar_RT.DAT?tag=3"))
        {
            g_nRec_Item_Speed = ES2.Load<int>("BattleCar_RT.DAT?tag=3");
        }
        if (ES2.Exists("BattleCar_RT.DAT?tag=4"))
        {
            g_nRec_Item_Missile = ES2.Load<int>("BattleCar_RT.DAT?tag=4");
        }
        if (ES2.Exists("BattleCar_RT.DAT?tag=5"))
        {
            g_nRec_Item_Mine = ES2.Load<int>("BattleCar_RT.DAT?tag=5");
        }
        if (ES2.Exists("BattleCar.DAT?tag=101"))
        {
            g_nSet_Ctrl = ES2.Load<int>("BattleCar.DAT?tag=101");
        }
        if (ES2.Exists("BattleCar.DAT?tag=102"))
        {
            g_nSet_SW_Snd = ES2.Load<int>("BattleCar.DAT?tag=102");
        }
        if (ES2.Exists("BattleCar.DAT?tag=103"))
        {
            g_nSet_SW_Music = ES2.Load<int>("BattleCar.DAT?tag=103");
        }
        if (ES2.Exists("BattleCar.DAT?tag=104"))
        {
            g_nSet_SW_Vibra = ES2.Load<int>("BattleCar.DAT?tag=104");
        }

        if (ES2.Exists("BattleCar_RT.DAT?tag=200"))
        {
            g_nGameMode = ES2.Load<int>("BattleCar_RT.DAT?tag=200");
        }

        if (ES2.Exists("BattleCar_RT.DAT?tag=201"))
        {
            g_nTrackSel = ES2.Load<int>("BattleCar_RT.DAT?tag=201");
        }
        if (ES2.Exists("BattleCar_RT.DAT?tag=NoRestart"))
        {
            g_n_No_Restart = ES2.Load<int>("BattleCar_RT.DAT?tag=NoRestart");
        }

        print("game mode   " + g_nGameMode);


        // The control type starts from the saved setting, and image37_Click later flips it.
        g_nPlayerControlType = g_nSet_Ctrl;

        if (g_nPlayerControlType == 1)
        {

            image37.image = Resources.Load("game/zhongli") as Texture;
        }
        else
        {
            image37.image = Resources.Load("game/chuping") as Texture;

        }


        // Mode 2 shows life and score headers with the life bar at 500, the same life Create_Cars
        // gives each car. It hides the lap label and the CPU markers. Mode 3 hides the markers
        // from slot 2 up and shows a distance header.
        if (g_nGameMode == 2)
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
        else if (g_nGameMode == 3)
        {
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

        // Several effects count frames, not seconds: the hint fade, the boost flash and the
        // 10-frame UI throttle. Their timing follows this 30 fps target.
        Application.targetFrameRate = 30;

        SndEffect_Init_T2();


        // Label scale grows with screen width: 800 px gives 1.0, 1280 px gives 1.5 and 480 px
        // gives about 0.67.
        float fScRatio = 1.0f+0.5f*(Screen.width - 800)/480.0f;

        label1.setScale(fScRatio);
        label2.setScale(fScRatio);
        label3.setScale(fScRatio);
        label4.setScale(fScRatio);

        label5.setScale(fScRatio);
        label6.setScale(fScRatio);
        label7.setScale(fScRatio);
        label8.setScale(fScRatio);
        label9.setScale(fScRatio);
        label10.setScale(fScRatio);
        label11.setScale(fScRatio);
        label12.setScale(fScRatio);
        // Seven slots, matching the highest car count Create_Cars can pick.
        gobjs_Car = new GameObject[7];

        button10.label.text = g_nRec_Item_Speed.ToString();
        button11.label.text = g_nRec_Item_Gun.ToString();
        button12.label.text = g_nRec_Item_Missile.ToString();
        button13.label.text = g_nRec_Item_Mine.ToString();

        if (ES2.Exists("BattleCar_RT.DAT?tag=10"))
        {
            g_nRec_Acc_Score_New = ES2.Load<int>("BattleCar_RT.DAT?tag=10");
            print("score new " + g_nRec_Acc_Score_New);
        }
    }

    /// <summary>
    /// Rotates the needle by the player's speed. Speed is |velocity| × 14 rounded, the same figure
    /// as the km/h label, so 10 m/s puts the needle at 60 + 140 = 200 degrees.
    /// </summary>
    private void Meter_update()
    {
        CarAI carAI = gobjs_Car[0].GetComponent<CarAI>();

        float fCarSpeed = Mathf.Round(carAI.rigidbody.velocity.magnitude * 14);
        image41.setRotation(60.0f + fCarSpeed);
    }

    /// <summary>
    /// Moves each spawned car's minimap marker from its world x/z. x is mirrored around the map
    /// centre and z is added.
    /// </summary>
    private void MapPos_update()
    {
        Rect rt1 = new Rect();
        Vector2 pos1 = new Vector2();
        float posX1 = 0, posY1 = 0;



        for (int nAdd = 0; nAdd < g_nTotalCar; nAdd++)
        {
            switch (nAdd)
            {
                case 0:
                    rt1 = image15.getAbsoluteRect();
                    break;
                case 1:
                    rt1 = image16.getAbsoluteRect();
                    break;
                case 2:
                    rt1 = image17.getAbsoluteRect();
                    break;
                case 3:
                    rt1 = image18.getAbsoluteRect();
                    break;
                case 4:
                    rt1 = image19.getAbsoluteRect();
                    break;
                case 5:
                    rt1 = image20.getAbsoluteRect();
                    break;
                case 6:
                    rt1 = image21.getAbsoluteRect();
                    break;
 
            }

            posX1 = gobjs_Car[nAdd].transform.position.x * g_fMap_Mid_X_Ratio;
            posY1 = gobjs_Car[nAdd].transform.position.z * g_fMap_Mid_Y_Ratio;
            rt1.x = posX1;
            rt1.y = posY1;

            // Example: with ratio 2, centre (400, 300) and a 20×20 marker, a car at x=10, z=-5 is
            // drawn at (400-20-10, 300-10-10) = (370, 280).
            pos1.x = -rt1.x + g_fMap_Mid_X - rt1.width / 2;
            pos1.y = rt1.y + g_fMap_Mid_Y - rt1.height / 2;
            switch (nAdd)
            {
                case 0:
                    image15.setPosition(pos1);
                    break;
                case 1:
                    image16.setPosition(pos1);
                    break;
                case 2:
                    image17.setPosition(pos1);
                    break;
                case 3:
                    image18.setPosition(pos1);
                    break;
                case 4:
                    image19.setPosition(pos1);
                    break;
                case 5:
                    image20.setPosition(pos1);
                    break;
                case 6:
                    image21.setPosition(pos1);
                    break;
            }
        }
    }

    private void Sim_Keyboard()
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
    /// Adjusts CPU pace by player rank with a gap between the two triggers. Leading in 1st or 2nd
    /// while CPUs are slow speeds them to 0.915 + 0.005 × scene (0.935 on scene 4); falling below
    /// 3rd while they are fast drops them to 0.85. Rank 3 changes nothing.
    /// </summary>
    private void Monitor_CPU_Car_Speed(int _PlayerRank)
    {
        bool bChange = false;
        float fCPU_Speed = 0.94f;
        if ( (g_n_CPU_CAR_Speed == -1) && (_PlayerRank < 3) )
        {
            g_n_CPU_CAR_Speed = 1;
            bChange = true;
            fCPU_Speed = 0.915f + 0.005f * gDat_Battle.g_s_nSceneID;
        }
        else if ((g_n_CPU_CAR_Speed == 1) && (_PlayerRank > 3))
        {
            g_n_CPU_CAR_Speed = -1;
            bChange = true;
            fCPU_Speed = 0.85f;
        }

        if (bChange)
        {
            // The new factor is written only on a state change, and only to CPU slots 1 and up.
            for (int nAdd = 1; nAdd < g_nTotalCar; nAdd++)
            {
                CarAI otherAI = gobjs_Car[nAdd].GetComponent<CarAI>();
                otherAI.g_f_CPU_Car_Speed = fCPU_Speed;
            }
        }
    }

    /// <summary>
    /// Per-frame driver. It runs the one-time setup, input, the hint fade, the Android pause key,
    /// the countdown, the minimap and meter, item timers, the boost flash, race timing and
    /// steering. It then returns on nine frames out of ten, and on the tenth refreshes labels,
    /// ranking and the end-of-race blocks.
    /// </summary>
    private void Update()
    {
        Sim_Keyboard();
        bool bRaceStatus = false;

        if (g_bInitPlay)
        {
            g_bInitPlay = false;
            // Order matters: Update_Image_PosMap needs the final g_nTotalCar and Touch_Disp_Update
            // needs gobjs_Car[0], both set by Create_Cars.
            Create_Cars();
            Update_Image_PosMap();
            Touch_Disp_Update();

            int nSceneID = gDat_Battle.g_s_nSceneID;
            if (g_nGameMode == 2)
            {
                // PrizeType1 (mode 2) and PrizeType2 (mode 3) are "distance_award", so "1000_50"
                // gives a 1000 target and a 50 coin award.
                string[] strPrize1 = XML_DB.g_lis_Scene[nSceneID].PrizeType1.Split('_');
                g_nTg_Dist = int.Parse(strPrize1[0]);
                g_nTg_Award = int.Parse(strPrize1[1]);
            }
            else if (g_nGameMode == 3)
            {
                string[] strPrize2 = XML_DB.g_lis_Scene[nSceneID].PrizeType2.Split('_');
                g_nTg_Dist = int.Parse(strPrize2[0]);
                g_nTg_Award = int.Parse(strPrize2[1]);
            }

        }

        // While the hints fade, the steering request is forced to 0, so steering input has no
        // effect.
        if(g_fEduOpt>0)
        {
            g_fEduOpt -= 0.04f;
            if (g_nPlayerControlType == 0)
            {
                image8.setOpacity(g_fEduOpt);
                image9.setOpacity(g_fEduOpt);
                if( g_fEduOpt <= 0 )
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

        // Android back/menu key: pressing it while playing pauses (stage 11) and pressing it while
        // paused resumes (stage 10). The 11 and 10 states become 1 and 0 only after the key is
        // released, so holding the key does not toggle every frame.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (!Input.GetKey(KeyCode.Escape) && !Input.GetKey(KeyCode.Menu))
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
            if (Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Menu))
            {
                if (g_nPopUpMenuStage == 0)
                {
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

        // Countdown: 3 at 1 s, 2 during 2 to 3 s, 1 during 3 to 4 s, release during 4 to 5 s, end
        // after 7 s. Each step requires the previous stage, so a step only happens on a frame that
        // lands inside its window.
        if (g_nBattleStartCountDownStage < 9)
        {
            // Holds steering at 0 until the cars are released.
            if (g_nBattleStart == 0) g_nPlayerMoveDir = 0;
            g_fBattleStartCountDown += Time.deltaTime;
            if (g_fBattleStartCountDown >= 1 && g_nBattleStartCountDownStage == 0)
            {
                image11.setEnabled(true);
                image11.setOpacity(1.0f);
                image11.image = Resources.Load("game/CoutDown_3") as Texture;
                image11.fadeTo(0.0f, 1.0f);
                g_nBattleStartCountDownStage = 1;
                SndEffect_Play(0);
            }

            if (g_fBattleStartCountDown > 2 && g_fBattleStartCountDown < 3)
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
            else if (g_fBattleStartCountDown > 3 && g_fBattleStartCountDown < 4)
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
            else if (g_fBattleStartCountDown > 4 && g_fBattleStartCountDown < 5)
            {
                // Cars are released, traps are enabled and music starts here, all at once.
                // g_nBattleStart = 1 ends the steering hold and enables the boost flash further
                // down.
                if (g_nBattleStartCountDownStage == 3)
                {
                    // Jumping to stage 8 makes the release block run once. The stage-8 branch then
                    // hides the flash image after 7 s.
                    g_nBattleStartCountDownStage = 8;



                    for (int nAdd = 0; nAdd < g_nTotalCar; nAdd++)
                    {
                        CarAI startAI = gobjs_Car[nAdd].GetComponent<CarAI>();

                        startAI.RunStart(1);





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
            else if (g_fBattleStartCountDown > 7 && g_nBattleStartCountDownStage == 8)
            {
                g_nBattleStartCountDownStage = 9;
                image12.setEnabled(false);
            }
        }

        MapPos_update();
        Meter_update();

        // Item press timer: it counts frames from the press and clears after 5. While it runs, a
        // turn timer still under 5 is cleared.
        if (g_nItemClickTime > 0 )
            g_nItemClickTime ++;

        if (g_nTurnClickTime > 0 )
            g_nTurnClickTime ++;

        if (g_nItemClickTime > 0 && g_nTurnClickTime > 0 && g_nTurnClickTime < 5)
            g_nTurnClickTime = 0;

        if (g_nItemClickTime > 5)
            g_nItemClickTime = 0;

        g_nGlobalRunCount++;



        CarAI carAI = gobjs_Car[0].GetComponent<CarAI>();

        // Boost flash: while the camera FOV is above its reset value of 60 after the start,
        // image13 shows on frames where the counter modulo 6 is 0 and image14 where it is 3,
        // otherwise neither.
        if (camfollow.CamFOV > 60.1f && g_nBattleStart == 1)
        {
            if (g_nGlobalRunCount % 6 == 0)
            {
                image13.setEnabled(true);
                image14.setEnabled(false);
            }
            else if (g_nGlobalRunCount % 6 == 3)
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


        // Adds frame time to every running car in run stage 1. These totals decide the final
        // mode-1 ranking.
        for (int nAdd = 0; nAdd < g_nTotalCar; nAdd++)
        {
            CarAI otherAI = gobjs_Car[nAdd].GetComponent<CarAI>();
            if (otherAI.g_bRun && otherAI.g_nRunStage == 1)
            {
                otherAI.g_faccRaceTime += Time.deltaTime;
            }
        }



        // Touch steering is sent every frame in control type 0, with -1 meaning no turn. Type 1
        // sends nothing here.
        if (g_nPlayerControlType == 0)
        {
            if (g_nPlayerMoveDir == -1)
            {
                carAI = gobjs_Car[0].GetComponent<CarAI>();
                carAI.Car_Touch_Ctrl(0);
            }
            if (g_nPlayerMoveDir == 1)
            {
                carAI = gobjs_Car[0].GetComponent<CarAI>();
                carAI.Car_Touch_Ctrl(1);
            }

            if (g_nPlayerMoveDir == 0)
            {
                carAI = gobjs_Car[0].GetComponent<CarAI>();
                carAI.Car_Touch_Ctrl(-1);
            }
        }

        label14.label.text = carAI.g_fRT_SteerAngle.ToString();





        // Everything below runs every 10th frame, about three times a second at 30 fps.
        g_nRunCount++;
        if (g_nRunCount < 10)
        {
            return;
        }

        g_nRunCount = 0;
        carAI = gobjs_Car[0].GetComponent<CarAI>();

        // CarAI raises g_bReqUIUpdate when the player's item stocks should be copied into the HUD.
        if (carAI.g_bReqUIUpdate)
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

        label1.label.text = carAI.g_nCircle.ToString() + "  /  " + carAI.g_nRace_TotalCircle.ToString();
        label4.label.text = Mathf.Round(carAI.rigidbody.velocity.magnitude * 14) + " km/h";

        // Splits the lap time into minutes, seconds and hundredths: 75.456 s shows as "1:15:45".
        int nTimeMin1 = Mathf.FloorToInt(carAI.g_fCircleTime / 60);
        int nTimeSec1 = Mathf.FloorToInt((carAI.g_fCircleTime - nTimeMin1 * 60));
        int nTimeHundredth1 = Mathf.FloorToInt((carAI.g_fCircleTime - nTimeMin1 * 60 - nTimeSec1) * 100);
        string timeText = string.Format("{0:0}:{1:00}:{2:00}", nTimeMin1, nTimeSec1, nTimeHundredth1);

        label3.label.text = timeText;

        if (g_nGameMode == 2)
        {
            progressBar1.value = carAI.g_nLife;
            print("Life " + carAI.g_nLife);
            label2.label.text = carAI.g_nScore.ToString();

            // Mode 2 distance is progress × 4, clamped to 0 and to the target. Reaching the target
            // stops the player and marks a success for the results block below.
            float fPlayerDist = (carAI.g_Race_fAccDistance + carAI.g_Race_fRunLength) * 4;
            if (fPlayerDist < 0)
            {
                fPlayerDist = 0;
            }

            if (fPlayerDist > g_nTg_Dist)
            {
                fPlayerDist = g_nTg_Dist;
                carAI.g_bRun = false;

                bRaceStatus = true;
            }
            else
            {
                bRaceStatus = false;
            }

            label2.label.text = ((int)fPlayerDist).ToString() + " / " + g_nTg_Dist.ToString();
        }

        if (g_nGameMode == 3)
        {
            float fPlayerDist = (carAI.g_Race_fAccDistance + carAI.g_Race_fRunLength) * 4;
            // carAI now refers to the rival. It is reassigned to the player below before the stop
            // block.
            carAI = gobjs_Car[1].GetComponent<CarAI>();
            float fRivalDist = (carAI.g_Race_fAccDistance + carAI.g_Race_fRunLength) * 4;

            // Example: player 900 and rival 600 give a gap of 300. A gap beyond the target stops
            // both cars and marks a success.
            float fGap = fPlayerDist - fRivalDist;
            label2.label.text = ((int)fGap).ToString() + " / " + g_nTg_Dist.ToString() + "M";


            if (fGap > g_nTg_Dist)
            {
                carAI.g_bRun = false;
                carAI = gobjs_Car[0].GetComponent<CarAI>();
                carAI.g_bRun = false;

                bRaceStatus = true;
            }
            else
            {
                bRaceStatus = false;
            }
        }

        // Mode 1 live rank starts at the car count and drops by one for each CPU with less
        // progress: with 5 cars and 3 behind, the player is 2nd.
        int nPlayerRank = g_nTotalCar;
        carAI = gobjs_Car[0].GetComponent<CarAI>();
        if (carAI.g_bRun && !container2.enabled)
        {

            float fPlayerProg = carAI.g_Race_fAccDistance + carAI.g_Race_fRunLength;

            if (g_nGameMode == 1)
            {
                nPlayerRank = g_nTotalCar;
                for (int nAdd = 1; nAdd < g_nTotalCar; nAdd++)
                {
                    CarAI otherAI = gobjs_Car[nAdd].GetComponent<CarAI>();
                    float fOtherProg = otherAI.g_Race_fAccDistance + otherAI.g_Race_fRunLength;
                    if (fPlayerProg > fOtherProg)
                    {
                        nPlayerRank--;
                    }
                }

                label2.label.text = nPlayerRank.ToString();

                Monitor_CPU_Car_Speed(nPlayerRank);
                g_nPlayer_Rank = nPlayerRank;
            }

            g_strPlayer_Time = timeText;
        }




        carAI = gobjs_Car[0].GetComponent<CarAI>();
        // Mode 3 results, run once when the player has stopped. bRaceStatus comes from the gap
        // check in this same pass, so any other stop counts as a failure.
        if (!carAI.g_bRun && !container2.enabled && g_nGameMode == 3)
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


            // The best score defaults to 8 when none is stored. A higher score replaces it.
            int nBestScore = 8;
            if (ES2.Exists("BattleCar.DAT?tag=SS3_" + gDat_Battle.g_s_nSceneID))
            {
                nBestScore = ES2.Load<int>("BattleCar.DAT?tag=SS3_" + gDat_Battle.g_s_nSceneID);

            }


            // Score = track length × 24 − lap time × 50. A length of 100 and a time of 30 s give
            // 2400 − 1500 = 900.
            carAI.g_nScore = (int)(gDat_Battle.g_fLen_Track * 6 * 4 - carAI.g_fCircleTime * 50);
            if (nBestScore < carAI.g_nScore)
            {
                ES2.Save(carAI.g_nScore, "BattleCar.DAT?tag=SS3_" + gDat_Battle.g_s_nSceneID);
                nBestScore = carAI.g_nScore;
            }


            label5.label.text = nBestScore.ToString();
            label6.label.text = carAI.g_nScore.ToString();
            label7.label.text = g_strPlayer_Time;

            if (bRaceStatus)
            {
                label8.label.text = g_nTg_Award.ToString();
                image27.image = Resources.Load("game/over_ui_good") as Texture;

                // Coins in BattleCar.DAT tag 1 and the running total in BattleCar_RT.DAT tag 10
                // both grow by the award.
                int nCoin = 0;
                if (ES2.Exists("BattleCar.DAT?tag=1"))
                {
                    nCoin = ES2.Load<int>("BattleCar.DAT?tag=1");
                }

                nCoin += (g_nTg_Award);
                ES2.Save(nCoin, "BattleCar.DAT?tag=1");
                g_nRec_Acc_Score_New += g_nTg_Award;
                ES2.Save(g_nRec_Acc_Score_New, "BattleCar_RT.DAT?tag=10");


                image34.setEnabled(false);
                // The next-track button shows only when another scene follows. Mode 3 does not
                // unlock it.
                if (gDat_Battle.g_s_nSceneID < XML_DB.g_lis_Scene.Count - 1)
                {
                    image34.setEnabled(true);

                }
            }
            else
            {
                label8.label.text = "0";
                image27.image = Resources.Load("game/over_ui_failure") as Texture;
                image34.setEnabled(false);
            }




            // Item stocks are saved under BattleCar_RT.DAT tags 2-5, where Start reads them back.
            ES2.Save(g_nRec_Item_Gun, "BattleCar_RT.DAT?tag=2");
            ES2.Save(g_nRec_Item_Speed, "BattleCar_RT.DAT?tag=3");
            ES2.Save(g_nRec_Item_Missile, "BattleCar_RT.DAT?tag=4");
            ES2.Save(g_nRec_Item_Mine, "BattleCar_RT.DAT?tag=5");



        }


        // Mode 2 results, run once when the player has stopped. Success means any life is left.
        if (!carAI.g_bRun && !container2.enabled && g_nGameMode == 2)
        {
            container1.setEnabled(false);
            container2.setEnabled(true);
            image28.setEnabled(false);

            if (g_n_No_Restart == 1)
            {
                image54.setEnabled(true);
                image35.setEnabled(false);
            }

            int nBestScore = 8;
            if (ES2.Exists("BattleCar.DAT?tag=SS2_" + gDat_Battle.g_s_nSceneID))
            {
                nBestScore = ES2.Load<int>("BattleCar.DAT?tag=SS2_" + gDat_Battle.g_s_nSceneID);

            }

            // Score = target distance − lap time × 20. A 1000 target in 25 s gives 500.
            carAI.g_nScore = (int)(g_nTg_Dist - carAI.g_fCircleTime * 20);
            if (nBestScore < carAI.g_nScore)
            {
                ES2.Save(carAI.g_nScore, "BattleCar.DAT?tag=SS2_" + gDat_Battle.g_s_nSceneID);
                nBestScore = carAI.g_nScore;
            }


            label5.label.text = nBestScore.ToString();
            label6.label.text = carAI.g_nScore.ToString();
            label7.label.text = g_strPlayer_Time;


            if (carAI.g_nLife > 0)
            {
                label8.label.text = g_nTg_Award.ToString();

                int nCoin = 0;
                if (ES2.Exists("BattleCar.DAT?tag=1"))
                {
                    nCoin = ES2.Load<int>("BattleCar.DAT?tag=1");
                }

                nCoin += (g_nTg_Award);
                ES2.Save(nCoin, "BattleCar.DAT?tag=1");
                g_nRec_Acc_Score_New += g_nTg_Award;
                ES2.Save(g_nRec_Acc_Score_New, "BattleCar_RT.DAT?tag=10");

                

                // "Perfect" shows when this score equals the best, whether it is a new record or a
                // tie.
                if (nBestScore == carAI.g_nScore )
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


        // Mode 1 results. The final rank counts CPU cars with a larger accumulated race time than
        // the player: starting from the car count, each such car lowers the rank by one.
        if (!carAI.g_bRun && !container2.enabled && g_nGameMode == 1)
        {
            container1.setEnabled(false);
            container2.setEnabled(true);

            if (g_n_No_Restart == 1)
            {
                image54.setEnabled(true);
                image35.setEnabled(false);
            }

            float fPlayerTime = carAI.g_faccRaceTime;
            nPlayerRank = g_nTotalCar;
            for (int nAdd = 1; nAdd < g_nTotalCar; nAdd++)
            {
                CarAI otherAI = gobjs_Car[nAdd].GetComponent<CarAI>();
                float fOtherTime = otherAI.g_faccRaceTime;
                if (fOtherTime > fPlayerTime)
                {
                    nPlayerRank--;
                }
            }

            g_nPlayer_Rank = nPlayerRank;


            // Best rank defaults to 8, above any rank, so the first finish is always stored. Lower
            // ranks replace it.
            int nBestScore = 8;
            if (ES2.Exists("BattleCar.DAT?tag=SR" + gDat_Battle.g_s_nSceneID))
            {
                nBestScore = ES2.Load<int>("BattleCar.DAT?tag=SR" + gDat_Battle.g_s_nSceneID);

            }
            if (g_nPlayer_Rank < nBestScore)
            {
                ES2.Save(g_nPlayer_Rank, "BattleCar.DAT?tag=SR" + gDat_Battle.g_s_nSceneID);
                nBestScore = g_nPlayer_Rank;
            }


            label5.label.text = nBestScore.ToString();
            label6.label.text = g_nPlayer_Rank.ToString();
            label7.label.text = g_strPlayer_Time;

            // Only ranks 1 to 3 pay out. The reward is entry rank−1 of the "_"-separated
            // PrizeType0, which therefore needs at least three entries.
            if (nPlayerRank < 4)
            {

                string[] strPrize0 = XML_DB.g_lis_Scene[gDat_Battle.g_s_nSceneID].PrizeType0.Split('_');
                label8.label.text = strPrize0[nPlayerRank - 1];
                int nCoin = 0;
                if (ES2.Exists("BattleCar.DAT?tag=1"))
                {
                    nCoin = ES2.Load<int>("BattleCar.DAT?tag=1");
                }
                nCoin = nCoin + int.Parse(strPrize0[nPlayerRank - 1]);
                ES2.Save(nCoin, "BattleCar.DAT?tag=1");
                g_nRec_Acc_Score_New += int.Parse(strPrize0[nPlayerRank - 1]);
                ES2.Save(g_nRec_Acc_Score_New, "BattleCar_RT.DAT?tag=10");

                image34.setEnabled(false);
                image59.setEnabled(false);
                if (gDat_Battle.g_s_nSceneID < XML_DB.g_lis_Scene.Count - 1)
                {
                    image34.setEnabled(true);

                    int nNextSceneID = gDat_Battle.g_s_nSceneID + 1;
                    string strTag = "SL" + nNextSceneID.ToString();

                    // The next scene counts as locked when its "SL<n>" tag is missing or 1. A
                    // podium finish stores 0 and shows image59 on that first unlock.
                    int nLockFlag = 1;
                    if (ES2.Exists("BattleCar.DAT?tag=" + strTag))
                    {
                        nLockFlag = ES2.Load<int>("BattleCar.DAT?tag=" + strTag);

                    }
                    if (nLockFlag == 1)
                    {
                        image59.setEnabled(true);
                        nLockFlag = 0;
                        ES2.Save(nLockFlag, "BattleCar.DAT?tag=" + strTag);
                    }
                }


                // In mode 1, item stocks are saved only on a podium finish.
                ES2.Save(g_nRec_Item_Gun, "BattleCar_RT.DAT?tag=2");
                ES2.Save(g_nRec_Item_Speed, "BattleCar_RT.DAT?tag=3");
                ES2.Save(g_nRec_Item_Missile, "BattleCar_RT.DAT?tag=4");
                ES2.Save(g_nRec_Item_Mine, "BattleCar_RT.DAT?tag=5");

            }




            // The banner and rank badge follow the final rank. Ranks above 3 show the failure
            // banner without a badge.
            image27.setEnabled(true);
            image28.setEnabled(true);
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

    /// <summary>
    /// Writes one WAYPOINT line for each scene object named SB_000 to SB_299, with the index
    /// zero-padded to three digits (7 becomes "SB_007"). Each line holds the marker position 0.2
    /// above the object and the points hit by 10-unit rays along its +right and −right axes.
    /// </summary>
    public void button7_ClickUp(iGUIButton caller)
    {
        StreamWriter sw = null;
        sw = File.CreateText("e:\\scene000.TXT");

        string strLine = "aaaa";

        GameObject goMarker;

        Vector3 v3Tg_L = new Vector3();
        Vector3 v3Tg_R = new Vector3();
        Ray ray = new Ray(Vector3.up, Vector3.down);

        for (int nIdx=0;nIdx<300;nIdx++)
        {
            if (nIdx < 10)
            {
                goMarker = GameObject.Find("SB_00" + nIdx.ToString());
            }
            else if (nIdx >= 10 && nIdx < 100)
            {
                goMarker = GameObject.Find("SB_0" + nIdx.ToString());
            }
            else
            {
                goMarker = GameObject.Find("SB_" + nIdx.ToString());
            }

            // Indices with no matching object are skipped, so the output has gaps where markers
            // are missing.
            if (goMarker)
            {
                Vector3 v3Pos = goMarker.transform.position;
                v3Pos.y += 0.2f;
                ray.origin = v3Pos;



                RaycastHit hit;

                ray.direction = goMarker.transform.right;
                // When a ray misses, the previous hit point is written again (zero before any
                // hit).
                if (Physics.Raycast(ray,out hit,10))
                {
                    v3Tg_L = hit.point;
                }

                ray.direction = -goMarker.transform.right;
                if (Physics.Raycast(ray,out hit,10))
                {
                    v3Tg_R = hit.point;
                }

                strLine = string.Format("<WAYPOINT ID=\"" + nIdx.ToString() + "\" x0=\"" + v3Pos.x.ToString() + "\" y0=\"" + v3Pos.y.ToString() + "\" z0=\"" + v3Pos.z.ToString() +
                    "\" x1=\"" + v3Tg_L.x.ToString() + "\" y1=\"" + v3Tg_L.y.ToString() + "\" z1=\"" + v3Tg_L.z.ToString() +
                    "\" x2=\"" + v3Tg_R.x.ToString() + "\" y2=\"" + v3Tg_R.y.ToString() + "\" z2=\"" + v3Tg_R.z.ToString()
                    ) + "\" >" + nIdx.ToString() + "</WAYPOINT>";


                sw.WriteLine(strLine);

            }
        }

        sw.Close();
    }

    /// <summary>
    /// Set in Awake and returned by getInstance.
    /// </summary>
    static iGUICode_Scence7 instance;
}
