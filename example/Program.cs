using System;
using System.IO;

public static class Program
{
    public static void Main(string[] args)
    {
        if (args.Length == 2 && args[0] == "path")
            MapPaths.Print(File.ReadAllLines(args[1]), Console.Out);
        else
            Console.Error.WriteLine("usage: path MAPFILE");
    }
}
