/*
 * Tests the menu side of the game end to end through the GameFixture base. Most tests call Start,
 * drive the game with text commands passed to Do ("click", "set", "drag", "key", "platform",
 * "look") and with EngineHost.Run to let seconds of frames pass. They then look objects up by name
 * or path and assert on their components, on PlayerPrefs and on DataPool; a null from Find is read
 * as a closed or hidden window. Restart is used to show that settings and progress outlive the
 * session. Several tests also call game methods such as ShowMsg, OnLevelSucess or DestoryUI
 * directly.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Settings, help, credits, message box, back, saved progress, audio, the pose tool and the public calls.</summary>
public class MenuTests : GameFixture
{
    [Fact]
    public void SettingsApplyToPlayAndAudioAndAreSaved()
    {
        Start();
        // These are the values before any setting is saved, and the settings window must then show
        // the same X of 5 on its slider.
        Assert.Equal(100f, DataPool.Instance.m_fVolum);
        Assert.Equal(5f, DataPool.Instance.m_TestX);
        Do("click btn_setting");
        Assert.Equal(5f, Get<Slider>("Slider_X").value);
        Do("set Slider_yinyue 40");
        Do("set Slider_yinxiao 30");
        // A slider value of 40 must arrive as volume 0.4 and 30 as 0.3, a factor of one hundred,
        // compared to three decimal places.
        Assert.Equal(0.4f, Get<AudioSource>("Audio_BK").volume, 3);
        Assert.Equal(0.3f, Get<AudioSource>("Audio_Global").volume, 3);
        Do("set Slider_X 10");
        Do("set Slider_Y 20");
        Do("set Slider_model 2");
        Do("set DebugCheck true");
        Do("set TouchCheck true");
        Do("click Close");
        // Close must take the settings window out of the active scene.
        Assert.Null(Find("GameSetting(Clone)"));

        OpenLevel(0);
        Assert.NotNull(Find("ForTest"));
        Assert.NotNull(Find("gunlun1/Image"));
        Assert.NotNull(Find("Scroll/Image"));
        Transform model = Find("MainModel/ruyi(Clone)").transform;
        // The model-size setting of 2 must appear as a uniform scale of 2 on the level's model;
        // the vectors are compared through their text form.
        Assert.Equal(new Vector3(2, 2, 2).ToString(), model.localScale.ToString());
        Do("drag Scroll 0 -50");
        // One drag of -50 on Scroll must leave the model turned 275 degrees about x, and the Y
        // setting of 20 must have reached the data pool.
        Assert.Equal(new Vector3(275, 0, 0).ToString(), model.localEulerAngles.ToString());
        Assert.Equal(20f, DataPool.Instance.m_TestY);

        // After the restart the saved X of 10 and volume of 40 must come back, and the volume must
        // be applied again to the music source.
        Restart();
        Assert.Equal(10f, DataPool.Instance.m_TestX);
        Assert.Equal(40f, DataPool.Instance.m_fVolum);
        Assert.Equal(0.4f, Get<AudioSource>("Audio_BK").volume, 3);
    }

    [Fact]
    public void MusicButtonMutesThenRestoresBothVolumesAtFull()
    {
        Start();
        Do("click btn_setting");
        Do("set Slider_yinyue 40");
        Do("click MusicButton");
        Assert.Equal(0f, Get<AudioSource>("Audio_BK").volume);
        Assert.Equal(0f, Get<AudioSource>("Audio_Global").volume);
        Assert.NotNull(Find("Music_off"));
        Assert.Null(Find("Music_on"));
        Do("click MusicButton");
        Assert.Equal(1f, Get<AudioSource>("Audio_BK").volume);
        Assert.Equal(1f, Get<AudioSource>("Audio_Global").volume);
        Assert.NotNull(Find("Music_on"));
        // Unmuting sets both sources to full volume and stores 100 as the music volume, replacing
        // the 40 set before muting.
        Assert.Equal(100f, PlayerPrefs.GetFloat(DataPool.m_musicvolumKey));
    }

    [Fact]
    public void HelpShowsOnePageAtATimeAndClosesPastTheLast()
    {
        Start();
        Do("click btn_help");
        Assert.NotNull(Find("Help_1"));
        Assert.Null(Find("Help_2"));
        Do("click Next");
        Assert.Null(Find("Help_1"));
        Assert.NotNull(Find("Help_2"));
        Do("click Next");
        Do("click Next");
        // Two more Next clicks must close help, and reopening it must start again at the first
        // page.
        Assert.Null(Find("Help(Clone)"));
        Do("click btn_help");
        Assert.NotNull(Find("Help_1"));
    }

    [Fact]
    public void HelpScanStopsAtTheFirstGap()
    {
        GameObject root = new GameObject("Help");
        Help help = root.AddComponent<Help>();
        foreach (string page in new[] { "Help_1", "Help_3" }) new GameObject(page).transform.SetParent(root.transform);
        // With Help_2 missing, the test expects Help_1 to end hidden while Help_3, past the gap,
        // keeps the active state it was created with.
        help.Init("Help");
        Assert.False(root.transform.Find("Help_1").gameObject.activeSelf);
        Assert.True(root.transform.Find("Help_3").gameObject.activeSelf);
    }

    [Fact]
    public void CreditsScrollPlayMusicAndCloseOnlyAfter13Seconds()
    {
        Start();
        LevelSucessEvent ending = new LevelSucessEvent();
        // A level event with an XieMu unlock is queued before the chapter button is clicked; the
        // test expects that click to lead into the credits with the xiemu music.
        ending.m_UnLockDataRet.Add(new UnLockDataRet { m_Type = "XieMu" });
        DataPool.Instance.AddLevelEvent(ending);
        Do("click btn_changchen");
        EngineHost.Run(0.1f);
        Assert.NotNull(Find("TheEnd(Clone)"));
        Assert.Equal("xiemu", Get<AudioSource>("Audio_BK").clip.name);
        EngineHost.Run(12.5f);
        // By about 12.6 seconds the credit list must have scrolled to a height of about 800,
        // within 795 to 805.
        Assert.InRange(Find("TheEnd(Clone)/list").transform.localPosition.y, 795f, 805f);
        Do("click TheEnd(Clone)/Close");
        // Close is still ignored at about 12.6 seconds; 0.6 seconds later, past 13 seconds, it
        // must close the credits and bring back level_0.
        Assert.NotNull(Find("TheEnd(Clone)"));
        EngineHost.Run(0.6f);
        Do("click TheEnd(Clone)/Close");
        Assert.Null(Find("TheEnd(Clone)"));
        Assert.NotNull(Find("level_0(Clone)"));
    }

    [Fact]
    public void MessageBoxRunsOnlyTheLatestCallbacksAndCloses()
    {
        Start();
        int first = 0, second = 0, cancelled = 0;
        UIManager.Instance.ShowMsg("one", () => first++, null);
        UIManager.Instance.ShowMsg("two", () => second++, () => cancelled++);
        Assert.Equal("two", Get<Text>("Tip(Clone)/BackGroud/Msg").text);
        Do("click Left");
        // The second ShowMsg replaced the first, so only its confirm callback ran once, and
        // neither the first confirm nor the cancel ran.
        Assert.Equal((0, 1, 0), (first, second, cancelled));
        Assert.Null(Find("Tip(Clone)"));
        Assert.Equal("ButtonClick", Get<AudioSource>("Audio_Global").clip.name);
        UIManager.Instance.ShowMsg("three");
        Do("click Right");
        Assert.Null(Find("Tip(Clone)"));
        Assert.Equal((0, 1, 0), (first, second, cancelled));
    }

    [Fact]
    public void EscapeAndTheBackButtonReturnToThePreviousWindow()
    {
        Start();
        Do("click btn_changchen");
        Do("click Chanllenge_0");
        Assert.NotNull(Find("ModelUI/Button"));
        Do("key Escape");
        Assert.Null(Find("LevelDesc(Clone)"));
        Assert.NotNull(Find("level_0(Clone)"));
        Do("click Chanllenge_0");
        // On WindowsEditor the test expects Escape to leave LevelDesc open, while the on-screen
        // back button still closes it.
        Do("platform WindowsEditor");
        Do("key Escape");
        Assert.NotNull(Find("LevelDesc(Clone)"));
        Do("click ModelUI/Button");
        Assert.Null(Find("LevelDesc(Clone)"));
    }

    [Fact]
    public void ReturnWithFewerThanTwoEntriesChangesNothing()
    {
        Start();
        // With only the loading window open, Escape must neither close it nor open StarUI.
        Do("key Escape");
        Assert.NotNull(Find("Loading(Clone)"));
        Assert.Null(Find("StarUI(Clone)"));
        Do("key Escape");
        Assert.NotNull(Find("Loading(Clone)"));
    }

    [Fact]
    public void ProgressSurvivesARestartAndSaveAllWritesTheSameRecords()
    {
        Start();
        DataPool pool = DataPool.Instance;
        // The argument 90 - 30 is read back after the restart as a level score of 30.
        pool.OnLevelSucess(90 - 30);
        pool.GetMainPlayer().DelItemCount("ChangeShade", 2);
        string[] keys = { "CurLevel", "Level_0_0", "Level_0_1", Player.PlayerZheDangKey, Player.PlayerDaoJuCountKey };
        string[] before = Array.ConvertAll(keys, PlayerPrefs.GetString);
        pool.GetMainPlayer().SaveAll();
        // SaveAll must write exactly the strings that the earlier step-by-step saves left under
        // these keys.
        Assert.Equal(before, Array.ConvertAll(keys, PlayerPrefs.GetString));

        Restart();
        Do("click btn_changchen");
        Assert.NotNull(Find("Chanllenge_1"));
        Assert.Null(Find("ZheDang_0_0"));
        Assert.Equal("1", Get<Text>("Cups/Text1").text);
        Player player = DataPool.Instance.GetMainPlayer();
        Assert.Equal(30f, player.GetLevelScore(0, 0));
        // Removing two ChangeShade items must leave 3, while the untouched TimeAdd count stays at
        // 5.
        Assert.Equal(3, player.GetItemCount("ChangeShade"));
        Assert.Equal(5, player.GetItemCount("TimeAdd"));

        // A device whose numbers use a decimal comma reads back the same fractional time and unlock.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        try
        {
            CultureInfo.CurrentCulture = comma;
            player.SetLevelpassTime(0, 1, 20.5f);
            Restart();
            Assert.Equal(20.5f, DataPool.Instance.GetMainPlayer().GetLevelScore(0, 1));
            Assert.True(DataPool.Instance.GetMainPlayer().GetLevelUnLock(0, 1));
        }
        finally
        {
            // The culture is restored even when an assertion fails, so later tests parse numbers
            // as before.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void AudioPlaysMusicEffectsPausesAndTheStartSound()
    {
        Start();
        AudioSource music = Get<AudioSource>("Audio_BK");
        AudioSource effects = Get<AudioSource>("Audio_Global");
        Assert.True(music.loop && music.isPlaying);
        AudioManager.Instance.PauseBackAudio();
        Assert.False(music.isPlaying);
        // The text returned by the look command must show the music source as paused.
        Assert.Contains("paused", Do("look"));
        AudioManager.Instance.PlayBackAudio();
        Assert.True(music.isPlaying);
        Do("click btn_changchen");
        Assert.Equal("Chinese", effects.clip.name);
        AudioManager.Instance.PlayStartAnimationAudio();
        Assert.Equal("kaitouyingxiao", effects.clip.name);
        Assert.True(effects.isPlaying);
    }

    [Fact]
    public void PoseToolSavesTheModelPoseOnlyInTheEditor()
    {
        string data = CopyAssets();
        Start();
        DataPool.Instance.bDebugMode = true;
        OpenLevel(0);
        string saved = Path.Combine(data, "StreamingAssets", "Windows", "Test.xml");
        Do("set Dropdown 2");
        Do("click ShouJi");
        // On the default platform, ShouJi must not write the pose file.
        Assert.False(File.Exists(saved));
        Do("platform WindowsEditor");
        Do("drag Scroll 0 -50");
        Do("click ShouJi");
        TargetRotation pose = DataPool.Instance.GetCurLevelData().m_TargetList[2];
        // Entry 2 of the level's target list, the value set on the Dropdown, must now hold (280,
        // 0, 0), and the saved file must carry that x.
        Assert.Equal((280f, 0f, 0f), (pose.x, pose.y, pose.z));
        Assert.Contains("x=\"280\"", File.ReadAllText(saved));
    }

    [Fact]
    public void PublicCallsWithNoCallerWork()
    {
        Start();
        DataPool pool = DataPool.Instance;
        Player player = pool.GetMainPlayer();
        // The argument 90 - 50 reads back as a score of 50, which must unlock level 1 of chapter 0
        // and rate as a silver cup; level 9 does not exist, so it gives null and CupNone.
        pool.OnLevelSucess(90 - 50);
        Assert.Equal(1, player.GetCurMaxLevel(0));
        Assert.Equal(0, player.GetMaxChapter());
        Assert.True(player.GetLevelData(0, 1).GetbUnLock());
        Assert.Null(player.GetLevelData(0, 9));
        Assert.Equal(50f, player.GetLevelScore(0, 0));
        Assert.Equal(50f, pool.GetCurLevelScore());
        Assert.Equal(CupType.SliverCup, pool.CalcaTupType(0, 0, 50));
        Assert.Equal(CupType.CupNone, pool.CalcaTupType(0, 9, 50));
        Assert.Equal("Outline", ResManager.Instance.LoadMat("Outline").name);

        Do("click btn_help");
        GameObject help = Find("Help(Clone)");
        UIManager.Instance.DestoryUI("Help");
        // A destroyed object converts to false through Unity's Object bool conversion, even though
        // the reference is not null.
        Assert.False(help);
        Do("click btn_help");
        Assert.NotNull(Find("Help(Clone)"));
        UIManager.Instance.DestoryUI("Help");
        // After help is removed through DestoryUI, Escape must still land on the loading window,
        // and nothing may have been logged as an error.
        Do("key Escape");
        Assert.NotNull(Find("Loading(Clone)"));
        Assert.Empty(EngineHost.Errors);

        UIManager.Instance.OnDecideQuit();
        Assert.True(EngineHost.QuitRequested);
    }
}
