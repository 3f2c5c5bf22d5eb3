using System;
using Player;
using UnityEngine;

namespace AssemblyCSharp.Tests
{
    /// <summary>
    /// Base of the tests that run the program as the player lays it out: the backend of
    /// BackendTest, then the player's scene, activated but not started, so that a test can set
    /// inspector values or the backend's data before Start() runs the first frames.
    /// </summary>
    public abstract class SceneTest : BackendTest
    {
        protected readonly Scene Scene;

        // A test downloads, and the program then shows the file with explorer.exe: the player's stand-in.
        static SceneTest() => Program.PutExplorerOnPath();

        protected SceneTest()
        {
            Scene = new Scene();
        }

        /// <summary>The first frames: the program's start (config, palette, first state).</summary>
        protected void Start() => EngineLoop.Settle();

        /// <summary>Runs player commands, one a line; returns what they printed.</summary>
        protected string Do(string commands) => Scene.Do(commands);

        /// <summary>Runs player commands; returns the exceptions the program logged meanwhile.</summary>
        protected string Exceptions(string commands)
        {
            string exceptions = "";
            Action<string, LogType> log = (text, type) => exceptions += type == LogType.Exception ? text : "";
            Debug.Logged += log;
            Do(commands);
            Debug.Logged -= log;
            return exceptions;
        }

        protected T Get<T>(string path) where T : Component => Scene.Find(path).GetComponent<T>();

        protected string State => StateManager.Instance.animator.currentStateName;
    }
}
