// A game started through the host in a save folder of its own; it records what the game logs.
using System;
using System.Collections.Generic;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Session : IDisposable
{
    protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
    protected readonly List<string> Exceptions = new List<string>();
    protected readonly List<string> Logs = new List<string>();
    protected readonly StringWriter Output = new StringWriter();

    protected Session()
    {
        Debug.printToConsole = false;
        Application.logMessageReceived += Record;
        Commands.Out = Output;
        Application.persistentDataPath = SaveFolder;
        Directory.CreateDirectory(SaveFolder);
    }

    void Record(string message, string stackTrace, LogType type)
    {
        Logs.Add(message);
        if (type == LogType.Exception) Exceptions.Add(message + "\n" + stackTrace);
    }

    protected void Start(string scene) => Commands.Start(SaveFolder, scene);

    protected void Run(params string[] lines)
    {
        foreach (var line in lines) Commands.Run(line);
    }

    protected GameObject Find(string reference) => Commands.Find(reference);
    protected T Get<T>(string reference) => Find(reference).GetComponent<T>();

    public virtual void Dispose()
    {
        Application.logMessageReceived -= Record;
        EngineLoop.Reset();
        Directory.Delete(SaveFolder, true);
        Assert.Empty(Exceptions);
    }
}
