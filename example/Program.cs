// The start: boots the game on the Unity stand-in and passes typed commands to it, one a line.
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        Host.Boot(args.Length > 0 ? args[0] : "save");
        Console.WriteLine(Host.Run("show"));
        string line;
        while (!Host.Quit && (line = Console.ReadLine()) != null)
        {
            string output = Host.Run(line);
            if (output.Length > 0)
            {
                Console.WriteLine(output);
            }
        }
    }
}
