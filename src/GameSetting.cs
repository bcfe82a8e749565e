/*
 * Settings window that mirrors values held on DataPool.Instance. Init finds the toggles, sliders
 * and music icons by child name, Show copies the stored values into them, and the public handlers
 * copy each control's value back when the UI calls them. The two volume handlers also notify
 * AudioManager so a change is heard at once. ClickVolum switches both volumes between 0 and 100
 * and saves. Of the handlers, only updateSliderX and ClickVolum call SaveGameSetting.
 */
using UnityEngine.UI;
using UnityEngine;

public class GameSetting : UIWindow
{

    Toggle m_CheckDebug;
    Toggle m_ShowTouch;

    Slider STestX;
    Slider STestY;
    Slider STestIN;
    Slider STestInS;
    Slider STestVolum;
    Slider STestVolumb;
    Slider STestModel;

    GameObject m_MusicOn;
    GameObject m_MusicOff;

    public override void Init(string szName)
    {
        base.Init(szName);

        // If DebugCheck or TouchCheck is missing, Init logs and returns before any slider or music
        // icon is looked up, so those fields stay null.
        Transform mTranform = transform.Find("DebugCheck");
        if (mTranform == null)
        {
            Debug.LogError("GameSetting not find DebugCheck");
            return;
        }
        m_CheckDebug = mTranform.GetComponent<Toggle>();

        Transform mTouchTranform = transform.Find("TouchCheck");
        if (mTouchTranform == null)
        {
            Debug.LogError("GameSetting not find ShowTouch");
            return;
        }
        m_ShowTouch = mTouchTranform.GetComponent<Toggle>();

        STestX = transform.Find("Slider_X").GetComponent<Slider>();
        STestY = transform.Find("Slider_Y").GetComponent<Slider>();
        STestIN = transform.Find("Slider_IN").GetComponent<Slider>();
        STestInS = transform.Find("Slider_INS").GetComponent<Slider>();

        STestVolum = transform.Find("Slider_yinxiao").GetComponent<Slider>();
        STestVolumb = transform.Find("Slider_yinyue").GetComponent<Slider>();
        STestModel = transform.Find("Slider_model").GetComponent<Slider>();

        m_MusicOn = transform.Find("Music_on").gameObject;
        m_MusicOff = transform.Find("Music_off").gameObject;
    }


    public override void Show()
    {
        if (m_CheckDebug != null)
        {
            m_CheckDebug.isOn = DataPool.Instance.bDebugMode;
        }

        if (m_ShowTouch != null)
        {
            m_ShowTouch.isOn = DataPool.Instance.bShowTouch;
        }

        // The toggles are set before base.Show and the sliders after it.
        base.Show();

        STestX.value = DataPool.Instance.m_TestX;
        STestY.value = DataPool.Instance.m_TestY;
        STestIN.value = DataPool.Instance.m_TestIN;
        STestInS.value = DataPool.Instance.m_TestInS;
        STestVolum.value = DataPool.Instance.m_fVolum;
        STestVolumb.value = DataPool.Instance.m_fVolumb;
        STestModel.value = DataPool.Instance.m_fModelScale;

        // The icon pair depends on the background volume alone: m_fVolumb 0 shows only Music_off,
        // and any value above 0 shows only Music_on.
        bool bIsMusic = DataPool.Instance.m_fVolumb > 0f;
        m_MusicOn.SetActive(bIsMusic);
        m_MusicOff.SetActive(!bIsMusic);
    }

    /// <summary>
    /// The bool argument is ignored and the stored flag is read from the toggle itself, so this
    /// needs Init to have found DebugCheck.
    /// </summary>
    public void OnDebugModeValueChange(bool bDebug)
    {
        DataPool.Instance.bDebugMode = m_CheckDebug.isOn;
    }


    public void OnShowTouchModeValueChange(bool bShow)
    {
        DataPool.Instance.bShowTouch = m_ShowTouch.isOn;
    }
    public void OnClickClose()
    {
        UIManager.Instance.CloseUI(this);
    }


    public void updateSliderX()
    {
        // Among the slider handlers only this one persists at once; the others change DataPool in
        // memory only.
        DataPool.Instance.m_TestX = STestX.value;
        DataPool.Instance.SaveGameSetting();
    }


    public void updateSliderY()
    {
        DataPool.Instance.m_TestY = STestY.value;
    }

    public void updateSliderIN()
    {
        DataPool.Instance.m_TestIN = STestIN.value;
    }

    public void updateSliderInS()
    {
        DataPool.Instance.m_TestInS = STestInS.value;
    }

    public void updateYinXiao()
    {
        DataPool.Instance.m_fVolum = STestVolum.value;
        AudioManager.Instance.OnChangeVolumAudio();
    }

    public void updateYingYue()
    {
        DataPool.Instance.m_fVolumb = STestVolumb.value;
        AudioManager.Instance.OnChangeBackVolumAudio();
    }
    public void updateModel()
    {
        DataPool.Instance.m_fModelScale = STestModel.value;
    }

    public void ClickVolum()
    {
        // The decision uses only the background volume. With m_fVolumb 35 and m_fVolum 0, both
        // become 0; with m_fVolumb 0, both become 100 even if the effect volume was already above
        // 0.
        bool bIsMusic = DataPool.Instance.m_fVolumb > 0f;
        if (bIsMusic)
        {

            DataPool.Instance.m_fVolumb = 0f;
            DataPool.Instance.m_fVolum = 0f;
        }
        else
        {
            DataPool.Instance.m_fVolumb = 100f;
            DataPool.Instance.m_fVolum = 100f;
        }
        AudioManager.Instance.OnChangeVolumAudio();
        AudioManager.Instance.OnChangeBackVolumAudio();

        // The icons use the state from before the switch, inverted, so after muting Music_off is
        // shown. The sliders are not moved here; Show refreshes them the next time it runs.
        m_MusicOn.SetActive(!bIsMusic);
        m_MusicOff.SetActive(bIsMusic);

        DataPool.Instance.SaveGameSetting();
    }
}
