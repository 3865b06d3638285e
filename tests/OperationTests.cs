// OperationModel: place, delete, move and delete-all on a board, each undone.
using System;
using System.Collections.Generic;
using UniRx;
using Xunit;
using ZENDENIA.Operation;

public class OperationTests
{
    /// <summary>
    /// A 4 by 3 board of empty cells. xUnit builds a new instance per test, so each test starts
    /// with an empty board and history.
    /// </summary>
    readonly int[,] map = new int[4, 3];
    readonly OperationModel model = new OperationModel();
    readonly List<OperationResult> results = new List<OperationResult>();

    public OperationTests()
    {
        model.Map = map;
        // Every map change the model reports is recorded here in order.
        model.OnMapUpdated.Subscribe(results.Add);
    }

    [Fact]
    public void PlaceMarksTheCellAsPlacedAndUndoEmptiesIt()
    {
        model.Execute(OperationName.Place, new MapCell(new Point(1, 2), 100));
        Assert.Equal(10100, map[1, 2]);
        Assert.Equal(OperationName.Place, results[0].Name);
        Assert.True(model.GetLatestPlacingPoint().Equals(new Point(1, 2)));

        // Undoing a place reports a Delete whose cell has the bare id 100 without the placed mark,
        // and the history is left empty.
        model.Undo();
        Assert.Equal(0, map[1, 2]);
        Assert.Equal(OperationName.Delete, results[1].Name);
        Assert.Equal(100, results[1].Value[0].id);
        Assert.True(model.IsEmpty());
    }

    [Fact]
    public void DeleteEmptiesAPlacedCellAndUndoPutsItBack()
    {
        map[0, 0] = 10200;
        model.Execute(OperationName.Delete, new MapCell(new Point(0, 0), 200));
        Assert.Equal(0, map[0, 0]);

        model.Undo();
        Assert.Equal(10200, map[0, 0]);
        Assert.Equal(OperationName.Place, results[1].Name);
    }

    [Fact]
    public void AMoveIsOnlyStackedAndOneUndoReturnsTheBlockToWhereTheDragBegan()
    {
        map[0, 0] = 10100;
        // Move changes the board step by step without adding history. Execute with Move records
        // the whole drag from start to end and does not move the block again.
        model.Move(new MapCell(new Point(0, 0), 100), new MapCell(new Point(1, 0), 100));
        model.Move(new MapCell(new Point(1, 0), 100), new MapCell(new Point(2, 0), 100));
        model.Execute(OperationName.Move, new MapCell(new Point(0, 0), 100), new MapCell(new Point(2, 0), 100));
        Assert.Equal(new[] { 0, 0, 10100 }, new[] { map[0, 0], map[1, 0], map[2, 0] });

        model.Undo();
        Assert.Equal(new[] { 10100, 0, 0 }, new[] { map[0, 0], map[1, 0], map[2, 0] });
        Assert.True(model.IsEmpty());
    }

    [Fact]
    public void DeleteAllTakesOnlyPlacedBlocksAndUndoPlacesThemAllBack()
    {
        map[0, 0] = 100;
        map[1, 1] = 10300;
        map[3, 2] = 10401;
        // Only values with the placed mark are taken: 100 stays, 10300 and 10401 are cleared, and
        // one result lists the two.
        model.Execute(OperationName.DeleteAll);
        Assert.Equal(new[] { 100, 0, 0 }, new[] { map[0, 0], map[1, 1], map[3, 2] });
        Assert.Equal(2, results[0].Value.Count);

        // The undo comes back as one PlaceAll whose ids again lack the placed mark.
        model.Undo();
        Assert.Equal(new[] { 100, 10300, 10401 }, new[] { map[0, 0], map[1, 1], map[3, 2] });
        Assert.Equal(OperationName.PlaceAll, results[1].Name);
        Assert.Equal(new[] { 300, 401 }, results[1].Value.ConvertAll(c => c.id));
    }

    [Fact]
    public void UndoWithNothingDoneChangesNothing()
    {
        // Undo on an empty history reports nothing.
        model.Undo();
        Assert.Empty(results);
    }
}
