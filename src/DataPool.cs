/*
 * Holds the central game state: the main player, the selected chapter and level (both zero-based),
 * the level tree and language table loaded from XML, and the saved audio and sensitivity settings.
 * Init creates the player. LoadAllConfig must follow, because it loads the XML, the player's own
 * data and the settings, and only then sets bLoadOk, which other scripts poll. When a level is
 * passed, OnLevelSucess advances progress, picks a cup from the remaining time, applies the
 * level's unlock rules and queues a LevelSucessEvent. Readers take those events from the front of
 * the queue.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataPool : UnitySingleton<DataPool>, IManager
{
    public Player m_Main;

    /// <summary>
    /// Index of the current level inside m_nCurChapter; Init resets both to 0, and every "Cur"
    /// method reads them.
    /// </summary>
    public int m_nCurChoseLevels;
    public int m_nCurChapter;

    /// <summary>
    /// Null until LoadAllConfig runs, so any method that reads it earlier fails.
    /// </summary>
    public LevelListData m_AllLevel;
    private bool bLoadAllConfig = false;
    public bool bLoadOk
    {
        get {
            return bLoadAllConfig;
        }
    }

    public bool bDebugMode = false;
    public bool bShowTouch = false;

    //多语言XML
    public LanguageData m_LuaguageChinese;

    // Use this for initialization
    public bool Init()
    {
        DontDestroyOnLoad(this);

        m_nCurChapter = 0;
        m_nCurChoseLevels = 0;
        m_Main = new Player();
        m_Main.Init();

        return true;
    }

    public Player GetMainPlayer()
    {
        return m_Main;
    }
    
    //当前账户成绩
    public float GetCurLevelScore()
    {
        return m_Main.GetLevelScore(m_nCurChapter, m_nCurChoseLevels);
    }

    //当前关卡加载完成事件列表
    CupType m_LevelSucessCupType;
    /// <summary>
    /// Returns the cup set by the latest OnLevelSucess whose level was in range; when the level was
    /// out of range, the earlier value stays.
    /// </summary>
    public CupType GetLevelSucessCup()
    {
        return m_LevelSucessCupType; 
    }

    List<LevelSucessEvent> m_LevelEventList = new List<LevelSucessEvent>();
    /// <summary>
    /// fTime is the time taken; both the stored pass time and the cup use LastTime minus fTime.
    /// </summary>
    public void OnLevelSucess(float fTime)
    {
        int nLevels = m_nCurChoseLevels;
        int nChapter = m_nCurChapter;
        int nChapterCount = GetCurChapterCount();

        LevelSucessEvent Event = new LevelSucessEvent();

        Event.m_nLevel = nLevels;
        Event.m_nChapter = m_nCurChapter;
        Event.m_fPassTime = fTime;

        //当前解锁
        if ((nLevels + 1) >= nChapterCount)
        {
            //解锁下个章节
            m_Main.SetMaxChapter(nChapter + 1);
        }
        else
        {
            // Taken while the next index is still inside the chapter. The other branch runs when
            // index+1 reaches the level count (index 4 of 5 levels) and unlocks chapter nChapter+1
            // instead.
            m_Main.SetCurMaxLevel(nLevels + 1);
        }

        // The rest runs only when the current chapter and level exist; otherwise the event is
        // queued with no unlock results.
        if (nChapter < m_AllLevel.m_ChaptersList.Count && nLevels < m_AllLevel.m_ChaptersList[nChapter].m_LevelList.Count)
        {
            //解锁下个玩法
            LevelData rLevelData = m_AllLevel.m_ChaptersList[m_nCurChapter].m_LevelList[m_nCurChoseLevels];

            // Stores the remaining time, not the time taken: LastTime 60 and fTime 45 store 15.
            m_Main.SetLevelpassTime(m_nCurChapter, m_nCurChoseLevels, rLevelData.LastTime - fTime);

            //计算杯子数量
            //当前解锁判断
            m_Main.CalcCupCount(m_nCurChapter);

            //狗牌
            m_LevelSucessCupType = ClacCupType(nChapter, nLevels, rLevelData.LastTime - fTime);

            for (int i = 0; i < rLevelData.m_UnLockList.Count; ++i)
            {
                UnLockData Data = rLevelData.m_UnLockList[i];
                // m_nRets stays null for any Type other than the three handled below.
                UnLockDataRet rUnLockData = new UnLockDataRet();
                rUnLockData.m_Type = Data.Type;
                if (Data.Type == "Level")
                {
                    // param1 and param2 are a 1-based chapter and level. They become 0-based and
                    // are clamped at 0, so a missing or non-numeric value maps to index 0.
                    // Example: "2","3" gives chapter 1, level 2.
                    int nUnlockChapter = 0;
                    int nUnLockLevel = 0;
                    int.TryParse(Data.param1, out nUnlockChapter);
                    int.TryParse(Data.param2, out nUnLockLevel);
                    nUnlockChapter -= 1;
                    nUnLockLevel -= 1;
                    if (nUnlockChapter < 0)
                    {
                        nUnlockChapter = 0;
                    }
                    if (nUnLockLevel < 0)
                    {
                        nUnLockLevel = 0;
                    }
                    bool bSucess = m_Main.SetLevelUnLock(nUnlockChapter, nUnLockLevel);
                    // Result layout for "Level": the success flag, then the 0-based chapter and
                    // level as text.
                    rUnLockData.m_nRets = new string[] { bSucess.ToString(), nUnlockChapter.ToString(), nUnLockLevel.ToString() };
                }
                if (Data.Type == "ZhenDang")
                {
                    bool bSucess = m_Main.SetZheDangUnLock(Data.param1);
                    // Result layout: the success flag, then param1 unchanged.
                    rUnLockData.m_nRets = new string[] { bSucess.ToString(), Data.param1 };
                }
                if (Data.Type == "CalaGoldCup")
                {
                    int nCurGoldCount = 0;
                    int nUnlockChapter = 0;
                    int nUnLockLevel = 0;

                    int.TryParse(Data.param1, out nCurGoldCount);
                    int.TryParse(Data.param2, out nUnlockChapter);
                    int.TryParse(Data.param3, out nUnLockLevel);
                    nUnlockChapter -= 1;
                    nUnLockLevel -= 1;
                    if (nUnlockChapter < 0)
                    {
                        nUnlockChapter = 0;
                    }
                    if (nUnLockLevel < 0)
                    {
                        nUnLockLevel = 0;
                    }
                    // Gold cups are counted in the chapter just played, not the one being
                    // unlocked. Only when that count reaches param1 is the level unlocked and
                    // param4 passed on; param1 "3" with 2 gold cups leaves bSucess false.
                    int nTempCount = m_Main.GetCupTypeCount(nChapter, CupType.GoldCup);
                    bool bSucess = false;
                    if (nTempCount >= nCurGoldCount)
                    {
                        bSucess = m_Main.SetLevelUnLock(nUnlockChapter, nUnLockLevel);
                        m_Main.SetZheDangUnLock(Data.param4);
                    }
                    // The parsed indices and param4 are reported even when nothing was unlocked.
                    rUnLockData.m_nRets = new string[] { bSucess.ToString(), nUnlockChapter.ToString(), nUnLockLevel.ToString(), Data.param4};

                }
                Event.m_UnLockDataRet.Add(rUnLockData);
            }
        }

        AddLevelEvent(Event);
    }



    public CupType GetCupType(int nChapter, int nLevel)
    {
        return m_Main.GetCupType(nChapter, nLevel);
    }

    public CupType GetCurLevelCupType()
    {
        return GetCupType(m_nCurChapter, m_nCurChoseLevels);
    }

    /// <summary>
    /// Maps a remaining time to a cup and checks both indices. A time of 0 gives CupNone, up to
    /// Score3 gives gold, up to Score2 gives silver, and anything higher gives copper. With Score3
    /// 30 and Score2 60, 20 → gold, 45 → silver, 90 → copper. Out-of-range indices also give
    /// CupNone.
    /// </summary>
    public CupType CalcaTupType(int nChapter, int nLevel, float fTime)
    {
        if (m_AllLevel.m_ChaptersList.Count > nChapter
           && m_AllLevel.m_ChaptersList[nChapter].m_LevelList.Count > nLevel)
        {
            LevelData rLevelData = m_AllLevel.m_ChaptersList[nChapter].m_LevelList[nLevel];
            if (fTime == 0)
            {
                return CupType.CupNone;
            }
            if (fTime <= rLevelData.Score3)
            {
                return CupType.GoldCup;
            }
            else if (fTime <= rLevelData.Score2)
            {
                return CupType.SliverCup;
            }
            else
            {
                return CupType.CopperCup;
            }
        }
        return CupType.CupNone;
    }

    //音量设置相关
    public const string m_musicvolumKey = "musicvolumkey";
    public const string m_SensitivityKey = "SensitivityKey";

    public float m_fVolum = 50.0f;
    public float m_fVolumb = 50.0f;
    /// <summary>
    /// Both volumes come from the single music key and default to 100; sensitivity goes into
    /// m_TestX and defaults to 5. Sets the flag that AudioManager checks before applying volume
    /// changes.
    /// </summary>
    public void LoadGameSetting()
    {
        m_fVolum = m_fVolumb = 100.0f;
        m_TestX = 5.0f;
        if (PlayerPrefs.HasKey(m_musicvolumKey))
        {
            m_fVolum = m_fVolumb = PlayerPrefs.GetFloat(m_musicvolumKey);
        }
        if (PlayerPrefs.HasKey(m_SensitivityKey))
        {
            m_TestX = PlayerPrefs.GetFloat(m_SensitivityKey);
        }
        m_bLoadGameSetting = true;
    }
    bool m_bLoadGameSetting = false;
    public bool IsLoadGameSetting()
    {
        return m_bLoadGameSetting;
    }
    public void SaveGameSetting()
    {        
        // Only m_fVolumb is written under the music key, so after the next load both volumes take
        // that value.
        PlayerPrefs.SetFloat(m_musicvolumKey, m_fVolumb);
        PlayerPrefs.SetFloat(m_SensitivityKey, m_TestX);
    }

    //表格
    public LanguageType m_CurLanguageType = LanguageType.LT_CHINESE;
    public float m_TestY = 10.0f;
    public float m_TestX = 5.0f;
    public float m_TestIN = 10.0f;
    public float m_TestInS = 1.1f;

    public float m_fModelScale = 1.0f;

    /////////////////////////////////////////////////////////////////////
    public void LoadAllConfig()
    {
        // Order matters here. m_Main must already exist from Init, the language table is parsed
        // before anything looks strings up, and bLoadAllConfig is set last so bLoadOk becomes true
        // only after every step.
        m_AllLevel = LoadXmlData<LevelListData>("LevelData.xml");
        m_LuaguageChinese = LoadXmlData<LanguageData>("LanguageChinese.xml");
        m_LuaguageChinese.ParseStr();
        m_Main.LoadMyData();
        LoadGameSetting();
        bLoadAllConfig = true;
    }

    public LevelData GetCurLevelData()
    {
        if (m_nCurChapter < m_AllLevel.m_ChaptersList.Count
                && m_nCurChoseLevels < m_AllLevel.m_ChaptersList[m_nCurChapter].m_LevelList.Count)
        {
            return m_AllLevel.m_ChaptersList[m_nCurChapter].m_LevelList[m_nCurChoseLevels];
        }
        Debug.LogError("没有找到当前关卡信息 levelId : " + m_nCurChoseLevels + " chapterId:" +m_nCurChapter);
        return null;
    }

    public int GetCurChapterCount()
    {
        if (m_nCurChapter < m_AllLevel.m_ChaptersList.Count)
        {
            return m_AllLevel.m_ChaptersList[m_nCurChapter].m_LevelList.Count;
        }
        return 0;
    }

    public string GetString(int nIndex, params object[] parms)
    {
        string szRet = string.Empty;
        // LT_ENGLISH leaves the result empty, and any other value falls back to the Chinese table.
        switch (m_CurLanguageType)
        {
            case LanguageType.LT_CHINESE:
                if (m_LuaguageChinese != null)
                {
                    szRet = m_LuaguageChinese.GetString(nIndex, parms);
                }
                break;
            case LanguageType.LT_ENGLISH:
                break;
            default:
                if (m_LuaguageChinese != null)
                {
                    szRet = m_LuaguageChinese.GetString(nIndex, parms);
                }
                break;
        }
        return szRet;
    }

    public int GetAllChapterCount()
    {
        return m_AllLevel.m_ChaptersList.Count;
    }

    public int GetChapterLevelCount( int nChapter)
    {
        // Returns 0 for an index past the end; a negative index is not caught here.
        if (nChapter >= m_AllLevel.m_ChaptersList.Count)
        {
            return 0;
        }
        return m_AllLevel.m_ChaptersList[nChapter].m_LevelList.Count;
    }

    public int GetLevelUnLockType(int nChapter, int nLevel)
    {
        if (nChapter < m_AllLevel.m_ChaptersList.Count && nLevel < m_AllLevel.m_ChaptersList[nChapter].m_LevelList.Count)
        {
            LevelData rLevel = m_AllLevel.m_ChaptersList[nChapter].m_LevelList[nLevel];
            return rLevel.UnLockType;
        }
        return 0;
    }


    public T LoadXmlData<T>(string szXml)
    {
        TextAsset asset = UnitySingleton<ResManager>.Instance.LoadXml(szXml);

        T rValue = MyXML.LoadXml<T>(asset);
        return rValue;
    }

    /// <summary>
    /// Runs only in the Windows editor. Writes the current level tree to
    /// StreamingAssets/Windows/Test.xml under the data path, creating the folder first.
    /// </summary>
    public void SaveShouji()
    {
        if (Application.platform != RuntimePlatform.WindowsEditor)
        {
            return;
        }
        string path = Application.dataPath + "/StreamingAssets/Windows/";
        if (!System.IO.Directory.Exists(path))
        {
            System.IO.Directory.CreateDirectory(path);
        }

        MyXML.SaveXml<LevelListData>(m_AllLevel, path + "Test.xml");
    }

    public enum LanguageType
    {
        LT_CHINESE,
        LT_ENGLISH
    }

    public void AddLevelEvent( LevelSucessEvent LevelEvent)
    {
        m_LevelEventList.Add(LevelEvent);
    }

    /// <summary>
    /// Peeks without removing; pairing it with RemoveFirstEvent consumes events in the order
    /// OnLevelSucess queued them. Returns null when the queue is empty.
    /// </summary>
    public LevelSucessEvent GetFirstEvent()
    {
        if (m_LevelEventList.Count > 0)
        {
            return m_LevelEventList[0];
        }
        return null;
    }
    
    public void RemoveFirstEvent()
    {
        if (m_LevelEventList.Count > 0)
        {
            m_LevelEventList.RemoveAt(0);
        }
    }

    /// <summary>
    /// Uses the same thresholds as CalcaTupType but without range checks, so both indices must
    /// already be valid. OnLevelSucess calls it only after checking them.
    /// </summary>
    public CupType ClacCupType(int nChper, int nLevel, float fTime)
    {
        LevelData rLevelData = UnitySingleton<DataPool>.Instance.m_AllLevel.m_ChaptersList[nChper].m_LevelList[nLevel];
        if (fTime == 0)
        {
            return CupType.CupNone;
        }
        if (fTime <= rLevelData.Score3)
        {
            return CupType.GoldCup;
        }
        else if (fTime <= rLevelData.Score2)
        {
            return CupType.SliverCup;
        }
        else
        {
            return CupType.CopperCup;
        }
    }
}

/// <summary>
/// Outcome of one unlock rule: m_Type copies the rule's Type, and m_nRets holds the results as text
/// in the per-type layout that OnLevelSucess builds.
/// </summary>
public class UnLockDataRet
{
    public string m_Type;
    public string[] m_nRets;
}

public class LevelSucessEvent
{
    public int m_nChapter;
    public int m_nLevel;
    public float m_fPassTime;
    //获奖类型
    public List<UnLockDataRet> m_UnLockDataRet = new List<UnLockDataRet>();

}
