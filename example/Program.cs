// The launcher: the host's part of the product. It starts the stand-in servers, sets the engine stand-in up,
// calls Main.StartFromDLL() in the game's DLL, as the launcher on the phone does, and runs the player loop,
// reading the typed commands (screen, click, down, up, drag, type, key, wait, quit) on standard input.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Host;

namespace GameLauncher
{
    public static class Program
    {
        public static string RepoRoot()
        {
            string dir = AppContext.BaseDirectory;
            while (dir != null && !File.Exists(Path.Combine(dir, "Game.sln")))
                dir = Path.GetDirectoryName(dir);
            return dir ?? Directory.GetCurrentDirectory();
        }

        // Sets the player up from an empty scene and starts the game, as the phone's launcher does.
        public static void Boot(string persistentDataPath = null)
        {
            if (Environment.GetEnvironmentVariable("GAME_HOSTS_LOOPBACK") == null)
                Environment.SetEnvironmentVariable("GAME_HOSTS_LOOPBACK", "1");
            Servers.StandIns.Start();
            Player.Setup(Path.Combine(RepoRoot(), "001_Scripts", "src", "Assets"), persistentDataPath);
            Time.fixedDeltaTime = 0.05f;
            new GameObject("launcher");
            Assembly game = Assembly.Load("Game");
            game.GetType("Main").GetMethod("StartFromDLL").Invoke(null, null);
        }

        public static int Main(string[] args)
        {
            Boot();
            Player.Loop(Console.In, Console.Out);
            Servers.StandIns.Stop();
            return 0;
        }
    }
}
