/*
 * Each test that calls Start works on a freshly built scene whose frames have run until DataPool
 * reports its config loaded. The tests then check DataPool, Player, LanguageData and TaskManager
 * directly. The win test reads results from DataPool's event queue through TakeEvent. In that test
 * each OnLevelSucess call adds one event, so it takes exactly as many events as it won levels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The config tables, the win rules of DataPool, saved progress and the task queue.</summary>
public class CoreTests : GameFixture
{
    [Fact]
    public void LevelConfigIsReadInDocumentOrder()
    {
        Start();
        LevelListData all = DataPool.Instance.m_AllLevel;
        // The config has one chapter whose three levels keep their file order, and the first
        // level's first target is (300, 60).
        Assert.Single(all.m_ChaptersList);
        List<LevelData> levels = all.m_ChaptersList[0].m_LevelList;
        Assert.Equal(new[] { "ruyi", "sinan", "kuaizi" }, levels.ConvertAll(l => l.ModelName));
        Assert.Equal(300f, levels[0].m_TargetList[0].x);
        Assert.Equal(60f, levels[0].m_TargetList[0].y);
        Assert.Equal(new[] { "Level", "ZhenDang" }, levels[0].m_UnLockList.ConvertAll(u => u.Type));
        Assert.Equal("ZheDang_0_1", levels[1].m_UnLockList[0].param4);
        Assert.Equal(1, levels[2].UnLockType);
    }

    [Fact]
    public void LanguageKeepsTheFirstOfADuplicateAndFormats()
    {
        TextAsset asset = new TextAsset
        {
            text = "<Language><Data Index=\"3\" String=\"first {0}\"/><Data Index=\"3\" String=\"second\"/></Language>"
        };
        LanguageData lang = MyXML.LoadXml<LanguageData>(asset);
        lang.ParseStr();
        // The two entries share Index 3 and only the first is kept, so {0} is filled with 7. Index
        // 4 has no entry and gives an empty string.
        Assert.Equal("first 7", lang.GetString(3, 7));
        Assert.Equal("", lang.GetString(4));
    }

    static UnLockDataRet[] TakeEvent()
    {
        // There must be an event queued: GetFirstEvent gives null when the queue is empty.
        LevelSucessEvent e = DataPool.Instance.GetFirstEvent();
        DataPool.Instance.RemoveFirstEvent();
        return e.m_UnLockDataRet.ToArray();
    }

    [Fact]
    public void WinStoresBestTimeGradesAndUnlocks()
    {
        Start();
        DataPool pool = DataPool.Instance;
        Player player = pool.GetMainPlayer();
        pool.m_nCurChoseLevels = 1;
        // The argument is written as 90 minus the expected best time, since OnLevelSucess(50)
        // stores 40. Level 1 is won before any gold cup exists, so its unlock of level 2 comes
        // back "False".
        pool.OnLevelSucess(90 - 50);
        UnLockDataRet[] noGold = TakeEvent();
        Assert.Equal(new[] { "False", "0", "2", "ZheDang_0_1" }, noGold[0].m_nRets);

        pool.m_nCurChoseLevels = 0;
        pool.OnLevelSucess(90 - 40);
        Assert.Equal(40f, player.GetLevelScore(0, 0));
        Assert.Equal(CupType.GoldCup, pool.GetLevelSucessCup());
        UnLockDataRet[] rets = TakeEvent();
        Assert.Equal(new[] { "True", "0", "1" }, rets[0].m_nRets);
        Assert.Equal(new[] { "True", "ZheDang_0_0" }, rets[1].m_nRets);
        Assert.True(player.GetLevelUnLock(0, 1));
        Assert.True(player.GetZheDangUnLock("ZheDang_0_0"));

        // A time of 60 earns silver and 61 earns copper. The best time stays at 40 and there is
        // still one gold cup, because slower wins do not overwrite it.
        pool.OnLevelSucess(90 - 60);
        Assert.Equal(CupType.SliverCup, pool.GetLevelSucessCup());
        pool.OnLevelSucess(90 - 61);
        Assert.Equal(CupType.CopperCup, pool.GetLevelSucessCup());
        Assert.Equal(40f, player.GetLevelScore(0, 0));
        Assert.Equal(1, player.GetCupTypeCount(0, CupType.GoldCup));
        TakeEvent();
        TakeEvent();
        Assert.Null(pool.GetFirstEvent());

        pool.m_nCurChoseLevels = 1;
        // The same win, now after level 0's gold cup, grants the unlock and opens level 2.
        pool.OnLevelSucess(90 - 50);
        Assert.Equal(new[] { "True", "0", "2", "ZheDang_0_1" }, TakeEvent()[0].m_nRets);
        Assert.True(player.GetLevelUnLock(0, 2));
    }

    [Fact]
    public void ProgressIsReadBackByANewPlayer()
    {
        Start();
        Player player = DataPool.Instance.GetMainPlayer();
        // A new save starts with 5 TimeAdd, so deleting 2 leaves 3.
        Assert.Equal(5, player.GetItemCount("TimeAdd"));
        player.SetLevelUnLock(0, 1);
        player.SetLevelpassTime(0, 0, 25);
        player.SetCurMaxLevel(1);
        player.SetZheDangUnLock("ZheDang_0_0");
        player.DelItemCount("TimeAdd", 2);

        // A second Player reads the saved values back from the same save folder. Having saved
        // progress makes it not a first-time player. PassShade was never touched, so it keeps its
        // starting count of 5.
        Player again = new Player();
        again.Init();
        again.LoadMyData();
        Assert.False(again.bFirstPlayer);
        Assert.True(again.GetLevelUnLock(0, 1));
        Assert.Equal(25f, again.GetLevelScore(0, 0));
        Assert.Equal(1, again.GetCurMaxLevel(0));
        Assert.True(again.GetZheDangUnLock("ZheDang_0_0"));
        Assert.False(again.GetZheDangUnLock("ZheDang_0_1"));
        Assert.Equal(3, again.GetItemCount("TimeAdd"));
        Assert.Equal(5, again.GetItemCount("PassShade"));
    }

    [Fact]
    public void TaskManagerStartsOneWaitingTaskAFrame()
    {
        Start();
        int started = 0;
        IEnumerator Task()
        {
            started++;
            yield return new WaitForSeconds(10);
        }
        for (int i = 0; i < 3; i++) TaskManager.Instance.PushTask(Task());
        Assert.Equal(0, started);
        // Each frame starts one waiting task. Each task waits 10 s, while three frames of 1/60 s
        // are only 0.05 s. So the second and third tasks start while the first is still waiting.
        EngineHost.Frame();
        Assert.Equal(1, started);
        EngineHost.Frame();
        EngineHost.Frame();
        Assert.Equal(3, started);
    }
}
