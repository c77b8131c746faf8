// The start: plays Unity's part for the game. Loads the loading scene, which loads the menu scene,
// then reads one command a line from a script file or standard input (see README.md).
namespace Host
{
    using System;
    using System.IO;

    public static class Program
    {
        public static int Main(string[] args)
        {
            var data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FennolixSurvival");
            var language = "en";
            var seed = Environment.TickCount;
            string log = null;
            TextReader input = Console.In;
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data": data = args[++i]; break;
                    case "--lang": language = args[++i]; break;
                    case "--seed": seed = int.Parse(args[++i]); break;
                    case "--log": log = args[++i]; break;
                    default: input = new StreamReader(args[i]); break;
                }
            }

            var session = new Session(data, language, seed);
            Console.Write(Session.Show());
            string line;
            while (!session.Quit && (line = input.ReadLine()) != null)
            {
                try
                {
                    Console.Write(session.Execute(line));
                }
                catch (ArgumentException e)
                {
                    Console.WriteLine("? " + e.Message);
                }
            }

            if (log != null)
            {
                File.WriteAllText(log, UnityEngine.Engine.Log.ToString());
            }

            return 0;
        }
    }
}
