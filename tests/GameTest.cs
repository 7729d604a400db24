using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test is a fresh run of the game: its own data folder, the game's static state as at process
/// start, and the engine stand-in emptied. The game is then driven as the host drives it.
/// </summary>
public abstract partial class GameTest : IDisposable
{
    protected readonly string DataFolder;

    protected GameTest()
    {
        DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", GetType().Name + "-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataFolder);
        Restart();
    }

    /// <summary>Quits and starts the game again on the same data folder (as a player relaunching it).</summary>
    protected void Restart()
    {
        EngineHost.Reset(DataFolder);
        foreach (var (field, value) in initialStatics) field.SetValue(null, Fresh(value));
    }

    /// <summary>The game's static fields as they were at process start (a type initializer runs once).</summary>
    static readonly List<(FieldInfo, object)> initialStatics = typeof(GameCore).Assembly.GetTypes()
        .Where(t => !t.IsGenericTypeDefinition)
        .SelectMany(t =>
        {
            RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            return t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null)));
        }).ToList();

    /// <summary>A value like the initial one, not shared with an earlier run: lists and controls are made anew.</summary>
    static object Fresh(object value) => value switch
    {
        null or Delegate => null,
        Array array => array.Clone(),
        string or ValueType => value,
        _ => value.GetType().GetConstructor(System.Type.EmptyTypes)?.Invoke(null) ?? value,
    };

    public void Dispose()
    {
        EngineHost.Reset(DataFolder);
        try { Directory.Delete(DataFolder, true); } catch (IOException) { }
    }

    /// <summary>The first active object of that name, as GameObject.Find.</summary>
    protected static GameObject Find(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == name)?.gameObject;

    protected static void Boot(int scene = 0)
    {
        EngineHost.LoadScene(scene);
        EngineHost.Frame();
    }

    /// <summary>Presses the keys together for one frame, as the host's `press`.</summary>
    protected static void Press(params string[] keys)
    {
        Keyboard.current.Press(keys);
        EngineHost.Frame();
        EngineHost.Frame();
    }

    protected static void Type(string text)
    {
        Keyboard.current.TypeText(text);
        EngineHost.Frame();
    }

    protected static void Wait(float seconds) => EngineHost.Run(seconds);

    protected static string Screen => EngineHost.Screen();

    protected static GameCore.Scenes Scene => (GameCore.Scenes)SceneManager.GetActiveScene().buildIndex;

    /// <summary>The pilot as saved in pilotdata.json, the only one.</summary>
    protected static PilotData Saved => PilotDataList.Load().List.Single();

    protected string DataFile(string name) => Path.Combine(DataFolder, name);

    /// <summary>Loads scene 0 and skips the intro (or waits out the quick one): the pilot menu takes input, "New Pilot" selected.</summary>
    protected static void BootToPilotMenu()
    {
        Boot();
        Wait(4);
        if (UnityEngine.EventSystems.EventSystem.current?.currentSelectedGameObject == null) Press("enter");
        Wait(1.5f);
    }

    /// <summary>Boots to the pilot menu, creates a pilot with keys (name, then the avatar tile at that index) and lands in
    /// MainMenu; returns GameCore.CurrentPilot. Call it again right away to make another pilot.</summary>
    protected static PilotData CreatePilot(string name, int avatar = 0)
    {
        BootToPilotMenu();
        Press("enter");
        Wait(0.5f);
        Type(name);
        Press("enter");
        Wait(0.3f);
        for (int i = 0; i < avatar; i++) Press("rightArrow");
        Press("enter");
        Wait(1);
        return GameCore.CurrentPilot;
    }

    /// <summary>Relaunches the game on the same data folder and loads the first pilot of the list (the last one
    /// loaded) into MainMenu.</summary>
    protected void RelaunchAndLoadPilot()
    {
        Restart();
        BootToPilotMenu();
        Press("downArrow"); Press("enter"); Wait(0.5f);
        Press("enter"); Wait(1.5f);
        Assert.Equal(GameCore.Scenes.MainMenu, Scene);
    }
}
