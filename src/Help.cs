/*
 * Paged help window. Init gathers child pages named Help_1, Help_2 and so on, in order, and hides
 * them. Show reveals the first page, and each OnButtonNext call hides the current page and reveals
 * the next, closing the window after the last.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;


public class Help : UIWindow
{
    List<GameObject> m_Images;
    int m_nCurIndex = 0;

    public override void Init(string szName)
    {
        if (m_Images == null)
        {
            m_Images = new List<GameObject>();
        }

        bool bFind = false;
        int nIndex = 1;
        while (!bFind)
        {
            // nIndex is incremented after the name is built and checked before the page is added,
            // so Help_99 is never added. At most Help_1 to Help_98 are kept, and the scan also
            // stops at the first missing number.
            string szHelp = string.Format("Help_{0}", nIndex++);
            Transform mTranform = base.transform.Find(szHelp);
            if (nIndex >= 100) break;
            if (mTranform == null)
            {
                bFind = true;
            }
            else
            {
                GameObject mObj = mTranform.gameObject;
                mObj.SetActive(false);
                m_Images.Add(mObj);
            }
        }

        base.Init(szName);
    }


    public override void Show()
    {
        if (m_Images.Count > 0)
        {
            m_Images[0].SetActive(true);
            m_nCurIndex = 0;
        }
        base.Show();
    }

    public void OnButtonNext()
    {
        if (m_nCurIndex >= 0 && m_nCurIndex < m_Images.Count)
        {
            m_Images[m_nCurIndex].SetActive(false);
        }
        // Past the end, for example index 3 with three pages, the window closes through UIManager
        // instead of wrapping around.
        m_nCurIndex++;
        if (m_nCurIndex >= 0 && m_nCurIndex < m_Images.Count)
        {
            m_Images[m_nCurIndex].SetActive(true);
        }
        else
        {
            UIManager.Instance.CloseUI(this);
        }
    }
}
