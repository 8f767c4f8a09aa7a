using System;
using System.IO;
using System.Linq;
using Core.Services;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Starts each test from a fresh player loop with the example's hub loaded, a save folder of its
    /// own and the game's log captured.
    /// </summary>
    public abstract class HubTest : IDisposable
    {
        readonly TextWriter _console = Console.Out;
        protected readonly StringWriter Log = new StringWriter();

        protected HubTest()
        {
            Console.SetOut(Log);
            Host.Reset();
            GamepadService.Shutdown();
            Application.persistentDataPath = Directory.CreateTempSubdirectory("hub-test").FullName;
            Scenes.Register();
        }

        public void Dispose() => Console.SetOut(_console);

        protected static void LoadHub()
        {
            Host.LoadScene(Scenes.Hub);
            Host.Frames(1);
        }

        protected static GameObject Find(string name) => Host.Objects.First(g => g.name == name);

        protected static T Get<T>(string name) => Find(name).GetComponent<T>();

        protected static float PlayerX => Find("Player").transform.position.x;

        protected static void Press(string name)
        {
            Input.SetButton(name, true);
            Host.Frames(1);
            Input.SetButton(name, false);
            Host.Frames(1);
        }

        /// <summary>Holds Horizontal towards x until the player is there, then lets it settle.</summary>
        protected static void WalkTo(float x)
        {
            float sign = Math.Sign(x - PlayerX);
            Input.SetAxis("Horizontal", sign);
            for (int i = 0; i < 1200 && Math.Sign(x - PlayerX) == sign && Math.Abs(x - PlayerX) > 0.2f; i++) Host.Frames(1);
            Input.SetAxis("Horizontal", 0f);
            Host.Frames(30);
        }
    }
}
