// The start: the engine's scene loader and a text screen. It registers the scenes, loads scene 0 (or the
// vibration test screen with --vibration-test) and reads commands, one a line, from standard input.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        bool vibration = Array.IndexOf(args, "--vibration-test") >= 0;
        Driver.Start(vibration);
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            if (line == "quit")
            {
                break;
            }
            try
            {
                Driver.Execute(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
        return 0;
    }
}
