using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Test helper: starts the example's scene in a fresh data folder and drives it with its commands.</summary>
public sealed class App
{
    public static readonly string Root = FindRoot();
    public readonly Host Host;
    public readonly string Data;

    static App() => Environment.SetEnvironmentVariable("SERVER_IP", "127.0.0.1");

    public App(string data = null, string mirror = null)
    {
        Environment.SetEnvironmentVariable("WEB_MIRROR", mirror ?? Path.Combine(Root, "webroot"));
        Data = data ?? Directory.CreateTempSubdirectory("app").FullName;
        // A new process would start with these empty.
        UserCenter.s_LearningDataList = new System.Collections.Generic.List<LearningData>();
        MainManager.s_VIPData = null;
        Host = new Host(Data, 1);
    }

    private static string FindRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(dir.FullName, "webroot"))) dir = dir.Parent;
        return dir.FullName;
    }

    /// <summary>Runs commands; a command that fails fails the test.</summary>
    public string Run(params string[] commands)
    {
        string output = "";
        foreach (var c in commands)
        {
            output = Host.Execute(c);
            Assert.False(output.StartsWith("error:"), c + " -> " + output);
        }
        return output;
    }

    public static GameObject Obj(string path) => GameObject.Find(path) is GameObject go && go ? go : throw new ArgumentException("no object " + path);
    public static bool Active(string path) => Obj(path).activeInHierarchy;
    public static string Text(string path) => Obj(path).GetComponent<Text>().text;
    public static T Get<T>(string path) where T : Component => Obj(path).GetComponent<T>();

    /// <summary>Runs frames until the condition holds (at most <paramref name="seconds"/> of game time).</summary>
    public void WaitFor(Func<bool> condition, string what = "condition", float seconds = 10)
    {
        for (int i = 0; i < seconds * 60 && !condition(); i++) Host.Frame();
        Assert.True(condition(), "timed out waiting for " + what + "; notice: " + Notice());
        Host.Frame();   // the user acts a frame later
    }

    public void WaitForNotice(string text) => WaitFor(() => Notice() == text, "notice " + text + " (now " + Notice() + ")");

    /// <summary>The notice that shows now (one-button, loading or two-button panel), or null.</summary>
    public static string Notice()
    {
        foreach (var n in new[] { "1", "3", "2" })
            if (GameObject.Find("NoticeManager/m_Panel_Type" + n).activeInHierarchy) return Text("NoticeManager/m_Panel_Type" + n + "/m_Text_Notice_Type" + n);
        return null;
    }
}
