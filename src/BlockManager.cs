/*
 * Maps integer block ids to prefabs loaded from Resources, so numeric stage data can be turned
 * into game objects. The constructor only clears isCompleted. Initialize must run before
 * GetBlockById, because it builds the whole table and only then sets the flag. GetBlockById
 * removes any multiple of DistinctionNumber from an id before the lookup, so several stored ids
 * can share one prefab.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlockManager
{
    /// <summary>
    /// Stored ids may carry an extra multiple of this value, which GetBlockById strips with modulo:
    /// 10120 % 10000 = 120. C# remainder keeps the sign, so -1 stays -1 and still matches its key.
    /// </summary>
    public static readonly int DistinctionNumber = 10000;
    public static readonly int InitialBlockId = 100;
    /// <summary>
    /// Becomes true only after Initialize has filled Blocklist, so callers can check that lookups
    /// are ready.
    /// </summary>
    [HideInInspector]
    public bool isCompleted;

    public Dictionary<int, GameObject> Blocklist;

    public BlockManager()
    {
        isCompleted = false;
    }

    public void Initialize()
    {
        // Resources.Load returns null for a path with no asset, and the as cast passes that null
        // through, so a missing prefab is stored as a null entry rather than throwing here.
        Blocklist = new Dictionary<int, GameObject>()
        {
            {1, Resources.Load("Player") as GameObject},
            {2, Resources.Load("Block/CheckPoint") as GameObject},
            {3, Resources.Load("Block/GoalObject") as GameObject},

            {100, Resources.Load("Block/BLUEBlock") as GameObject},
            {-1, Resources.Load("Block/REDBlock") as GameObject},
            {110, Resources.Load("Block/HalfBlock/HalfTopBlock") as GameObject},
            {111, Resources.Load("Block/HalfBlock/HalfBottomBlock") as GameObject},
            {120, Resources.Load("Block/OnewayBlock") as GameObject},
            {130, Resources.Load("Block/UneditableArea") as GameObject},

            {200, Resources.Load("Block/JumpBlock") as GameObject},
            {210, Resources.Load("Block/CantJumpBlock") as GameObject},

            {300, Resources.Load("Block/BreakBlock") as GameObject},
            {310, Resources.Load("Block/SchrodingerBlock") as GameObject},
            {320, Resources.Load("Block/BrickBlock") as GameObject},
            {330, Resources.Load("Block/ChikuwaBlock") as GameObject},

            {400, Resources.Load("Block/FanBlockU") as GameObject},
            {401, Resources.Load("Block/FanBlockL") as GameObject},
            {402, Resources.Load("Block/FanBlockR") as GameObject},
            {403, Resources.Load("Block/FanBlockD") as GameObject},
            {410, Resources.Load("Block/LockedDoor") as GameObject},
            {420, Resources.Load("Block/ElectricDoorBlock") as GameObject},

            {500, Resources.Load("Block/ThornyBlock") as GameObject},
            {501, Resources.Load("Block/ThornyBlock(AllDirections)") as GameObject},

            {510, Resources.Load("Block/Laser/LaserBlockU") as GameObject},
            {511, Resources.Load("Block/Laser/LaserBlockD") as GameObject},
            {512, Resources.Load("Block/Laser/LaserBlockL") as GameObject},
            {513, Resources.Load("Block/Laser/LaserBlockR") as GameObject},

            {600, Resources.Load("Block/BoxBlock") as GameObject},

            {700, Resources.Load("Block/MirrorBlockL") as GameObject},
            {701, Resources.Load("Block/MirrorBlockR") as GameObject},
            
            {800, Resources.Load("Block/SensorBlock") as GameObject},
            {900, Resources.Load("Block/ElectricitySwitch") as GameObject},

            {1000, Resources.Load("Block/KeyBlock") as GameObject}
        };

        isCompleted = true;
    }

    public GameObject GetBlockById(int id)
    {
        // Throws KeyNotFoundException when the remainder is not one of the keys above, for example
        // 10005 gives 5.
        return Blocklist[id % DistinctionNumber];
    }
}
