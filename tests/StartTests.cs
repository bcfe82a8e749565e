/*
 * Checks the boot sequence that Program.BuildScene sets up: the logo animation, then the start
 * menu once loading ends and DataPool reports its configuration loaded. It also checks that the
 * menu buttons open the chapter map, and only after loading finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The start and the start menu.</summary>
public class StartTests : GameFixture
{
    [Fact]
    public void StartShowsLogoThenStartScreenWithConfigLoaded()
    {
        Program.BuildScene();
        EngineHost.Run(1);
        Assert.Equal("logoAni", Find("logoaAni").GetComponent<Animator>().m_State);
        EngineHost.Run(5);
        Assert.Null(Find("logoaAni"));
        Assert.Null(Find("Loading(Clone)"));
        Assert.NotNull(Find("StarUI(Clone)"));
        Assert.True(DataPool.Instance.bLoadOk);
        Assert.Equal("开始游戏", Get<Text>("btn_start/Text").text);
        Assert.Equal("kaishijiemie", Get<AudioSource>("Audio_BK").clip.name);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void MenuWaitsForLoadingThenOpensTheChapterMap()
    {
        Program.BuildScene();
        EngineHost.Run(3);
        // Three seconds in, loading has not finished, so settings and help clicks open nothing.
        Assert.False(DataPool.Instance.bLoadOk);
        Do("click btn_setting");
        Do("click btn_help");
        Assert.Null(Find("GameSetting(Clone)"));
        Assert.Null(Find("Help(Clone)"));
        EngineHost.Run(3);
        // Three seconds later the menu shows its start text, and btn_changchen replaces it with
        // the chapter map.
        Assert.Contains("Text \"开始游戏\"", Do("look"));
        Do("click btn_changchen");
        Assert.NotNull(Find("Levels(Clone)/level_0(Clone)"));
        Assert.Null(Find("StarUI(Clone)"));
    }

    [Fact]
    public void StartButtonOpensTheChapterMap()
    {
        Start();
        Do("click btn_start");
        Assert.NotNull(Find("Levels(Clone)/level_0(Clone)"));
    }
}
