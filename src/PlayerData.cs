/*
 * Player settings and progress stored as JSON at /Data/playerData. Load returns constructor
 * defaults when the read comes back empty. The resolution setting is an index into a fixed static
 * list, and stepping through it wraps around at both ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerData
{
    /// <summary>
    /// The last entry is built from the screen width when the class is first used, with a 16:9
    /// height: 2560 gives 2560 × 1440.
    /// </summary>
    static List<ResolutionTuple> ResolutionList = new List<ResolutionTuple>()
    {
        new ResolutionTuple(768, 432),
        new ResolutionTuple(1280, 720),
        new ResolutionTuple(1600, 900),
        new ResolutionTuple(1920, 1080),
        new ResolutionTuple(Screen.currentResolution.width, Screen.currentResolution.width * 9 / 16),
    };

    public int numberOfOpenedPacks;
    public int selectedPack;
    public int selectedStage;
    public int tutorialProgress;
    public bool tutorialCleared;
    public float volumeSE;
    public float volumeBGM;
    public int currentResolutionIndex;

    public PlayerData()
    {
        tutorialProgress = 0;
        tutorialCleared = false;
        volumeBGM = 1.0f;
        volumeSE = 1.0f;
        currentResolutionIndex = 0;
    }

    public static PlayerData Load()
    {
        string json = FileUtility.ReadFile("/Data/playerData");
        if (json == string.Empty)
        {
            return new PlayerData();
        }
        return JsonUtility.FromJson<PlayerData>(json);
    }

    public void ResetPackData()
    {
        numberOfOpenedPacks = 0;
    }

    public void Save()
    {
        string json = JsonUtility.ToJson(this);
        FileUtility.WriteFile(json, "/Data/playerData");
    }

    public ResolutionTuple GetUpdatedResolution(int change)
    {
        // Adding Count before the modulo keeps a step of -1 non-negative: from 0, (0 - 1 + 5) % 5
        // = 4. This holds only while change is at least -Count.
        currentResolutionIndex = (currentResolutionIndex + change + ResolutionList.Count) % ResolutionList.Count;
        Debug.Log(currentResolutionIndex);
        return ResolutionList[currentResolutionIndex];
    }

    public string GetCurrentResolutionText()
    {
        var resolution = ResolutionList[currentResolutionIndex];
        // Compares the width only, so any entry whose width equals the screen's, such as 1920 on a
        // 1920-wide screen, shows as Full Screen.
        if (resolution.X == Screen.currentResolution.width)
        {
            return "Full Screen";
        }
        return resolution.X + " × " + resolution.Y;
    }

    public void ResetTutorial()
    {
        tutorialProgress = 0;
        tutorialCleared = false;
    }
}
