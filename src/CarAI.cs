/*
 * Drives one race car, CPU or player, frame by frame. Update applies a one-time start rotation and
 * then, once a run stage is set, calls CPU_Run or Player_Run for steering and base throttle, then
 * Avoid_StickWall_Speed_Up_Down and Boost_Speed_FOV; the last one writes the final throttle to the
 * child JControlledCar. Trigger hits on objects named SB_<n> advance the waypoint index, the lap
 * count and the race distance, and pick the next target point from gDat_Battle.lis_WayPoint or
 * from RoadSet_<n> tagged objects. Collisions with weapons and hazards start a no-throttle window
 * and may push the car upward.
 */
using UnityEngine;
using System;

public class CarAI : MonoBehaviour
{
    public GameObject Effect_Spark;
    public GameObject Effect_Smoke_Small;
    public GameObject Effect_Smoke_Big;
    private AudioSource SndEffect_Crash;
    private AudioSource[] as_Snd;

    /// <summary>
    /// nColliderID is the 1-based ID of the next waypoint block the car expects; OnTriggerEnter
    /// compares each SB_ trigger's number against it.
    /// </summary>
    public int nColliderID = 1, nLine, nSpeed = 10;
    private Vector3 initialAngles, curAngles;
    public bool g_bPlayerControl = false;
    private Vector3 g_v3Pos_Next_L = Vector3.zero;
    private Vector3 g_v3Pos_Next_R = Vector3.zero;
    private Vector3 g_v3pos, g_v3Diff, g_v3Pos_Curr, g_v3Pos_Next, g_v3Pos_Next_Dir;

    /// <summary>
    /// g_Race_fAccDistance starts as minus the distance to the first waypoint and grows by each
    /// passed segment's length; g_Race_fRunLength is the distance from the last passed waypoint to
    /// a point 0.54 ahead of the car.
    /// </summary>
    public float g_Race_fAccDistance= 0, g_Race_fRunLength = 0;
    /// <summary>
    /// g_Race_nLastSetBlock stays -1 until the first block is passed, and Update uses it to choose
    /// which race distance to refresh.
    /// </summary>
    int g_Race_nPos = 0, g_Race_nLastSetBlock = -1;
    public int g_nCircle = 1, g_nRace_TotalCircle = 3;
    /// <summary>
    /// Set when the waypoint index wraps back to 1, so the lap count rises on the next accepted
    /// block rather than at the wrap itself.
    /// </summary>
    bool g_bNextRoadSet_CircleUp = false;
    public bool g_bRun = true;
    public int g_Speed_Reduce_nTime = 0, g_Speed_Reduce_nCount = 0;
    public float g_fCircleTime = 0;
    /// <summary>
    /// 0 stops Update after the start rotation; 1 enables touch commands and, through RunStart,
    /// turns physics on.
    /// </summary>
    public int g_nRunStage = 0;

    public float g_fRT_SteerAngle = 0;
    public float g_f_CPU_Car_Speed = 0.92f;
    float g_fLastAngleY = 0;
    public Component[] spt_shoot_gun;
    public int g_nSet_SW_Snd = 1, g_nSet_SW_Vibra = 1;
    public int g_PlayerControlType = 0;//0:Btn, 1:Gyro
    public int g_nTouchDown = -1;
    public int g_nTurnDir = 0;
    public float g_fTurnSensitive = 0;
    public float g_faccRaceTime = 0;

    Vector3 g_v3_Play_CurAngles = Vector3.zero;
    Vector3 g_v3_Forward;
    GameObject gobj_DatBattle;
    gDat_Battle scp_DatBattle;
    public bool g_bUseXMLWayPoint = true;
    JControlledCar gcomp_JCtrl = null;
    /// <summary>
    /// -999 marks the start rotation as already applied; Update checks for it.
    /// </summary>
    private float g_f_Init_RotY = 0;
    /// <summary>
    /// Lane offset in whole multiples of the waypoint's left or right direction vector.
    /// </summary>
    public int g_nRaceTrackLineID = 0;//-3 ~ +3
    int g_nChangeLineCount = 0;
    private float g_fSteerWheel = 0;
    bool g_b_SpeedUp = false;
    int g_n_SpeedUp_Count = 0;
    public int g_nItem_Speed = 2, g_nItem_Gun = 10, g_nItem_Missile = 3, g_nItem_Mine = 3;
    public int g_nGameMode = 1;//1 = Race Mode, 2 = Battle Mode
    public int g_nArmor = 0;
    public int g_nLife = 500;
    public int g_nControl = 0;
    int g_n_CPU_Shot_Count = 0;
    public bool g_bReqUIUpdate = false;
    public Vector3 g_v3LastPos = new Vector3();
    public int g_nScore = 0;
    float g_fLastPosY = 0;
    bool g_bBrake = false;
    private Vector3 g_v3NextTargetPos = new Vector3();
    private Vector3 g_v3Slope = new Vector3();
    float g_f_Local_Speed = 0;
    private float g_fFovTarget = 60;
    /// <summary>
    /// Stun window in frames: while the count is below the level the car brakes if it is moving. A
    /// hit resets the count to 0 and sets the level; starting at 100 over 30 means no stun at the
    /// start.
    /// </summary>
    int g_n_Non_Accel_Count = 100;
    int g_n_Non_Accel_Level = 30;
    int g_n_InPath_Out_Count = 0;

    /// <summary>
    /// Returns lap and waypoint tracking to the start and aims at the first waypoint or RoadSet_1;
    /// item counts, life, score and g_bRun are left as they are.
    /// </summary>
    public void ResetParam()
    {
        nColliderID = 1;
        g_Race_fAccDistance = 0;
        g_Race_fRunLength = 0;
        g_Race_nLastSetBlock = -1;
        g_nCircle = 1;
        g_bNextRoadSet_CircleUp = false;
        g_fCircleTime = 0;
        g_fLastAngleY = 0;

        initialAngles = transform.eulerAngles;
        curAngles = Vector3.zero;

        Vector3 v3Ahead = transform.position + transform.forward / 500;
        g_v3pos = g_bUseXMLWayPoint ? gDat_Battle.lis_WayPoint[0].v3Centre : GameObject.FindWithTag("RoadSet_1").transform.position;
        g_v3Diff = g_v3pos - v3Ahead;
        
        g_v3NextTargetPos = g_v3pos;
        g_v3Pos_Curr = g_v3pos;
        g_v3Pos_Next = g_v3pos;
        // Negative so the value climbs toward zero as the car nears the first waypoint: 12 units
        // away gives -12.
        g_Race_fAccDistance = Vector3.Magnitude(g_v3Pos_Next - transform.position) * -1;

        g_fLastAngleY = transform.eulerAngles.y;
    }
    public void Set_Init_Rot(float fInitAngle)
    {
        g_f_Init_RotY = fInitAngle;
    }
    /// <summary>
    /// Adds one AudioSource per SND entry in the CAR_Snd XML resource, loading the clip from
    /// snd/&lt;NAME&gt;; the array has five slots, filled in file order, so SndEffect_Play(0) plays
    /// the first entry.
    /// </summary>
    void SndEffect_Init_T2()
    {
        as_Snd = new AudioSource[5];
        TextAsset xmlText = Resources.Load("xml/CAR_Snd", typeof(TextAsset)) as TextAsset;

        int nAddCount=0;
        string stringBuffer = xmlText.ToString();
        XMLInStream stream = new XMLInStream(stringBuffer);
        stream.List("SND", delegate(XMLInStream entryStream)
        {
            string SndName;

            entryStream.Attribute("NAME", out SndName);

            as_Snd[nAddCount] = (AudioSource)gameObject.AddComponent("AudioSource");
            AudioClip audioClip = (AudioClip)Resources.Load("snd/" + SndName, typeof(AudioClip));
            as_Snd[nAddCount].clip = audioClip;
            as_Snd[nAddCount].volume = 1;
            nAddCount++;
        }
        );
    }
    /// <summary>
    /// Toggles both rear light blink components; the brake commands 6 and 7 call it.
    /// </summary>
    void backLightShow(bool _bShow)
    {
        blink bkScp = transform.Find("Light_0").GetComponent<blink>();
        bkScp.VisAllow(_bShow);
        bkScp = transform.Find("Light_1").GetComponent<blink>();
        bkScp.VisAllow(_bShow);
    }
    void SndEffect_Play(int _ID)
    {
        // Sound plays only when the sound switch is 1.
        if (g_nSet_SW_Snd == 1)
        {
            as_Snd[_ID].Play();
        }
    }
    void Start()
    {
        // Kept kinematic until RunStart(1) so the car stays still on the grid.
        rigidbody.isKinematic = true;
        g_bReqUIUpdate = true;
        SndEffect_Init_T2();
        // Random value between 0 and 0.05, giving each car its own turn sensitivity.
        g_fTurnSensitive = UnityEngine.Random.Range(0, 0.05f);
        gobj_DatBattle = GameObject.FindWithTag("gDatBattle");
        scp_DatBattle = (gDat_Battle)gameObject.GetComponent("gDat_Battle");
        initialAngles = transform.eulerAngles;
        curAngles = Vector3.zero;

        GameObject gobj_RoadSet = null;
        Vector3 v3Ahead = transform.position + transform.forward / 500;
        if(g_bUseXMLWayPoint == false)
        {
            gobj_RoadSet = GameObject.FindWithTag("RoadSet_1");
            g_v3pos = gobj_RoadSet.transform.position;
            g_v3Diff = gobj_RoadSet.transform.position - v3Ahead;
        }
        else
        {
            g_v3pos = gDat_Battle.lis_WayPoint[0].v3Centre;
            g_v3Pos_Next_L = gDat_Battle.lis_WayPoint[0].v3Left_Dir;
            g_v3Pos_Next_R = gDat_Battle.lis_WayPoint[0].v3Right_Dir;

            // The last waypoint's index, so the first heading is the loop's closing segment from
            // the last waypoint to the first.
            int nDirFindInx = (gDat_Battle.lis_WayPoint.Count - 1);
            g_v3Pos_Next_Dir = gDat_Battle.lis_WayPoint[0].v3Centre - gDat_Battle.lis_WayPoint[nDirFindInx].v3Centre;
        }
        g_v3NextTargetPos = g_v3pos;
        g_v3Pos_Next = g_v3pos;
        g_v3Pos_Curr = g_v3pos;
        g_v3_Forward = g_v3NextTargetPos;
        g_Race_fAccDistance = Vector3.Magnitude(g_v3Pos_Next - transform.position) * -1;

        g_fLastAngleY = transform.eulerAngles.y;
        // Passing 1 takes the wrap branch of Path_Slope_Update, giving the same closing segment.
        Path_Slope_Update(1);
        g_fLastPosY = transform.position.y;
        g_v3LastPos = transform.position;
        gcomp_JCtrl = GetComponentInChildren<JControlledCar>();
        SndEffect_Crash = (AudioSource)gameObject.AddComponent("AudioSource");
        AudioClip audioClip = (AudioClip)Resources.Load("snd/cr0", typeof(AudioClip));
        SndEffect_Crash.clip = audioClip;
        SndEffect_Crash.volume = 1;

        g_b_SpeedUp = false;
        g_n_SpeedUp_Count = 0;
    }
    /// <summary>
    /// Plays sound 0 and starts a boost that Boost_Speed_FOV holds at full throttle for 120 frames,
    /// while both rear lights blink for 120.
    /// </summary>
    public void mv_Speed_Up()
    {
        SndEffect_Play(0);
        g_Speed_Reduce_nCount = 0;
        g_Speed_Reduce_nTime = 90;
        g_b_SpeedUp = true;
        g_n_SpeedUp_Count = 0;

        blink bkScp = transform.Find("Light_0").GetComponent<blink>();
        bkScp.BlinkStart(120, false);
        bkScp = transform.Find("Light_1").GetComponent<blink>();
        bkScp.BlinkStart(120, false);
    }
    /// <summary>
    /// Stores the unit direction of the segment ending at the current waypoint. Callers pass
    /// nColliderID, so with nColliderID 5 the direction runs from lis_WayPoint[3] to
    /// lis_WayPoint[4]; ID 1, or any ID beyond the list, uses the closing segment from the last
    /// waypoint to the first.
    /// </summary>
    void Path_Slope_Update(int _nColliderID)
    {
        Vector3 v3Diff = Vector3.zero;
        Vector3 v3SlopeV = Vector3.zero;
        if (_nColliderID > 1 && _nColliderID <= gDat_Battle.lis_WayPoint.Count)
        {
            v3Diff = gDat_Battle.lis_WayPoint[nColliderID - 1].v3Centre - gDat_Battle.lis_WayPoint[nColliderID - 2].v3Centre;
            v3SlopeV = v3Diff.normalized;

        }
        else
        {
            v3Diff = gDat_Battle.lis_WayPoint[0].v3Centre - gDat_Battle.lis_WayPoint[gDat_Battle.lis_WayPoint.Count - 1].v3Centre;
            v3SlopeV = v3Diff.normalized;

        }
        g_v3Slope = v3SlopeV;
        if (nLine == 1)
        {

        }
    }
    /// <summary>
    /// Command codes: -1 releases steering, 0 and 1 steer left and right, 2 to 5 spend a gun,
    /// missile, mine or speed item if one is left, and 6 and 7 turn the brake on and off. Steering
    /// codes act only in button mode, and nothing happens unless the run stage is 1.
    /// </summary>
    public void Car_Touch_Ctrl(int nType)
    {

        if (g_nRunStage != 1)
            return;
        switch (nType)
        {
            case -1:
                if (g_PlayerControlType == 0)
                {
                    if (gcomp_JCtrl)
                    {
                        // Eases steering 20% back toward centre per call: -0.15 becomes -0.12.
                        g_fRT_SteerAngle = Mathf.Lerp(g_fRT_SteerAngle , 0, 0.2f);
                        gcomp_JCtrl.g_fSteer = g_fRT_SteerAngle;
                    }
                }
                break;
            case 0:
                if (g_PlayerControlType == 0)
                {

                    // Each press moves steering 0.05, so three presses from centre give -0.15; the
                    // clamp keeps it within ±0.99.
                    g_fRT_SteerAngle -= 0.05f;
                    if (g_fRT_SteerAngle < -0.99f)
                        g_fRT_SteerAngle = -0.99f;
                    gcomp_JCtrl.g_fSteer = g_fRT_SteerAngle;
                }
                break;
            case 1:
                if (g_PlayerControlType == 0)
                {
                    g_fRT_SteerAngle += 0.05f;
                    if (g_fRT_SteerAngle > 0.99f)
                        g_fRT_SteerAngle = 0.99f;
                    gcomp_JCtrl.g_fSteer = g_fRT_SteerAngle;
                }
                break;
            case 2:
                if (g_nItem_Gun > 0)
                {
                    g_nItem_Gun--;
                    // Fires every Shoot_Gun child, but one gun item is spent per command.
                    spt_shoot_gun = GetComponentsInChildren(typeof(Shoot_Gun));
                    foreach (Shoot_Gun scp_Gun in spt_shoot_gun)
                    {
                        scp_Gun.Fire_Start();
                    }
                }
                break;
            case 3:
                if (g_nItem_Missile > 0)
                {
                    g_nItem_Missile--;
                    Shoot_Missile comp = GetComponentInChildren<Shoot_Missile>();
                    comp.Fire_Start();
                }
                break;
            case 4:
                if (g_nItem_Mine > 0)
                {
                    g_nItem_Mine--;
                    Shoot_Mine comp = GetComponentInChildren<Shoot_Mine>();
                    comp.Fire_Start();
                }
                break;
            case 5:
                if (g_nItem_Speed > 0)
                {
                    g_nItem_Speed--;
                    mv_Speed_Up();
                }
                break;
            case 6:
                g_bBrake = true;
                backLightShow(true);
                break;
            case 7:
                g_bBrake = false;
                backLightShow(false);
                break;
        }
        g_bReqUIUpdate = true;
    }
    /// <summary>
    /// Passes the stage to every dust child; stage 1 also hands the car to physics.
    /// </summary>
    public void RunStart(int _stage)
    {
        g_nRunStage = _stage;
        foreach (dust scp_Dust in GetComponentsInChildren(typeof(dust))) scp_Dust.RunStart(_stage);
        if(_stage==1)
        {
            rigidbody.isKinematic = false;
        }
    }
    /// <summary>
    /// CPU cars only, and at most once per 30 Update frames: picks a lane from -3 to +3, because
    /// Range(0,7) returns 0 to 6.
    /// </summary>
    void Rand_LineID()
    {
        if(g_nChangeLineCount > 30 && !g_bPlayerControl)
        {
            g_nRaceTrackLineID = UnityEngine.Random.Range(0,7) - 3;
            g_nChangeLineCount = 0;
        }
    }
    void Rand_GetItem()
    {
        // Five outcomes but four items, so a roll of 4 gives nothing; a gun roll adds 10 rounds.
        int nRand = UnityEngine.Random.Range(0, 5);
        switch (nRand)
        {
            case 0:
                g_nItem_Speed++;
                break;
            case 1:
                g_nItem_Gun+=10;
                break;
            case 2:
                g_nItem_Missile++;
                break;
            case 3:
                g_nItem_Mine++;
                break;
        }
        g_bReqUIUpdate = true;
    }
    void CPU_Run()
    {
        if (!g_bPlayerControl)
        {
            
            // Target and car axes are flattened to the ground plane so slopes do not change the
            // steering angles.
            Vector3 v3Hold = Vector3.Normalize(g_v3NextTargetPos - transform.position);
            v3Hold.y = 0;
            Vector3 v3OurF = transform.forward;
            v3OurF.y = 0;
            Vector3 v3OurR = transform.right;
            v3OurR.y = 0;

            float fAngleF = Vector3.Angle(v3OurF, v3Hold); //! 두 벡터가 이루는 각도 계산, forward로 체크
            float fAngleR = Vector3.Angle(v3OurR, v3Hold); //! 두 벡터가 이루는 각도 계산, right로 체크

            float fAngle_Home = 1;

            // Steers only when the target is within 90 degrees ahead; otherwise the last steer
            // value stays. Strength is angle / 30, capped at 1, so 15 degrees gives 0.5, and a
            // right-axis angle over 90 means the target is to the left, which gives a negative
            // steer.
            if (fAngleF < 90f)
            {
                fAngle_Home = fAngleF / 30;
                if (fAngle_Home > 1)
                    fAngle_Home = 1;
                if (fAngleR > 90)
                    gcomp_JCtrl.g_fSteer = -fAngle_Home;
                else
                    gcomp_JCtrl.g_fSteer = fAngle_Home;
            }

            g_f_Local_Speed = g_f_CPU_Car_Speed;
            g_n_CPU_Shot_Count++;
            // Every 31st frame rolls once in [0, 750 - scene ID * 100). Only rolls of 0, 10, 20
            // and 30 act, so with scene ID 2 each action has a 1 in 550 chance per roll.
            if(g_n_CPU_Shot_Count > 30)
            {
                int nRand = UnityEngine.Random.Range(0, 750 - (gDat_Battle.g_s_nSceneID * 100));
                switch (nRand)
                {
                    case 0:
                        Car_Touch_Ctrl(2);
                        break;
                    case 10:
                        Car_Touch_Ctrl(3);
                        break;
                    case 20:
                        Car_Touch_Ctrl(4);
                        break;
                    case 30:
                        Car_Touch_Ctrl(5);
                        break;
                }
                g_n_CPU_Shot_Count = 0;
            }

        }

    }
    void Player_Run( )
    {
        if (g_bPlayerControl)
        {
            if (g_PlayerControlType == 1)
            {

                // Sideways tilt is clamped to ±0.5 and doubled, giving a full steering range of ±1
                // in gyro mode.
                float liftRaw = Mathf.Clamp(Input.acceleration.x, -0.5f, 0.5f);

                gcomp_JCtrl.g_fSteer = liftRaw * 2;
            }

            // Base player throttle; later steps in the same frame may replace it.
            g_f_Local_Speed = 0.95f;
        }

    }

    /// <summary>
    /// Realigns a car that faces more than 80 degrees off the current segment while its target is
    /// over 0.2 away, or that has nearly stopped. It turns the car toward a point 30% of the way
    /// from its forward vector to the segment direction, then applies the stun window's reverse
    /// throttle.
    /// </summary>
    void Avoid_StickWall_Speed_Up_Down()
    {
        Vector3 v3OurF = transform.forward;
        v3OurF.y = 0;
        float fAngleF = Vector3.Angle(v3OurF, g_v3Pos_Next_Dir); 

        Vector3 LookVec = g_v3NextTargetPos - transform.position;

        Vector3 v3LookingPoint = Vector3.Lerp(transform.forward, g_v3Pos_Next_Dir, 0.3f);
        v3LookingPoint += transform.position;

        if (LookVec.magnitude > 0.2f && fAngleF > 80f)
        {
            transform.LookAt(v3LookingPoint);
        }


        if (rigidbody.velocity.magnitude < 1.0f)
        {
            transform.LookAt(v3LookingPoint);
        }


        g_n_Non_Accel_Count++;
        // Inside the stun window, any motion gives -1 throttle; a fully stopped car keeps its base
        // throttle.
        if (g_n_Non_Accel_Count < g_n_Non_Accel_Level)
        {
            if (rigidbody.velocity.magnitude > 0)
            {
                g_f_Local_Speed = -1;
            }
        }

    }

    /// <summary>
    /// Runs the boost counter up to 120 and then ends the boost, after which the counter drops by
    /// one per frame. It widens the player camera with the counter, applies the brake and writes
    /// the frame's throttle.
    /// </summary>
    void Boost_Speed_FOV()
    {
        //! 질주 상태가 아니면 카운터 초기화
        if (g_nRunStage != 1)
        {
            g_n_SpeedUp_Count = 0;
        }

        if (g_b_SpeedUp)
        {
            g_f_Local_Speed = 1;
            //! 질주 중이면 계산
            g_n_SpeedUp_Count++;
            if (g_n_SpeedUp_Count > 120)
            {
                g_n_SpeedUp_Count = 120;
                g_b_SpeedUp = false;
            }
        }
        else
        {
            //! 질주 중이 아니면, 시간이 지날 수록 감소
            g_n_SpeedUp_Count--;
            if (g_n_SpeedUp_Count < 0)
            {
                g_n_SpeedUp_Count = 0;
            }

        }

        // Integer arithmetic: a count of 120 gives 60 + 1800/90 = 80 degrees, and a count of 45
        // gives 60 + 7 = 67.
        g_fFovTarget = 60 + ((15 * g_n_SpeedUp_Count) / 90);
        if (g_bPlayerControl)
        {
            camfollow.CamFOV = Mathf.Lerp(camfollow.CamFOV, g_fFovTarget, 0.2f);
        }

        //! 브레이크 상태면 속도 급락.
        if (g_bBrake)
        {
            g_f_Local_Speed = -1;
        }


        // The only place the throttle reaches the controller, so every earlier step only sets
        // g_f_Local_Speed.
        gcomp_JCtrl.g_fAccel = g_f_Local_Speed;
    }

    void Update()
    {
        //! 초기 설정 각도 존재하는 경우에 세팅
        if(g_f_Init_RotY!=-999)
        {
            Vector3 v3 = new Vector3(0, g_f_Init_RotY, 0);
            transform.Rotate(v3);
            g_f_Init_RotY = -999;
        }
        
        //! 스테이지와 달린다 FLAG 체크
        if (g_nRunStage == 0)
            return;
        
        // Counts frames for the lane-change limit in Rand_LineID.
        g_nChangeLineCount++;

        // After the race ends or life runs out, the car freezes once its speed drops below 1.
        if (!g_bRun)
        {
            if (rigidbody.velocity.magnitude < 1)
            {
                rigidbody.isKinematic = true;
            }
        }

        if (!g_bRun)
            return;
        
        //! 배틀 모드인 경우 점수 계속 증가
        if (g_nGameMode == 2)
        {
            // In battle mode, adds the truncated speed to the score each frame.
            g_nScore += (int)rigidbody.velocity.magnitude;
        }

        //! CPU RUN
        CPU_Run();
        //! Player Run
        Player_Run();

        // Order matters: base throttle first, then the stun override, then boost and brake; boost
        // sets 1 after the stun's -1, so a boosting car ignores the stun.
        Avoid_StickWall_Speed_Up_Down();

        Boost_Speed_FOV();

        

        //! RaceRun 체크
        if (g_Race_nLastSetBlock == -1)
        {
            g_Race_fAccDistance = Vector3.Magnitude(g_v3Pos_Next - transform.position) * -1;
        }
        else
        {
            // Measured from the last passed waypoint to a point 0.54 ahead of the car.
            g_Race_fRunLength = Vector3.Magnitude((transform.position + (transform.forward * 0.54f)) - g_v3Pos_Curr);
        }
        g_fCircleTime += Time.deltaTime;


    }
    /// <summary>
    /// Only SB_&lt;n&gt; triggers move progress: n + 1 is the candidate block, and it must pass the
    /// window check below. The Sensor_Acc and Sensor_Item triggers give a boost or a random item.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        bool bContinuousCk = false;
        int nNextID = 0;
        if (other.gameObject.name.Contains("SB_"))
        {
            string strColliderID = other.gameObject.name;
            string[] strArry_ColliderID = strColliderID.Split('_');
            // The text after the first underscore must parse as an integer; SB_3 gives nNextID 4.
            nNextID =  int.Parse(strArry_ColliderID[1]);
            nNextID++;
            
        }
        else if (other.gameObject.name.Contains("Sensor_Acc"))
        {
            mv_Speed_Up();
        }
        else if (other.gameObject.name.Contains("Sensor_Item"))
        {
            Rand_GetItem();
        }
        // The block ahead passes, and so do up to four skipped blocks; a block already passed does
        // not. Non-SB triggers leave nNextID at 0; the name test below keeps them out.
        if (nNextID >= nColliderID && nNextID < (nColliderID + 5))
        {
            bContinuousCk = true;
        }
        if (other.gameObject.name.Contains("SB_") && bContinuousCk)
        {
            if (g_bNextRoadSet_CircleUp)
            {
                g_bNextRoadSet_CircleUp = false;
                g_nCircle = g_nCircle + 1;
                Rand_LineID();
                // Past the last lap the car stops running, and the lap count is held at the total.
                if (g_nCircle > g_nRace_TotalCircle)
                {
                    g_bRun = false;
                    g_nCircle--;
                }
            }

            
            Vector3 v3Pos = new Vector3();
            Vector3 v3L = new Vector3();
            Vector3 v3R = new Vector3();

            // Adds the length of the segment just completed before the current point moves
            // forward.
            g_Race_fAccDistance += (g_v3Pos_Next - g_v3Pos_Curr).magnitude;
            g_v3Pos_Curr = g_v3Pos_Next;
            g_Race_nLastSetBlock = nNextID;
            // Incremented again, so passing SB_3 aims at waypoint index 4 and sets nColliderID to
            // 5.
            nNextID =  nNextID + 1;
            if (!g_bUseXMLWayPoint)
            {
                // If no RoadSet with that number exists, the track wraps to RoadSet_1 and the lap
                // flag is set.
                if (GameObject.FindWithTag("RoadSet_" + nNextID))
                {
                    nColliderID = nNextID;
                }
                else
                {
                    g_bNextRoadSet_CircleUp = true;
                    nColliderID = 1;
                }
                
                string strID = nColliderID.ToString();
                GameObject gobj_RoadSet = GameObject.FindWithTag("RoadSet_" + strID);
                g_v3Pos_Next = gobj_RoadSet.transform.position;
                Vector3 v3Ahead = transform.position + transform.forward / 500;
                g_v3pos = gobj_RoadSet.transform.position;
                g_v3Diff = gobj_RoadSet.transform.position - v3Ahead;
            }
            else
            {
                int nDirFindInx = (gDat_Battle.lis_WayPoint.Count - 1);
                // IDs outside 1..Count wrap to the first waypoint and set the lap flag.
                if(((nNextID - 1) < gDat_Battle.lis_WayPoint.Count)
                &&(nNextID - 1 >= 0) )
                {
                    nColliderID = nNextID;
                    v3Pos = gDat_Battle.lis_WayPoint[nNextID-1].v3Centre;
                    v3L = gDat_Battle.lis_WayPoint[nNextID - 1].v3Left_Dir;
                    v3R = gDat_Battle.lis_WayPoint[nNextID - 1].v3Right_Dir;


                    if(nNextID>=2)
                    {
                        // Heading of the segment the car is entering, from the previous waypoint
                        // to the target one.
                        g_v3Pos_Next_Dir = gDat_Battle.lis_WayPoint[nNextID - 1].v3Centre - gDat_Battle.lis_WayPoint[nNextID-2].v3Centre;
                    }
                    else
                    {

                        g_v3Pos_Next_Dir = gDat_Battle.lis_WayPoint[0].v3Centre - gDat_Battle.lis_WayPoint[nDirFindInx].v3Centre;
                
                    }
                   

               
                }
                else
                {
                    v3Pos = gDat_Battle.lis_WayPoint[0].v3Centre;
                    nColliderID = 1;
                    g_bNextRoadSet_CircleUp = true;
                    v3L = gDat_Battle.lis_WayPoint[0].v3Left_Dir;
                    v3R = gDat_Battle.lis_WayPoint[0].v3Right_Dir;

          
                    g_v3Pos_Next_Dir = gDat_Battle.lis_WayPoint[0].v3Centre - gDat_Battle.lis_WayPoint[nDirFindInx].v3Centre;

                }
                g_v3Pos_Next = v3Pos;
                g_v3Pos_Next_L = v3L;
                g_v3Pos_Next_R = v3R;
                Vector3 v3Ahead = transform.position + transform.forward / 500;
                Vector3 v3OffsetPos = Vector3.zero;
                // CPU cars move off the centre by their lane: lane -2 adds twice the left
                // direction vector. Player cars are scaled by g_fSteerWheel instead.
                if (!g_bPlayerControl)
                {
                    if (g_nRaceTrackLineID < 0)
                        v3OffsetPos = (g_v3Pos_Next_L * Mathf.Abs(g_nRaceTrackLineID));
                    else if (g_nRaceTrackLineID > 0)
                        v3OffsetPos = (g_v3Pos_Next_R * Mathf.Abs(g_nRaceTrackLineID));
                    else
                        v3OffsetPos = Vector3.zero;
                }
                else
                {
                    if (g_fSteerWheel < 0)
                        v3OffsetPos = (g_v3Pos_Next_L * g_fSteerWheel);
                    else if (g_fSteerWheel > 0)
                        v3OffsetPos = (-g_v3Pos_Next_R * g_fSteerWheel);
                }
                g_v3NextTargetPos = v3Pos + v3OffsetPos;
                
                g_v3pos = v3Pos;
                g_v3Diff = v3Pos - v3Ahead + v3OffsetPos;
                // Refreshes the stored segment direction for the new target.
                Path_Slope_Update(nColliderID);
            }
        }
    }
    void Update_Vibration()
    {
    }
    /// <summary>
    /// Reacts by name fragment of the other object. Stun windows last 10 frames for names
    /// containing ullet and for traps, 60 for Missile and 120 for Mine; Missile and Mine also push
    /// the car upward.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        //! 실제 충동 정보가 없으면 무시
        if (collision.contacts.Length <= 0)
            return;

        blink bkScp;
        if (collision.gameObject.name.Contains("ullet"))
        {
            //! 머신건
            bkScp = transform.Find("Body").GetComponent<blink>();
            bkScp.BlinkStart(30, true);

            g_n_Non_Accel_Count = 0;
            g_n_Non_Accel_Level = 10;
        }
        else if (collision.gameObject.name.Contains("Missile"))
        {
            //! 로켓포 - 박살 
            g_n_Non_Accel_Count = 0;
            g_n_Non_Accel_Level = 60;
            rigidbody.AddForce(Vector3.up * 800000.0f);

            bkScp = transform.Find("Body").GetComponent<blink>();
            bkScp.BlinkStart(60, true);
            Rand_LineID();

            Quaternion rot = Quaternion.FromToRotation(Vector3.up, Vector3.zero);
            Vector3 v3pos = transform.position;
            GameObject gobj_Smoke = (GameObject)Instantiate(Effect_Smoke_Big, v3pos, rot);
            followObj scp_Follow = gobj_Smoke.GetComponent<followObj>();
            // The smoke follows the car instead of staying where it spawned.
            scp_Follow.follow_GObj = gameObject;
        }
       
        else if (collision.gameObject.name.Contains("caa"))
        {
            Rand_LineID();
            // Sparks appear at the first contact, turned to its normal.
            ContactPoint contact = collision.contacts[0];
            Quaternion rot = Quaternion.FromToRotation(Vector3.up, contact.normal);
            Vector3 v3pos = contact.point;
            Instantiate(Effect_Spark, v3pos, rot);
            if (g_nSet_SW_Snd == 1)
            {
                SndEffect_Crash.Play();
            }
        }

        else if (collision.gameObject.name.Contains("COLLIDER_SIDE_OUT"))
        {
            Rand_LineID();
            ContactPoint contact = collision.contacts[0];
            Quaternion rot = Quaternion.FromToRotation(Vector3.up, contact.normal);
            Vector3 v3pos = contact.point;
            Instantiate(Effect_Spark, v3pos, rot);
            if (g_nSet_SW_Snd == 1)
            {
                SndEffect_Crash.Play();
            }
        }
        else if (collision.gameObject.name.Contains("Mine"))
        {
            //! 지뢰 - 박살
            g_n_Non_Accel_Count = 0;
            g_n_Non_Accel_Level = 120;
            rigidbody.AddForce(Vector3.up * 1200000.0f);

            bkScp = transform.Find("Body").GetComponent<blink>();
            bkScp.BlinkStart(90, true);
        }
        else if(collision.gameObject.name.Contains("traps"))
        {
            g_n_Non_Accel_Count = 0;
            g_n_Non_Accel_Level = 10;
            if(g_nGameMode == 2)
            {
                // Battle damage is 100 minus 10 per armor point: armor 3 takes 70. At 0 or below,
                // life is held at 0 and the car stops.
                g_nLife -= 100 - (g_nArmor * 10);
                if(g_nLife <= 0)
                {
                    g_nLife = 0;
                    g_bRun = false;
                
                }
            }

        }
     
    }

    /// <summary>
    /// Called on each physics step while contact lasts.
    /// </summary>
    private void OnCollisionStay(Collision collision)
    {
        if (collision.gameObject.name.Contains("PATH_OUT"))
        {
            g_n_InPath_Out_Count++;
            // Touching PATH_OUT for more than 20 steps pushes the car up once, then the count
            // starts again.
            if (g_n_InPath_Out_Count > 20)
            {
                rigidbody.AddForce(Vector3.up * 300000.0f);
                g_n_InPath_Out_Count = 0;
            }
        }
        else if(collision.gameObject.name.Contains("PATH_IN"))
        {
        }
        else if (collision.gameObject.name.Contains("COLLIDER_SIDE_OUT"))
        {
            // Sparks on each step of side contact, without the crash sound.
            Rand_LineID();
            ContactPoint contact = collision.contacts[0];
            Quaternion rot = Quaternion.FromToRotation(Vector3.up, contact.normal);
            Vector3 v3pos = contact.point;
            Instantiate(Effect_Spark, v3pos, rot);
        }
    }

    /// <summary>
    /// Projects the point onto the infinite line through vA and vB, not clamped to the segment: vA
    /// (0,0,0), vB (10,0,0) and point (3,0,4) give (3,0,0).
    /// </summary>
    Vector3 ClosestPoint(Vector3 vA, Vector3 vB, Vector3 vPoint)
    {
        return Vector3.Project(vPoint - vA, vB - vA) + vA;
    }

}
