using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: the engine stand-in is one world per process, so each test starts from an
/// empty world, its own PlayerPrefs file and logs kept for its assertions.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string prefsPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".json");
    protected readonly System.Collections.Generic.List<string> logs = new System.Collections.Generic.List<string>();

    protected GameTest()
    {
        Engine.Reset();
        PlayerPrefs.UseFile(prefsPath);
        Application.printLogs = false;
        Application.logMessageReceived += Record;
    }

    void Record(string condition, string stackTrace, LogType type)
    {
        logs.Add(type + ": " + condition);
    }

    public virtual void Dispose()
    {
        Application.logMessageReceived -= Record;
        Engine.Reset();
        File.Delete(prefsPath);
    }
}
