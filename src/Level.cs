/*
 * Chapter map window for the chapter held in DataPool. Init caches the level buttons, the cover
 * objects under ZheDangList, optional NPCs, cup counters and a blur panel. Show rebuilds their
 * visibility from the main player's unlock state and then drains DataPool's queued level-success
 * events, turning each recognized result into an animation coroutine pushed to TaskManager.
 * Choosing a level stores it in m_nCurChoseLevels, opens LevelDesc and ramps up a blur behind it,
 * which Show resets to zero. Exceptions in Init and Show are caught and reported under a tag, not
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

public class Level : UIWindow
{
    /// <summary>
    /// One button per index from 0 to GetCurChapterCount()-1, found as Chanllenge_&lt;i&gt;. Show
    /// and ShowUnlockLevel index it by level number.
    /// </summary>
    List<Transform> m_Levels;
    /// <summary>
    /// Cover objects named ZheDang_&lt;chapter&gt;_&lt;j&gt; under m_ZheDangRoot. Entry 0 also
    /// anchors the hidden-level animation.
    /// </summary>
    List<Transform> m_ZheDangList;
    /// <summary>
    /// Stays null when no Npcs child exists. Index 0 holds npc_1, so index 1 is npc_2, the one
    /// ShowQingWaDonw replaces.
    /// </summary>
    List<Transform> m_Npcs;

    /// <summary>
    /// Material whose _Size float sets the blur strength: 0 means no blur, and GrabPassBlur raises
    /// it.
    /// </summary>
    Material m_BackMat;
    Transform m_GrabPassBlurPanel;

    /// <summary>
    /// Parent of the NPCs; it also becomes the parent of the spawned qingwa_down object.
    /// </summary>
    Transform m_NpcToot = null;
    Transform m_ZheDangRoot = null;
 
    Text m_GoldText;
    Text m_SliverText;
    Text m_CopperText;

    public override void Init(string szName)
    {
        try
        {
            m_Levels = new List<Transform>();
            m_ZheDangList = new List<Transform>();

            // A missing Chanllenge_<i> or ZheDangList logs and returns early. That skips the rest
            // of the setup and base.Init.
            int nChapterCount = DataPool.Instance.GetCurChapterCount();
            for (int i = 0; i < nChapterCount; i++)
            {
                Transform mTranform = transform.Find("Chanllenge_" + i.ToString());
                if (mTranform == null)
                {
                    Debug.LogError("level init falil Chapter:" + DataPool.Instance.m_nCurChapter);
                    return;
                }

                mTranform.gameObject.SetActive(false);
                m_Levels.Add(mTranform);
            }

            m_ZheDangRoot = transform.Find("ZheDangList");
            if (m_ZheDangRoot == null)
            {
                Debug.LogError("level init falil not find ZheDangList Chapter:" + DataPool.Instance.m_nCurChapter);
                return;
            }

            m_NpcToot = transform.Find("Npcs");
            if (m_NpcToot)
            {
                m_Npcs = new List<Transform>();

                int nDicNpc = 0;
                // The post-increment makes the names run from npc_1 to npc_200; the scan stops at
                // the first missing number.
                while (nDicNpc++ < 200)
                {
                    Transform tran = m_NpcToot.Find("npc_" + nDicNpc);
                    if (tran == null)
                        break;
                    m_Npcs.Add(tran);
                }
            }

            Transform mCups = transform.Find("Cups");
            if (mCups)
            {
                // All three texts are assigned together, so Show checks only m_GoldText before
                // writing all three.
                m_GoldText = mCups.Find("Text1").GetComponent<Text>();
                m_SliverText = mCups.Find("Text2").GetComponent<Text>();
                m_CopperText = mCups.Find("Text3").GetComponent<Text>();
            }

            int j = 0;
            // j starts at 0, so chapter 2 looks for ZheDang_2_0, ZheDang_2_1 and so on. It keeps
            // up to 201 entries and stops at the first gap.
            while (j <= 200)
            {
                Transform mTranform = m_ZheDangRoot.Find("ZheDang_" + DataPool.Instance.m_nCurChapter + "_" + j);
                if (mTranform == null)
                    break;
                j++;
                m_ZheDangList.Add(mTranform);
            }
            Player mPlayer = DataPool.Instance.GetMainPlayer();
            // Chapter 0, level 0 is unlocked whenever Init gets this far, so the first level can
            // be reached.
            if (!mPlayer.GetLevelUnLock(0, 0))
            {
                mPlayer.SetLevelUnLock(0, 0);
            }

            m_GrabPassBlurPanel = transform.Find("GrabPassBlurPanel");
            if (m_GrabPassBlurPanel)
            {
                Image mImage = m_GrabPassBlurPanel.GetComponent<Image>();
                if (mImage != null)
                {
                    // The loaded material is assigned to the image and read back into m_BackMat.
                    // _Size starts at 0 so the panel begins unblurred, and the panel stays hidden
                    // until a level is chosen.
                    mImage.material = Resources.Load("mat/GrabPassBlur") as Material;
                    m_BackMat = mImage.material;
                    m_BackMat.SetFloat("_Size", 0.0f);
                }
                m_GrabPassBlurPanel.gameObject.SetActive(false);
            }

            // The NPCs stay hidden until Show.
            ShowAllNpc(false);

            base.Init(szName);
        }
        catch (System.Exception ex)
        {
            // Because the exception is not rethrown, a failed Init leaves the window partly set
            // up.
            BuglyAgent.ReportException(ex, "Level_OnInit");
        }
    }

    public override void Show()
    {
        try
        {
            AudioManager.Instance.ChangeBackAudio("youxibeijing");
            // Every level button is hidden first; the loop then re-enables only the levels this
            // chapter defines.
            CloseAllLevel();

            Player mPlayer = DataPool.Instance.GetMainPlayer();

            // The loop indexes m_Levels by level number, so the current chapter's
            // GetChapterLevelCount must not exceed the GetCurChapterCount used in Init.
            int nLevelCount = DataPool.Instance.GetChapterLevelCount(DataPool.Instance.m_nCurChapter);
            for (int i = 0; i < nLevelCount; i++)
            {


                int nLevelType = DataPool.Instance.GetLevelUnLockType(DataPool.Instance.m_nCurChapter, i);
                // Unlock type 1 keeps the button visible but not interactable until it is
                // unlocked. Any other type hides it until it is unlocked. A type-1 object without
                // a Button stays hidden.
                if (nLevelType == 1)
                {
                    Button mBtn = m_Levels[i].GetComponent<Button>();
                    if (mBtn != null)
                    {
                        mBtn.interactable = mPlayer.GetLevelUnLock(DataPool.Instance.m_nCurChapter, i);
                        m_Levels[i].gameObject.SetActive(true);
                    }
                }
                else
                {
                    m_Levels[i].gameObject.SetActive(mPlayer.GetLevelUnLock(DataPool.Instance.m_nCurChapter, i));
                  
                }
            }
            int nZheDangCount = m_ZheDangList.Count;
            for(int i = 0; i < nZheDangCount; ++i)
            {
                // A cover is shown while its area is still locked. It is looked up by its object
                // name, for example ZheDang_2_0.
                m_ZheDangList[i].gameObject.SetActive(!mPlayer.GetZheDangUnLock(m_ZheDangList[i].name));
            }


            int nGoldCount = DataPool.Instance.GetMainPlayer().GetCupTypeCount(DataPool.Instance.m_nCurChapter, CupType.GoldCup);
            int nSliverCount = DataPool.Instance.GetMainPlayer().GetCupTypeCount(DataPool.Instance.m_nCurChapter, CupType.SliverCup);
            int nCopperCount = DataPool.Instance.GetMainPlayer().GetCupTypeCount(DataPool.Instance.m_nCurChapter, CupType.CopperCup);
            if (m_GoldText != null)
            {
                // Concatenating string.Empty turns the count into its decimal text, so 3 becomes
                // "3".
                m_GoldText.text = nGoldCount + string.Empty;
                m_SliverText.text = nSliverCount + string.Empty;
                m_CopperText.text = nCopperCount + string.Empty;
            }



            // This reset undoes whatever blur GrabPassBlur left from an earlier level choice.
            if (m_GrabPassBlurPanel)
            {
                m_GrabPassBlurPanel.gameObject.SetActive(false);
            }
            if (m_BackMat != null)
            {
                m_BackMat.SetFloat("_Size", 0f);
            }

            ShowAllNpc(true);

            base.Show();
            // OnShow runs after base.Show so the unlock animations play on the visible map.
            OnShow();

        }
        catch (System.Exception ex)
        {
            BuglyAgent.ReportException(ex, "Level_OnShow");
        }
    }

    public void CloseAllLevel()
    {
        if (m_Levels != null)
        {
            for (int i = 0; i < m_Levels.Count; i++)
            {
                m_Levels[i].gameObject.SetActive(false);
            }
        }
    }
    public void CloseAllZheDang()
    {
        for (int i = 0; i < m_ZheDangList.Count; ++i)
        {
            m_ZheDangList[i].gameObject.SetActive(false);
        }
    }

    public override void Hide()
    {
        base.Hide();

    }

    public void OnClickChanllenge(int nChangllengeLevel)
    {
        // An index at or beyond the button count shows message string 5 instead of opening the
        // level description.
        if (nChangllengeLevel >= DataPool.Instance.GetCurChapterCount())
        {
            UIManager.Instance.ShowMsg(DataPool.Instance.GetString(5));
            return;
        }




        DataPool.Instance.m_nCurChoseLevels = nChangllengeLevel;
        // The NPCs are hidden behind LevelDesc and come back on the next Show.
        ShowAllNpc(false);
        UIManager.Instance.ShowUI("LevelDesc");
        TaskManager.Instance.PushTask(GrabPassBlur());
    }

    public void ShowAllNpc(bool bShow)
    {
        // Does nothing when there is no Npcs root or it has no npc_ children.
        if (m_Npcs == null || m_Npcs.Count <= 0)
            return;

        for (int i = 0; i < m_Npcs.Count; i++)
        {
            m_Npcs[i].gameObject.SetActive(bShow);
        }
    }
    IEnumerator GrabPassBlur()
    {
        // Without the panel or its material, the ramp is skipped.
        if (m_BackMat == null || m_GrabPassBlurPanel == null)
        {
            yield break;
        }

        m_GrabPassBlurPanel.gameObject.SetActive(true);

        float fCur = m_BackMat.GetFloat("_Size");
        float fTime = 0f;

        // _Size rises by 5 for each second of frame time, for about 0.75 seconds. Starting from 0
        // it ends near 3.75, a little more because the last frame overshoots. Nothing here lowers
        // it; Show puts it back to 0.
        while (fTime < 0.75)
        {
            fTime += Time.deltaTime;
            fCur += Time.deltaTime * 5f;
            m_BackMat.SetFloat("_Size", fCur);
            yield return 1;
        }


    }

    void OnShow()
    {
        // Drains the whole queue: each event is handled, removed, and the next first event fetched
        // until none remain, so each event animates once.
        LevelSucessEvent mEvent = DataPool.Instance.GetFirstEvent();
        while (mEvent != null)
        {
            int nCount = mEvent.m_UnLockDataRet.Count;
            for (int i = 0; i < nCount; ++i)
            {
                UnLockDataRet mRet = mEvent.m_UnLockDataRet[i];

                // A Level result carries three strings: unlocked flag, chapter and level. A string
                // that fails to parse leaves false or 0, so with chapter "2" and level "x" in
                // current chapter 2, level 0 is animated.
                if (mRet.m_Type == "Level")
                {
                    bool bIsUnclock = false;
                    int nChapter = 0;
                    int nLevel = 0;
                    bool.TryParse(mRet.m_nRets[0], out bIsUnclock);
                    int.TryParse(mRet.m_nRets[1], out nChapter);
                    int.TryParse(mRet.m_nRets[2], out nLevel);

                    // Unlocks for other chapters are dropped here without any animation.
                    if (bIsUnclock && nChapter == DataPool.Instance.m_nCurChapter)
                    {
                        TaskManager.Instance.PushTask(ShowUnlockLevel(nLevel));
                    }
                }
                else if (mRet.m_Type == "CalaGoldCup")
                {
                    bool bUnlockHide = false;
                    // A CalaGoldCup result carries one flag in m_nRets[0]; only true starts the
                    // hidden-level animation.
                    bool.TryParse(mRet.m_nRets[0], out bUnlockHide);

                    if (bUnlockHide)
                    {
                        TaskManager.Instance.PushTask(ShowUnlockHideLevel());
                    }
                }
                else if (mRet.m_Type == "XieMu")
                {
                    // A XieMu result carries no data and leads to the TheEnd window.
                    TaskManager.Instance.PushTask(ShowXieMu());
                }
            }

            DataPool.Instance.RemoveFirstEvent();
            mEvent = DataPool.Instance.GetFirstEvent();
        }
    }

    public void OnClickQingWa()
    {
        TaskManager.Instance.PushTask(ShowQingWaDonw());
    }

    IEnumerator ShowQingWaDonw()
    {
        // At least two NPCs are needed because the effect works on m_Npcs[1].
        if (m_Npcs.Count <= 1)
        {
            yield break;
        }
        GameObject qingwa = UnitySingleton<ResManager>.Instance.LoadAnimationPrefab("qingwa_down");
        if (qingwa != null)
        {
            qingwa = UnityEngine.Object.Instantiate<GameObject>(qingwa);
        }
        // The spawned animation starts where npc_2 stands and shares its parent, so the local
        // position matches.
        Vector3 Position = m_Npcs[1].transform.localPosition;

        qingwa.transform.SetParent(m_NpcToot, false);

        qingwa.transform.localPosition = Position;

        qingwa.transform.localScale = new Vector3(69f, 69f, 1f);

        qingwa.transform.GetComponent<SpriteRenderer>().sortingOrder = 3;

        qingwa.transform.GetComponent<Animator>().speed = 0.5f;

        qingwa.SetActive(true);
        m_Npcs[1].gameObject.SetActive(false);
        yield return new WaitForSeconds(0.1f);
        // Four steps of 10 units, 0.1 seconds apart, move it 40 units to the right of npc_2 before
        // it is removed.
        for (int i = 1; i < 5; i++)
        {
            Position.x += 10f;
            qingwa.transform.localPosition = Position;
            yield return new WaitForSeconds(0.1f);
        }
        UnitySingleton<AudioManager>.Instance.PlayAudio("qingwatiaoshui");
        qingwa.SetActive(false);
        UnityEngine.Object.DestroyImmediate(qingwa);

        // npc_2 stays hidden for 5 seconds after the splash sound, then comes back.
        yield return new WaitForSeconds(5f);
        m_Npcs[1].gameObject.SetActive(true);
      

        yield break;
    }

    IEnumerator ShowXieMu()
    {
        // Yields once before opening TheEnd and closing this window.
        yield return 10;
        UIManager.Instance.ShowUI("TheEnd");
        UIManager.Instance.CloseUI(this);
    }


    /// <summary>
    /// nLevel must be a valid index into m_Levels. The effects are parented to that button so they
    /// move with it.
    /// </summary>
    IEnumerator ShowUnlockLevel(int nLevel)
    {
        AudioManager.Instance.PlayAudio("guankakaiqi");
        GameObject Ani = UnitySingleton<ResManager>.Instance.LoadAnimationPrefab("buttonAni1");
        GameObject UpBtn = UnitySingleton<ResManager>.Instance.LoadAnimationPrefab("UpButton");

        if (UpBtn != null)
        {
            UpBtn = UnityEngine.Object.Instantiate<GameObject>(UpBtn);
        }
        if (Ani != null)
        {
            Ani = UnityEngine.Object.Instantiate<GameObject>(Ani);
        }
        Ani.transform.SetParent(m_Levels[nLevel].transform, false);
        UpBtn.transform.SetParent(m_Levels[nLevel].transform, false);

        UpBtn.transform.localPosition = new Vector3(-1, 8f, 0.0f);

        UpBtn.transform.localScale = new Vector3(130f, 130f, 130f);

        UpBtn.transform.GetComponent<SpriteRenderer>().sortingOrder = 3;

        Ani.transform.localPosition = new Vector3(0f, 86f, 0f);

        Ani.transform.localScale = new Vector3(50f, 70f, 1f);

        Ani.transform.GetComponent<SpriteRenderer>().sortingOrder = 3;

        Ani.SetActive(false);
        // UpButton shows for 1 second, then buttonAni1 for 0.5 seconds, and then both are
        // destroyed.
        UpBtn.SetActive(true);
        yield return new WaitForSeconds(1f);
        UpBtn.SetActive(false);
        Ani.SetActive(true);
        yield return new WaitForSeconds(0.5f);

        UnityEngine.Object.DestroyImmediate(UpBtn);
        UnityEngine.Object.DestroyImmediate(Ani);
        yield break;
    }


    IEnumerator ShowUnlockHideLevel()
    {
        // At least one cover is needed, since every effect is placed at the first cover's
        // position.
        if (m_ZheDangList.Count <= 0)
            yield break;

        GameObject caocong1 = UnitySingleton<ResManager>.Instance.LoadAnimationPrefab("caocong1");
        GameObject caocong2 = UnitySingleton<ResManager>.Instance.LoadAnimationPrefab("caocong2");
        GameObject caocong3 = UnitySingleton<ResManager>.Instance.LoadAnimationPrefab("caocong3");
        GameObject cat = UnitySingleton<ResManager>.Instance.LoadAnimationPrefab("cat");

        Vector3 Position = m_ZheDangList[0].transform.localPosition;

        if (caocong1 != null)
        {
            caocong1 = UnityEngine.Object.Instantiate<GameObject>(caocong1);
        }
        if (caocong2 != null)
        {
            caocong2 = UnityEngine.Object.Instantiate<GameObject>(caocong2);
        }
        if (caocong3 != null)
        {
            caocong3 = UnityEngine.Object.Instantiate<GameObject>(caocong3);
        }
        if (cat != null)
        {
            cat = UnityEngine.Object.Instantiate<GameObject>(cat);
        }


        caocong1.SetActive(false);
        caocong2.SetActive(false);
        caocong3.SetActive(false);
        cat.SetActive(false);

        caocong1.transform.GetComponent<SpriteRenderer>().sortingOrder = 3;
        caocong2.transform.GetComponent<SpriteRenderer>().sortingOrder = 3;
        caocong3.transform.GetComponent<SpriteRenderer>().sortingOrder = 3;
        // The cat's sorting order of 5 draws it above the grass sprites at 3.
        cat.transform.GetComponent<SpriteRenderer>().sortingOrder = 5;

        caocong1.transform.GetComponent<Animator>().speed = 2f;
        caocong2.transform.GetComponent<Animator>().speed = 2f;


        caocong1.transform.SetParent(m_ZheDangRoot, false);
        caocong2.transform.SetParent(m_ZheDangRoot, false);
        caocong3.transform.SetParent(m_ZheDangRoot, false);
        cat.transform.SetParent(m_ZheDangRoot, false);

        caocong1.transform.localScale = new Vector3(120f, 120f, 1f);
        caocong2.transform.localScale = new Vector3(120f, 120f, 1f);
        caocong3.transform.localScale = new Vector3(120f, 120f, 1f);
        cat.transform.localScale = new Vector3(25f, 25f, 1f);

        caocong1.transform.localPosition = Position;
        caocong2.transform.localPosition = Position;
        caocong3.transform.localPosition = Position;
        cat.transform.localPosition = Position;


        // Sequence: caocong2 for 0.5 seconds with one sound, then caocong1 for 0.5 seconds, then
        // the cat appears.
        caocong2.SetActive(true);
        AudioManager.Instance.PlayAudio("yingcangguanka3");
        yield return new WaitForSeconds(0.5f);
        caocong2.SetActive(false);
        caocong1.SetActive(true);
        AudioManager.Instance.PlayAudio("yingcangguanka2");
        yield return new WaitForSeconds(0.5f);
        cat.SetActive(true);
        AudioManager.Instance.PlayAudio("yingcangguanka1");
        // The cat walks ten steps of 20 units, 0.1 seconds apart, and ends 200 units to the right
        // of the cover. caocong1 gives way to caocong3 at step 3, and caocong3 disappears at step
        // 7.
        for (int i = 0; i < 10; i++)
        {
            if (i == 3)
            {
                caocong1.SetActive(false);
                caocong3.SetActive(true);
            }
            if (i == 7)
            {
                caocong3.SetActive(false);
            }
            Position.x += 20f;
            cat.transform.localPosition = Position;
            yield return new WaitForSeconds(0.1f);
        }
        cat.SetActive(false);

        // All four instances are destroyed, so each run spawns fresh copies.
        UnityEngine.Object.DestroyImmediate(caocong1);
        UnityEngine.Object.DestroyImmediate(caocong2);
        UnityEngine.Object.DestroyImmediate(caocong3);
        UnityEngine.Object.DestroyImmediate(cat);
        yield break;
    }
}
