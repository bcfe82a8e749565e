/*
 * Wraps a message box that has two buttons and a text label. It initialises as a modal window kept
 * out of the back list. Each button setter chains the caller's action, a close of the box and the
 * click sound, which run in that order. RemoveAllEvent clears both buttons so listeners do not
 * pile up between uses.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Tip : UIWindow 
{
    Button btnOk;
    Button btnCancel;
    Text  txMsg;

	public Tip()
	{
	}

    public override void Init(string szName)
    {
        base.Init(szName, WINDOW_TYPE.WT_MODE);

        // This is set after base Init, so UIManager.ShowMsg does not push the box onto the
        // back-navigation list.
        m_bAddCurShowList = false;

        GameObject BackGroud = transform.Find("BackGroud").gameObject;
        if (null == BackGroud)
        {
            Debug.LogError("Tip is Error");
            return;
        }

        btnOk = BackGroud.transform.Find("Left").GetComponent<Button>();
        btnCancel = BackGroud.transform.Find("Right").GetComponent<Button>();
        txMsg = BackGroud.transform.Find("Msg").GetComponent<Text>();
    }

    public override void Show()
    {
        base.Show();
    }

    public override void Hide()
    {
        base.Hide();
    }

    public void SetOnOk(UnityAction call)
    {
        btnOk.onClick.AddListener(call);
        btnOk.onClick.AddListener(this.OnClick);
        btnOk.onClick.AddListener(this.OnBtnClick);
    }

    public void SetOnCancel(UnityAction call)
    {
        btnCancel.onClick.AddListener(call);
        btnCancel.onClick.AddListener(this.OnClick);
        btnCancel.onClick.AddListener(this.OnBtnClick);
    }

    /// <summary>
    /// This must run before SetOnOk and SetOnCancel on each reuse; otherwise the earlier actions
    /// would fire as well.
    /// </summary>
    public void RemoveAllEvent()
    {
        btnOk.onClick.RemoveAllListeners();
        btnCancel.onClick.RemoveAllListeners();
    }

    public void OnClick()
    {
        UnitySingleton<UIManager>.Instance.CloseUI("Tip");
    }

    public void SetMsg(string szMsg)
    {
        txMsg.text = szMsg;
    }
}
