using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

/// <summary>
/// The start: builds the scene, runs frames about 60 times a second, and reads commands from standard
/// input until quit or the end of input. Settings come from the environment (see README).
/// </summary>
public static class Program
{
    public static int Main()
    {
        string data = Environment.GetEnvironmentVariable("APP_DATA");
        if (string.IsNullOrEmpty(data)) data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".ear-training");
        var host = new Host(data, 1000 / 60);

        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        while (!host.HasQuit)
        {
            if (lines.TryTake(out var command))
            {
                string output = host.Execute(command);
                if (output.Length > 0) Console.Write(output.EndsWith("\n") ? output : output + "\n");
                if (command.Trim() == "quit" && !host.HasQuit) host.Frame();
            }
            else if (lines.IsCompleted) break;
            else host.Frame();
        }
        return 0;
    }
}
