/*
 * Runs the game from the console. A background thread queues the typed lines. Main loads the scene
 * and steps it one FixedStep frame at a time, paced to the wall clock. After each frame it hands
 * the queued commands to Execute, which drives the named in-play object or the engine, and game
 * output goes to Print with a timestamp.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: builds the scene, runs the frame loop in real time (a frame each 0.02 s),
/// passes on the typed commands and prints what the game shows, each line after the game's real time.
/// </summary>
public static class Program
{
    static void Print(string line)
    {
        // Stamps each line with the game's real time in two decimals and invariant culture, e.g.
        // "3.52 show WonMenu".
        Console.WriteLine(Time.realtimeSinceStartup.ToString("0.00", CultureInfo.InvariantCulture) + " " + line);
    }

    static GameObject Find(string name)
    {
        // Gives the first in-play object with exactly that name, or null; prefabs and inactive
        // objects never match.
        return Engine.InPlay().FirstOrDefault(o => o.name == name);
    }

    /// <summary>Runs one command; returns how long to let the game run before the next one.</summary>
    static double Execute(string command)
    {
        // Splits into at most two parts, the command word and the rest, so a name with spaces such
        // as Main Camera stays whole.
        string[] words = command.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return 0;
        string argument = words.Length > 1 ? words[1] : "";
        GameObject target = Find(argument);
        switch (words[0])
        {
            case "click":
                var button = target == null ? null : target.GetComponent<Button>();
                // A missing target, one without a Button, or a non-interactable button only prints
                // a message.
                if (button == null || !button.interactable) Print("cannot click " + argument);
                else button.onClick.Invoke();
                break;
            case "press":
            case "release":
                // Arrows are found by their pointer-down handler, and release casts that same
                // component to IPointerUpHandler, so a target must implement both.
                var arrow = target == null ? null : target.GetComponent<IPointerDownHandler>();
                if (arrow == null) Print("cannot " + words[0] + " " + argument);
                else if (words[0] == "press") arrow.OnPointerDown(new PointerEventData());
                else ((IPointerUpHandler)arrow).OnPointerUp(new PointerEventData());
                break;
            case "toggle":
                var toggle = target == null ? null : target.GetComponent<Toggle>();
                if (toggle == null) Print("cannot toggle " + argument);
                else toggle.isOn = !toggle.isOn;
                break;
            case "key":
                // The argument is ignored; key always means Escape, which is down during the next
                // frame.
                Engine.PressEscape();
                break;
            case "wait":
                // This is the only command with a delay; an argument that is not a number throws
                // FormatException from double.Parse.
                return double.Parse(argument, CultureInfo.InvariantCulture);
            case "look":
                foreach (var go in Engine.InPlay().Where(Visible))
                {
                    Vector3 p = go.transform.position;
                    Print(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2:0.00} {3:0.00}", go.name, go.tag, p.x, p.y));
                }
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Print("unknown command " + command);
                break;
        }
        return 0;
    }

    static bool Visible(GameObject go)
    {
        var renderer = go.GetComponent<SpriteRenderer>();
        return renderer != null && renderer.enabled;
    }

    public static void Main()
    {
        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            // End of input queues quit, so the loop stops once the commands run out.
            commands.Add("quit");
        }) { IsBackground = true }.Start();

        Engine.Output += Print;
        Engine.Load(Scene.Build);
        var clock = Stopwatch.StartNew();
        double frames = 0, resume = 0;
        while (!Engine.QuitRequested)
        {
            Engine.Step(Engine.FixedStep);
            string command;
            // Commands wait until real time reaches resume. For example, "wait 1.5" read at 2.00
            // holds later commands until 3.50; without a wait, several commands can run in the
            // same frame.
            while (Time.realtimeSinceStartup >= resume && !Engine.QuitRequested && commands.TryTake(out command))
            {
                resume = Time.realtimeSinceStartup + Execute(command);
            }
            frames++;
            // Counts the milliseconds the frames are ahead of the wall clock. After 50 frames
            // (1000 ms of game) with 990 ms elapsed it sleeps 10; when it is behind it goes on
            // without sleeping.
            int ahead = (int)(frames * Engine.FixedStep * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0) Thread.Sleep(ahead);
        }
        Engine.Shutdown();
    }
}
