using System;
using System.Globalization;
using UnityEngine;

// The game's start: loads the scene and plays it from commands on standard input, one a line:
// tap | <seconds> | key <KeyCode> | share <text> | quit. After each command, one line of what a player sees.
public static class Program
{
    public static void Main()
    {
        EngineHost.Reset();
        GameScene scene = GameScene.Load();
        EngineHost.Frame(1f / Application.targetFrameRate);
        Console.WriteLine(scene.Status());
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] command = line.Trim().Split(new[] { ' ' }, 2);
            if (command[0] == "quit")
            {
                break;
            }
            else if (command[0] == "tap")
            {
                scene.Tap();
            }
            else if (command[0] == "key" && command.Length > 1 && Enum.TryParse(command[1], out KeyCode key))
            {
                EngineHost.PressKey(key);
                EngineHost.Frame(1f / Application.targetFrameRate);
            }
            else if (command[0] == "share")
            {
                // As Unity does for a handler that throws: log the exception and go on.
                try
                {
                    scene.share.ShareImage(command.Length > 1 ? command[1] : "");
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            else if (float.TryParse(command[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
            {
                EngineHost.Run(seconds);
            }
            else
            {
                Console.WriteLine("commands: tap | <seconds> | key <KeyCode> | share <text> | quit");
                continue;
            }
            Console.WriteLine(scene.Status());
        }
        Application.Quit();
        foreach (string file in System.IO.Directory.GetFiles(EngineHost.DataFolder, "*", System.IO.SearchOption.AllDirectories))
        {
            Console.WriteLine("file: " + file);
        }
    }
}
