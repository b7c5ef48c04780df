/*
 * Runs the game without a window from the main menu, optionally jumping straight to the level
 * named by the first command-line argument, then lets half a second of frames pass before the
 * first status print. After that it reads standard input one line at a time. Blank and '#' lines
 * are skipped, and every other line is echoed, split on spaces and routed by its first word either
 * to frame stepping or to one of the command classes, with the full status printed after each. The
 * loop ends at end of input or when the engine reports a quit request.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does Unity's part for the game. Registers the scenes, loads the first one, then reads
/// commands on standard input, one a line, and runs frames. On end of input it quits as Unity does.
/// Commands: wait SECONDS, frames N.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        Scenes.Register();
        EngineHost.LoadFirstScene(Scenes.MainMenu);
        if (args.Length > 0)
        {
            Scenes.PlayLevelFromEditor(args[0]);
        }
        EngineHost.RunFor(0.5f);
        PrintStatus();

        string line;
        // The quit flag is tested before ReadLine, so a command that requests quitting ends the
        // loop without consuming another input line.
        while (!EngineHost.IsQuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line.Trim());
            // RemoveEmptyEntries keeps runs of spaces from producing empty words, and because
            // blank lines were skipped above, words[0] always exists.
            if (!Run(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries)))
            {
                Console.WriteLine("Unknown command: " + line.Trim());
            }
            PrintStatus();
        }

        EngineHost.Quit();
        return 0;
    }

    private static bool Run(string[] words)
    {
        switch (words[0])
        {
            case "wait":
                // The invariant culture makes "0.5" parse the same on every machine; if words[1]
                // is absent or not a number, the exception propagates out of Main.
                EngineHost.RunFor(float.Parse(words[1], CultureInfo.InvariantCulture));
                return true;
            case "frames":
                EngineHost.Step(int.Parse(words[1], CultureInfo.InvariantCulture));
                return true;
            case "music":
            case "sfx":
                return AudioCommands.Run(words);
            case "click":
            case "drag":
            case "key":
            case "axis":
            case "nav":
            case "touch":
                return MenuCommands.Run(words);
            case "platform":
                return PlayerCommands.Run(words);
            case "path":
            case "import":
                return LevelObjectCommands.Run(words);
        }
        // A false result, either here or from a command class, makes Main print "Unknown command".
        return false;
    }

    private static void PrintStatus()
    {
        Console.WriteLine("[Screen] scene: " + SceneManager.GetActiveScene().name);
        Scenes.PrintLevelStatus();
        Scenes.PrintPlayerStatus();
        Scenes.PrintEnemies();
        Console.WriteLine(AudioCommands.Status());
        string menus = MenuCommands.Status();
        // Menu status is printed only when it is non-empty, so scenes without menus add no blank
        // line.
        if (menus.Length > 0)
        {
            Console.WriteLine(menus);
        }
        // Write adds no newline, so this status text ends its own lines.
        Console.Write(LevelObjectCommands.Status());
    }
}
