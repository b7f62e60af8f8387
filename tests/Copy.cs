using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

/// <summary>A copy of the example program in its own process, sharing the test's host list.</summary>
sealed class Copy : IDisposable
{
    readonly Process process;
    readonly List<string> lines = new List<string>();

    public Copy(string name)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        start.Environment["TANK_HOSTS"] = Path.Combine(Game.Folder, "hosts");
        start.Environment["TANK_PLAYERPREFS"] = Path.Combine(Game.Folder, name + ".prefs");
        process = Process.Start(start);
        process.OutputDataReceived += (sender, e) =>
        {
            if (e.Data == null) return;
            lock (lines) lines.Add(e.Data.Substring(e.Data.IndexOf(' ') + 1));
        };
        process.BeginOutputReadLine();
    }

    public string[] Lines
    {
        get { lock (lines) return lines.ToArray(); }
    }

    public void Send(params string[] commands)
    {
        foreach (var command in commands) process.StandardInput.WriteLine(command);
    }

    /// <summary>Waits, in real time, for the copy to print a line starting with the text.</summary>
    public string WaitFor(string text)
    {
        string line = null;
        Until(() => (line = Lines.FirstOrDefault(l => l.StartsWith(text))) != null, () => text + " not seen in:\n" + string.Join("\n", Lines));
        return line;
    }

    /// <summary>Waits until the host list names that many hosts.</summary>
    public static void Hosts(int count)
    {
        string hosts = Path.Combine(Game.Folder, "hosts");
        Until(() =>
        {
            try { return File.Exists(hosts) && File.ReadAllLines(hosts).Length == count; }
            catch (IOException) { return false; }
        });
    }

    public void Dispose()
    {
        try { Send("quit"); }
        catch (IOException) { }
        if (!process.WaitForExit(5000)) process.Kill();
    }

    /// <summary>Steps this process's own copy of the game in real time until the condition holds, as
    /// the other copy runs in real time too.</summary>
    public static void Until(Func<bool> condition, Func<string> failure = null)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > 15) throw new TimeoutException(failure == null ? string.Join("\n", Game.Lines) : failure());
            Engine.Step(Engine.FixedStep);
            Thread.Sleep(20);
        }
    }
}
