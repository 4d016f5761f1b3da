// The start: builds the scenes in code as the engine would load them, runs the player loop and
// reads one typed command a line from standard input (see README).
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        var game = new HostGame(Console.WriteLine);
        game.Start(args.Length > 0 ? args[0] : Scenes.Main);
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            var output = game.Command(line);
            if (output.Length > 0) Console.WriteLine(output);
        }
    }
}
