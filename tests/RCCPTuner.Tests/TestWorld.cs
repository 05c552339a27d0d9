using System;
using System.IO;
using Showroom;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RCCPTuner.Tests
{
    /// <summary>
    /// One fresh engine world per test: its own persistent-data folder, play mode entered anew, the
    /// showroom's demo scene built and its first frames run (the garage opens on start). Engine
    /// errors logged during the test are collected so a test can assert none happened.
    /// </summary>
    public sealed class TestWorld : IDisposable
    {
        public readonly string DataPath;
        public DemoScene Scene { get; private set; }
        public ShowroomConsole Console { get; private set; }
        public readonly System.Collections.Generic.List<string> Errors = new System.Collections.Generic.List<string>();

        public TestWorld(bool jsonFileBackend = false, string dataPath = null)
        {
            DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "rccpt-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
            Debug.Muted = true;
            Debug.LogReceived += Collect;
            Start(jsonFileBackend);
        }

        /// <summary>A new start of the player over the same saves (as a second process would see them).</summary>
        public void Restart(bool jsonFileBackend = false)
        {
            Player.Quit();
            Start(jsonFileBackend);
        }

        private void Start(bool jsonFileBackend)
        {
            Player.EnterPlayMode();
            Scene = DemoScene.Build(jsonFileBackend);
            Player.Run(0.5f);
            Console = new ShowroomConsole(Scene);
        }

        private void Collect(string type, string message)
        {
            if (type == "Error" || type == "Exception") Errors.Add(message);
        }

        /// <summary>Runs a showroom command line, as a player types it.</summary>
        public string Do(string line) => Console.Execute(line);

        public GameObject Find(string name) => ShowroomConsole.Find(name);

        public void Dispose()
        {
            Debug.LogReceived -= Collect;
            Player.EnterPlayMode();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
