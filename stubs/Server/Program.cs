// Stand-in for the game's server (not the real server): the console program that starts GameServer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Threading;

/// <summary>Starts the server stand-in: `dotnet run --project stubs/Server [CODE=0.8 ...]`; SERVER_IP sets the address (127.0.0.1 by default).</summary>
public static class Program
{
    public static void Main(string[] args)
    {
        var discounts = new Dictionary<string, float>();
        foreach (var arg in args)
        {
            var kv = arg.Split('=', 2);
            if (kv.Length == 2) discounts[kv[0]] = float.Parse(kv[1], CultureInfo.InvariantCulture);
        }
        string ip = Environment.GetEnvironmentVariable("SERVER_IP");
        var server = new GameServer(discounts, line => Console.WriteLine(line));
        server.Start(IPAddress.Parse(string.IsNullOrEmpty(ip) ? "127.0.0.1" : ip));
        Thread.Sleep(Timeout.Infinite);
    }
}
