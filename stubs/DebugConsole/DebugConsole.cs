// Stand-in for the DebugConsole developer-console plug-in (outside code): named commands registered by the game, run from a typed command line (the host passes lines to Execute).
using System;
using System.Collections.Generic;

public static class DebugConsole
{
    private sealed class Entry
    {
        public Func<string[], object> Command;
        public string Help;
    }

    /// <summary>Names are matched without regard to case ("reload" runs "Reload").</summary>
    private static readonly Dictionary<string, Entry> Commands = new Dictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);

    /// <summary>A later registration under the same name replaces the earlier one.</summary>
    public static void RegisterCommand(string name, Func<string[], object> command, string help = null)
    {
        if (string.IsNullOrEmpty(name) || command == null)
        {
            return;
        }
        Commands[name] = new Entry { Command = command, Help = help };
    }

    /// <summary>
    /// Runs a typed line: the first word names the command, which gets all the words (split on spaces;
    /// "double quotes" keep spaces in one argument). Prints and returns the command's answer; "help" lists
    /// the commands.
    /// </summary>
    public static object Execute(string line)
    {
        var words = Split(line);
        if (words.Count == 0)
        {
            return null;
        }
        var name = words[0];
        // As the plug-in does, the command's own name comes first (args[0]).
        var args = words.ToArray();
        object result;
        Entry entry;
        if (Commands.TryGetValue(name, out entry))
        {
            try
            {
                result = entry.Command(args);
            }
            catch (Exception e)
            {
                result = "Command " + name + " failed: " + e.Message;
            }
        }
        else if (string.Equals(name, "help", StringComparison.OrdinalIgnoreCase))
        {
            var lines = new List<string>();
            foreach (var pair in Commands)
            {
                lines.Add(pair.Key + (string.IsNullOrEmpty(pair.Value.Help) ? string.Empty : " - " + pair.Value.Help));
            }
            lines.Sort(StringComparer.OrdinalIgnoreCase);
            result = string.Join(Environment.NewLine, lines);
        }
        else
        {
            result = "Unknown command: " + name;
        }
        Log("> " + line);
        if (result != null)
        {
            Log(result.ToString());
        }
        return result;
    }

    public static void Log(object message)
    {
        Console.WriteLine("[DebugConsole] " + message);
    }

    private static List<string> Split(string line)
    {
        var words = new List<string>();
        if (string.IsNullOrEmpty(line))
        {
            return words;
        }
        var current = new System.Text.StringBuilder();
        bool quoted = false;
        bool any = false;
        foreach (var c in line)
        {
            if (c == '"')
            {
                quoted = !quoted;
                any = true;
            }
            else if (char.IsWhiteSpace(c) && !quoted)
            {
                if (any)
                {
                    words.Add(current.ToString());
                    current.Clear();
                    any = false;
                }
            }
            else
            {
                current.Append(c);
                any = true;
            }
        }
        if (any)
        {
            words.Add(current.ToString());
        }
        return words;
    }
}
