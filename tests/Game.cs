using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example's scene on the engine stand-in with its own files, and drives it as a player would.</summary>
static class Game
{
    public static readonly List<string> Lines = new List<string>();
    public static string Folder;

    static Game() { Engine.Output += Lines.Add; }

    /// <summary>Builds the scene with fresh PlayerPrefs and host-list files; prefs holds saved lines.</summary>
    public static void Start(params string[] prefs)
    {
        NewFolder();
        Load(prefs);
    }

    /// <summary>Builds the scene in the current folder.</summary>
    public static void Load(params string[] prefs)
    {
        File.WriteAllLines(Path.Combine(Folder, "prefs"), prefs);
        Lines.Clear();
        Engine.Load(Scene.Build);
        Engine.Run(0.1f);
    }

    /// <summary>A temp folder of the test's own for the PlayerPrefs and host-list files.</summary>
    public static void NewFolder()
    {
        Engine.Load(() => { });
        Folder = Path.Combine(Path.GetTempPath(), "tank-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Folder);
        Environment.SetEnvironmentVariable("TANK_PLAYERPREFS", Path.Combine(Folder, "prefs"));
        Environment.SetEnvironmentVariable("TANK_HOSTS", Path.Combine(Folder, "hosts"));
    }

    public static void Run(float seconds) { Engine.Run(seconds); }

    public static GameObject Find(string name)
    {
        return Engine.InPlay().FirstOrDefault(o => o.name == name);
    }

    public static GameObject At(string name, float x, float y)
    {
        return Engine.InPlay().First(o => o.name == name && o.transform.position == new Vector3(x, y));
    }

    public static GameObject[] All(string tag)
    {
        return GameObject.FindGameObjectsWithTag(tag);
    }

    public static void Click(string name)
    {
        Find(name).GetComponent<Button>().onClick.Invoke();
    }

    public static void Press(string name)
    {
        Find(name).GetComponent<IPointerDownHandler>().OnPointerDown(new PointerEventData());
    }

    public static void Release(string name)
    {
        Find(name).GetComponent<IPointerUpHandler>().OnPointerUp(new PointerEventData());
    }

    public static string Text(string name)
    {
        return Find(name).GetComponent<Text>().text;
    }

    public static PlayerController Player { get { return Find("Player").GetComponent<PlayerController>(); } }

    /// <summary>Starts a new game and lets the first enemy arrive.</summary>
    public static void NewGame()
    {
        Start();
        Click("NewGame");
        Run(0.1f);
    }

    /// <summary>Stops the enemies and their arrival for 10 s, as the Clock perk does, so that no stray shot interferes.</summary>
    public static void Freeze()
    {
        Player.stopEnemy();
        EnemiesFactory.Instance.stopThemAll();
    }

    public static void Place(GameObject go, float x, float y)
    {
        go.transform.position = new Vector3(x, y);
    }

    public static string Prefs()
    {
        return File.ReadAllText(Path.Combine(Folder, "prefs"));
    }
}
