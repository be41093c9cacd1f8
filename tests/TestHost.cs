// Test helper: a fresh player (new data folder, no objects, App's static setup run again) and the
// example's commands, so tests drive the game as a person would.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class TestHost
{
    static bool s_AppReady;

    /// <summary>Starts over as a new install: fresh data folder (the last run's go), no objects, App's static setup again.</summary>
    public static string Fresh(string lang = "en_US.UTF-8")
    {
        Host.Setup();
        Engine.Reset();
        var root = Path.Combine(Path.GetTempPath(), "game-tests");
        if (!s_AppReady && Directory.Exists(root)) Directory.Delete(root, true);
        Engine.DataPath = Path.Combine(root, Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Engine.DataPath);
        Environment.SetEnvironmentVariable("LANG", lang);
        Restart();
        return Engine.DataPath;
    }

    /// <summary>Runs App's static setup again on the same data folder, as a new start of the game does.</summary>
    public static void Restart()
    {
        Engine.Reset();
        if (!s_AppReady) RuntimeHelpers.RunClassConstructor(typeof(App).TypeHandle);
        else typeof(App).TypeInitializer.Invoke(null, null);
        s_AppReady = true;
    }

    /// <summary>Loads a scene and runs its first frames.</summary>
    public static void Load(string scene, float seconds = 0.5f)
    {
        Engine.LoadScene(scene);
        Engine.RunSeconds(seconds);
    }

    public static void Do(string command) { Host.Run(command, Console.Out); }

    public static GameObject Find(string path) { return Host.Find(path); }

    public static T Field<T>(object target, string name)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new MissingFieldException(target.GetType().Name, name);
    }
}
