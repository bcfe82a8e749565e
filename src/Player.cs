/*
 * Holds the player's progress in memory and copies it into PlayerPrefs. Player keeps the unlocked
 * chapter and level, one ChapterMyData per chapter with a LevelMyData per level, plus a
 * ZheDangData list and DaoJuData item counts. LoadMyData builds these maps from DataPool's chapter
 * and level counts, so DataPool must already hold them when it runs. Each setter changes the
 * in-memory object first and then writes that object's GetData string under its key. LevelMyData,
 * ZheDangData and DaoJuData each turn into a comma-separated string that their own SetData parses
 * back.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine;

public class Player
{
    //保存我的数据用的key
    public const string PlayerCurLevel = "CurLevel";
    public const string PlayerCurChapter = "CurChapter";
    //折挡保存用的key
    public const string PlayerZheDangKey = "PlayerZheDangData";
    public const string PlayerDaoJuCountKey = "PlayerDaoJu";

    //游戏最多支持的章节数
    public const int ChapterMaxLevel = 11; 
    
    //玩家的基本数据
    public bool bFirstPlayer;   //是否是第一次玩游戏
    /// <summary>
    /// Furthest unlocked level inside chapter m_nChapter; GetCurMaxLevel treats every earlier
    /// chapter as fully unlocked.
    /// </summary>
    public int m_nLevel;    //当前关
    /// <summary>
    /// Highest unlocked chapter index; SetMaxChapter only raises it.
    /// </summary>
    public int m_nChapter;  //当前章

    //玩家各个章节的数据
    private Dictionary<int, ChapterMyData> m_MyAllLevelData = new Dictionary<int, ChapterMyData>();
    private ZheDangData m_ZheDang = new ZheDangData();
    private DaoJuData m_DaoJuData = new DaoJuData();

    public Player()
    {
        
    }

    //每次重新登陆软件都初始化
    public void Init()
    {
        // LoadMyData overwrites these only when the saved keys exist, so a fresh install starts at
        // chapter 0, level 0.
        m_nLevel = 0;
        m_nChapter = 0;
    }

    //保存和读取与我相关的数据
    public void LoadMyData()
    {
        //是不是第一次玩这个游戏
        if (PlayerPrefs.HasKey(PlayerCurLevel))
        {
            m_nLevel = PlayerPrefs.GetInt(PlayerCurLevel);
        }

        if(PlayerPrefs.HasKey(PlayerCurChapter))
        {
            m_nChapter = PlayerPrefs.GetInt(PlayerCurChapter);
        }
        
        int nchapMax = UnitySingleton<DataPool>.Instance.GetAllChapterCount();
        // A first player is detected by the missing record for chapter 0, level 0, not by the
        // progress keys above; such a player gets five of each starting item at the end of this
        // method.
        bFirstPlayer = (PlayerPrefs.HasKey("Level_0_0")) ? false : true;
        for (int i = 0; i < nchapMax; i++)
        {
            ///初始化各个章节的玩家数据
            ChapterMyData cd = new ChapterMyData();
            cd.m_nChapterId = i;

            int nLevelCount = UnitySingleton<DataPool>.Instance.GetChapterLevelCount(i);
            for (int j = 0; j < nLevelCount; j++)
            {
                // Keys follow Level_chapter_level; for example chapter 2, level 7 is "Level_2_7".
                // SetLevelpassTime, SetLevelUnLock and SaveAll build the same pattern.
                string szKey = string.Format("Level_{0}_{1}", i, j);
                LevelMyData ld = new LevelMyData();
                if (PlayerPrefs.HasKey(szKey))
                {
                    ld.SetData(PlayerPrefs.GetString(szKey));
                }
                // Every level gets an entry even without saved data, so keys run 0..nLevelCount-1
                // with no gaps, which ChapterMyData.CalcCupCount relies on when it reads by
                // position.
                cd.m_AllLevelData.Add(j, ld);
            }
            cd.CalcCupCount();
            m_MyAllLevelData.Add(i, cd);
        }

        //初始化折挡相关数据
        if (PlayerPrefs.HasKey(PlayerZheDangKey))
        {
            m_ZheDang.SetData(PlayerPrefs.GetString(PlayerZheDangKey));
        }
        //初始化道具数据
        if (PlayerPrefs.HasKey(PlayerDaoJuCountKey))
        {
            m_DaoJuData.SetData(PlayerPrefs.GetString(PlayerDaoJuCountKey));
        }

        //第一次登陆送点数
        if (bFirstPlayer)
        {
            // These go through AddItemCount, so the granted counts are written to PlayerPrefs at
            // once.
            AddItemCount("PassShade", 5);
            AddItemCount("TimeAdd", 5);
            AddItemCount("ChangeShade", 5);
        }
    }

    //得到某关的分数
    public float GetLevelScore(int nChapter, int nlevel)
    {
        if (!m_MyAllLevelData.ContainsKey(nChapter))
        {
            // A chapter or level that is not found scores 0, the same value as a level never
            // passed.
            return 0;
        }
        if (!m_MyAllLevelData[nChapter].m_AllLevelData.ContainsKey(nlevel))
        {
            return 0;
        }
        // The score is the stored best pass time, where 0 means not passed yet.
        return m_MyAllLevelData[nChapter].m_AllLevelData[nlevel].GetPassTime();
    }

    //得到某一章的关卡解锁情况
    public int GetCurMaxLevel(int nChapter)
    {
        if (nChapter < m_nChapter)
        {
            // Earlier chapters report all their levels; a chapter with 12 levels returns 12. The
            // current chapter returns m_nLevel, and later chapters return 0.
            return m_MyAllLevelData[nChapter].m_AllLevelData.Count;
        }
        else if (nChapter == m_nChapter)
        {
            return m_nLevel;
        }

        return 0;
    }

    //设置最新的解锁情况
    public void SetCurMaxLevel(int nLevel)
    {
        if (m_nChapter >= m_MyAllLevelData.Count)
        {
            return;
        }
        // Levels at or past the chapter's count are ignored, which keeps m_nLevel within
        // 0..count-1 for the current chapter.
        if (nLevel >= m_MyAllLevelData[m_nChapter].m_AllLevelData.Count)
        {
            return;
        }

        m_nLevel = nLevel;
        PlayerPrefs.SetInt(PlayerCurLevel, m_nLevel);
    }

    public int GetMaxChapter()
    {
        return m_nChapter;
    }

    //设置最新解锁的章节
    public void SetMaxChapter(int nChapter)
    {
        if (nChapter >= m_MyAllLevelData.Count)
        {
            return;
        }

        // Only forward moves are accepted. m_nChapter is changed first, so SetCurMaxLevel(0)
        // checks level 0 against the new chapter and saves the reset level.
        if (nChapter > m_nChapter)
        {
            m_nChapter = nChapter;
            
            ///保存数据
            SetCurMaxLevel(0);
            PlayerPrefs.SetInt(PlayerCurChapter, m_nChapter);
        }
    }

    //得到s关卡的解锁情况
    public LevelMyData GetLevelData(int nChapter, int nLevel)
    {
        // Returns null when either the chapter or the level is not found.
        if (m_MyAllLevelData.ContainsKey(nChapter) && m_MyAllLevelData[nChapter].m_AllLevelData.ContainsKey(nLevel))
        {
            return m_MyAllLevelData[nChapter].m_AllLevelData[nLevel];
        }
        else
        {
            return null;
        }
    }

    //设置关卡通过关卡的时间
    public void SetLevelpassTime(int nChapter, int nLevel, float fTime)
    {
        if (m_MyAllLevelData.ContainsKey(nChapter) && m_MyAllLevelData[nChapter].m_AllLevelData.ContainsKey(nLevel))
        {
            LevelMyData ld = m_MyAllLevelData[nChapter].m_AllLevelData[nLevel];
            // Only a first pass (stored 0) or a faster time replaces the record, and only then is
            // the string saved. For example, a stored 40.0 is replaced by 35.2 but not by 41.0.
            if (ld.GetPassTime() == 0 || fTime < ld.GetPassTime())
            {
                // This is the same object as ld, so the GetData call below already sees the new
                // time.
                m_MyAllLevelData[nChapter].m_AllLevelData[nLevel].SetPassTime(fTime);

                string szKey = string.Format("Level_{0}_{1}", nChapter, nLevel);
                PlayerPrefs.SetString(szKey, ld.GetData());
            }
        }
    }

    //检查某关卡是否解锁
    public bool GetLevelUnLock(int nChapter, int nLevel)
    {
        if (m_MyAllLevelData.ContainsKey(nChapter) && m_MyAllLevelData[nChapter].m_AllLevelData.ContainsKey(nLevel))
        {
            LevelMyData ld = m_MyAllLevelData[nChapter].m_AllLevelData[nLevel];
            return ld.GetbUnLock();
        }
        return false;
    }

    //解锁某关卡
    public bool SetLevelUnLock(int nChapter, int nLevel)
    {
        if (m_MyAllLevelData.ContainsKey(nChapter) && m_MyAllLevelData[nChapter].m_AllLevelData.ContainsKey(nLevel))
        {
            LevelMyData ld = m_MyAllLevelData[nChapter].m_AllLevelData[nLevel];
            // Returns true only when a level changes from locked to unlocked; a level that is
            // already unlocked causes no write.
            if (!ld.GetbUnLock())
            {
                ld.SetLock(true);
                string szKey = string.Format("Level_{0}_{1}", nChapter, nLevel);
                PlayerPrefs.SetString(szKey, ld.GetData());

                return true;
            }
        }
        return false;
    }

    //计算几何以存章节的杯子类型数量
    public void CalcCupCount(int nChapter)
    {
        if (m_MyAllLevelData.ContainsKey(nChapter))
        {
            m_MyAllLevelData[nChapter].CalcCupCount();
        }
    }

    //得到杯子类型的数量
    public int GetCupTypeCount(int nChapter, CupType tType)
    {
        if (m_MyAllLevelData.ContainsKey(nChapter))
        {
            return m_MyAllLevelData[nChapter].GetCupCount(tType);
        }
        return 0;
    }

    //得到杯子数据
    public CupType GetCupType(int nChapter, int nLevel)
    {
        if (m_MyAllLevelData.ContainsKey(nChapter))
        {
            // Only the chapter is checked here; the level index goes straight to ChapterMyData.
            return m_MyAllLevelData[nChapter].GetLevelCupType(nLevel);
        }
        return CupType.CupNone;
    }

    //解锁折挡
    public bool SetZheDangUnLock(string szName)
    {
        if (m_ZheDang.SetUnLock(szName))
        {
            // The list is saved only when the name was new, as SetUnLock reports.
            PlayerPrefs.SetString(PlayerZheDangKey, m_ZheDang.GetData());
            return true;
        }
        return false;
    }

    //折挡是否解锁
    public bool GetZheDangUnLock(string szName)
    {
        return m_ZheDang.IsUnLock(szName);
    }

	//手动保存所有数据
    public void SaveAll()
    {
        PlayerPrefs.SetInt(PlayerCurLevel, m_nLevel);
        PlayerPrefs.SetInt(PlayerCurChapter, m_nChapter);

        // Writes chapters 0 through m_nChapter: every level of earlier chapters, and only levels
        // 0..m_nLevel of the current one. For example, with m_nChapter 1 and m_nLevel 3 it writes
        // all of chapter 0 plus Level_1_0 to Level_1_3.
        for (int i = 0; i <= m_nChapter; i++)
        {
            ChapterMyData cmd = m_MyAllLevelData[i];
            // The loop below is inclusive, so the last index is Count - 1.
            int nLevelcount = cmd.m_AllLevelData.Count - 1;
            if (i == m_nChapter)
            {
                nLevelcount = m_nLevel;
            }
            for (int j = 0; j <= nLevelcount; j++)
            {
                LevelMyData lmd = cmd.m_AllLevelData[j];
                string szKey = string.Format("Level_{0}_{1}", i, j);
                PlayerPrefs.SetString(szKey, lmd.GetData());
            }
        }
        //保存折挡数据
        PlayerPrefs.SetString(PlayerZheDangKey, m_ZheDang.GetData());
        //保存道具数据
        PlayerPrefs.SetString(PlayerDaoJuCountKey, m_DaoJuData.GetData());
    }

    //添加物品数量
    public void AddItemCount(string szItem, int nCount)
    {
        // Each change is stored right away rather than waiting for SaveAll.
        m_DaoJuData.AddItemCount(szItem, nCount);
        PlayerPrefs.SetString(PlayerDaoJuCountKey, m_DaoJuData.GetData());
    }

    //删除物品数量
    public void DelItemCount(string szItem, int nCount)
    {
        m_DaoJuData.DelItemCount(szItem, nCount);
        PlayerPrefs.SetString(PlayerDaoJuCountKey, m_DaoJuData.GetData());
    }

    //得到物品数量
    public int GetItemCount(string szItem)
    {
        // For an unknown item, DaoJuData.GetItemCount adds a zero entry, so this read can change
        // what later gets saved.
        return m_DaoJuData.GetItemCount(szItem);
    }
}


//章节玩家数据
public class ChapterMyData
{
    public int m_nChapterId;
    public Dictionary<int, LevelMyData> m_AllLevelData;//本章节所有的关卡信息
    /// <summary>
    /// One counter per CupType value below CupMax, read by the enum's integer value in GetCupCount.
    /// </summary>
    private int[] m_CupTypeCount = new int[(int)CupType.CupMax]; //本章节金木水火杯的所获得的数量


    public ChapterMyData()
    {
        m_AllLevelData = new Dictionary<int, LevelMyData>();
        m_CupTypeCount = new int[(int)CupType.CupMax];
        m_nChapterId = 0;
    }

    //计算各个类型的杯子数量
    public void CalcCupCount()
    {
        // Only indexes 0 to 2 are cleared before the recount, matching the three slots the loop
        // fills.
        m_CupTypeCount[0] = 0;
        m_CupTypeCount[1] = 0;
        m_CupTypeCount[2] = 0;

        // Levels are read by position i from both DataPool's chapter list and m_AllLevelData, so
        // both must hold this chapter's levels under 0..Count-1 in the same order.
        for (int i = 0; i < m_AllLevelData.Count; i++)
        {
            LevelData ld = UnitySingleton<DataPool>.Instance.m_AllLevel.m_ChaptersList[m_nChapterId].m_LevelList[i];
            float ftime = m_AllLevelData[i].GetPassTime();
            // A time of 0 means not passed and adds no cup.
            if (ftime == 0)
            {
                continue;
            }
            // A time at or under Score3 counts in slot 0, at or under Score2 in slot 1, and
            // anything else in slot 2. For example, with Score3 30 and Score2 60, a time of 45 is
            // above 30 but within 60, so it lands in slot 1.
            if (ftime <= ld.Score3)
            {
                m_CupTypeCount[0]++;
            }
            else if (ftime <= ld.Score2)
            {
                m_CupTypeCount[1]++;
            }
            else
            {
                m_CupTypeCount[2]++;
            }
        }
    }

    //得到杯子的分数
    public int GetCupCount(CupType tType)
    {
        return m_CupTypeCount[(int)tType];
    }

    //计算这一关的杯子的类型
    public CupType GetLevelCupType(int nLevel)
    {
        // The cup type is worked out by DataPool from the stored pass time, so a level not passed
        // yet passes in 0.
        return UnitySingleton<DataPool>.Instance.ClacCupType(m_nChapterId, nLevel, m_AllLevelData[nLevel].GetPassTime());
    }
}

//关卡玩家数据
public class LevelMyData
{
    /// <summary>
    /// Best pass time, where 0 means not passed yet.
    /// </summary>
    private float m_fPassTime;
    private bool m_bUnLock;

    public LevelMyData()
    {
        m_fPassTime = 0;
        m_bUnLock = false;
    }

    //得到过某关的数据
    public string GetData()
    {
        // Stored as "time,unlock", for example "30.5,True", whatever the device's number format.
        string szData = string.Format(CultureInfo.InvariantCulture, "{0},{1}", m_fPassTime, m_bUnLock);
        return szData;
    }

    //设置某关的数据
    public void SetData(string szData)
    {
        // A string with fewer than two comma-separated parts is ignored and the defaults stay. A
        // part that fails to parse sets its field to 0 or false, because TryParse writes the
        // default on failure.
        string[] szAllValue = szData.Split(',');
        if (szAllValue.Length < 2)
        {
            return;
        }

        float.TryParse(szAllValue[0], NumberStyles.Float, CultureInfo.InvariantCulture, out m_fPassTime);
        // bool.TryParse accepts the "True"/"False" text that GetData writes from the bool.
        bool.TryParse(szAllValue[1], out m_bUnLock);
    }

    //得到时间
    public float GetPassTime()
    {
        return m_fPassTime;
    }

    //设置时间
    public void SetPassTime(float fTime)
    {
        // Keeps the lower time, with 0 counted as empty. For example, 50 then 42 stores 42, while
        // 42 then 50 keeps 42.
        if (m_fPassTime == 0 || fTime <= m_fPassTime)
        {
            m_fPassTime = fTime;
        }
    }

    //得到关卡是否解锁
    public bool GetbUnLock()
    {
        return m_bUnLock;
    }

    //解锁关卡
    public void SetLock(bool bUnLock)
    {
        // The argument is stored as is, so SetLock(true) unlocks the level.
        m_bUnLock = bUnLock;
    }
}

//折挡数据
public class ZheDangData
{
    private List<string> m_UnLockZheDangList; //已解锁的折挡名称列表
    
    public ZheDangData()
    {
        m_UnLockZheDangList = new List<string>();
    }

    //得到折挡的数据
    public string GetData()
    {
        // Joins the names with commas; for example ["a","b"] gives "a,b", and an empty list gives
        // an empty string.
        string szData = string.Empty;
        for (int i = 0; i < m_UnLockZheDangList.Count;i++) 
        {
            if (i == 0)
            {
                szData += m_UnLockZheDangList[i];
            }
            else
            {
                szData += "," + m_UnLockZheDangList[i];
            }
        }

        return szData;
    }

    //初始化数据
    public void SetData(string szData)
    {
        string[] AllZheDangData = szData.Split(',');
        if (AllZheDangData.Length < 1)
        {
            return;
        }

        // Names are appended without clearing the list or checking for repeats, and an empty input
        // string adds one empty name.
        for (int i = 0; i < AllZheDangData.Length; i++)
        {
            m_UnLockZheDangList.Add(AllZheDangData[i]);
        }
    }

    //判断某个折挡是解锁
    public bool IsUnLock(string szName)
    {
        for (int i = 0; i < m_UnLockZheDangList.Count; i++)
        {
            if (m_UnLockZheDangList[i] == szName)
            {
                return true;
            }
        }
        return false;
    }

    //解锁折挡
    public bool SetUnLock(string szName)
    {
        // Returns false for a name already in the list, so through this path each name is stored
        // once and the caller saves only on true.
        for (int i = 0; i < m_UnLockZheDangList.Count; i++)
        {
            if (m_UnLockZheDangList[i] == szName)
            {
                return false;
            }
        }
        m_UnLockZheDangList.Add(szName);
        return true;
    }
}

//道具数据
public class DaoJuData
{
    private Dictionary<string, int> m_DaojuCount = new Dictionary<string,int>();          //存储玩家对应的道具
    public DaoJuData()
    {
     
    }

    //得到道具
    public string GetData()
    {
        // Writes name_count pairs joined by commas in dictionary enumeration order; for example
        // PassShade 5 and TimeAdd 3 give "PassShade_5,TimeAdd_3".
        string szData = string.Empty;
        int i = 0;
        foreach (KeyValuePair<string, int> kg in m_DaojuCount)
        {
            if (i == 0)
            {
                szData += string.Format("{0}_{1}", kg.Key, kg.Value);
            }
            else
            {
                szData += string.Format(",{0}_{1}", kg.Key, kg.Value);
            }
            i++;
        }

        return szData;
    }

    //初始化数据
    public void SetData(string szData)
    {
        string[] AllZheDangData = szData.Split(',');
        if (AllZheDangData.Length < 1)
        {
            return;
        }

        for (int i = 0; i < AllZheDangData.Length; i++)
        {
            // Only the text before the first underscore and the text between the first and second
            // underscores are used. Entries without an underscore are skipped, an unparsable count
            // becomes 0, and an existing item is overwritten rather than added to.
            string[] value = AllZheDangData[i].Split('_');
            if (value.Length < 2)
            {
                continue;
            }
            int nTemp = 0;
            int.TryParse(value[1], out nTemp);
            m_DaojuCount[value[0]] = nTemp;
        }
    }

    //添加道具
    public void AddItemCount(string szItem, int nCount)
    {
        // A known item is increased; an unknown one is created with nCount as its starting value.
        if (m_DaojuCount.ContainsKey(szItem))
        {
            m_DaojuCount[szItem] += nCount;
        }
        else
        {
            SetItemCount(szItem, nCount);
        }
    }

    //删除道具
    public void DelItemCount(string szItem, int nCount)
    {
        if (m_DaojuCount.ContainsKey(szItem))
        {
            m_DaojuCount[szItem] -= nCount;
            // Counts never go below 0; for example, 2 minus 5 stores 0. An unknown item is created
            // with 0.
            if (m_DaojuCount[szItem] < 0)
            {
                m_DaojuCount[szItem] = 0;
            }
        }
        else
        {
            SetItemCount(szItem, 0);
        }
    }

    //设置道具数量
    public void SetItemCount(string szItem, int nCount)
    {
        m_DaojuCount[szItem] = nCount;
    }

    //得到道具，没有就设置零
    public int GetItemCount(string szItem)
    {
        if (m_DaojuCount.ContainsKey(szItem))
        {
            return m_DaojuCount[szItem];
        }
        else
        {
            // Reading an unknown item creates it with count 0, so it appears in the next GetData
            // output.
            m_DaojuCount[szItem] = 0;
            return 0;
        }
    }
}
