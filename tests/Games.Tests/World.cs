// Test helper: the in-process game server stand-in and the host's own world, one test at a time.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using GameHost;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Games.Tests
{
    public static class World
    {
        private static GameServer.Server server;
        private static int port;

        /// <summary>A fresh server (seeded) and a fresh world opened at the scene.</summary>
        public static void Start(string scene, int seed = 1)
        {
            server?.Stop();
            if (port == 0)
            {
                TcpListener l = new TcpListener(IPAddress.Loopback, 0);
                l.Start();
                port = ((IPEndPoint)l.LocalEndpoint).Port;
                l.Stop();
            }
            server = GameServer.Server.Start(port, seed);
            Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + port);
            UnityEngine.Random.InitState(seed);
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Application.platform = RuntimePlatform.LinuxPlayer;
            Commands.Start(scene);
        }

        /// <summary>Stops the server, so that requests fail as on a lost connection.</summary>
        public static void StopServer()
        {
            server?.Stop();
            server = null;
        }

        /// <summary>The rest of the test runs as on a device whose locale writes decimals with a comma.</summary>
        public static void CommaDecimals()
        {
            CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            CultureInfo.CurrentCulture = comma;
        }

        /// <summary>Logs in from the login scene and lands in the lobby.</summary>
        public static string Login(string user = "demo", string password = "demo", int seed = 1)
        {
            Start("Login_" + MainController.Project, seed);
            Do("type Username " + user);
            Do("type Password " + password);
            return Do("click LoginButton");
        }

        /// <summary>Logs in (as demo unless told), then opens the game scene as the lobby would after its auth.</summary>
        public static string Open(string scene, int seed = 1, string user = "demo", string password = "demo")
        {
            Login(user, password, seed);
            Application.LoadLevelAsync(scene);
            Engine.Run(Commands.MaxRun);
            return Commands.Screen();
        }

        /// <summary>A host command; fails the test when the host refuses it.</summary>
        public static string Do(string line)
        {
            string screen = Commands.Do(line);
            Assert.StartsWith("== ", screen);
            return screen;
        }

        /// <summary>Runs the command with a session the server no longer knows: it must land at the login scene with the kick message.</summary>
        public static void AssertKicked(string command)
        {
            MainController.Instance().ssid = "expired";
            string screen = Do(command);
            Assert.Equal("Login_" + MainController.Project, Engine.SceneName);
            Assert.Equal("Session expired, please log in again.", Shown(screen, "NoticeMessage"));
        }

        /// <summary>The active object of that name, with its component T.</summary>
        public static T Get<T>(string name)
        {
            GameObject go = Commands.Find<T>(name);
            Assert.NotNull(go);
            return go.GetComponent<T>();
        }

        /// <summary>The value a screen line shows for an object name.</summary>
        public static string Shown(string screen, string name)
        {
            return screen.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.StartsWith(name + ": ")).Select(l => l.Substring(name.Length + 2)).FirstOrDefault();
        }
    }
}
