/*
 * Builds the scene from name=value arguments, prints its screen, then runs each non-blank input
 * line as a command, reporting any error before reprinting the screen.
 */
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        var scene = new Scene();
        scene.build(Settings.parse(args));
        Console.WriteLine(scene.screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "") continue;
            try { scene.command(line); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            Console.WriteLine(scene.screen());
        }
    }
}
