using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: loads the scene with the given options, runs the frame loop and takes command lines from stdin.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var options = new Host.Options();
        // Options come in pairs. A trailing option without a value is ignored.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--data": options.DataFolder = args[i + 1]; break;
                case "--platform": options.Platform = Enum.Parse<RuntimePlatform>(args[i + 1]); break;
                case "--rebrand": options.RebrandCode = args[i + 1]; break;
                default:
                    Console.Error.WriteLine("usage: Example [--data DIR] [--platform NAME] [--rebrand CODE]");
                    return 2;
            }
        }

        var lines = new BlockingCollection<string>();
        // Stdin is read on its own thread so a waiting ReadLine never stalls the frame loop. As a
        // background thread it does not keep the process alive.
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            // End of input marks the queue complete, so the loop ends once the last line has run.
            lines.CompleteAdding();
        }) { IsBackground = true };

        Host.Start(options);
        reader.Start();
        while (!Engine.QuitRequested)
        {
            // Queued lines run back to back. Frames advance only when the queue is empty.
            if (lines.TryTake(out string line, 0))
            {
                Host.Execute(line);
            }
            else if (lines.IsCompleted)
            {
                // Reached only when input has ended and every queued line has run.
                break;
            }
            else
            {
                Engine.Run(1.0 / 60);
            }
        }
        return 0;
    }
}
