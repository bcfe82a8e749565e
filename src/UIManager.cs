/*
 * Keeps loaded windows by name, loads and instantiates prefabs on first show, and tracks a
 * back-navigation list plus the name of the current window. ShowUI by name reuses a cached window
 * or creates one under the main root. ShowMsg builds the message box under a separate modal root.
 * ReturnLastUI steps back through the list and is also triggered by Escape on the Windows player.
 * Init must run before any other call, since it creates the collections and finds both roots and
 * the shared button.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIManager : UnitySingleton<UIManager>, IManager
{
    /// <summary>
    /// Windows created or registered by this manager, keyed by name, whether showing or hidden.
    /// </summary>
    Dictionary<string, UIWindow> m_WindowList;
    /// <summary>
    /// Back-navigation list in show order; its last entry is normally the current window, and
    /// ReturnLastUI removes from the end.
    /// </summary>
    List<UIWindow> m_ShowList;
    Transform UIRoot;

    /// <summary>
    /// The window last shown by ShowMsg; the next ShowMsg closes it before setting up the box
    /// again.
    /// </summary>
    UIWindow m_CurShow;

	public UIManager()
	{
	}
    
    public bool Init()
    {
        // Keeps this manager alive across scene loads.
        Object.DontDestroyOnLoad(this);

        UIRoot = GameObject.Find("MainUI").transform;
        if (null == UIRoot)
        {
            Debug.LogError("UIManager UIRoot not found");
        }
        m_WindowList = new Dictionary<string, UIWindow>();

        ModelUIRoot = GameObject.Find("ModelUI").transform;
        if (null == ModelUIRoot)
        {
            Debug.LogError("UIManager ModelUIRoot not found");
        }

        // The shared button lives under the modal root; the show-by-name and return paths switch
        // it on or off from each window's flag.
        m_FanhuiButton = ModelUIRoot.transform.Find("Button").gameObject;

        m_ShowList = new List<UIWindow>();
        return true;
    }

    public Transform GetRoot()
    {
        return UIRoot;
    }

    GameObject LoadUI(string szName)
    {
        if (string.IsNullOrEmpty(szName))
        {
            return null;
        }

        // Returns a fresh instance of the loaded prefab, or null when the resource is missing.
        Object obj = UnitySingleton<ResManager>.Instance.LoadUI(szName);
        if (obj != null)
        {
            return GameObject.Instantiate(obj) as GameObject;
        }
        return obj as GameObject;
    }

    /// <summary>
    /// Registers an existing window and shows it; names already present are ignored, and modal
    /// windows are refused, so they never enter the registry this way.
    /// </summary>
    public void ShowUI(UIWindow ui)
    {
        if (null != ui)
        {
            string szWinName = ui.GetName();

            // 模式窗口不能加到这个列表
            if (ui.IsModel())
            {
                return;
            }

            if (szWinName != null && !m_WindowList.ContainsKey(szWinName))
            {
                m_WindowList[szWinName] = ui;
                if (ui.m_bAddCurShowList)
                {
                    m_ShowList.Add(ui);
                }

                m_CurShowName = szWinName;

                ui.Show();
            }
        }
    }

    public void Update()
    {
        // PC Back Key
        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                ReturnLastUI();
            }
        }
    }
    #region 关闭对话框

    public void OnDecideQuit()
    {
        Application.Quit();
    }
    #endregion

    /// <summary>
    /// Two paths: a cached window is shown again only if it is hidden, and is added to the back
    /// list unless it is already there. An unknown name is loaded, parented, reset to the identity
    /// transform, initialised and registered before it is shown.
    /// </summary>
    public void ShowUI(string szName, Transform Parenet)
    {
        if (m_WindowList.ContainsKey(szName))
        {
            if (m_WindowList[szName].IsModel())
            {
                return;
            }

            if (!m_WindowList[szName].IsShowing())
            {           
                // The membership check stops a reopened window from appearing twice in the back
                // list.
                if (m_WindowList[szName].m_bAddCurShowList && !HasThisWindowInShowList(szName))
                {
                    m_ShowList.Add(m_WindowList[szName]);
                }
                m_WindowList[szName].Show();


                if (m_WindowList[szName].m_bShowFanhui)
                {
                    m_FanhuiButton.SetActive(true);
                }
                else
                {
                    m_FanhuiButton.SetActive(false);
                }

                m_CurShowName = szName;
            }
        }
        else
        {
            GameObject pObj = LoadUI(szName);
            if (null == pObj)
            {
                Debug.LogError("加载界面:" + szName + " 失败");
                return;
            }
            
            // A null parent means the main UI root; passing false keeps the prefab's local values,
            // which are then reset below.
            if (null == Parenet)
            {
                pObj.transform.SetParent(UIRoot, false);
            }
            else
            {
                pObj.transform.SetParent(Parenet, false);
            }

            RectTransform rec = pObj.transform as RectTransform;
            rec.localPosition = new Vector3(0, 0, 0);
            rec.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            rec.localScale = new Vector3(1, 1, 1);


            // A prefab without a window script, or one whose Init makes it modal, is destroyed and
            // not registered, so a later call tries loading it again.
            UIWindow script = pObj.GetComponent<UIWindow>();
            if (null == script)
            {
                Destroy(pObj);
                Debug.LogWarning("界面资源错误:" + szName + " 没有脚本");
                return;
            }

            // Init must come before IsModel, because the window type is set inside Init.
            script.Init(szName);
            if (script.IsModel())
            {
                Destroy(pObj);
                Debug.LogWarning("界面资源错误:" + szName + " 为模式窗口，不支持此类调用");
                return;
            }

            m_CurShowName = szName;
            m_WindowList.Add(szName, script);

            if (script.m_bAddCurShowList)
            {
                m_ShowList.Add(script);
            }

            if (script.m_bShowFanhui)
            {
                m_FanhuiButton.SetActive(true);
            }
            else
            {
                m_FanhuiButton.SetActive(false);
            }

            script.Show();
        }
    }

    public void ShowUI(string szName)
    {
        ShowUI(szName, null);
    }

    public void CloseUI(string szName)
    {
        if (m_WindowList.ContainsKey(szName))
        {
            if (m_WindowList[szName].IsShowing())
            {
                m_WindowList[szName].Hide();
            }
        }
    }

    public void CloseUI(UIWindow ui)
    {
        CloseUI(ui.GetName());
    }

    /// <summary>
    /// Hides, unregisters and immediately destroys the window; the same name can be loaded fresh
    /// afterwards.
    /// </summary>
    public void DestoryUI(string szName)
    {
        if (m_WindowList.ContainsKey(szName))
        {
            UIWindow windows = m_WindowList[szName];

            CloseUI(szName);

            m_WindowList.Remove(szName);
            // The back list and the current name must not keep the destroyed window; the last
            // window left in the list becomes the current one.
            m_ShowList.RemoveAll(ui => ui == windows);
            if (m_CurShowName == szName)
            {
                m_CurShowName = m_ShowList.Count > 0 ? m_ShowList[m_ShowList.Count - 1].GetName() : null;
            }

            DestroyImmediate(windows.gameObject);
        }
    }

    public void ShowMsg(string szMsg)
    {
        ShowMsg(szMsg, null, null);
    }

    /// <summary>
    /// Reuses one message-box instance for all messages. Old listeners are removed before new ones
    /// are added, so each call's actions replace the previous call's. A null action falls back to
    /// one that only closes the box.
    /// </summary>
    public void ShowMsg(string szMsg, UnityEngine.Events.UnityAction okEvent, UnityEngine.Events.UnityAction cancelEvent)
    {
        const string szTipsName = "Tip";

        Tip pTips = null;

        if (m_WindowList.ContainsKey(szTipsName))
        {
            pTips = (Tip)m_WindowList[szTipsName];
        }
        else
        {
            GameObject pObj = LoadUI(szTipsName);
            if (null == pObj)
            {
                Debug.LogError("加载界面:" + szTipsName + " 失败");
                return;
            }

            // SetParent without the second argument keeps the world position, so the local values
            // are reset right after.
            pObj.transform.SetParent(ModelUIRoot);
            RectTransform rec = pObj.transform as RectTransform;
            rec.localPosition = new Vector3(0, 0, 0);
            rec.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            rec.localScale = new Vector3(1, 1, 1);

            pTips = pObj.GetComponent<Tip>();
            pTips.Init(szTipsName);

            m_WindowList.Add(szTipsName, pTips);
        }
        if (null == pTips)
        {
            Debug.LogError("Tips 没有发现脚本");
            return;
        }

        // Unity's object truth test: false when the field is unset or the window has been
        // destroyed.
        if (m_CurShow)
        {
            CloseUI(m_CurShow);
        }
        m_CurShow = pTips;

        // The box's own Init sets this flag to false, so it is not added here unless something
        // changes the flag.
        if (pTips.m_bAddCurShowList)
        {
            m_ShowList.Add(pTips);
        }

        pTips.RemoveAllEvent();
        pTips.SetMsg(szMsg);

        if (okEvent != null)
        {
            pTips.SetOnOk(okEvent);
        }
        else
        {
            pTips.SetOnOk(TipDefalutEvent);
        }

        if (cancelEvent != null)
        {
            pTips.SetOnCancel(cancelEvent);
        }
        else
        {
            pTips.SetOnCancel(TipDefalutEvent);
        }

        pTips.Show();
    }

    public void TipDefalutEvent()
    {
        CloseUI("Tip");
    }

    /// <summary>
    /// Example: with list [Start, Levels] and current Levels, count is 2 and the last name matches,
    /// so LastUI is Start. Start is shown, Levels is hidden and removed, leaving [Start] with Start
    /// current. With one entry the method returns before changing anything. If the current window
    /// is not last in the list, the last entry itself becomes LastUI.
    /// </summary>
    public void ReturnLastUI()
    {
        int count = m_ShowList.Count;
        UIWindow CurUI = m_WindowList[m_CurShowName];
        UIWindow LastUI = null;

        if (m_CurShowName == m_ShowList[count - 1].GetName() && count > 1)
        {
            LastUI = m_ShowList[count - 2];
        }
        else
        {
            LastUI = m_ShowList[count - 1];
        }

        // Fewer than two entries leave nothing to go back to.
        if ((count - 2) < 0)
        {
            // 没有返回
            return;
        }

        if (LastUI.m_bShowFanhui)
        {
            m_FanhuiButton.SetActive(true);
        }
        else
        {
            m_FanhuiButton.SetActive(false);
        }

        // The previous window is shown before the current one is hidden. The current window leaves
        // the list only after the current name has moved on; if it was never in the list, Remove
        // does nothing.
        LastUI.Show();
        CurUI.Hide();
        m_CurShowName = LastUI.GetName();
        m_ShowList.Remove(CurUI);
    }

    /// <summary>
    /// Messages to unknown or hidden windows are dropped, so show the target before sending.
    /// </summary>
    public void SendMsg2UI(string szName, string msg)
    {
        if (m_WindowList.ContainsKey(szName))
        {
            if (m_WindowList[szName].IsShowing())
            {
                m_WindowList[szName].OnMsg(msg);
            }
        }
    }

    /// <summary>
    /// Linear scan of the back list, comparing window names.
    /// </summary>
    public bool HasThisWindowInShowList(string szName)
    {
        for (int i = 0; i < m_ShowList.Count; i++)
        {
            if (m_ShowList[i].GetName() == szName)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsShowing(string szName)
    {
        if (m_WindowList.ContainsKey(szName))
        {
            return m_WindowList[szName].IsShowing();
        }
        return false;
    }

    /// <summary>
    /// Parent for the message box and the shared button, separate from the main root.
    /// </summary>
    Transform ModelUIRoot;
    /// <summary>
    /// Name of the window treated as current; ReturnLastUI looks it up in the registry and compares
    /// it with the last entry of the list.
    /// </summary>
    string m_CurShowName = null;
    GameObject m_FanhuiButton = null;
}
