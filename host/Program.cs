// The start: does Unity's part (the first scenes' objects, the frame loop, input) and runs the game.
//
// Usage: dotnet run --project host [-- DATA_DIR]
// The game's data (persistent data path, PlayerPrefs) live in DATA_DIR, else in $GAME_DATA_DIR, else in
// ~/.game-standin; they are kept, so a second start loads the profile the first one saved.
//
// At a terminal, keys are read as they are typed and frames run at 60 a second: arrows, Enter, Escape, Backspace,
// Tab, Space and letters or digits are pressed as keys (and typed as characters).
// With input redirected, frames run unpaced and stdin is read line by line, one line every half second of game
// time, the first once the screen shows text: the words up, down, left, right, enter, escape, backspace, tab and
// space press that key; "wait N" lets N seconds pass; "click CAPTION" presses the GUI button of that caption; a
// single character presses its key; any other line is typed as text (e.g. into the console's field).
// The program ends when the game quits, or at the end of input (after a last second).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using StandIn;
using UnityEngine;

public static class Program
{
    const float LineGap = 0.5f;
    const float FirstLineTimeout = 10f;

    // Unscaled game time.
    static float Clock
    {
        get { return Time.realtimeSinceStartup; }
    }

    public static int Main(string[] args)
    {
        string root = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_DATA_DIR");
        if (string.IsNullOrEmpty(root))
        {
            root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-standin");
        }
        bool terminal = !Console.IsInputRedirected;

        Driver.EchoLog = false;
        Driver.Reset(root);
        Console.WriteLine("Data: " + Application.persistentDataPath);
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("== scene " + scene.name + " ==");
        FirstScenes.Start();
        Console.WriteLine("== scene " + Driver.LoadedLevel + " ==");

        var screen = new Terminal();
        float nextLine = 0f;
        float endAt = -1f;
        while (!Driver.QuitRequested && (endAt < 0f || Clock < endAt))
        {
            if (terminal)
            {
                while (Console.KeyAvailable)
                {
                    TypeKey(Console.ReadKey(true));
                }
            }
            else if (endAt < 0f && Clock >= nextLine && (screen.ShownText || Clock > FirstLineTimeout))
            {
                string line = Console.ReadLine();
                nextLine = Clock + LineGap;
                if (line == null)
                {
                    endAt = Clock + 1f;
                }
                else
                {
                    nextLine += TypeLine(line.Trim());
                }
            }

            Driver.Step();
            screen.Show();
            if (terminal)
            {
                Thread.Sleep((int)(Driver.DeltaTime * 1000f));
            }
        }
        Console.WriteLine(Driver.QuitRequested ? "The game quit." : "End of input.");
        return 0;
    }

    static readonly Dictionary<string, KeyCode> Words = new Dictionary<string, KeyCode>
    {
        { "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "left", KeyCode.LeftArrow },
        { "right", KeyCode.RightArrow }, { "enter", KeyCode.Return }, { "escape", KeyCode.Escape },
        { "esc", KeyCode.Escape }, { "backspace", KeyCode.Backspace }, { "tab", KeyCode.Tab },
        { "space", KeyCode.Space },
    };

    // Feeds one line of redirected input; returns the seconds to wait before the next.
    static float TypeLine(string line)
    {
        KeyCode key;
        float seconds;
        if (Words.TryGetValue(line.ToLowerInvariant(), out key))
        {
            Driver.PressKey(key);
        }
        else if (line.StartsWith("wait ") && float.TryParse(line.Substring(5), System.Globalization.NumberStyles.Float,
            System.Globalization.CultureInfo.InvariantCulture, out seconds))
        {
            return seconds;
        }
        else if (line.StartsWith("click "))
        {
            Driver.PressGuiButton(line.Substring(6));
        }
        else if (line.Length == 1)
        {
            PressChar(line[0]);
        }
        else
        {
            Driver.TypeText(line);
        }
        return 0f;
    }

    static void TypeKey(ConsoleKeyInfo info)
    {
        switch (info.Key)
        {
            case ConsoleKey.UpArrow: Driver.PressKey(KeyCode.UpArrow); return;
            case ConsoleKey.DownArrow: Driver.PressKey(KeyCode.DownArrow); return;
            case ConsoleKey.LeftArrow: Driver.PressKey(KeyCode.LeftArrow); return;
            case ConsoleKey.RightArrow: Driver.PressKey(KeyCode.RightArrow); return;
            case ConsoleKey.Enter: Driver.PressKey(KeyCode.Return); return;
            case ConsoleKey.Escape: Driver.PressKey(KeyCode.Escape); return;
            case ConsoleKey.Backspace: Driver.PressKey(KeyCode.Backspace); return;
            case ConsoleKey.Tab: Driver.PressKey(KeyCode.Tab); return;
        }
        if (info.KeyChar != '\0')
        {
            PressChar(info.KeyChar);
        }
    }

    // A letter, digit or sign: its key is pressed and the character typed.
    static void PressChar(char c)
    {
        char lower = char.ToLowerInvariant(c);
        if (lower >= 'a' && lower <= 'z' || lower >= '0' && lower <= '9' || lower == ' ' || lower == '`' || lower == '-'
            || lower == '.' || lower == ',' || lower == '/')
        {
            Driver.PressKey((KeyCode)lower);
        }
        Driver.TypeText(c.ToString());
    }

    static bool Contains(IReadOnlyList<string> list, string s)
    {
        foreach (string x in list)
        {
            if (x == s)
            {
                return true;
            }
        }
        return false;
    }

    // Prints the frame's GUI text when it changes, and the new log lines.
    sealed class Terminal
    {
        string lastText = "";
        int logShown;

        public bool ShownText
        {
            get { return lastText.Length > 0; }
        }

        public void Show()
        {
            IReadOnlyList<string> log = Driver.Log;
            for (; logShown < log.Count; logShown++)
            {
                Console.WriteLine("log: " + log[logShown]);
            }
            // The entries the GUI highlights (the focused one) are marked with ">".
            var lines = new List<string>();
            foreach (string t in Driver.GuiText)
            {
                lines.Add((Contains(Driver.GuiHighlighted, t) ? "> " : "  ") + t.Replace("\n", "\n  "));
            }
            string text = string.Join("\n", lines);
            if (text != lastText)
            {
                lastText = text;
                Console.WriteLine("-- screen --");
                Console.WriteLine(text.Length == 0 ? "  (no text)" : text);
            }
        }
    }
}
