/*
 * Per-pack progress stored as JSON. Load prefers the saved file under /Data/PackN, falls back to
 * the bundled Resources asset, and Initialize rebuilds the list and dictionary from the serialized
 * arrays. Save reverses this through Terminate before writing. Stages unlock one at a time:
 * maximumSelectableStage grows by one when every opened stage is cleared, and jumps to
 * numberOfStages once the cleared count reaches the number of normal stages.
 */
using System.Collections.Generic;
using UnityEngine;

public class PackData
{
    public int number;
    public int numberOfNormalStages;
    public int numberOfStages;
    public int maximumSelectableStage;
    [SerializeField]
    private int[] clearedStageList;
    public List<int> ClearedStageList;
    public bool isCleared;
    public bool isCompleted;
    [SerializeField]
    private int[] remainingBlock;
    public Dictionary<int, int> RemainingBlock;

    public PackData() { }

    public static PackData Load(int packNumber)
    {
        string json = FileUtility.ReadFile("/Data/Pack" + packNumber + "/PackData");
        // An empty read counts as no save, so the bundled default for the pack is parsed instead.
        if(json == string.Empty)
        {
            json = Resources.Load("PackData/Pack" + packNumber).ToString();
        }
        var packData = JsonUtility.FromJson<PackData>(json);
        packData.Initialize();
        return packData;
    }

    public void Save()
    {
        Terminate();
        string json = JsonUtility.ToJson(this);
        if (FileUtility.ExistsDir("/Data/Pack" + number))
        {
            FileUtility.WriteFile(json, "/Data/Pack" + number + "/PackData");
        }
        else
        {
            FileUtility.CreateDir("Pack" + number);
            FileUtility.WriteFile(json, "/Data/Pack" + number + "/PackData");
        }
    }

    public void CheckCleared()
    {
        // Every number from 1 to numberOfNormalStages must be in the list; extra stages don't
        // count. With 3 normal stages and {1, 3}, the loop returns at 2. isCleared is never reset
        // to false here.
        for (int i = 1; i <= numberOfNormalStages; i++)
        {
            if (!ClearedStageList.Contains(i))
            {
                return;
            }
        }
        isCleared = true;
    }

    void Initialize()
    {
        ClearedStageList = new List<int>(clearedStageList);
        RemainingBlock = new Dictionary<int, int>();
        // Reads the flat array two at a time as key then value: {100, 3, 200, 1} gives 100→3 and
        // 200→1. The length must be even, and a repeated key makes Add throw.
        for (int i = 0; i < remainingBlock.Length; i += 2)
        {
            RemainingBlock.Add(remainingBlock[i], remainingBlock[i + 1]);
        }

    }

    void Terminate()
    {
        // JsonUtility cannot serialize a Dictionary, so it is flattened back into key, value order
        // in the array form.
        clearedStageList = ClearedStageList.ToArray();
        var list = new List<int>();
        foreach (var pair in RemainingBlock)
        {
            list.Add(pair.Key);
            list.Add(pair.Value);
        }
        remainingBlock = list.ToArray();
    }

    public void UpdateDataOnCleared(int stageNum)
    {
        if(isCleared)
        {
            return;
        }
        // Once the cleared count equals the normal stage count, every stage, including the extra
        // ones, becomes selectable and the pack is marked cleared.
        if(ClearedStageList.Count == numberOfNormalStages)
        {
            maximumSelectableStage = numberOfStages;
            isCleared = true;
            return;
        }
        // With 2 stages open and 2 cleared, the maximum rises to 3. With 3 open and 2 cleared, it
        // stays.
        if(IsClearedAllOpenedStages(stageNum))
        {
            maximumSelectableStage++;
        }
    }

    /// <summary>
    /// False on the last stage. Otherwise true if all stages are open, if every opened stage is
    /// cleared, or if a later stage is already open. With the maximum at 3 and 2 cleared, stage 2
    /// gives true and stage 3 gives false.
    /// </summary>
    public bool CanMoveNextStage(int stageNumber)
    {
        if(stageNumber == numberOfStages)
        {
            return false;
        }
        if(maximumSelectableStage == numberOfStages)
        {
            return true;
        }
        if (maximumSelectableStage == ClearedStageList.Count)
        {
            return true;
        }
        if(stageNumber < maximumSelectableStage)
        {
            return true;
        }
        return false;
    }

    bool IsClearedAllOpenedStages(int stageNum)
    {
        return ClearedStageList.Count == maximumSelectableStage;
    }

    public void DeletePackData()
    {
        FileUtility.DeleteDir("/Data/Pack" + number);
        FileUtility.DeleteDir("/StageClearImg/Pack" + number);
    }

    public string GetStageName(int stageNumber)
    {
        // Stages past the normal count are labelled "Ex": with 5 normal stages, stage 6 shows
        // "Ex".
        return (stageNumber <= numberOfNormalStages) ? stageNumber.ToString() : "Ex";
    }
}
