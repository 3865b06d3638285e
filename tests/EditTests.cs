// Edit mode in the Game scene: type buttons, placing, deleting, moving, undo, delete all and the camera.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZENDENIA.Core.Model;

public class EditTests : Session
{
    /// <summary>
    /// Reads the count text on the first type button, the one for block 100.
    /// </summary>
    Text Stock => Find("TypeButton(Clone)/Text").GetComponent<Text>();

    [Fact]
    public void BlocksArePlacedDeletedMovedUndoneAndClearedWithTheirStock()
    {
        SaveWithTutorialCleared();
        EnterStage(1);
        Run("press TypeButton(Clone)", "click " + Cell(8, 4));
        // A placed block is stored as 10000 plus its id, so 100 becomes 10100, and its object gets
        // a star child.
        Assert.Equal(10100, Model.Map[8, 4]);
        Assert.Equal("×3", Stock.text);
        Assert.NotNull(Find(At(8, 4)).transform.Find("Star(Clone)"));
        Assert.Equal(1, Playing("putting"));

        // Press, drag and release move the block cell by cell; the object at the start cell is
        // gone.
        Run("down " + Cell(8, 4), "drag " + Cell(9, 4), "drag " + Cell(10, 4), "up");
        Assert.Equal((0, 0, 10100), (Model.Map[8, 4], Model.Map[9, 4], Model.Map[10, 4]));
        Assert.NotNull(Find(At(10, 4)).transform.Find("Star(Clone)"));
        Assert.Throws<System.ArgumentException>(() => Find(At(8, 4)));
        // One undo returns the whole drag to the start cell.
        Run("press UndoButton");
        Assert.Equal((10100, 0), (Model.Map[8, 4], Model.Map[10, 4]));

        // Delete mode shows a check mark, and deleting a placed block returns it to the stock,
        // raising the count from 3 to 4.
        Run("press DeleteButton");
        Assert.Equal(State.Delete, Model.CurrentState.Value);
        Assert.True(Find("DeleteButton/CheckMark").GetComponent<Image>().enabled);
        Run("click " + Cell(8, 4));
        Assert.Equal(0, Model.Map[8, 4]);
        Assert.Equal("×4", Stock.text);
        // Undo puts the block back and takes it from the stock again, and a second press of
        // DeleteButton leaves Delete mode.
        Run("press UndoButton", "press DeleteButton");
        Assert.Equal(State.Editing, Model.CurrentState.Value);
        Assert.Equal("×3", Stock.text);

        // DeleteAll clears and refunds both placed blocks, and one undo puts both back and takes
        // both from the stock.
        Run("press TypeButton(Clone)", "click " + Cell(9, 4), "press DeleteAllButton");
        Assert.Equal((0, 0), (Model.Map[8, 4], Model.Map[9, 4]));
        Assert.Equal("×4", Stock.text);
        Run("press UndoButton");
        Assert.Equal((10100, 10100), (Model.Map[8, 4], Model.Map[9, 4]));
        Assert.Equal("×2", Stock.text);
    }

    [Fact]
    public void ADragEndsInTheStateItBeganIn()
    {
        SaveWithTutorialCleared();
        EnterStage(1);
        // Pressing DeleteButton twice returns to Editing before the drag starts.
        Run("press TypeButton(Clone)", "click " + Cell(8, 4), "press DeleteButton", "press DeleteButton");
        Run("down " + Cell(8, 4), "drag " + Cell(9, 4), "up");
        Assert.Equal(State.Editing, Model.CurrentState.Value);
        Run("click " + Cell(10, 4));
        Assert.Equal(0, Model.Map[10, 4]);
    }

    [Fact]
    public void AFilledCellAStageBlockOrAnEmptyStockPlaysTheErrorSoundAndChangesNothing()
    {
        SaveWithTutorialCleared();
        EnterStage(1);
        // Cell (0, 0) holds the stage's own block 100 without the placed mark, so it can be
        // neither covered nor deleted.
        Run("press TypeButton(Clone)", "click " + Cell(0, 0));
        Assert.Equal(100, Model.Map[0, 0]);
        Assert.Equal(1, Playing("error"));

        Run("press DeleteButton", "click " + Cell(0, 0));
        Assert.Equal(100, Model.Map[0, 0]);
        Assert.Equal(2, Playing("error"));

        Run("press TypeButton(Clone)");
        // Places blocks at (8, 4), (9, 4), (10, 4) and (13, 5), with y at 5 only for x 13, which
        // spends the whole stock of 4.
        foreach (int x in new[] { 8, 9, 10, 13 }) Run("click " + Cell(x, x == 13 ? 5 : 4));
        Assert.Equal("×0", Stock.text);
        // With the stock at 0, a click on an empty cell places nothing.
        Run("click " + Cell(10, 8));
        Assert.Equal(0, Model.Map[10, 8]);
        Assert.Equal(3, Playing("error"));
    }

    [Fact]
    public void ATypeWithVariantsOpensTheDirectionPanelWhichAClickOutsideTheUiCloses()
    {
        SaveWithTutorialCleared(1);
        Start("Select");
        // The second type button on pack 1's first stage has four direction variants, so pressing
        // it puts the model in Select and opens the panel of variants.
        Run("wait 2", "press NextPackButton", "press StageButton(Clone)", "press LoadStageButton", "wait 3", "press TypeButton(Clone)#2");
        Assert.Equal(State.Select, Model.CurrentState.Value);
        Assert.Equal(new[] { "FanBlockU", "FanBlockL", "FanBlockR", "FanBlockD" },
            new[] { 0, 1, 2, 3 }.Select(i => Get<Image>("BlockSelectButton" + i).sprite.name));
        // This click lands outside the UI.
        Run("click 0 3");
        Assert.Throws<System.ArgumentException>(() => Find("BlockDirectionPanel"));
        Assert.Equal(State.Editing, Model.CurrentState.Value);

        // Choosing variant 1 and then variant 2 places 10401 and 10402, and the type button takes
        // on the sprite of the chosen variant.
        Run("press TypeButton(Clone)#2", "press BlockSelectButton1", "click " + Cell(5, 4));
        Assert.Equal(10401, Model.Map[5, 4]);
        Assert.Equal("FanBlockL", Find("TypeButton(Clone)#2").GetComponent<Image>().sprite.name);
        Assert.Equal("×1", Find("TypeButton(Clone)#2").transform.Find("Text").GetComponent<Text>().text);

        Run("press TypeButton(Clone)#2", "press BlockSelectButton2", "click " + Cell(6, 4), "press TypeButton(Clone)#2", "press BlockSelectButton3");
        Assert.Equal(10402, Model.Map[6, 4]);
        Assert.Equal(State.Select, Model.CurrentState.Value);
    }

    [Fact]
    public void TheCameraPansWithTheRightButtonAndZoomsWithinItsBounds()
    {
        SaveWithTutorialCleared();
        EnterStage(1);
        var camera = Get<Camera>("MainCamera");
        // The widest zoom is the half-height that shows 22 units across a 16:9 view: 22 / 16 * 9 /
        // 2 = 6.1875.
        float max = 22 / 16f * 9 / 2;
        Assert.Equal(max, camera.orthographicSize);
        // Scrolling 2 zooms in to 4.1875. Scrolling 5 would go below 3, so the size stops at 3.
        Run("axis Mouse ScrollWheel 2", "axis Mouse ScrollWheel 0");
        Assert.Equal(max - 2, camera.orthographicSize);
        Run("axis Mouse ScrollWheel 5", "axis Mouse ScrollWheel 0");
        Assert.Equal(3, camera.orthographicSize);

        // A right-button drag of 0.5 at size 3 pans to -0.5 - 0.5 / 5.333 * 24 = -2.75. A drag of
        // 30 stops where the view's left edge is -11.5, at -11.5 + 5.333 = -6.167.
        Run("down 0 0 1", "drag 0.5 0", "wait 1", "up 1");
        Assert.Equal(-0.5f - 0.5f / (3 * 16 / 9f) * 960 / 40, camera.transform.position.x, 3);
        Run("down 0 0 1", "drag 30 0", "wait 1", "up 1");
        Assert.Equal(-11.5f + 3 * 16 / 9f, camera.transform.position.x, 3);

        // Control with Minus zooms out one step from 3 to 4, and two Tab presses bring back the
        // widest size.
        Run("keydown LeftControl", "key Minus", "keyup LeftControl");
        Assert.Equal(4, camera.orthographicSize);
        Run("key Tab", "key Tab");
        Assert.Equal(max, camera.orthographicSize);
    }
}
