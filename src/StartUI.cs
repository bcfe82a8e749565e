/*
 * Drives a start screen: a timer swaps between two button backgrounds, and click handlers hand
 * control to other windows through the UI manager. Setting, help and the level entry that resets
 * the chapter first check that data and resources have finished loading, and do nothing until
 * then. The start button skips that check. Showing the screen switches the background audio.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartUI : UIWindow 
{
    GameObject m_btnBk1;
    GameObject m_btnBk2;

    /// <summary>
    /// Seconds since the last swap; it is reset at each swap, so the backgrounds alternate roughly
    /// every 0.3 seconds.
    /// </summary>
    float m_Time = 0.0f;
    bool m_bShow1 = false;

	public StartUI()
	{
	}

    public override void Init(string szName)
    {
        m_btnBk1 = transform.Find("diqiu/btn_changchen/bk").gameObject;
        m_btnBk2 = transform.Find("diqiu/btn_changchen/bk2").gameObject;

        base.Init(szName);
    }

    public void Update()
    {
        m_Time += Time.deltaTime;
        // After each swap exactly one of the two backgrounds is active, because the second always
        // gets the opposite of the first.
        if (m_Time > 0.3f)
        {
            m_bShow1 = !m_bShow1;
            m_Time = 0.0f;
            m_btnBk1.SetActive(m_bShow1);
            m_btnBk2.SetActive(!m_bShow1);
        }
    }

    public override void Show()
    {
        UnitySingleton<AudioManager>.Instance.ChangeBackAudio("kaishijiemie");
        base.Show();
    }

    public override void Hide()
    {
        base.Hide();
    }

    public void OnClickStart()
    {
        UnitySingleton<UIManager>.Instance.CloseUI(this);
        UnitySingleton<UIManager>.Instance.ShowUI("Levels");
        // The message is sent after ShowUI because SendMsg2UI only delivers to a window that is
        // currently showing.
        UnitySingleton<UIManager>.Instance.SendMsg2UI("Levels", "ShowChapter");
    }

    bool bLoadAllOk()
    {
        return UnitySingleton<DataPool>.Instance.bLoadOk && UnitySingleton<ResManager>.Instance.isLoadAllRes();
    }

    public void OnClickSetting()
    {
        if (!bLoadAllOk())
        {
            return;
        }
        if (UnitySingleton<UIManager>.Instance.IsShowing("GameSetting"))
        {
            UnitySingleton<UIManager>.Instance.CloseUI("GameSetting");
        }
        else
        {
            UnitySingleton<UIManager>.Instance.ShowUI("GameSetting");
        }
    }

    public void OnClickChangchen()
    {
        // The sound plays even while loading is unfinished, since it comes before the readiness
        // check.
        UnitySingleton<AudioManager>.Instance.PlayAudio("Chinese");
        if (!bLoadAllOk())
        {
            return;
        }

        UnitySingleton<UIManager>.Instance.CloseUI(this);
        UnitySingleton<UIManager>.Instance.ShowUI("Levels");
        // The chapter index is reset to 0 before the ShowChapter message is delivered.
        UnitySingleton<DataPool>.Instance.m_nCurChapter = 0;
        UnitySingleton<UIManager>.Instance.SendMsg2UI("Levels", "ShowChapter");
    }

    public void OnClickHelp()
    {
        if (!bLoadAllOk())
        {
            return;
        }
        UnitySingleton<UIManager>.Instance.ShowUI("Help");
    }
}
