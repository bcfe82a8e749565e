/*
 * Defines the XML shapes that XmlSerializer reads: a language table of indexed strings, and a
 * level tree of chapters, levels, target rotations and unlock rules. Each value sits in a private
 * field behind a property marked as an XML attribute, while child elements are public lists that
 * the serializer fills. LanguageData is the only type with behaviour. After loading, ParseStr
 * moves its entries into a lookup keyed by index, and GetString then formats the stored text with
 * the given arguments.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;


//多语言文件
[XmlRoot("Language")]
public class LanguageData
{
    [XmlElement("Data")]
    public List<StringData> m_StringList = new List<StringData>();
    /// <summary>
    /// Filled only by ParseStr, so GetString finds nothing until ParseStr has run.
    /// </summary>
    Dictionary<int, string> m_StrDic = new Dictionary<int, string>();

    /// <summary>
    /// Drains m_StringList from the front into m_StrDic, so the list is empty afterwards and a
    /// second call adds nothing. An entry with a null string is logged and dropped. When an index
    /// repeats, the first entry wins and later ones are only logged. Example: entries (1,"A"),
    /// (1,"B"), (2,null) leave only 1→"A".
    /// </summary>
    public void ParseStr()
    {
        while (m_StringList.Count > 0)
        {
            StringData rData = m_StringList[0];
            if (rData.szStr == null)
            {
                Debug.LogError("ParseStr Error nIndex: " + rData.nIndex + "  string is null");
                m_StringList.Remove(rData);
                continue;
            }
            if (!m_StrDic.ContainsKey(rData.nIndex))
            {
                m_StrDic.Add(rData.nIndex, rData.szStr);
            }
            else
            {
                Debug.LogError("nIndex : " + rData.nIndex + " has exit!!");
            }
            m_StringList.Remove(rData);
        }
    }

    /// <summary>
    /// Runs string.Format on the stored text with prams, so the text's {0}, {1}… placeholders must
    /// match the arguments; "Level {0}" with 3 gives "Level 3". An unknown index logs an error and
    /// returns an empty string.
    /// </summary>
    public string GetString(int nIndex, params object[] prams)
    {
        string szRet = string.Empty;
        if (m_StrDic.ContainsKey(nIndex))
        {
            szRet = m_StrDic[nIndex];
        }
        else
        {
            Debug.LogError("GetString Error not found this index : " + nIndex);
            return szRet;
        }

        string szResult = string.Format(szRet, prams);

        return szResult;
    }

}

[XmlRoot("Data")]
public class StringData
{
    int m_nIndex;
    string m_szStr;

    [XmlAttribute("Index")]
    public int nIndex
    {
        set
        {
            m_nIndex = value;
        }
        get
        {
            return m_nIndex;
        }
    }

    [XmlAttribute("String")]
    public string szStr
    {
        set
        {
            m_szStr = value;
        }
        get
        {
            return m_szStr;
        }
    }
}

/// <summary>
/// Root of the level file; DataPool indexes its chapters from zero in file order.
/// </summary>
[XmlRoot("LevelDesc")]
public class LevelListData
{
    [XmlElement("Chapter")]
    public List<ChapterData> m_ChaptersList = new List<ChapterData>();
}

[XmlRoot("Chapter")]
public class ChapterData
{
    int m_nId;
    string m_szName;
    string m_szDesc;

    [XmlAttribute("Id")]
    public int Id
    {
        set
        {
            m_nId = value;
        }
        get
        {
            return m_nId;
        }
    }

    [XmlAttribute("ChapterName")]
    public string ChapterName
    {
        set
        {
            m_szName = value;
        }
        get
        {
            return m_szName;
        }
    }

    [XmlAttribute("ChapterDesc")]
    public string ChapterDesc
    {
        set
        {
            m_szDesc = value;
        }
        get
        {
            return m_szDesc;
        }
    }

    [XmlElement("Level")]
    public List<LevelData> m_LevelList = new List<LevelData>();
}

/// <summary>
/// One level: its time allowance, model, step count, score thresholds, unlock type, target
/// rotations, and the unlock rules DataPool runs when the level is passed.
/// </summary>
[XmlRoot("Level")]
public class LevelData
{
    int m_nLevel;
    string m_szName;
    string m_szDesc;
    /// <summary>
    /// DataPool treats this as the time allowance; on success it stores and scores LastTime minus
    /// the time played.
    /// </summary>
    float m_fLastTime;
    string m_szModelName; //加载模型
    int m_nStepCount; //最大步数
    /// <summary>
    /// DataPool compares the remaining time with Score3 to award gold and with Score2 to award
    /// silver.
    /// </summary>
    int m_Score1; //最高分数
    int m_Score2; //中等分数
    int m_Score3; //最低分数
    int m_nUnLockType; //解锁类型

    //玩法列表
    [XmlElement("Target")]
    public List<TargetRotation> m_TargetList = new List<TargetRotation>();

    //合成解锁数据
    [XmlElement("UnLockData")]
    public List<UnLockData> m_UnLockList = new List<UnLockData>();


    [XmlAttribute("LevelId")]
    public int LevelId
    {
        set
        {
            m_nLevel = value;
        }

        get
        {
            return m_nLevel;
        }
    }

    [XmlAttribute("Name")]
    public string Name
    {
        set
        {
            m_szName = value;
        }

        get
        {
            return m_szName;
        }
    }

    [XmlAttribute("LevelDescription")]
    public string LevelDescription
    {
        set
        {
            m_szDesc = value;
        }

        get
        {
            return m_szDesc;
        }
    }

    [XmlAttribute("LastTime")]
    public float LastTime
    {
        set
        {
            m_fLastTime = value;
        }
        get
        {
            return m_fLastTime;
        }
    }

    [XmlAttribute("ModelName")]
    public string ModelName
    {
        set
        {
            m_szModelName = value;
        }
        get
        {
            return m_szModelName;
        }
    }
    
    [XmlAttribute("StepCount")]
    public int StepCount
    {
        set
        {
            m_nStepCount = value;
        }
        get
        {
            return m_nStepCount;
        }
    }

    [XmlAttribute("Score1")]
    public int Score1
    {
        set
        {
            m_Score1 = value;
        }
        get
        {
            return m_Score1;
        }
    }

    [XmlAttribute("Score2")]
    public int Score2
    {
        set
        {
            m_Score2 = value;
        }
        get
        {
            return m_Score2;
        }
    }

    [XmlAttribute("Score3")]
    public int Score3
    {
        set
        {
            m_Score3 = value;
        }
        get
        {
            return m_Score3;
        }
    }

    [XmlAttribute("UnLockType")]
    public int UnLockType
    {
        set
        {
            m_nUnLockType = value;
        }
        get
        {
            return m_nUnLockType;
        }
    }
}

/// <summary>
/// Three floats read from the x, y and z attributes of a Target element.
/// </summary>
[XmlRoot("Target")]
public class TargetRotation
{
    float m_fx;
    float m_fy;
    float m_fz;

    [XmlAttribute("x")]
    public float x
    {
        set
        {
            m_fx = value;
        }
        get
        {
            return m_fx;
        }
    }

    [XmlAttribute("y")]
    public float y
    {
        set
        {
            m_fy = value;
        }
        get
        {
            return m_fy;
        }
    }

    [XmlAttribute("z")]
    public float z
    {
        set
        {
            m_fz = value;
        }
        get
        {
            return m_fz;
        }
    }
}

/// <summary>
/// One unlock rule. DataPool matches Type against "Level", "ZhenDang" or "CalaGoldCup" and parses
/// any numbers from the text params itself. In the numeric forms, chapter and level are 1-based in
/// the file.
/// </summary>
[XmlRoot("UnLockData")]
public class UnLockData
{
    string m_szType;
    string m_szPara1;
    string m_szPara2;
    string m_szPara3;
    string m_szPara4;

    [XmlAttribute("Type")]
    public string Type
    {
        set
        {
            m_szType = value;
        }
        get
        {
            return m_szType;
        }
    }

    [XmlAttribute("param1")]
    public string param1
    {
        set
        {
            m_szPara1 = value;
        }

        get
        {
            return m_szPara1;
        }
    }

    [XmlAttribute("param2")]
    public string param2
    {
        set
        {
            m_szPara2 = value;
        }

        get
        {
            return m_szPara2;
        }
    }

    [XmlAttribute("param3")]
    public string param3
    {
        set
        {
            m_szPara3 = value;
        }

        get
        {
            return m_szPara3;
        }
    }

    [XmlAttribute("param4")]
    public string param4
    {
        set
        {
            m_szPara4 = value;
        }

        get
        {
            return m_szPara4;
        }
    }
}
