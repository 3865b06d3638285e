// The game data: the packs and stages that the Select and Game scenes load.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DataTests : Session
{
    [Fact]
    public void TheSelectSceneShowsPackZeroAndTheGameSceneLoadsItsFirstStage()
    {
        SaveWithTutorialCleared();
        EnterStage(1);
        Assert.Equal("Game", EngineLoop.loadedScene);
        Assert.Equal((20, 10), (Model.Width, Model.Height));
        Assert.Equal(new Vector3(-9, 0, 0), Find("Player(Clone)").transform.position);
        Assert.Equal(new Vector3(-5, 0, 0), Find("CheckPoint(Clone)").transform.position);
        Assert.Equal(new Vector3(7, 1, 0), Find("GoalObject(Clone)").transform.position);
        Assert.Equal(91, Find("Blocks").transform.childCount);
        // The grid has one child per column line and row line: 20 + 1 for the width and 10 + 1 for
        // the height. The first type button shows pack 0's starting stock of 4 for block 100.
        Assert.Equal(21 + 11, Find("Grid").transform.childCount);
        Assert.Equal("×4", Find("TypeButton(Clone)/Text").GetComponent<Text>().text);
    }

    [Fact]
    public void EveryStageOfEveryPackHoldsAPlayerAGoalAndACheckpointAndAllBlockKindsAppear()
    {
        var blocks = new BlockManager();
        blocks.Initialize();
        var seen = new HashSet<int>();
        // Packs 0 to 4 load here with no save, so each must be fresh: its own number, only stage 1
        // selectable and nothing cleared.
        for (int n = 0; n <= 4; n++)
        {
            var pack = PackData.Load(n);
            Assert.Equal((n, 1, 0), (pack.number, pack.maximumSelectableStage, pack.ClearedStageList.Count));
            seen.UnionWith(pack.RemainingBlock.Keys);
            for (int s = 1; s <= pack.numberOfStages; s++)
            {
                var cells = StageData.Load(n, s).Map.Cast<int>().ToList();
                // Each stage holds exactly one 1 and one 3, the ids PlayTests lays out as player
                // start and goal. It also holds one to nine 2s, the ids Play drops when
                // checkpoints are turned off.
                Assert.Equal(1, cells.Count(id => id == 1));
                Assert.Equal(1, cells.Count(id => id == 3));
                Assert.InRange(cells.Count(id => id == 2), 1, 9);
                // Placed values are reduced by the remainder of BlockManager.DistinctionNumber, so
                // they count as their block kind.
                seen.UnionWith(cells.Select(id => id % BlockManager.DistinctionNumber));
            }
        }
        // Every kind BlockManager registers must appear in some stock or stage map and must have a
        // prefab.
        Assert.Empty(blocks.Blocklist.Keys.Except(seen));
        Assert.All(blocks.Blocklist.Values, prefab => Assert.NotNull(prefab));
    }

    [Fact]
    public void PackZeroFitsTheTutorial()
    {
        var pack = PackData.Load(0);
        Assert.Equal((2, 3), (pack.numberOfNormalStages, pack.numberOfStages));
        Assert.Equal(100, pack.RemainingBlock.Keys.First());
        Assert.True(pack.RemainingBlock[100] >= 4);
        var first = StageData.Load(0, 1).Map;
        var second = StageData.Load(0, 2).Map;
        // The four stage 1 cells are the ones EditTests fills with the whole stock of 4, so they
        // and the two stage 2 cells must start empty.
        Assert.All(new[] { first[8, 4], first[9, 4], first[10, 4], first[13, 5], second[6, 6], second[7, 7] }, id => Assert.Equal(0, id));
        Assert.Equal(1, first.Cast<int>().Count(id => id == 2));
        Assert.Equal(1, second.Cast<int>().Count(id => id == 2));
        Assert.Equal("Ex", pack.GetStageName(3));
    }
}
