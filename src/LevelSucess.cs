/*
 * Runs the level-complete window. Show resets an auto-close timer, queues ShowAnimators (a timed
 * sequence switching the lihua, lihuatong and caipian objects on and off) and ShowCupAni (loads
 * the image for the cup reported by DataPool and drops m_Jiangbei into place), and changes the
 * background audio. OnClickOk reopens the chapter's level list and closes RotationModelUI and this
 * window; Update calls it automatically ten seconds after Show. Exceptions in Init, Show and
 * Update are caught and reported through BuglyAgent.
 */
#define BUGLY_ENABLE 
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class LevelSucess : UIWindow {


    /// <summary>
    /// Seconds since Show; m_bShow is true from Show until OnClickOk, and Update auto-closes only
    /// while it is set.
    /// </summary>
    float m_fTime = 0;
    bool m_bShow = false;


    private GameObject m_lihua1;
    private GameObject m_lihua2;
    private GameObject m_lihua3;
    private GameObject m_lihua4;
    private GameObject m_caipian1;
    private GameObject m_caipian2;
    private GameObject m_Jiangbei;
    /// <summary>
    /// Set at the start of ShowAnimators and cleared when it bails out on missing objects or
    /// reaches its last step.
    /// </summary>
    private bool m_bAnimation = false;

    /// <summary>
    /// Each lihuatong_N object is shown for one 0.2 s step before the matching lihuatong0N replaces
    /// it.
    /// </summary>
    private GameObject m_lihuatong1A;
    private GameObject m_lihuatong2A;
    private GameObject m_lihuatong3A;
    private GameObject m_lihuatong4A;

    private GameObject m_lihuatong1;
    private GameObject m_lihuatong2;
    private GameObject m_lihuatong3;
    private GameObject m_lihuatong4;

    public override void Init(string szName)
    {
        // If any child is missing, Find returns null and .gameObject throws; the exception is
        // reported and base.Init is skipped.
        try
        {
            m_lihua1 = transform.Find("lihua01").gameObject;
            m_lihua2 = transform.Find("lihua02").gameObject;
            m_lihua3 = transform.Find("lihua03").gameObject;
            m_lihua4 = transform.Find("lihua04").gameObject;
            m_caipian1 = transform.Find("caipian01").gameObject;
            m_caipian2 = transform.Find("caipian02").gameObject;
            m_Jiangbei = transform.Find("jingbei01").gameObject;
            m_lihuatong1A = transform.Find("lihuatong_1").gameObject;
            m_lihuatong2A = transform.Find("lihuatong_2").gameObject;
            m_lihuatong3A = transform.Find("lihuatong_3").gameObject;
            m_lihuatong4A = transform.Find("lihuatong_4").gameObject;
            m_lihuatong1 = transform.Find("lihuatong01").gameObject;
            m_lihuatong2 = transform.Find("lihuatong02").gameObject;
            m_lihuatong3 = transform.Find("lihuatong03").gameObject;
            m_lihuatong4 = transform.Find("lihuatong04").gameObject;

            base.Init(szName);
        }
        catch (System.Exception ex)
        {
            BuglyAgent.ReportException(ex, "LevelSucess_OnInit");
        }
    }

    public override void Show()
    {
        try
        {
            m_fTime = 0;
            m_bShow = true;

            if (m_bAnimation)
            {
                UnitySingleton<TaskManager>.Instance.StopCoroutine(ShowAnimators());
                UnitySingleton<TaskManager>.Instance.StopCoroutine(ShowCupAni());
            }
            // The cup stays hidden until ShowCupAni has set its sprite and start height.
            m_Jiangbei.SetActive(false);
            UnitySingleton<TaskManager>.Instance.PushTask(ShowAnimators());
            UnitySingleton<TaskManager>.Instance.PushTask(ShowCupAni());
            UnitySingleton<AudioManager>.Instance.ChangeBackAudio("tongguanyinyue");
            base.Show();
        }
        catch (System.Exception ex)
        {
            BuglyAgent.ReportException(ex, "LevelSucess_OnShow");
        }
    }

    public void OnClickOk()
    {
        UnitySingleton<UIManager>.Instance.ShowUI("level_" + UnitySingleton<DataPool>.Instance.m_nCurChapter);
        UnitySingleton<UIManager>.Instance.CloseUI("RotationModelUI");
        UnitySingleton<UIManager>.Instance.CloseUI(this);

        // Clearing m_bShow stops Update from calling this again.
        m_fTime = 0;
        m_bShow = false;
    }

    IEnumerator ShowCupAni()
    {
        m_Jiangbei.transform.localPosition = new Vector3(0, 1550, 0);
        string szImage = string.Empty;
        // Any cup type other than gold or silver, including none, uses the "tongbei" image.
        CupType Type = UnitySingleton<DataPool>.Instance.GetLevelSucessCup();
        switch (Type)
        {
            case CupType.GoldCup:
                szImage = "jingbei01";
                break;
            case CupType.SliverCup:
                szImage = "yinbei";
                break;
            case CupType.CopperCup:
                szImage = "tongbei";
                break;
            default:
                szImage = "tongbei";
                break;
        }
        Texture2D Tex = UnitySingleton<ResManager>.Instance.LoadTexture(szImage);
        if (Tex != null)
        {
            m_Jiangbei.transform.GetComponent<UnityEngine.UI.Image>().sprite = Sprite.Create(Tex, new Rect(0, 0, Tex.width, Tex.height), new Vector2(0.5f, 0.5f));
        }
        bool bStop = false;
        m_Jiangbei.SetActive(true);
        // Falls 600 units per second from local y 1550 until y ≤ 375, about (1550 − 375) / 600 ≈
        // 1.96 s; the final step may end slightly below 375.
        while (!bStop)
        {
            Vector3 newPos = m_Jiangbei.transform.localPosition;
            newPos.y -= Time.deltaTime * 600;
            m_Jiangbei.transform.localPosition = newPos;
            if (newPos.y <= 375)
            {
                bStop = true;
            }
            yield return 1;
        }
    }

    IEnumerator ShowAnimators()
    {
        m_bAnimation = true;
        // The lihuatong objects are not part of this check.
        if (m_lihua1 == null || m_lihua2 == null || m_lihua3 == null || m_lihua4 == null
            || m_caipian1 == null || m_caipian2 == null)
        {
            m_bAnimation = false;
            yield break;
        }

        // Four 0.2 s rounds each show a lihuatong_N and lihua0N and then swap in lihuatong0N; the
        // lihua objects then hide 0.2 s apart, and caipian01 shows for 0.5 s before caipian02
        // replaces it, about 2.1 s in all.
        m_caipian1.SetActive(false);
        m_caipian2.SetActive(false);
      
        m_lihuatong1A.SetActive(true);
        m_lihua1.SetActive(true);
        m_lihuatong1.SetActive(false);

        yield return new WaitForSeconds(0.2f);

        m_lihuatong1A.SetActive(false);
        m_lihuatong1.SetActive(true);
       
        m_lihuatong2A.SetActive(true);
        m_lihua2.SetActive(true);
        m_lihuatong2.SetActive(false);

        yield return new WaitForSeconds(0.2f);

        m_lihuatong2A.SetActive(false);
        m_lihuatong2.SetActive(true);
        
        m_lihuatong3A.SetActive(true);
        m_lihua3.SetActive(true);
        m_lihuatong3.SetActive(false);

        yield return new WaitForSeconds(0.2f);

        m_lihuatong3A.SetActive(false);
        m_lihuatong3.SetActive(true);

       
        m_lihuatong4A.SetActive(true);
        m_lihua4.SetActive(true);
        m_lihuatong4.SetActive(false);

        yield return new WaitForSeconds(0.2f);

        m_lihuatong4A.SetActive(false);
        m_lihuatong4.SetActive(true);

        yield return new WaitForSeconds(0.2f);

        m_lihua1.SetActive(false);
        yield return new WaitForSeconds(0.2f);

        m_lihua2.SetActive(false);
        yield return new WaitForSeconds(0.2f);

        m_lihua3.SetActive(false);
        yield return new WaitForSeconds(0.2f);

        m_lihua4.SetActive(false);
        
        m_caipian1.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        m_caipian1.SetActive(false);
        m_caipian2.SetActive(true);

        m_Jiangbei.SetActive(true);
        m_bAnimation = false;
    }

    public void Update()
    {
        try
        {
            m_fTime += Time.deltaTime;
            // Show resets m_fTime to 0, so OnClickOk runs on the first frame past 10 s and, by
            // clearing m_bShow, only once per showing.
            if(m_fTime>10f && m_bShow)
            {
                OnClickOk();
            }
        }
        catch (System.Exception ex)
        {
            BuglyAgent.ReportException(ex, "LevelSucess_Update");
        }
    }
}
