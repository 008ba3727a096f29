/*
 * Runs the game shell as a command-line program. It reads the options and at most one script path,
 * then sets up Shell. Next it feeds each line of the script, or of standard input when no script
 * is given, to Shell.Execute. It ends by printing the host's exception count.
 */
using System;
using System.IO;
using UnityEngine;

namespace Start
{
    // dotnet run --project start -- [--save DIR] [--version-url URL] [SCRIPT]
    public static class Program
    {
        public static int Main(string[] args)
        {
            string save = "save", versionUrl = null, script = null;
            for (var i = 0; i < args.Length; i++)
            {
                // An option given last with no value falls through to the usage branch, as does a
                // second script path. In both cases the program returns 2.
                if (args[i] == "--save" && i + 1 < args.Length)
                    save = args[++i];
                else if (args[i] == "--version-url" && i + 1 < args.Length)
                    versionUrl = args[++i];
                else if (args[i].StartsWith("--") || script != null)
                {
                    Console.Error.WriteLine("usage: Start [--save DIR] [--version-url URL] [SCRIPT]");
                    return 2;
                }
                else
                    script = args[i];
            }
            if (script != null && !File.Exists(script))
            {
                Console.Error.WriteLine("no such script: " + script);
                return 2;
            }
            Shell.Init(save, versionUrl);
            using (var input = script == null ? Console.In : new StreamReader(script))
            {
                string line;
                while ((line = input.ReadLine()) != null)
                    Shell.Execute(line);
            }
            // The exit code is 0 however many exceptions are counted.
            Host.Out.WriteLine("exceptions: " + Host.Exceptions);
            Host.Out.Flush();
            return 0;
        }
    }
}
