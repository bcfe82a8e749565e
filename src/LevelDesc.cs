/*
 * Drives the level-introduction window. Init caches several child transforms and their starting
 * world positions. Each Show puts them back, loads the current level's description texture into
 * the "Image" child, and queues two coroutines on TaskManager: RunAni slides m_TextZhedang down
 * while its child image stays in place, and RunZhiZhenAni slides the cursor left to a stop chosen
 * by the level's cup type. ClickStartPaly queues StartPlay, which plays the button animation and
 * then calls OnClickStart to close this window and the chapter's level list and open
 * RotationModelUI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class LevelDesc : UIWindow {

    private Transform m_TextZhedang;
    private Transform m_TextTextrure;
    private Transform m_Cursor;
    /// <summary>
    /// World positions captured in Init; Show restores them so each showing replays the animations
    /// from the same start.
    /// </summary>
    private Vector3 m_TextBegin;
    private Vector3 m_TextTextureBegin;
    private Vector3 m_CursorBegin;
    /// <summary>
    /// Elapsed time of RunAni, held as a field and reset to 0 only when RunAni completes its 2.8 s
    /// loop.
    /// </summary>
    private float m_fAniTime;
    private Transform m_StartButton;
    private Animator m_StarAni;

    public override void Init(string szName)
    {
        m_TextZhedang = transform.Find("LevelDesc");
        if (m_TextZhedang == null)
        {
            Debug.LogError("not find zhedang");
        }
        // Missing children are only logged; every later use of these fields checks for null first.
        if(m_TextZhedang)
        {
            m_TextTextrure = m_TextZhedang.Find("Image");
            m_TextBegin = m_TextZhedang.position;
            if(m_TextTextrure == null)
            {
                Debug.LogError("not find TextImage");
            }
            else
            {
                m_TextTextureBegin = m_TextTextrure.position;
            }
        }

        m_StartButton = transform.Find("StartPlay");
        if(m_StartButton ==null)
        {
            Debug.LogError("not find m_StartButton");
        }

        Transform tStarAni = transform.Find("PlayButtonAni");
        if(tStarAni!=null)
        {
            m_StarAni = tStarAni.GetComponent<Animator>();
            if(m_StarAni == null)
            {
                Debug.LogError("not find m_StarAni");
            }
            else
            {
                // Kept hidden until StartPlay turns it on for the button animation.
                m_StarAni.gameObject.SetActive(false);
            }
        }
        else
        {
            Debug.LogError("not find StarAni");
        }

        m_Cursor = transform.Find("Cusor");
        if(m_Cursor == null )
        {
            Debug.LogError("not find Cursor");
        }
        else
        {
            m_CursorBegin = m_Cursor.position;
        }
        base.Init(szName);
    }

    public override void Show()
    {
        if(m_TextZhedang !=null)
        {
            m_TextZhedang.position = m_TextBegin;
        }
        if(m_TextTextrure !=null)
        {
            // The texture is named by the current level's LevelDescription; if loading returns
            // null the Image keeps whatever sprite it had.
            LevelData data = UnitySingleton<DataPool>.Instance.GetCurLevelData();
            Texture2D Tex = UnitySingleton<ResManager>.Instance.LoadTexture(data.LevelDescription);
            if (Tex != null)
            {
                m_TextTextrure.GetComponent<Image>().sprite = Sprite.Create(Tex, new Rect(0, 0, Tex.width, Tex.height), new Vector2(0.5f, 0.5f));
            }
            m_TextTextrure.position = m_TextTextureBegin;
        }
        if (m_Cursor != null)
        {
            m_Cursor.position = m_CursorBegin;
        }
        // Both animations are queued on every Show, starting from the positions just restored.
        UnitySingleton<TaskManager>.Instance.PushTask(RunAni());
        UnitySingleton<TaskManager>.Instance.PushTask(RunZhiZhenAni());
        base.Show();
    }

    public override void Hide()
    {
        base.Hide();
    }

    public void OnClickStart()
    {
        // Closes this window and the current chapter's "level_" list before opening
        // RotationModelUI.
        UnitySingleton<UIManager>.Instance.CloseUI(this);
        UnitySingleton<UIManager>.Instance.CloseUI("level_" + UnitySingleton < DataPool>.Instance.m_nCurChapter);
        UnitySingleton<UIManager>.Instance.ShowUI("RotationModelUI");
    }
    IEnumerator RunAni()
    {
        if(m_TextZhedang ==null || m_TextTextrure ==null)
        {
            yield break;
        }
        // Moves 500 units per second for 2.8 s, about 1400 units in all; writing back the child's
        // old position each frame keeps the image still while its parent moves.
        while(m_fAniTime <2.8f)
        {
            Vector3 old = m_TextTextrure.position;
            Vector3 new1 = m_TextZhedang.position;
            new1.y -= Time.deltaTime*500;
            m_TextZhedang.position = new1;
            m_TextTextrure.position = old;
            m_fAniTime += Time.deltaTime;
            yield return 1;
        }
        m_fAniTime = 0;
        yield return 1;
    }

    IEnumerator RunZhiZhenAni()
    {
        if (m_Cursor == null)
        {
            yield break;
        }
        float EndX = 0;
        CupType nCurLevelCup = UnitySingleton<DataPool>.Instance.GetCurLevelCupType();
        // With no cup the cursor stays at its start position.
        if(nCurLevelCup == CupType.CupNone)
        {
            yield break;
        }
        else if(nCurLevelCup == CupType.CopperCup)
        {
            EndX = -207;
        }
        else if(nCurLevelCup == CupType.SliverCup)
        {
            EndX = 40;
        }
        else
        {
            EndX = 291;
        }
       
        Vector3 v3CursorCur = m_Cursor.position;
        // Moves left 500 units per second until x reaches EndX, e.g. from x = 400 to EndX = 40
        // takes about 0.72 s; a cursor already at or left of EndX does not move.
        while (v3CursorCur.x > EndX)
        {
            v3CursorCur.x -= Time.deltaTime * 500;
            m_Cursor.position = v3CursorCur;
            yield return 2;
        }
    }

    IEnumerator StartPlay()
    {
        float fTime = 0;
        if(m_StartButton ==null || m_StarAni==null)
        {
            yield break;
        }
        // The static button is hidden while the Animator plays "playbutton", restored after about
        // 0.6 s, and OnClickStart follows a further 0.2 s later.
        m_StartButton.gameObject.SetActive(false);
        m_StarAni.gameObject.SetActive(true);
        m_StarAni.Play("playbutton");
        yield return 1;
        while(fTime<0.6f)
        {
            fTime += Time.deltaTime;
            yield return 1;
        }
        m_StartButton.gameObject.SetActive(true);
        m_StarAni.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        OnClickStart();
    }
    public void ClickStartPaly()
    {
        UnitySingleton<TaskManager>.Instance.PushTask(StartPlay());
    }
}
