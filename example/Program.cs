/*
 * With "path MAPFILE" it prints every finder's result for the map. With "sim SHIPFILE" it starts
 * the simulator, then runs each non-blank stdin line as a trimmed command, echoing it after "> ",
 * until input ends. Any other arguments print the usage line to stderr.
 */
using System;
using System.IO;

public static class Program
{
    public static void Main(string[] args)
    {
        if (args.Length == 2 && args[0] == "path")
        {
            MapPaths.Print(File.ReadAllLines(args[1]), Console.Out);
        }
        else if (args.Length == 2 && args[0] == "sim")
        {
            Simulator.Start(args[1]);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                    continue;
                Console.WriteLine("> " + line.Trim());
                Simulator.Command(line.Trim(), Console.Out);
            }
        }
        else
        {
            Console.Error.WriteLine("usage: path MAPFILE | sim SHIPFILE");
        }
    }
}
