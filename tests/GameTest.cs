using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test is a fresh run of the game: its own data folder, the game's static state as at process
/// start, and the engine stand-in emptied. The game is then driven as the host drives it.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataFolder;

    protected GameTest()
    {
        DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", GetType().Name + "-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataFolder);
        EngineHost.Reset(DataFolder);
        foreach (var type in typeof(GameCore).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
        {
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!field.IsLiteral && !field.IsInitOnly) field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            type.TypeInitializer?.Invoke(null, null);
        }
    }

    public void Dispose()
    {
        EngineHost.Reset(DataFolder);
        try { Directory.Delete(DataFolder, true); } catch (IOException) { }
    }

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

    protected string DataFile(string name) => Path.Combine(DataFolder, name);
}
