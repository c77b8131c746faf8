// Test helper: starts the game through the host as a player would, in a fresh data folder.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    using System;
    using System.IO;
    using System.Reflection;
    using Fennolix.SavingSystem;
    using Host;

    public static class Play
    {
        // The game keeps its save path from the first start, so every test uses this one folder.
        public static readonly string Data = Path.Combine(Path.GetTempPath(), "fennolix-tests-" + Environment.ProcessId);

        /// <summary>Starts the host; a fresh start first wipes the saves, a restart keeps them.</summary>
        public static Session Start(bool fresh = true, string language = "en", int seed = 1)
        {
            if (fresh && Directory.Exists(Data))
            {
                Directory.Delete(Data, true);
            }

            UnityEngine.Application.persistentDataPath = Data;
            typeof(SavingManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            return new Session(Data, language, seed);
        }

        /// <summary>Runs the commands and returns what the last one printed.</summary>
        public static string Run(this Session session, params string[] lines)
        {
            var output = string.Empty;
            foreach (var line in lines)
            {
                output = session.Execute(line);
            }

            return output;
        }

        /// <summary>A character Bob on a new world Isle, loaded and on screen.</summary>
        public static Session InWorld(bool tutorial = false, int seed = 1, string language = "en")
        {
            var session = Start(seed: seed, language: language);
            session.Run("click PlayButton", "click CreateCharacterButton", "type NameInputField Bob", "click OkayButton", "wait 1",
                "click Bob/ItemButton", "wait 1", "click CreateWorldButton", "type NameInputField Isle");
            if (!tutorial)
            {
                session.Run("click EnableTutorialToggle");
            }

            session.Run("click OkayButton", "wait 4", "click Isle/ItemButton", "wait 2");
            return session;
        }
    }
}
