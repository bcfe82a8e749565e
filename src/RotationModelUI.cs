/*
 * Runs one timed round of a puzzle in which the player drags a 3D model until its orientation
 * matches an outlined copy that shows the target pose, over a series of steps. Init looks up child
 * objects and wires the drag and button callbacks. Show calls StartGame, which loads the level,
 * builds the model and its copy, draws random target poses and marks the first step. Each frame
 * Update refreshes the debug label, ticks the countdown and calls CheckGameState; a match starts
 * the NextAnimation coroutine, which snaps the model to the target, pulses the copy and advances
 * the step. bNextAnimation is the shared lock that keeps input, boosters and match checks out
 * while that coroutine runs, and booster buttons spend player items for extra time, a skipped step
 * or a spare target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RotationModelUI : UIWindow
{
    /// <summary>
    /// Parent of the model the player rotates, found as "MainModel"; InitModel builds the new model
    /// only while this is set.
    /// </summary>
    private Transform       tCube;

    /// <summary>
    /// Debug label under ForTest that shows the model's current Euler angles.
    /// </summary>
    private Text Curtext;

    /// <summary>
    /// True while a round is running. StartGame returns early while it is set, so ReStartClick
    /// clears it first; Hide, success and timeout also clear it.
    /// </summary>
    private bool bStart;

    /// <summary>
    /// Countdown slider. Its maxValue is the level's time and also caps fLeftTime in UpdateTime.
    /// </summary>
    private Slider sTime;

    private Text LableTargetTip;

    /// <summary>
    /// Starts true, so Update does nothing until StartGame clears it; CheckGameState sets it again
    /// once every step is done.
    /// </summary>
    private bool        bSucess = true;
    private bool bTimeOver;

    /// <summary>
    /// Parent of the outlined copy that shows the target pose.
    /// </summary>
    private Transform       iBackGroud;

    private GameObject      m_ScrollPlanel;

    /// <summary>
    /// Copy of the model whose local rotation is the current target; CheckStep, NextAnimation and
    /// the target label all read it.
    /// </summary>
    private GameObject      m_ModelBG;

    /// <summary>
    /// Seconds left in the round.
    /// </summary>
    private float fLeftTime;
    /// <summary>
    /// Value of fLeftTime at the last UI refresh; UpdateTime redraws the slider only once the two
    /// are at least 0.9 s apart.
    /// </summary>
    private float fLastTime;
    /// <summary>
    /// While above zero the countdown is held; level start sets it to 0 and UpdateTime only lowers
    /// it.
    /// </summary>
    private float fTimePause;

    /// <summary>
    /// Delta of the last drag when it ended, shown only in the debug text.
    /// </summary>
    private Vector2      m_SlidingInertia;
    /// <summary>
    /// Target Euler angles, read back from m_ModelBG after it is applied.
    /// </summary>
    private Vector3      m_CurTarget;

    private GameObject      m_curModel;

    /// <summary>
    /// Set only at the end of a successful Init; Show starts a round only when it is true.
    /// </summary>
    private bool      bInitAll;

    /// <summary>
    /// Poses drawn for this round, indexed by step; may hold one extra spare at index StepCount.
    /// </summary>
    private List< TargetRotation >    m_TargetPool;
    /// <summary>
    /// Index of the current step; equal to StepCount once every step is passed.
    /// </summary>
    private int             m_nCurStep;
    private LevelData m_CurData;

    private Image           TimeGreenBG;
    private Image           TimeGreenTime;
    private GameObject      TimeRedTime;

    private GameObject      ImageGunLun1;
    private GameObject      ImageGScoll;
    private Text            TestDebug;

    /// <summary>
    /// One marker per step. The list grows to fit the largest level seen and is reused, with the
    /// extra markers hidden.
    /// </summary>
    private List<guankadian>    m_GuankaDianLists;

    /// <summary>
    /// True while NextAnimation runs. Drag, boosters, restart and CheckGameState all return early
    /// on it, so one match is not caught again or advanced twice.
    /// </summary>
    private bool             bNextAnimation;

    private Transform       m_ForTest;

    private Dropdown        m_ShoujiDrop;
    private Transform       m_GuanKaDianRoot;
    /// <summary>
    /// Flashing warning object shown by ShowTimeWaring.
    /// </summary>
    private GameObject      m_TimeWaring;
    /// <summary>
    /// True while ShowTimeWaring runs; UpdateTime starts no new flash while it is set.
    /// </summary>
    private bool            m_bTimeWaring;
    /// <summary>
    /// Makes the countdown music switch only once per Show and per round.
    /// </summary>
    private bool            m_bTimeWaringAudio;

    /// <summary>
    /// Each booster button has an idle child and a pressed child; the matching flag stays true
    /// while the swap coroutine runs, so a second press starts no second swap.
    /// </summary>
    private GameObject      m_ResetButtonNormal;
    private GameObject      m_ResetButtonClick;
    private bool            m_bResetButtonAnimation;

    private GameObject      m_StopButtonNormal;
    private GameObject      m_StopButtonClick;
    private bool            m_bStopButtonAnimation;

    private GameObject      m_AddTimeButtonNormal;
    private GameObject      m_AddTimeButtonClick;
    private bool            m_bAddTimeButtonAnimation;

    /// <summary>
    /// Count labels filled by RefreshItemCount.
    /// </summary>
    private Text            m_textStopItemCount;
    private Text            m_textAddItemCount;
    private Text            m_textChangeShadeCount;

    /// <summary>
    /// Cloud overlay played for a moment on each Show.
    /// </summary>
    private GameObject      m_yun;

    /// <summary>
    /// Opens the success window, then closes this one.
    /// </summary>
    private void ShowMessageTipSucess()
    {
        UnitySingleton<UIManager>.Instance.ShowUI("LevelSucess");
        UnitySingleton<UIManager>.Instance.CloseUI(this);
    }

    /// <summary>
    /// Opens the game-over window over this one; the caller hides the model.
    /// </summary>
    private void ShowTimeOutMessage()
    {
        UnitySingleton<UIManager>.Instance.ShowUI("GameOver");
    }

    private void ReturnLast()
    {
        UnitySingleton<UIManager>.Instance.ReturnLastUI();
    }

    /// <summary>
    /// Destroys the old model and its target copy, then loads the level's model under tCube and a
    /// clone under iBackGroud that wears the ModelBG material. If the model does not load it logs
    /// and returns, leaving both fields null.
    /// </summary>
    void InitModel(LevelData data)
    {
        //清理旧模型 
        if (m_curModel)
        {
            GameObject.Destroy(m_curModel);
            m_curModel = null;
        }
        if (m_ModelBG)
        {
            GameObject.Destroy(m_ModelBG);
            m_ModelBG = null;
        }
        //创建新模型
        if (null != tCube && null != data)
        {
            GameObject go = LoadMainModel(data.ModelName);

            if (null == go)
            {
                UnityEngine.Debug.LogError("not found game model : " + data.ModelName);
                return;
            }
            float fModelScale = UnitySingleton<DataPool>.Instance.m_fModelScale;
            go.transform.parent = tCube;
            go.transform.localPosition = new Vector3(0, 0, 0);
            // Uniform scale taken from DataPool; the clone gets the same scale so the two line up.
            go.transform.localScale = new Vector3(fModelScale, fModelScale, fModelScale);
            m_curModel = go;
            if (null != iBackGroud)
            {
                // The clone is taken from the model already placed under tCube, then reparented
                // and reset to the same position and scale.
                GameObject goBG = GameObject.Instantiate(go);
                MeshRenderer render = goBG.transform.GetComponent<MeshRenderer>();
                Material mat = Resources.Load("mat/ModelBG") as Material;
                if (null != render && null != mat)
                {
                    render.material = mat;
                }
                // Outline width is 0.002 by default and is widened for the model names listed
                // below.
                mat.SetFloat("_Outline", 0.002f);
                if (data.ModelName == "ruyi" || data.ModelName == "sinan")
                {
                    mat.SetFloat("_Outline", 0.045f);
                }
                else if (data.ModelName == "kuaizi")
                {
                    mat.SetFloat("_Outline", 0.012f);
                }

                goBG.transform.parent = iBackGroud;
                goBG.transform.localPosition = new Vector3(0, 0, 0);
                goBG.transform.localScale = new Vector3(fModelScale, fModelScale, fModelScale);
                m_ModelBG = goBG;
            }
        }
    }

    //--------------------------------------------------------------
    public override void Init( string szName ) 
    {
        try
        {

            tCube = transform.Find("MainModel").transform;

            Transform t = transform.Find("TimeSlider");
            sTime = t.transform.GetComponent<Slider>();
            TimeGreenBG = t.Find("Background").GetComponent<Image>();
            TimeGreenTime = t.Find("Time").GetComponent<Image>();
            m_TimeWaring = t.Find("timewaring").gameObject;
            TimeRedTime = t.Find("RedTime").gameObject;

            iBackGroud = transform.Find("ModelBG").transform;

            Transform tGunLun1 = transform.Find("gunlun1").transform;
            Scroll ScrollGunLun1 = tGunLun1.GetComponent<Scroll>();
            // Drags on the wheel turn the model about z through UpDateTouchCircle.
            ScrollGunLun1.SetDragEvent(UpDateTouchCircle);
            ImageGunLun1 = tGunLun1.Find("Image").gameObject;

            // Holding the repeat button spins the model about z (OnGunLunRight).
            Transform tGunLunRight = transform.Find("GunLunRight");
            if (tGunLunRight)
            {
                tGunLunRight.GetComponent<ReaptButton>().SetReaptClickEvent(OnGunLunRight);
            }

            m_GuanKaDianRoot = transform.Find("GuankadianRoot");
            m_yun = transform.Find("yun").gameObject;
            m_yun.SetActive(false);

            //道具按钮
            Transform tResetButton = transform.Find("resetButton");
            // Each booster button is optional; when it is missing its fields stay null. Pressed
            // animations run at half the idle speed.
            if (tResetButton)
            {
                m_ResetButtonNormal = tResetButton.Find("huice_yao").gameObject;
                m_ResetButtonClick = tResetButton.Find("huice_tan").gameObject;
                m_textChangeShadeCount = tResetButton.Find("count").Find("Text").GetComponent<Text>();
                //anim speed
                m_ResetButtonNormal.transform.GetComponent<Animator>().speed = 1.0f;
                m_ResetButtonClick.transform.GetComponent<Animator>().speed = 0.5f;
            }

            Transform tStopButton = transform.Find("StopTimeButton");
            if (tStopButton)
            {
                m_StopButtonNormal = tStopButton.Find("shouzhi_yao").gameObject;
                m_StopButtonClick = tStopButton.Find("shouzhi_tan").gameObject;
                m_textStopItemCount = tStopButton.Find("count").Find("Text").GetComponent<Text>();
                //anim speed
                m_StopButtonNormal.transform.GetComponent<Animator>().speed = 1.0f;
                m_StopButtonClick.transform.GetComponent<Animator>().speed = 0.5f;
            }

            Transform tAddTimeButton = transform.Find("AddTimeButton");
            if (tAddTimeButton)
            {
                m_AddTimeButtonNormal = tAddTimeButton.Find("naozhong_yao").gameObject;
                m_AddTimeButtonClick = tAddTimeButton.Find("naozhong_tan").gameObject;
                m_textAddItemCount = tAddTimeButton.Find("count").Find("Text").GetComponent<Text>();
                //anim speed
                m_AddTimeButtonNormal.transform.GetComponent<Animator>().speed = 1.0f;
                m_AddTimeButtonClick.transform.GetComponent<Animator>().speed = 0.5f;
            }

            m_ScrollPlanel = transform.Find("Scroll").gameObject;
            Scroll ScrollCtrl = m_ScrollPlanel.transform.GetComponent<Scroll>();
            ImageGScoll = m_ScrollPlanel.transform.Find("Image").gameObject;
            // Drags on the main panel turn the model about x and y; the end of a drag records its
            // last delta.
            ScrollCtrl.SetDragEvent(UpdateTouch);
            ScrollCtrl.SetEndDragEvent(EndTouch);
            ScrollCtrl.SetBeginDragEvent(Stopinertia);

            // Created once here and refilled by InitTargetData for each level.
            m_TargetPool = new List<TargetRotation>();

            //for debug
            m_ForTest = transform.Find("ForTest");
            TestDebug = transform.Find("ForTest").Find("Text_Debug").GetComponent<Text>();
            m_ShoujiDrop = m_ForTest.Find("Dropdown").GetComponent<Dropdown>();

            Curtext = transform.Find("ForTest").Find("Curlable").transform.GetComponent<Text>();
            LableTargetTip = transform.Find("ForTest").Find("LableTargetTip").transform.GetComponent<Text>();

            bInitAll = true;
            m_bTimeWaringAudio = false;

            base.Init( szName );
        }
        catch (Exception e)
        {
            BuglyAgent.ReportException(e, "RotationModel_OnInit");
        }
    }
    
    /// <summary>
    /// StartGame runs only after a full Init and does nothing while a round is already running. The
    /// debug panel and the touch-area images follow the DataPool flags, and the cloud plays on
    /// every Show.
    /// </summary>
    public override void Show()
    {
        try
        {
            if( bInitAll )
            {
                StartGame();
            }

            if (null != m_ForTest)
            {
                if (UnitySingleton<DataPool>.Instance.bDebugMode)
                {
                    m_ForTest.gameObject.SetActive(true);
                }
                else
                {
                    m_ForTest.gameObject.SetActive(false);
                }
            }
                
            bool bShow = false;
            if( UnitySingleton<DataPool>.Instance.bShowTouch )
            {
                bShow = true;
            }
            
            if( null != ImageGunLun1 )
            {
                ImageGunLun1.SetActive(bShow);
            }
            if( null != ImageGScoll )
            {
                ImageGScoll.SetActive(bShow);
            }
            m_bTimeWaringAudio = false;
            // The cloud coroutine runs through TaskManager, not on this component.
            UnitySingleton<TaskManager>.Instance.PushTask(ShowYun());
            base.Show();
        }
        catch (Exception e)
        {
            BuglyAgent.ReportException(e, "RotationModel_OnShow");
        }
    }

    public override void Hide()
    {
        // Clearing bStart lets the next Show rebuild the level through StartGame.
        bStart = false;
        base.Hide();
    }

    /// <summary>
    /// Returns a new instance of the loaded prefab, or null when the load returns null.
    /// </summary>
    GameObject LoadMainModel(string szModel)
    {
        GameObject go = UnitySingleton<ResManager>.Instance.LoadModel(szModel);
        if (null != go)
        {
            return GameObject.Instantiate(go);
        }
        return go;
    }

    /// <summary>
    /// Loads the current level and resets the countdown to its LastTime, then lays out markers,
    /// builds the model, draws targets and shows step 0. Order matters: NextStep needs the pool
    /// from InitTargetData, which also resets m_nCurStep, and ChangeTarget needs the copy built by
    /// InitModel. With no level data it returns and leaves the previous state.
    /// </summary>
    public void InitLevelData()
    {
        m_CurData = UnitySingleton<DataPool>.Instance.GetCurLevelData();
        if( null == m_CurData)
        {
            return;
        }
        fLeftTime = m_CurData.LastTime;
        fLastTime = m_CurData.LastTime;
        fTimePause = 0;
        if( null != sTime )
        {
            sTime.maxValue = fLeftTime;
            sTime.value = fLeftTime;
        }

        if (TimeGreenBG != null && TimeGreenTime != null)
        {
            // Duration 0 restores full alpha at once, undoing the fade from an earlier round.
            TimeGreenBG.CrossFadeAlpha(1.0f, 0, false);
            TimeGreenTime.CrossFadeAlpha(1.0f, 0, false);
        }

        if( null == m_GuankaDianLists )
        {
            m_GuankaDianLists = new List<guankadian>();
        }

        RestetGuankaDian(m_CurData);

        InitModel(m_CurData);
       	InitTargetData(m_CurData);
        NextStep();
    }

    //初始化关卡点
    public void RestetGuankaDian( LevelData Data )
    {
        if( null == Data || null == m_GuankaDianLists )
        {
            return;
        }
        int nCount = Data.StepCount;
        while (m_GuankaDianLists.Count < nCount)
        {
            GameObject tObject = UnitySingleton<ResManager>.Instance.LoadUI("guankadian");
            tObject = GameObject.Instantiate(tObject);
            tObject.SetActive(false);
            tObject.transform.SetParent(m_GuanKaDianRoot, false);
            guankadian sc = tObject.GetComponent<guankadian>();
            sc.Init();
            m_GuankaDianLists.Add(sc);
        }
        int nMaxCount = 7;//七个点
        //剩下的点数
        int nLeftCount = nMaxCount - nCount;
        float nScaleMore = 0f;
        if( 0 <= nLeftCount &&  nCount > 1)
        {//一个点 = 64个单位长度，7个点 = 64*7 = 448
            // Spreads the width of the unused markers across the gaps. The division is integer: 4
            // steps give (3*64)/3 = 64, so a spacing of 128, while 6 steps give 64/5 = 12, not
            // 12.8. With more than 7 steps or just 1 the extra stays 0.
            nScaleMore = (nLeftCount * 64) / (nCount - 1);
        }
        
        float nStart = 283f + 33.0f ;
        for (int i = 0; i < m_GuankaDianLists.Count; i++)
        {
            m_GuankaDianLists[i].gameObject.SetActive(false);
        }
        
        for (int i = 0; i < nCount; i++)
        {
            m_GuankaDianLists[i].gameObject.SetActive(true);
            m_GuankaDianLists[i].SetLight(false);
            m_GuankaDianLists[i].SetMark(false);
            
            Vector3 sc = m_GuankaDianLists[i].transform.localPosition;

            sc.x = nStart + ( nScaleMore + 64 ) * i;
            // With 283 + 33 = 316 and a shift of -312.5 + 32, marker i sits at 35.5 + spacing*i;
            // for 4 steps that is 35.5, 163.5, 291.5, 419.5.
            sc.x = sc.x - 312.5f + 32;
            m_GuankaDianLists[i].SetlocalTranfrom(sc);
        }
    }    

   

    //1 第一关 //开始
    public void StartGame()
    {
        // Guards against a second start while a round runs; callers that want a fresh round clear
        // bStart first.
        if (bStart)
        {
            return;
        }
        
        InitLevelData();   
        bStart = true;
        // Clearing bSucess lets Update resume its per-frame work.
        bSucess = false;
        ShowModel();
        RefreshItemCount();
    }

    //重来
    public void ReStartClick()
    {
        // Like the other buttons, restart waits for the snap animation, which ends by advancing a
        // stage.
        if( bNextAnimation )
        {
            return;
        }
        // Clearing bStart makes StartGame rebuild the timer, model, targets and markers from step
        // 0.
        bStart = false;
        StartGame();
    }

    //刷新道具数量
    public void RefreshItemCount()
    {
        // Reads the player's three booster item counts and writes them to the button labels:
        // TimeAdd to the add-time button, PassShade to the stop-time button and ChangeShade to the
        // reset button.
        int nTimeItemCount = UnitySingleton<DataPool>.Instance.GetMainPlayer().GetItemCount("TimeAdd");
        int nStopItemCount = UnitySingleton<DataPool>.Instance.GetMainPlayer().GetItemCount("PassShade");
        int nChangeShadeItemCount = UnitySingleton<DataPool>.Instance.GetMainPlayer().GetItemCount("ChangeShade");

        m_textAddItemCount.text = ""+nTimeItemCount;
        m_textStopItemCount.text = ""+nStopItemCount;
        m_textChangeShadeCount.text = "" + nChangeShadeItemCount;
    }

	//切换茬
    public void NextStep()
    {
        if( m_nCurStep >= m_CurData.StepCount )
        {
            return;
        }
        ChangeTarget(m_nCurStep);
        if ( null != m_curModel)
        {
            // Every step starts from the same pose, Euler (270, 0, 0).
            m_curModel.transform.localRotation =  Quaternion.Euler(new Vector3(270, 0, 0));
        }
        m_GuankaDianLists[m_nCurStep].SetMark(true);
        // The step just passed loses its mark and is lit.
        if( m_nCurStep - 1 >= 0 )
        {
            m_GuankaDianLists[m_nCurStep-1].SetMark(false);
            m_GuankaDianLists[m_nCurStep-1].SetLight(true);
        }
    }

    //切换角度
    public void ChangeTarget( int nIndex )
    {
        // The upper bound allows index StepCount. The pool holds StepCount + 1 poses when the level
        // has a spare, and that last one is the one the change-target booster swaps to.
        if( nIndex < 0 || nIndex > m_CurData.StepCount )
        {
            return;
        }
        // Copies the pose rather than keeping the pool entry.
        m_CurTarget = new Vector3( m_TargetPool[nIndex].x, m_TargetPool[nIndex].y, m_TargetPool[nIndex].z );
        if( null != m_ModelBG )
        {
            m_ModelBG.transform.localRotation = Quaternion.Euler(m_CurTarget);
            // Read back so the target uses Unity's 0 to 360 range; for example (-90, 0, 0) comes
            // back as (270, 0, 0).
            m_CurTarget = m_ModelBG.transform.localRotation.eulerAngles;
        }
       
        if( null != LableTargetTip )
        {
            // Each angle passes through Conver360, which drops the fraction.
            LableTargetTip.text = "目标  x:" + Conver360(m_ModelBG.transform.localRotation.eulerAngles.x) + " y:" + Conver360(m_ModelBG.transform.localRotation.eulerAngles.y)  + " z:" + Conver360(m_ModelBG.transform.localRotation.eulerAngles.z) ;
        }
    }

    /// <summary>
    /// Advances one step and clamps it at StepCount. When the clamped value equals StepCount,
    /// IsSucess becomes true; NextAnimation calls this as its final step.
    /// </summary>
    public void NextButtonClick()
    {
        m_nCurStep ++ ;
        if( m_nCurStep > m_CurData.StepCount )
        {
            m_nCurStep = m_CurData.StepCount;
        }
        NextStep();
    }

    /// <summary>
    /// Spends a ChangeShade item to swap the current step's target for the spare pose at index
    /// StepCount, without changing the step or its marker. It returns before spending anything
    /// while animating, with no items, after the last step, or with no spare.
    /// </summary>
    public void OnChangeShadeButtonClick()
    {
        if( bNextAnimation )
        {
            return;
        }
        int nItemCount = UnitySingleton<DataPool>.Instance.GetMainPlayer().GetItemCount("ChangeShade");
        if (nItemCount <= 0)
        {
            return;
        }
        // Without a spare pose in the pool there is nothing to change to, and the item is kept.
        if (m_nCurStep >= m_CurData.StepCount || m_TargetPool.Count <= m_CurData.StepCount)
        {
            return;
        }

        UnitySingleton<AudioManager>.Instance.PlayAudio("daoju_huantouyin");
        // Starts the pressed animation only when none is running; the sound and the spending
        // happen either way.
        if (!m_bResetButtonAnimation)
        {
            UnitySingleton<TaskManager>.Instance.PushTask(ShowRestetButtonTan());
        }
        UnitySingleton<DataPool>.Instance.GetMainPlayer().DelItemCount("ChangeShade", 1);
        RefreshItemCount();

        ChangeTarget(m_CurData.StepCount);
    }

    //重置
    public void OnResetClick()
    {
        if( bNextAnimation )
        {
            return;
        }
        int nStopItemCount = UnitySingleton<DataPool>.Instance.GetMainPlayer().GetItemCount("PassShade"); 
        if( nStopItemCount <= 0 )
        {
            return;
        }
		
        UnitySingleton<AudioManager>.Instance.PlayAudio("daoju_tongguan");
        if (!m_bStopButtonAnimation)
        {
            UnitySingleton<TaskManager>.Instance.PushTask(ShowStopButtonTan());
        }
        
        UnitySingleton<TaskManager>.Instance.PushTask(NextAnimation());
        UnitySingleton<DataPool>.Instance.GetMainPlayer().DelItemCount("PassShade", 1);
        RefreshItemCount();
    } 

    /// <summary>
    /// Turns a drag on the wheel into a turn about z. It takes the screen centre as the wheel
    /// centre with radius 5/9 of half the screen width, finds where the line from the centre
    /// through the previous pointer point crosses that circle, and picks the crossing nearer to
    /// that point. It then builds a tangent direction there and turns by the part of the drag that
    /// runs along it.
    /// </summary>
    void UpDateTouchCircle(PointerEventData eventData) 
    {
        if (null == m_curModel || bNextAnimation )
        {
            return;
        }
        float x1 = Screen.width / 2f;
        float y1 = Screen.height / 2f;
        float r = x1 * 5.0f / 9;

        // Previous pointer position: the current one minus this frame's delta.
        float hy = eventData.position.y - eventData.delta.y;
        float hx = eventData.position.x - eventData.delta.x;

        float fLineK = (hy - y1) / (hx - x1);

        // Offset along x to the circle's crossing points on the centre line, which has slope
        // fLineK.
        float sin = r / Mathf.Sqrt(1 + fLineK * fLineK);

        float point_0_x = x1 + sin;
        float point_0_y = fLineK * sin + y1;

        float point_1_x = x1 - sin;
        float point_1_y = y1 - fLineK * sin;

        float de_lenth_0 = Mathf.Sqrt((hx - point_0_x) * (hx - point_0_x) + (hy - point_0_y) * (hy - point_0_y));
        float de_lenth_1 = Mathf.Sqrt((hx - point_1_x) * (hx - point_1_x) + (hy - point_1_y) * (hy - point_1_y));

        float final_nX = point_0_x;
        float final_nY = point_0_y;
        if (de_lenth_0 > de_lenth_1)
        {
            final_nX = point_1_x;
            final_nY = point_1_y;
        }

        // Offsets perpendicular to the radius, because the direction (1, -(hx-x1)/(hy-y1)) has
        // zero dot product with (hx-x1, hy-y1).
        float k2 = r / Mathf.Sqrt(1 + (hx - x1) * (hx - x1) / ((hy - y1) * (hy - y1)));

        float point_2_x = final_nX + k2;
        float point_2_y = hy - (hx - x1) * k2 / (hy - y1);

        float point_3_x = final_nX - k2;
        float point_3_y = hy + (hx - x1) * k2 / (hy - y1);

        // Sign tells which side of the line through the centre and the previous point a candidate
        // lies on; that line has value 0 at both points.
        float dot_res0 = (y1 - hy) * point_2_x + (hx - x1) * point_2_y + (x1 * hy - hx * y1);

        float End_X = point_2_x;
        float End_Y = point_2_y;
        float directionRatio = 1;

        // Takes the candidate whose side value is not positive. If both are positive it keeps
        // point_2 and reverses the direction.
        if (dot_res0 > 0)
        {
            dot_res0 = (y1 - hy) * point_3_x + (hx - x1) * point_3_y + (x1 * hy - hx * y1);
            End_X = point_3_x;
            End_Y = point_3_y;
        }

        if( dot_res0 > 0 )
        {
            directionRatio = -1;
            End_X = point_2_x;
            End_Y = point_2_y;
        }

        float dx = eventData.position.x - hx;
        float dy = eventData.position.y - hy;
        float x01 = End_X - final_nX;
        float y01 = End_Y - final_nY;

        float wspeed = Mathf.Sqrt(eventData.delta.x * eventData.delta.x + eventData.delta.y * eventData.delta.y);

        // Cosine between the actual drag and the chosen tangent: 1 for a drag along it, -1 against
        // it, 0 for a radial drag.
        float dir = (dx * x01 + dy * y01) / (Mathf.Sqrt(dx * dx + dy * dy) * Mathf.Sqrt(x01 * x01 + y01 * y01));

        if (dir < 0)
        {
            directionRatio *= -1;
        }

        // Drags against the tangent flip the sign, and |cos| weakens radial drags.
        wspeed = directionRatio * abs(dir) * wspeed / 2.5f;

        // Degenerate input gives NaN and is skipped: a zero delta makes dir 0/0, and a previous
        // point level with the centre makes the perpendicular offset 0/0.
        if (float.IsNaN(wspeed))
        {
            return;
        }

        // Overall a turn of |delta| * |cos| * 0.15 degrees; a purely tangential 20 px drag turns 3
        // degrees.
        wspeed = wspeed * 3.0f / 8.0f;

        // Premultiplying applies the turn about the parent's z axis, not the model's own.
        m_curModel.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, wspeed))
                * m_curModel.transform.localRotation;
    }

    // 拖动时旋转模型
    void UpdateTouch(PointerEventData eventData)
    {
        if( bNextAnimation )
        {
            return;
        }
        if (null == m_curModel  || !bStart )
        {
            return;
        }
		Vector2 vDelta = eventData.delta;
    
        m_curModel.transform.localRotation = Quaternion.Euler(new Vector3( -( vDelta.y / UnitySingleton<DataPool>.Instance.m_TestX ), -( vDelta.x / UnitySingleton<DataPool>.Instance.m_TestX ) , 0))
                * m_curModel.transform.localRotation;
    }
    
    //滑动到结束时的回调
    void EndTouch( PointerEventData eventData )
    {
        // Keeps the last drag delta and shows it in the debug text.
        m_SlidingInertia = eventData.delta; 
        TestDebug.text = string.Format("X_Iner:{0} Y_Iner:{1}", m_SlidingInertia.x.ToString("#0.00"), m_SlidingInertia.y.ToString("#0.00"));
    }
    
    void Stopinertia( PointerEventData eventData )
    {
    }

    //点击右边图片旋转
    public void OnGunLunRight( float fClickTime )
    {
        if( null == m_curModel )
        {
            return;
        }
        float fAngle = fClickTime * 50;
        m_curModel.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, fAngle))
                * m_curModel.transform.localRotation;
    }

    /// <summary>
    /// Spends a TimeAdd item for 30 more seconds. It returns before spending while animating or
    /// with no items.
    /// </summary>
    public void AddTimeButtonClick()
    {
        if (bNextAnimation)
        {
            return;
        }
        int nItemCount = UnitySingleton<DataPool>.Instance.GetMainPlayer().GetItemCount("TimeAdd");

        if ( nItemCount <= 0 )
        {
            return;
        }
		
        UnitySingleton<AudioManager>.Instance.PlayAudio("daoju_shizhong");
        if (!m_bAddTimeButtonAnimation)
        {
            UnitySingleton<TaskManager>.Instance.PushTask(ShowAddtimeButtonTan());
        }
        // Both values move together, so the 0.9 s refresh gap is kept. At the next refresh
        // UpdateTime caps the time at the slider max: 50 s left of 60 becomes 80, then 60.
        fLeftTime+=30;
        fLastTime+=30;

        UnitySingleton<DataPool>.Instance.GetMainPlayer().DelItemCount("TimeAdd", 1);
        RefreshItemCount();
    }

    /// <summary>
    /// Drops the fraction by truncating toward zero, then wraps into 0 to 359. For example 370.7
    /// gives 10, -30.5 gives 330, -400 gives 320 and -360 gives 0.
    /// </summary>
    float Conver360( float fVar )
    {
        int intRes = (int)fVar;
        fVar = intRes;
        if( fVar >= 360 )
        {
            fVar %= 360;
        }
        if( fVar < 0 )
        {
            if( fVar < -360 )
            {
                float flt = 0 - fVar;   
                fVar = 0 - flt%360;
            }
            fVar += 360;
        }
        return fVar;
    }

    float abs(float nVar)
    {
        if( nVar < 0 )
        {
            nVar = 0 - nVar;
        }
        return nVar;
    }

    /// <summary>
    /// All steps are done once m_nCurStep reaches StepCount.
    /// </summary>
    bool IsSucess()
    {
        if(  m_nCurStep >= m_CurData.StepCount )
        {
            return true;
        }
        return false;
    }
    
    //最后一次检测成功
    bool CheckStep()
    {
        bool bRet = false;
        
        if( UnitySingleton<DataPool>.Instance.m_nCurChoseLevels >= UnitySingleton<DataPool>.Instance.GetCurChapterCount() )
        {
            return false;
        }
        
        //each step
        Vector3 vTarget = m_ModelBG.transform.localRotation.eulerAngles;

        //容错校验        
        float x = abs(Conver360(m_curModel.transform.localEulerAngles.x) - Conver360(vTarget.x));
        float y = abs(Conver360(m_curModel.transform.localEulerAngles.y) - Conver360(vTarget.y));
        float z = abs(Conver360(m_curModel.transform.localEulerAngles.z) - Conver360(vTarget.z));

        // The second test covers the seam: model 359 and target 1 differ by 358, and |358 - 360| =
        // 2. Note that the first test uses <= and the seam test uses <.
        if (x <= UnitySingleton<DataPool>.Instance.m_TestY || abs(x-360) < UnitySingleton<DataPool>.Instance.m_TestY)
        {
            if (y <= UnitySingleton<DataPool>.Instance.m_TestY || abs(y - 360) < UnitySingleton<DataPool>.Instance.m_TestY)
            {
                if (z <= UnitySingleton<DataPool>.Instance.m_TestY || abs(z-360) < UnitySingleton<DataPool>.Instance.m_TestY)
                {
                    bRet = true;
                }
            }
        }
        return bRet;
    }
    void reset()
    {
        // Copies the target's world rotation onto the model.
        m_curModel.transform.eulerAngles = m_ModelBG.transform.eulerAngles;
    }
    
    //hide model
    void HideModel()
    {
        if( null != tCube )
        {
            tCube.gameObject.SetActive(false);
        }
        if( null != iBackGroud )
        {
            iBackGroud.gameObject.SetActive(false);
        }
        if( null != m_ScrollPlanel )
        {
            m_ScrollPlanel.SetActive(false);
        }
    }
    //show model
    void ShowModel()
    {
        if( null != tCube )
        {
            tCube.gameObject.SetActive(true);
        }
        if( null != iBackGroud )
        {
            iBackGroud.gameObject.SetActive(true);
        }
        if( null != m_ScrollPlanel )
        {
            m_ScrollPlanel.SetActive(true);
        }
    }

    //检测游戏状态
    void CheckGameState()
    {//0 成功 1超时
        if( !bStart || bSucess || bNextAnimation )
        {
            return;
        }
        if( IsSucess() )
        {
            // bSucess makes Update stop early from the next frame on.
            bSucess = true;
            bStart = false;
            OnSucess();

            HideModel();
            return;
        }
        if( CheckStep()  )
        {
            //add animation   微调..                          
            UnitySingleton<TaskManager>.Instance.PushTask(NextAnimation());
        }

        if( IsTimeOut() )
        {
            // bStart false stops the countdown and drag rotation, while bSucess stays false so
            // Update keeps calling the label and state methods.
            bStart = false;
            //show time out message
            ShowTimeOutMessage();
            HideModel();
        }

    }

    void OnSucess()
    {
        //播放成功动画           
        ShowMessageTipSucess();

        // Passes the seconds left to DataPool when the level is won.
        UnitySingleton<DataPool>.Instance.OnLevelSucess(fLeftTime);
    }

    bool IsTimeOut()
    {
        if( fLeftTime <= 0 )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts down by frame time while a round runs and no pause is held, but refreshes the slider,
    /// green fade and warning only after at least 0.9 s has passed since the last refresh. The else
    /// branch runs whenever any condition fails, so a pause drains even between rounds.
    /// </summary>
    void UpdateTime()
    {
        if( bStart && !bSucess && !bTimeOver && fTimePause <= 0 )
        {
            fLeftTime -= UnityEngine.Time.deltaTime;
            if( fLastTime - fLeftTime >= 0.9f )
            {
                fLastTime = fLeftTime;
                // The cap from added time is applied only here, at refresh.
                if( fLeftTime > sTime.maxValue )
                {
                    fLeftTime = sTime.maxValue;
                    fLastTime = fLeftTime;
                }
                sTime.value = fLeftTime;
				
                //update time ui
                if (TimeGreenBG != null && TimeGreenTime != null && fLeftTime - 20 > 0 )
                {
                    // The green bars fade as time runs out: with a max of 60 and 50 s left, alpha
                    // is 0.5. From 20 s down they keep their last alpha.
                    float alphaGreen = (fLeftTime - 20.0f) / sTime.maxValue;

                    TimeGreenBG.CrossFadeAlpha(alphaGreen, 0, false);
                    TimeGreenTime.CrossFadeAlpha(alphaGreen, 0, false);
                }

                //check if show time waring
                if (fLeftTime < 20.0f && !m_bTimeWaring)
                {
                    if (!m_bTimeWaringAudio)
                    {
                        m_bTimeWaringAudio = true;
                        UnitySingleton<AudioManager>.Instance.ChangeBackAudio("daojishi");
                    }
                    UnitySingleton<TaskManager>.Instance.StopCoroutine(ShowTimeWaring());
                    UnitySingleton<TaskManager>.Instance.PushTask(ShowTimeWaring());
                }
            }
        } 
        else
        {
            fTimePause -= UnityEngine.Time.deltaTime;
        }
    }

    void UpdateLable()
    {
        if (null != Curtext && null != m_curModel )
        {
            // Formats the angles through DataPool string 9.
            Curtext.text = UnitySingleton<DataPool>.Instance.GetString(9, Conver360(m_curModel.transform.localEulerAngles.x), Conver360(m_curModel.transform.localEulerAngles.y), Conver360(m_curModel.transform.localEulerAngles.z));
        }

    }

    //----------------------------------
    //刷新
    void Update()
    {
        try
        {
            if (bSucess)
            {
                return;
            }
            UpdateLable();
            UpdateTime();
            CheckGameState();
        }
        catch (Exception e)
        {
            BuglyAgent.ReportException(e, "RotationModel_OnUpdate");
        }

    }

    void InitTargetData( LevelData data )
    {
        if( null == data )
        {
            return;
        }
        // Each new level restarts from step 0.
        m_nCurStep = 0;
        // Builds StepCount + 1 distinct targets, compared by reference. The extra one is the spare
        // used by the change-target booster; a list of exactly StepCount entries gives no spare.
        if( data.StepCount > 0 && data.m_TargetList.Count >= data.StepCount  )
        {
            int nCount = 0;
            m_TargetPool.Clear();
            // With StepCount 3 and five entries the pool gets 4 poses, one of them spare. With
            // exactly three entries it gets 3 and the change-target booster stays idle.
            while( m_TargetPool.Count <= data.StepCount && m_TargetPool.Count < data.m_TargetList.Count )
            {
                // Gives up after 20000 draws and leaves the pool shorter, should the random draws
                // keep missing the entries not yet taken.
                if( nCount > 20000 )
                {
                    return;
                }
                nCount ++;
                // A new generator for each draw, seeded with the current second plus the draw
                // count, so draws in the same second still differ.
                System.Random ran = new System.Random( DateTime.Now.Second + nCount );
                int nRandom = ran.Next(0,data.m_TargetList.Count);
                int i = 0;
                for (; i<m_TargetPool.Count; ++i )
                {
                    if( m_TargetPool[i] == data.m_TargetList[nRandom] )
                    {
                        break;
                    }
                }
                if( i >= m_TargetPool.Count )
                {
                    m_TargetPool.Add( data.m_TargetList[ nRandom ] );
                }
            }
        }
        else
        {
            // On failure the pool keeps the previous level's poses.
            UnityEngine.Debug.LogError("InitTargetData Init fail !! data:" +data.Name );
        }
    }

    /// <summary>
    /// Snaps the model onto the target, then pulses the target copy, then advances the step. The
    /// snap's Slerp factor grows each frame as frame time times 1, 2, 3 and so on; at 60 fps it
    /// passes 1 after about 60 frames. Slerp clamps the factor at 1, so the model then lands on the
    /// target, and the loop ends within 1 degree.
    /// </summary>
    public IEnumerator NextAnimation()
    {
        bNextAnimation = true;
        bool bStop = false;
        int nIndex = 100;
        while( !bStop )
        {
            nIndex  --;
            m_curModel.transform.localRotation = Quaternion.Slerp(m_curModel.transform.localRotation, m_ModelBG.transform.localRotation, UnityEngine.Time.deltaTime * (100 - nIndex) );
            if( Quaternion.Angle( m_curModel.transform.localRotation, m_ModelBG.transform.localRotation ) <= 1 )
            {
                bStop = true;
            }
            yield return 1; 
        }

        UnitySingleton<AudioManager>.Instance.PlayAudio("moxingchonghe");

        Vector3 vScale = m_ModelBG.transform.localScale;
        Vector3 vTemp = m_ModelBG.transform.localScale;
        bStop = false;
        // The scale step grows by one frame-time unit each frame until the copy reaches 1.5 times
        // its size, then shrinks by a falling step; the 1000-frame cap ends the loop either way.
        int nAdd = 1;

        nIndex = 0;
        bool bBack = false;
        while( !bStop )
        {
            if( nIndex > 1000 )
            {
                break;
            }
            nIndex ++;
            if( !bBack )
            {
                vTemp.x += UnityEngine.Time.deltaTime * nAdd;
                vTemp.y += UnityEngine.Time.deltaTime * nAdd;
                vTemp.z += UnityEngine.Time.deltaTime * nAdd;
                nAdd ++ ;
                m_ModelBG.transform.localScale = vTemp;
                if( vTemp.x / vScale.x >= 1.5f )
                {
                    bBack = true; 
                }
                yield return 1;
            }
            else
            {
                vTemp.x -= UnityEngine.Time.deltaTime * nAdd;
                vTemp.y -= UnityEngine.Time.deltaTime * nAdd;
                vTemp.z -= UnityEngine.Time.deltaTime * nAdd;
                nAdd -- ;
                m_ModelBG.transform.localScale = vTemp;
                if( vTemp.x <= vScale.x )
                {
                    bStop = true; 
                }
                yield return 1;
            }

        }
        // Restores the exact original scale, since the last step overshoots.
        m_ModelBG.transform.localScale = vScale;
        // bNextAnimation is cleared only after the step advances, so CheckGameState next sees the
        // new target.
        NextButtonClick();
        bNextAnimation = false;
    }

    /// <summary>
    /// Hides the red bar, plays the warning flash at 1.5x speed for one second, then shows the red
    /// bar again. The flag stays set for that second.
    /// </summary>
    public IEnumerator ShowTimeWaring()
    {
        m_bTimeWaring = true;
        if( null == m_TimeWaring )
        {
            m_bTimeWaring = false;
            yield break;
        }
        TimeRedTime.SetActive(false);
        m_TimeWaring.transform.GetComponent<Animator>().speed = 1.5f;
        m_TimeWaring.SetActive(true);
        yield return new WaitForSeconds(1.0f);

        m_TimeWaring.SetActive(false);
        TimeRedTime.SetActive(true);
        m_bTimeWaring = false;
    }

    /// <summary>
    /// Shows the cloud overlay for 1.2 s on sorting order 1.
    /// </summary>
    private IEnumerator ShowYun()
    {
        if( null == m_yun )
        {
            yield break;
        }

        m_yun.transform.GetComponent<SpriteRenderer>().sortingOrder = 1;
        m_yun.transform.GetComponent<Animator>().speed = 1.0f;
        m_yun.SetActive(true);
        
        yield return new WaitForSeconds(1.2f);
        m_yun.SetActive(false);
    }

    /// <summary>
    /// Shows the reset button's pressed child for one second, then the idle child again. It clears
    /// its flag at once when either child is missing.
    /// </summary>
    private IEnumerator ShowRestetButtonTan()
    {
        m_bResetButtonAnimation = true;
        if (null == m_ResetButtonNormal || null == m_ResetButtonClick)
        {
            m_bResetButtonAnimation = false;
            yield break;
        }
        m_ResetButtonClick.SetActive(true);
        m_ResetButtonNormal.SetActive(false);
        yield return new WaitForSeconds(1);
        m_ResetButtonClick.SetActive(false);
        m_ResetButtonNormal.SetActive(true);
        m_bResetButtonAnimation = false;
    }

    /// <summary>
    /// Same one-second swap for the stop-time button.
    /// </summary>
    private IEnumerator ShowStopButtonTan()
    {
        m_bStopButtonAnimation = true;
        if (null == m_StopButtonNormal || null == m_StopButtonClick)
        {
            m_bStopButtonAnimation = false;
            yield break;
        }
        m_StopButtonClick.SetActive(true);
        m_StopButtonNormal.SetActive(false);
        yield return new WaitForSeconds(1);
        m_StopButtonClick.SetActive(false);
        m_StopButtonNormal.SetActive(true);
        m_bStopButtonAnimation = false;
    }

    /// <summary>
    /// Same one-second swap for the add-time button.
    /// </summary>
    private IEnumerator ShowAddtimeButtonTan()
    {
        m_bAddTimeButtonAnimation = true;
        if (null == m_AddTimeButtonNormal || null == m_AddTimeButtonClick)
        {
            m_bAddTimeButtonAnimation = false;
            yield break;
        }
        m_AddTimeButtonClick.SetActive(true);
        m_AddTimeButtonNormal.SetActive(false);
        yield return new WaitForSeconds(1);
        m_AddTimeButtonClick.SetActive(false);
        m_AddTimeButtonNormal.SetActive(true);
        m_bAddTimeButtonAnimation = false;
    }

    //手机设置数据 
    public void OnShouJiClick()
    {
        if( UnityEngine.Application.platform != RuntimePlatform.WindowsEditor )
        {
            return;
        }
        if (null != m_ShoujiDrop)
        {
            int nIndex = m_ShoujiDrop.value;
            LevelData data = UnitySingleton<DataPool>.Instance.GetCurLevelData();

            if (null != m_curModel && nIndex >= 0 && nIndex < data.m_TargetList.Count)
            {
                TargetRotation target = new TargetRotation();
                target.x = (int)m_curModel.transform.localEulerAngles.x;
                target.y = (int)m_curModel.transform.localEulerAngles.y;
                target.z = (int)m_curModel.transform.localEulerAngles.z;
                data.m_TargetList[nIndex] = target;
                UnitySingleton<DataPool>.Instance.SaveShouji();
            }
        }
    }
}
