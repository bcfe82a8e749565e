/*
 * Base for the managed windows: Init stores the name and type, Show and Hide toggle the game
 * object and a shown flag that the manager reads, and OnMsg is an empty hook for named messages.
 * Two public flags tell the manager whether to list the window for going back and whether to turn
 * on its shared button.
 */
using UnityEngine;

public class UIWindow : MonoBehaviour 
{
    public enum WINDOW_TYPE
    {
        WT_MAIN = 0,        // 主窗口
        WT_MODE = 1,        // 模式窗口
        WT_SUB = 2,         // 弹出窗口
        WT_DEFAULT = 3,     // 普通窗口
    };

    /// <summary>
    /// This changes only in Show and Hide, so it can differ from the object's active state if other
    /// code toggles the object.
    /// </summary>
    bool bShow = false;

    WINDOW_TYPE m_Type;
    string m_szName;

    public bool m_bShowFanhui = false;
    public bool m_bAddCurShowList = true;    // 是否将此窗口加入显示列表

	public UIWindow()
	{
	}

    public virtual void Init(string szName)
    {
        m_szName = szName;
        m_Type = WINDOW_TYPE.WT_DEFAULT;
    }

    public virtual void Init(string szName, WINDOW_TYPE type)
    {
        m_szName = szName;
        m_Type = type;
    }

    public virtual void Show()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        bShow = true;
    }

    public virtual void Hide()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
        bShow = false;
    }

    public virtual void OnMsg(string MsgName)
    {

    }

    public virtual void OnBtnClick()
    {
        UnitySingleton<AudioManager>.Instance.PlayAudio("ButtonClick");
    }

    public bool IsShowing()
    {
        return bShow;
    }

    public string GetName()
    {
        return m_szName;
    }

    /// <summary>
    /// Only windows initialised with the modal type return true; the one-argument Init always gives
    /// the default type.
    /// </summary>
    public bool IsModel()
    {
        return m_Type == WINDOW_TYPE.WT_MODE;
    }
}
