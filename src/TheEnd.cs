/*
 * Runs a scrolling end-credits window. Show puts the list back at the start position recorded in
 * Init and starts a timer, Update moves the list upward during the first 12 seconds, and a close
 * click is accepted only from 13 seconds on, when control returns to the previous window.
 */
using UnityEngine;

public class TheEnd : UIWindow 
{
    Transform m_List;
    Vector3 m_Begin;

    bool m_bPlaying = false;

    float m_fTime = 0.0f;

	public TheEnd()
	{

	}

    public override void Init(string szName)
    {
        m_List = transform.Find("list");
        if (m_List != null)
        {
            m_Begin = m_List.localPosition;
        }
        m_bPlaying = false;

        m_fTime = 0.0f; 

        base.Init(szName);
    }

    public override void Show()
    {
        // Without the list, Show returns before base Show, so the window stays hidden.
        if (m_List == null)
        {
            return;
        }

        m_List.localPosition = m_Begin;
        m_bPlaying = true;
        m_fTime = 0.0f; 
        UnitySingleton<AudioManager>.Instance.ChangeBackAudio("xiemu");
        base.Show();
    }

    public override void Hide()
    {
        m_bPlaying = false;
        m_fTime = 0.0f;
        base.Hide();
    }


    public void OnClickColse()
    {
        if (m_fTime >= 13.0f)
        {
            m_bPlaying = false;

            UnitySingleton<UIManager>.Instance.CloseUI(this);
            UnitySingleton<UIManager>.Instance.ReturnLastUI();
        }
    }

    public void Update()
    {
        if (m_bPlaying)
        {
            m_fTime += Time.deltaTime;
            if (m_fTime < 12.0f)
            {
                Vector3 pos = m_List.localPosition;

                // At 150 units per second the list rises about 1800 units over the 12 seconds of
                // movement.
                pos.y += Time.deltaTime * 150;
                m_List.localPosition = pos;
            }
        }
    }
}
