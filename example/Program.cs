// The start: builds the scenes and Resources that Unity would load from asset files, starts the "Menu"
// scene and reads typed commands as the touch screen (see README).
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Console.OutputEncoding = new System.Text.UTF8Encoding(false);
        Console.InputEncoding = new System.Text.UTF8Encoding(false);
        Host.Setup();
        Engine.LoadScene("Menu");
        Engine.RunFrames(1);
        Console.WriteLine("Ready. Commands: click PATH, hold PATH, release PATH, type PATH TEXT, wait SECONDS, show, quit");
        string line;
        while (Engine.IsRunning && (line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit") break;
            try { Host.Run(line, Console.Out); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
        if (!Engine.IsRunning) Console.WriteLine("The player stopped.");
        return 0;
    }
}
