/*
 * The start: a console host that does Unity's part on the engine stand-in. It builds the scene,
 * then reads the player's commands from standard input, one a line, and after each prints what a
 * player would see. When input ends the program quits as Unity does.
 */
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ball-runner");
        int seed = Environment.TickCount;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--platform": platform = Enum.Parse<RuntimePlatform>(args[i + 1]); break;
                case "--data": data = args[i + 1]; break;
                case "--seed": seed = int.Parse(args[i + 1]); break;
                default:
                    Console.Error.WriteLine("options: --platform NAME, --data DIR, --seed N");
                    return 2;
            }
        }

        Scene.Start(data, platform, seed);
        Console.WriteLine(Scene.Describe());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            try
            {
                Console.WriteLine(Scene.Run(line) ?? Scene.Describe());
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("? " + e.Message);
            }
        }
        Engine.Quit();
        return 0;
    }
}
