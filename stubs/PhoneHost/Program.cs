// Stand-in of the phone as a console program: launches the app, then reads one command a line from
// standard input (# starts a comment), echoes it, runs it, lets the phone settle and prints the screen.
using System;
using System.Globalization;
using System.Reflection;
using Phone;

class Program
{
    static int Main()
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Device.Launch(Assembly.Load("ZenriVik"));
        if (Device.Ended) Console.Write(Device.Screen());
        string line;
        while (!Device.Ended && (line = Console.ReadLine()) != null)
        {
            int comment = line.IndexOf('#');
            if (comment >= 0) line = line.Substring(0, comment);
            line = line.Trim();
            if (line.Length == 0) continue;
            Console.WriteLine("> " + line);
            try
            {
                Run(line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException || ex is IndexOutOfRangeException || ex is FormatException)
            {
                Console.WriteLine("? " + ex.Message);
            }
            Console.Write(Device.Screen());
        }
        // The input has ended: the phone is switched off, whatever the app still runs.
        Environment.Exit(0);
        return 0;
    }

    static void Run(string[] words)
    {
        switch (words[0])
        {
            case "screen": break;
            case "tap": Device.Tap(words[1], int.Parse(words[2], CultureInfo.InvariantCulture)); break;
            case "click": Device.Click(words[1]); break;
            case "appbar": Device.AppBar(string.Join(" ", words, 1, words.Length - 1)); break;
            case "type": Device.Type(words[1], words.Length > 2 ? words[2] : ""); break;
            case "scroll": Device.Scroll(words[1]); break;
            case "ok": Device.Ok(); break;
            case "back": Device.Back(); break;
            case "network": Device.Network(words[1] == "on"); break;
            case "deactivate": Device.Deactivate(); break;
            case "activate": Device.Activate(); break;
            case "wait": Device.Wait(double.Parse(words[1], CultureInfo.InvariantCulture)); break;
            default: throw new ArgumentException("unknown command " + words[0]);
        }
    }
}
