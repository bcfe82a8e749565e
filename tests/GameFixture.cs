using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game afresh for each test: the scene built as the example builds it, the repository's
/// Assets as data and a new save folder.
/// </summary>
public abstract class GameFixture : IDisposable
{
    protected readonly string SaveDir = Path.Combine(Path.GetTempPath(), "game-save-" + Guid.NewGuid().ToString("N"));

    protected static string AssetsDir
    {
        get
        {
            string dir = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "Assets"))) dir = Path.GetDirectoryName(dir);
            return Path.Combine(dir, "Assets");
        }
    }

    protected GameFixture()
    {
        EngineHost.Reset();
        EngineHost.Configure(AssetsDir, SaveDir);
    }

    /// <summary>Builds the scene and runs frames until the config is loaded.</summary>
    protected void Start()
    {
        Program.BuildScene();
        for (int i = 0; i < 600 && !DataPool.Instance.bLoadOk; i++) EngineHost.Frame();
        Assert.True(DataPool.Instance.bLoadOk);
    }

    /// <summary>Restarts the game on the same save folder, as a player quitting and starting again.</summary>
    protected void Restart()
    {
        EngineHost.Reset();
        EngineHost.Configure(AssetsDir, SaveDir);
        Start();
    }

    static void CopyDir(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
        foreach (string d in Directory.GetDirectories(from)) CopyDir(d, Path.Combine(to, Path.GetFileName(d)));
    }

    /// <summary>Runs the game on a copy of Assets in the save folder, with each (file, old, new) text replaced; returns the copy.</summary>
    protected string CopyAssets(params (string file, string oldText, string newText)[] edits)
    {
        string data = Path.Combine(SaveDir, "Assets");
        CopyDir(AssetsDir, data);
        foreach ((string file, string oldText, string newText) in edits)
        {
            string path = Path.Combine(data, "StreamingAssets", "Windows", file);
            string text = File.ReadAllText(path);
            Assert.Contains(oldText, text);
            File.WriteAllText(path, text.Replace(oldText, newText));
        }
        EngineHost.Configure(data, SaveDir);
        return data;
    }

    /// <summary>From the start screen: the chapter map, the level's intro, then its play screen.</summary>
    protected static void OpenLevel(int level)
    {
        Do("click btn_changchen");
        Do("click Chanllenge_" + level);
        EngineHost.Run(3);
        Do("click StartPlay");
        EngineHost.Run(1.5f);
    }

    protected static string Do(string command)
    {
        return Program.Run(command.Split(' '));
    }

    protected static GameObject Find(string path)
    {
        return EngineHost.Find(path);
    }

    protected static T Get<T>(string path) where T : class
    {
        GameObject go = EngineHost.Find(path);
        Assert.True(go != null, "not shown: " + path);
        return go.GetComponent<T>();
    }

    public void Dispose()
    {
        EngineHost.Reset();
        if (Directory.Exists(SaveDir)) Directory.Delete(SaveDir, true);
    }
}
