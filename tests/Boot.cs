using System;
using System.IO;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the game the way the launcher does, from an empty scene, in a fresh persistent data folder.
public static class Boot
{
    public static string Start()
    {
        // A new folder per boot, so saved files and downloads from one test never reach the next.
        string persistent = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(persistent);
        // The previous test's game is torn down first; its broadcast table goes with it, as with its process.
        Player.Setup(Path.Combine(GameLauncher.Program.RepoRoot(), "001_Scripts", "src", "Assets"), persistent);
        // Cleared after the old game is torn down and before the new one boots, so only the new
        // game's listeners are kept.
        ForgetListeners();
        GameLauncher.Program.Boot(persistent);
        return persistent;
    }

    // the game's Messenger is static: a fresh process has no listeners, and windows torn down with a game keep theirs
    public static void ForgetListeners()
    {
        ((System.Collections.IDictionary)typeof(Messenger).GetField("eventTable", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
    }

    public static void Until(Func<bool> condition, float seconds = 20)
    {
        // RunUntil returns false when the time runs out, and the test then fails here.
        Assert.True(Player.RunUntil(condition, seconds), "timed out");
    }

    public static Transform Find(string path)
    {
        GameObject go = GameObject.Find(path);
        return go == null ? null : go.transform;
    }
}
