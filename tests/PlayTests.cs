/*
 * Drives the chapter map, the level intro, rotation play, boosters, winning and time-out through
 * GameFixture's helpers. Each test starts the game, sends UI commands with Do, advances simulated
 * time with EngineHost.Run or Frame, then checks found objects, components and saved player data.
 * Private play state, the current step and the target pool, is read by reflection on the live
 * RotationModelUI instance. DragOntoTarget turns a target's Euler angles into two drags on Scroll,
 * and WinLevel repeats it until play closes. The win and unlock tests therefore rely on the
 * five-drag-units-per-degree ratio that the play test pins down.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The chapter map, the intro, play, boosters, win and time-out.</summary>
public class PlayTests : GameFixture
{
    /// <summary>
    /// Looks the field up on the object's runtime type with Instance and NonPublic flags. A wrong
    /// name makes GetField return null, so GetValue then throws, and a stored value that is not a T
    /// fails the cast.
    /// </summary>
    static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
    }

    /// <summary>
    /// Looked up again on every use, so after Restart or a time-out it returns the play UI that
    /// exists at that moment.
    /// </summary>
    static RotationModelUI Play { get { return Get<RotationModelUI>("RotationModelUI(Clone)"); } }

    static Transform Model(string name) { return Find("MainModel/" + name + "(Clone)").transform; }

    /// <summary>
    /// Targets carry a doubled clone suffix under ModelBG, while models carry a single one under
    /// MainModel.
    /// </summary>
    static Transform Target(string name) { return Find("ModelBG/" + name + "(Clone)(Clone)").transform; }

    /// <summary>
    /// The tests read this as the number of matched stages: 0 on opening and after a time-out, 1
    /// after one match.
    /// </summary>
    static int Step { get { return Field<int>(Play, "m_nCurStep"); } }

    /// <summary>Drags the model onto the target: a tilt from the start pose (270, 0, 0), then a turn.</summary>
    static void DragOntoTarget(string model)
    {
        Vector3 t = Target(model).localEulerAngles;
        // Tilt in degrees from 270, kept non-negative because C# % keeps the dividend's sign. For
        // example, x 280 gives (280-270+360)%360 = 10, and x 40 wraps to 130. A rounded x of 360
        // gives 90, the same as 0.
        int tilt = ((int)Math.Round(t.x) - 270 + 360) % 360;
        // Five drag units per degree, negative to increase: a tilt of 10 becomes drag 0 -50, the
        // step that takes 270 to 280.
        Do("drag Scroll 0 " + (-5 * tilt));
        Do("drag Scroll " + (-5 * (int)Math.Round(t.y)) + " 0");
        // Gives play two seconds to notice the match before the caller checks the step.
        EngineHost.Run(2);
    }

    static void WinLevel(string model)
    {
        // Each pass reads the current target again, so a level advances one stage per pass. The
        // cap of four stops the loop if the play UI never closes.
        for (int i = 0; i < 4 && Find("RotationModelUI(Clone)") != null; i++) DragOntoTarget(model);
    }

    [Fact]
    public void MapShowsLevelsByUnlockTypeCoversAndCups()
    {
        Start();
        Do("click btn_changchen");
        Assert.True(Get<Button>("Chanllenge_0").interactable);
        // Slot 1 has no object before it is unlocked, while slot 2 exists but is disabled; the win
        // tests later make both usable.
        Assert.Null(Find("Chanllenge_1"));
        Assert.False(Get<Button>("Chanllenge_2").interactable);
        Assert.NotNull(Find("ZheDang_0_0"));
        Assert.Equal("0", Get<Text>("Cups/Text1").text);
        Assert.Equal("youxibeijing", Get<AudioSource>("Audio_BK").clip.name);
    }

    [Fact]
    public void MapWithoutCupsOrBlurPanelStillShowsWhole()
    {
        // Renames the Cups and GrabPassBlurPanel objects in the copied prefab so that lookups by
        // those names fail. The map must still build its NPCs and model button with no engine
        // errors.
        CopyAssets(("ui/level_0.prefab", "<GameObject name=\"Cups\"", "<GameObject name=\"NoCups\""),
            ("ui/level_0.prefab", "GrabPassBlurPanel", "NoBlurPanel"));
        Start();
        Do("click btn_changchen");
        Assert.NotNull(Find("npc_1"));
        Assert.NotNull(Find("ModelUI/Button"));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void MapNpcsWalkJumpAndDrift()
    {
        Start();
        Do("click btn_changchen");
        Assert.NotNull(Find("npc_1/xiucai_zhuan"));
        float walkerX = Find("npc_1").transform.localPosition.x;
        float drifterY = Find("npc_3").transform.localPosition.y;
        // After 2.1 s the walker has swapped its xiucai_zhuan child for xiucai and moved right,
        // and npc_3 has moved up.
        EngineHost.Run(2.1f);
        Assert.NotNull(Find("npc_1/xiucai"));
        Assert.Null(Find("npc_1/xiucai_zhuan"));
        Assert.True(Find("npc_1").transform.localPosition.x > walkerX);
        Assert.True(Find("npc_3").transform.localPosition.y > drifterY);

        // (100, 100) falls outside the frog's polygon, so the click goes through without hitting
        // it.
        Assert.StartsWith("the click passed", Do("click npc_2 100 100"));
        // On an overlay canvas the event system passes no camera: screen points are world points.
        UIPolygon frog = Get<UIPolygon>("npc_2");
        Assert.True(frog.IsRaycastLocationValid(frog.transform.position, null));
        Assert.False(frog.IsRaycastLocationValid(frog.transform.position + new Vector3(100, 0, 0), null));
        Assert.Null(Find("qingwa_down(Clone)"));
        // (890, 360) lands inside the polygon: within 0.2 s the frog is replaced by qingwa_down,
        // and its sound follows at 0.7 s.
        Do("click npc_2 890 360");
        EngineHost.Run(0.2f);
        Assert.Null(Find("npc_2"));
        Assert.Equal(3, Get<SpriteRenderer>("qingwa_down(Clone)").sortingOrder);
        EngineHost.Run(0.5f);
        Assert.Equal("qingwatiaoshui", Get<AudioSource>("Audio_Global").clip.name);
        // About five seconds later the frog is back and the qingwa_down clone is gone.
        EngineHost.Run(5);
        Assert.NotNull(Find("npc_2"));
        Assert.Null(Find("qingwa_down(Clone)"));
    }

    [Fact]
    public void ChoosingALevelBlursTheMapAndASlotPastTheDataShowsMessage5()
    {
        Start();
        Do("click btn_changchen");
        // Slot 3 lies past the level data, so it opens the tip instead of a level; Left closes the
        // tip.
        Do("click Chanllenge_3");
        Assert.Equal("更多关卡，敬请期待", Get<Text>("Tip(Clone)/BackGroud/Msg").text);
        Do("click Left");
        Assert.Null(Find("Tip(Clone)"));

        Do("click Chanllenge_0");
        EngineHost.Run(1);
        Assert.Null(Find("npc_1"));
        Material blur = Get<Image>("GrabPassBlurPanel").material;
        // The blur reaches a _Size of at least 3.7 within one second of choosing a level.
        Assert.True(blur.GetFloat("_Size") >= 3.7f);
        Assert.NotNull(Find("LevelDesc(Clone)"));

        // Closing the intro keeps the map and resets the blur to exactly 0.
        Do("click ModelUI/Button");
        Assert.Null(Find("LevelDesc(Clone)"));
        Assert.NotNull(Find("level_0(Clone)"));
        Assert.Equal(0f, blur.GetFloat("_Size"));
    }

    [Fact]
    public void IntroShowsPictureAndEarnedCupThenOpensPlay()
    {
        Start();
        // Records a pass time of 30 for level 0 before the map opens, so the intro has an earned
        // cup to show.
        DataPool.Instance.GetMainPlayer().SetLevelpassTime(0, 0, 30);
        Do("click btn_changchen");
        Do("click Chanllenge_0");
        EngineHost.Run(3);
        Assert.Equal("desc_ruyi", Get<Image>("LevelDesc(Clone)/LevelDesc/Image").sprite.name);
        Assert.True(Find("LevelDesc(Clone)/LevelDesc").transform.position.y < 0);
        Assert.InRange(Find("Cusor").transform.position.x, 280f, 291f);
        Do("click StartPlay");
        Assert.Equal("playbutton", Get<Animator>("PlayButtonAni").m_State);
        // 1.5 s after StartPlay the play UI exists and both the intro and the map have been
        // destroyed.
        EngineHost.Run(1.5f);
        Assert.NotNull(Find("RotationModelUI(Clone)"));
        Assert.Null(Find("LevelDesc(Clone)"));
        Assert.Null(Find("level_0(Clone)"));
    }

    [Fact]
    public void PlayTiltsTurnsSpinsAndSnapsToTheTarget()
    {
        Start();
        OpenLevel(0);
        Assert.Equal("ModelBG", Target("ruyi").GetComponent<MeshRenderer>().material.name);
        Assert.NotNull(Find("GuankadianRoot/guankadian(Clone)/guangquan"));
        // The rotations are compared as formatted strings, which round the components, so tiny
        // float error in the angles does not fail the test.
        Assert.Equal(new Vector3(270, 0, 0).ToString(), Model("ruyi").localEulerAngles.ToString());

        Do("drag Scroll 0 -50");
        // A vertical drag of -50 tilts x by +10 and a horizontal drag of -100 turns y by +20.
        Assert.Equal(new Vector3(280, 0, 0).ToString(), Model("ruyi").localEulerAngles.ToString());
        Do("drag Scroll -100 0");
        Assert.Equal(new Vector3(280, 20, 0).ToString(), Model("ruyi").localEulerAngles.ToString());
        Quaternion before = Model("ruyi").localRotation;
        Do("drag gunlun1 0 60 840 960");
        // Dragging the gunlun1 wheel by 60 units spins the model 8 to 10 degrees.
        Assert.InRange(Quaternion.Angle(before, Model("ruyi").localRotation), 8f, 10f);
        before = Model("ruyi").localRotation;
        Do("press GunLunRight 1");
        // 0.02 s of spin (1 degree) each time the held button repeats: every other 1/60 s frame.
        Assert.InRange(Quaternion.Angle(before, Model("ruyi").localRotation), 29f, 31f);

        // Restart returns the model to the start pose, so DragOntoTarget starts from (270, 0, 0),
        // as it requires.
        Do("click Restart");
        Assert.Equal(new Vector3(270, 0, 0).ToString(), Model("ruyi").localEulerAngles.ToString());
        DragOntoTarget("ruyi");
        Assert.Equal(1, Step);
        Assert.Equal("moxingchonghe", Get<AudioSource>("Audio_Global").clip.name);
        // The first match lights the first stage point and plays the match sound.
        Assert.NotNull(Find("guankadian(Clone)/dian_liang"));
    }

    [Fact]
    public void MatchAllowsTheToleranceAcrossTheWrapAt360()
    {
        Start();
        OpenLevel(0);
        Vector3 t = Target("ruyi").localEulerAngles;
        // An error of 12 degrees in y is too large, so the step stays at 0.
        Model("ruyi").localRotation = Quaternion.Euler(t.x, t.y + 12, 0);
        EngineHost.Run(2);
        Assert.Equal(0, Step);
        // A z of -8 reads back as 352. It matches a z of 0 only when the check measures across the
        // wrap, where the gap is 8; this puts the tolerance between 8 and 12.
        Model("ruyi").localRotation = Quaternion.Euler(t.x, t.y, -8);
        EngineHost.Run(2);
        Assert.Equal(1, Step);
    }

    [Fact]
    public void TargetPoolHoldsDistinctTargetsAndASpare()
    {
        Start();
        // Debug mode shows the ForTest labels that report the current and target rotations.
        DataPool.Instance.bDebugMode = true;
        OpenLevel(0);
        List<TargetRotation> pool = Field<List<TargetRotation>>(Play, "m_TargetPool");
        Assert.Equal(4, pool.Count);
        // A HashSet of the pool keeps its size of 4, so no target appears twice.
        Assert.Equal(4, new HashSet<TargetRotation>(pool).Count);
        Assert.Equal("x:270 y:0 z:0", Get<Text>("ForTest/Curlable").text);

        string tip = Get<Text>("ForTest/LableTargetTip").text;
        // Changing the target moves to pool[3], the spare. It uses one ChangeShade, leaving 4 of
        // the 5 shown in the next test.
        Do("click resetButton");
        Vector3 t = Target("ruyi").localEulerAngles;
        Assert.Equal(pool[3].x, (float)Math.Round(t.x));
        Assert.Equal(pool[3].y, (float)Math.Round(t.y));
        Assert.StartsWith("目标  x:", Get<Text>("ForTest/LableTargetTip").text);
        Assert.NotEqual(tip, Get<Text>("ForTest/LableTargetTip").text);
        Assert.Equal("daoju_huantouyin", Get<AudioSource>("Audio_Global").clip.name);
        Assert.Equal("4", Get<Text>("resetButton/count/Text").text);
        Assert.NotNull(Find("huice_tan"));
    }

    [Fact]
    public void ChangeTargetKeepsTheItemWhenTheLevelHasNoSpareTarget()
    {
        // Removes two Target entries from the level data, which leaves three targets and no spare.
        CopyAssets(("xml/LevelData.xml", "<Target x=\"40\" y=\"300\" z=\"0\"/>\n      <Target x=\"310\" y=\"150\" z=\"0\"/>", ""));
        Start();
        OpenLevel(0);
        Assert.Equal(3, Field<List<TargetRotation>>(Play, "m_TargetPool").Count);
        Do("click resetButton");
        // With no spare target the item is not spent, both on the button and in the saved count.
        Assert.Equal("5", Get<Text>("resetButton/count/Text").text);
        Assert.Equal(5, DataPool.Instance.GetMainPlayer().GetItemCount("ChangeShade"));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void BoostersAddTimeUpToTheLevelTimePassAStageAndAreSaved()
    {
        Start();
        OpenLevel(0);
        // After 5 s of play AddTime brings the slider back to 90 and no higher.
        EngineHost.Run(5);
        Do("click AddTimeButton");
        EngineHost.Run(1);
        Assert.Equal(90f, Get<Slider>("TimeSlider").value);
        Assert.Equal("daoju_shizhong", Get<AudioSource>("Audio_Global").clip.name);
        // StopTime passes the current stage, and each booster used leaves 4.
        Do("click StopTimeButton");
        EngineHost.Run(2);
        Assert.Equal(1, Step);
        Assert.Equal("4", Get<Text>("StopTimeButton/count/Text").text);
        Assert.Equal("4", Get<Text>("AddTimeButton/count/Text").text);

        Player player = DataPool.Instance.GetMainPlayer();
        // Removes the four remaining PassShade, so the next click has nothing to spend and the
        // step stays at 1.
        player.DelItemCount("PassShade", 4);
        Do("click StopTimeButton");
        EngineHost.Run(2);
        Assert.Equal(1, Step);

        // Restart reloads the game, so the counts checked afterwards come from saved data.
        Restart();
        Assert.Equal(4, DataPool.Instance.GetMainPlayer().GetItemCount("TimeAdd"));
        Assert.Equal(0, DataPool.Instance.GetMainPlayer().GetItemCount("PassShade"));
    }

    [Fact]
    public void WinGradesTheCupKeepsTheTimeAndUnlocksTheNextLevel()
    {
        Start();
        OpenLevel(0);
        WinLevel("ruyi");
        Assert.NotNull(Find("LevelSucess(Clone)"));
        Assert.Equal("tongguanyinyue", Get<AudioSource>("Audio_BK").clip.name);
        EngineHost.Run(3);
        Assert.Equal("jingbei01", Get<Image>("LevelSucess(Clone)/jingbei01").sprite.name);
        Assert.NotNull(Find("caipian02"));
        float used = DataPool.Instance.GetMainPlayer().GetLevelScore(0, 0);
        // The stored score is the time used; about ten seconds pass between opening and winning.
        Assert.InRange(used, 5f, 15f);

        // Waits up to 600 frames for the result screen to close by itself.
        for (int i = 0; i < 600 && Find("LevelSucess(Clone)") != null; i++) EngineHost.Frame();
        Assert.Null(Find("LevelSucess(Clone)"));
        EngineHost.Run(0.1f);
        // Back on the map, slot 1 gets its unlock button and sound. Its cover ZheDang_0_0 goes
        // within two seconds, and the cup total rises to 1.
        Assert.NotNull(Find("Chanllenge_1/UpButton(Clone)"));
        Assert.Equal("guankakaiqi", Get<AudioSource>("Audio_Global").clip.name);
        EngineHost.Run(2);
        Assert.Null(Find("Chanllenge_1/buttonAni1(Clone)"));
        Assert.Null(Find("ZheDang_0_0"));
        Assert.Equal("1", Get<Text>("Cups/Text1").text);
    }

    [Fact]
    public void GoldRevealsTheHiddenLevelAndTheLastLevelRollsTheCredits()
    {
        Start();
        OpenLevel(0);
        WinLevel("ruyi");
        Do("click OK");
        EngineHost.Run(3);
        OpenLevel(1);
        WinLevel("sinan");
        Do("click OK");
        // Winning level 1 shows the cat over the cover list, which leaves within 1.5 s together
        // with the cover ZheDang_0_1, and slot 2 becomes usable.
        EngineHost.Run(1.1f);
        Assert.NotNull(Find("ZheDangList/cat(Clone)"));
        EngineHost.Run(1.5f);
        Assert.Null(Find("cat(Clone)"));
        Assert.Null(Find("ZheDang_0_1"));
        Assert.True(Get<Button>("Chanllenge_2").interactable);

        OpenLevel(2);
        WinLevel("kuaizi");
        Do("click OK");
        // Winning the last level goes to TheEnd instead of back to the map.
        EngineHost.Run(0.5f);
        Assert.NotNull(Find("TheEnd(Clone)"));
        Assert.Null(Find("level_0(Clone)"));
    }

    [Fact]
    public void CountdownWarnsThenTimesOutAndTheLevelStartsAgain()
    {
        Start();
        OpenLevel(0);
        EngineHost.Run(10);
        // Ten seconds in, the slider reads about 80 of 90 and the background alpha has dropped to
        // between 0.6 and 0.7.
        Assert.InRange(Get<Slider>("TimeSlider").value, 78f, 81f);
        Assert.InRange(Get<Image>("TimeSlider/Background").m_Alpha, 0.6f, 0.7f);
        // After 72 s in total the countdown music plays and a warning object is shown.
        EngineHost.Run(62);
        Assert.Equal("daojishi", Get<AudioSource>("Audio_BK").clip.name);
        Assert.True(Find("timewaring") != null || Find("RedTime") != null);
        // Waits up to 1500 frames for the time-out screen.
        for (int i = 0; i < 1500 && Find("GameOver(Clone)") == null; i++) EngineHost.Frame();
        EngineHost.Run(0.1f);
        Assert.Equal("gameover", Get<Animator>("GameOver(Clone)/gameover").m_State);
        EngineHost.Run(1.2f);
        Assert.NotNull(Find("GameOver(Clone)/Image"));
        // Retrying closes the screen and restarts the level with full time and no matched stages.
        Do("click GameOver(Clone)/Button");
        Assert.Null(Find("GameOver(Clone)"));
        Assert.Equal(90f, Get<Slider>("TimeSlider").value);
        Assert.Equal(0, Step);
    }
}
