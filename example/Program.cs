// The start: plays the game with the user's actions from standard input, one a line
// (swipe N, press NAME, wait S, back); end of input quits. Argument: the persistent data folder.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        var dataPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "fidget-spinner");
        Console.WriteLine("data folder: " + dataPath);
        var game = new Game(dataPath);
        game.Launch();
        Console.WriteLine(game.Screen());
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            game.Do(line);
            Console.WriteLine(game.Screen());
        }
        Application.Quit();
        Console.WriteLine("quit");
    }
}
