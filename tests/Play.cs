// Test helper: a fresh start of the program for each test - the engine, the saves (a folder of the test's own),
// the online stand-ins and the engine's Random seeded - then the same start and commands the player uses.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Play : IDisposable
{
    public readonly string SaveFolder;
    public readonly List<string> Lines = new List<string>();

    public Play(bool vibrationTest = false, string saveFolder = null)
    {
        SaveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(SaveFolder);
        Firebase.Database.FirebaseDatabase.Clear();
        UnityEngine.Purchasing.UnityPurchasing.SetPaidForTests(false);
        Restart(vibrationTest);
    }

    static readonly Dictionary<System.Reflection.FieldInfo, object> statics = Snapshot();

    /// The game's static fields as a fresh program has them, so each start begins as a new process would.
    static Dictionary<System.Reflection.FieldInfo, object> Snapshot()
    {
        var values = new Dictionary<System.Reflection.FieldInfo, object>();
        foreach (Type t in typeof(XManager).Assembly.GetTypes())
        {
            if (t.ContainsGenericParameters)
            {
                continue;
            }
            foreach (var f in t.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            {
                if (!f.IsLiteral && !f.IsInitOnly)
                {
                    values[f] = f.GetValue(null);
                }
            }
        }
        return values;
    }

    /// Starts the program again over the same save folder, as a player reopening the game.
    public void Restart(bool vibrationTest = false)
    {
        EngineLoop.Reset();
        foreach (var pair in statics)
        {
            pair.Key.SetValue(null, pair.Value);
        }
        LeanTween.Clear();
        Facebook.Unity.FB.LogOut();
        ES2.SaveFolder = SaveFolder;
        UnityEngine.Random.InitState(7);
        Debug.Output = Lines.Add;
        Driver.Start(vibrationTest);
    }

    public void Do(params string[] commands)
    {
        foreach (string c in commands)
        {
            Driver.Execute(c);
        }
    }

    /// Marks levels from..count-1 of a world won through the game's own save code, then starts again: a player
    /// who has come that far.
    public void CompleteLevels(int world, int count, int from = 0)
    {
        Do("wait 6");
        var worlds = (World[])Inspector.Get(UnityEngine.Object.FindObjectOfType<WorldManager>(), "_Worlds");
        LevelStatManager levels = worlds[world]._LevelStatM_;
        for (int l = from; l < count; l++)
        {
            levels.levels_[l].levelAcheived = true;
        }
        levels.SaveMethod();
        Restart();
        Do("wait 6");
    }

    public string Screen()
    {
        return Look.Screen();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        Debug.Output = Console.WriteLine;
    }
}
