/*
 * Handles the chapter window, which on a "ShowChapter" message opens the current chapter's level
 * list beneath its own transform.
 */
using UnityEngine;

public class Levels : UIWindow {

    private int m_nCurLevels = 0;

	public void Start () {
	    m_nCurLevels= 0;
	}

    public override void Init(string szName)
    {
        // Set before base.Init runs, so base initialization sees the value.
        m_bAddCurShowList = false;
        base.Init(szName);
    }

    public override void Show()
    {
        base.Show();
    }

    public override void OnMsg(string MsgName)
    {
        // Base handling runs first; only "ShowChapter" opens the chapter list.
        base.OnMsg(MsgName);
        if(MsgName == "ShowChapter")
        {
            ShowCurChapter();
        }
    }

    public void ShowCurChapter()
    {
        string szLevelName = "level_";
        // Opens the current chapter's list, "level_" + chapter, as a child of this window.
        m_nCurLevels = UnitySingleton<DataPool>.Instance.m_nCurChapter;
        // For chapter 2 the name becomes "level_2".
        szLevelName += m_nCurLevels;
        UnitySingleton<UIManager>.Instance.ShowUI(szLevelName, transform);
    }

    public override void Hide()
    {
        base.Hide();
    }
}
