// A game started through the host in a save folder of its own; it records what the game logs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

    /// <summary>A save whose tutorial is cleared, as plain JSON (FileUtility reads a file that starts with '{' as it is).</summary>
    protected void SaveWithTutorialCleared(int openedPacks = 0)
    {
        Directory.CreateDirectory(SaveFolder + "/Data");
        File.WriteAllText(SaveFolder + "/Data/playerData", "{\"tutorialCleared\":true,\"tutorialProgress\":7,\"numberOfOpenedPacks\":" + openedPacks + "}");
    }

    /// <summary>From the Select scene, the given stage of the shown pack, loaded into the Game scene.</summary>
    protected void EnterStage(int stage)
    {
        Start("Select");
        Run("wait 2", "press StageButton(Clone)#" + stage, "press LoadStageButton", "wait 3");
    }

    /// <summary>Plays the loaded stage through its one checkpoint to the goal.</summary>
    protected void ClearStage() => Run("press PlayButton", "wait 2", "touch Player(Clone) CheckPoint(Clone)", "touch Player(Clone) GoalObject(Clone)", "wait 2");

    protected GameModel Model => Get<GameModel>("GameManager");

    /// <summary>The world point of a stage cell, as MapView places it.</summary>
    protected string Cell(int x, int y) => (x - Model.Width / 2) + " " + (y - Model.Height / 2);

    /// <summary>The object at a stage cell, by the host's @X,Y reference.</summary>
    protected string At(int x, int y) => "@" + Cell(x, y).Replace(' ', ',');

    /// <summary>How many sound effects of a clip are playing now.</summary>
    protected int Playing(string clip) => Find("AudioPlayer").transform.Cast<Transform>().Count(t => t.name == "SEPlayer(" + clip + ")");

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
