/*
 * Stage layout stored as JSON. data is a flat array of rows with the top row first, which
 * Initialize unpacks into Map[x, y] with y counting up from the bottom, and which Terminate packs
 * back before Save. Load prefers the saved file and otherwise reads the bundled asset, stamping it
 * with the requested pack and stage numbers and marking it uncleared. A stage loaded as cleared
 * gets an empty added-block list.
 */
using UnityEngine;

public class StageData
{
    [SerializeField]
    private int width;
    [SerializeField]
    private int height;
    [SerializeField]
    private int[] data;
    [SerializeField]
    private int packNumber;
    [SerializeField]
    private int stageNumber;

    [SerializeField]
    private int[] addedBlocks;
    [SerializeField]
    private bool initialElectricity;
    public bool Cleared;

    public int[] AddedBlocks { get { return addedBlocks; } }
    public bool InitialElectricity { get { return initialElectricity; } }
    public int[,] Map;
    public int Height { get { return height; } }
    public int Width { get { return width; } }

    public StageData() { }

    public static StageData Load(int packNumber, int stageNumber)
    {
        var json = FileUtility.ReadFile("/Data/Pack" + packNumber + "/" + stageNumber);
        if (json == string.Empty)
        {
            json = Resources.Load("Pack" + packNumber + "/Stage" + stageNumber).ToString();
            StageData stageData = JsonUtility.FromJson<StageData>(json);
            stageData.Initialize();
            // Save builds its path from these fields, so a stage loaded from the bundled asset is
            // written back under the numbers it was requested with.
            stageData.packNumber = packNumber;
            stageData.stageNumber = stageNumber;
            stageData.Cleared = false;

            return stageData;
        }
        else
        {
            StageData stageData = JsonUtility.FromJson<StageData>(json);
            stageData.Initialize();
            
            return stageData;
        }
    }

    public void Save()
    {
        Terminate();
        var json = JsonUtility.ToJson(this);
        // Writes into the existing pack folder, or creates it first, mirroring PackData.Save.
        if (FileUtility.ExistsDir("/Data/Pack" + packNumber))
        {
            FileUtility.WriteFile(json, "/Data/Pack" + packNumber + "/" + stageNumber);
        }
        else
        {
            FileUtility.CreateDir("Pack" + packNumber);
            FileUtility.WriteFile(json, "/Data/Pack" + packNumber + "/" + stageNumber);
        }
    }

    public void Initialize()
    {
        Map = new int[width, height];
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                // Flips rows so y = 0 is the bottom. With width 3 and height 2, Map[0, 0] =
                // data[(2 - 1 - 0) * 3 + 0] = data[3], the first cell of the second stored row.
                Map[j, i] = data[(height - 1 - i) * width + j];
            }
        }

        // A cleared stage drops its added blocks on every load.
        if (Cleared)
        {
            addedBlocks = new int[] { };
        }
    }

    void Terminate()
    {
        data = new int[height * width];
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                // Uses the inverse of the index in Initialize, so loading and then saving an
                // unchanged map writes data back in the same order.
                data[j + (height - i - 1) * width] = Map[j, i];
            }
        }
    }
}
