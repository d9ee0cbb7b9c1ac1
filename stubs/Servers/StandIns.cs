// Stand-in for the outside servers of the game (game server, web hosts): starts and stops them, all on 127.0.0.1.
// The launcher and the tests call StandIns.Start(); a second call does nothing, nor does a second launcher (it joins the first one's).
using System;
using System.IO;

namespace Servers
{
    public static class StandIns
    {
        static readonly object gate = new object();

        /// <summary>The game server (TCP 127.0.0.1:39000), once started.</summary>
        public static GameServer Game { get; private set; }

        /// <summary>The battle server (TCP 127.0.0.1:39100), once started.</summary>
        public static BattleServer Battle { get; private set; }

        /// <summary>Log line sink of all stand-ins (standard error by default; standard output is the screen).</summary>
        public static Action<string> Log = s => Console.Error.WriteLine(s);

        public static void Start()
        {
            lock (gate)
            {
                if (Game != null)
                    return;
                var game = new GameServer();
                try
                {
                    game.Start();
                }
                catch (System.Net.Sockets.SocketException)
                {
                    Log("[stand-ins] 127.0.0.1:" + GameServer.Port + " is in use: this launcher joins the stand-ins another launcher runs");
                    return;
                }
                WebHosts.Start();
                Battle = new BattleServer();
                Battle.Start();
                Game = game;
            }
        }

        /// <summary>Fresh state for a test: stops everything, forgets accounts, settings and records, starts again.</summary>
        public static void Reset()
        {
            Stop();
            WebHosts.ResetSettings();
            Start();
        }

        public static void Stop()
        {
            lock (gate)
            {
                if (Game == null)
                    return;
                Game.Stop();
                WebHosts.Stop();
                Battle.Stop();
                Game = null;
            }
        }
    }

    /// <summary>Where the stand-ins find their files: stubs/Servers (data/, www/) and the game's json tables.</summary>
    public static class Paths
    {
        static string root;

        /// <summary>The repository root (holds 001_Scripts and stubs); env SERVERS_REPO_ROOT overrides the search.</summary>
        public static string RepoRoot
        {
            get
            {
                if (root != null)
                    return root;
                string env = Environment.GetEnvironmentVariable("SERVERS_REPO_ROOT");
                if (!string.IsNullOrEmpty(env))
                    return root = env;
                foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                {
                    for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    {
                        if (File.Exists(Path.Combine(d.FullName, "stubs", "Servers", "Servers.csproj")))
                            return root = d.FullName;
                    }
                }
                throw new DirectoryNotFoundException("stubs/Servers not found above " + AppContext.BaseDirectory);
            }
        }

        public static string ServersDir { get { return Path.Combine(RepoRoot, "stubs", "Servers"); } }
        public static string Www { get { return Path.Combine(ServersDir, "www"); } }
        public static string Seed { get { return Path.Combine(ServersDir, "data", "seed.json"); } }
        public static string JsonTables { get { return Path.Combine(RepoRoot, "001_Scripts", "src", "Assets", "StreamingAssets", "json"); } }
    }
}
