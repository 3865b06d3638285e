// Clearing stages: the clear panel, progress saved and unlocked, the all-clear scene, and the save panel.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZENDENIA.Core.Model;

public class ClearTests : Session
{
    /// <summary>
    /// Counts a save file as encrypted when its first byte is not '{'. A plain JSON save, like the
    /// one PlayTests writes, starts with that byte.
    /// </summary>
    bool Encrypted(string file) => File.ReadAllBytes(SaveFolder + file)[0] != '{';

    [Fact]
    public void ClearsSaveProgressUnlockTheNextStageAndPackAndEndInTheAllClearScene()
    {
        SaveWithTutorialCleared();
        EnterStage(1);
        ClearStage();
        // One clear writes the pack, stage and player files, all in the non-JSON form.
        Assert.True(Encrypted("/Data/Pack0/PackData") && Encrypted("/Data/Pack0/1") && Encrypted("/Data/playerData"));
        var pack = PackData.Load(0);
        Assert.Equal(new[] { 1 }, pack.ClearedStageList);
        Assert.Equal(2, pack.maximumSelectableStage);
        // Clearing stage 1 of pack 0 grants one block of id 200, which the clear panel then shows
        // as JumpBlock.
        Assert.Equal(1, pack.RemainingBlock[200]);
        Assert.True(StageData.Load(0, 1).Cleared);
        // Only the first four bytes of the stage image written on clearing are compared.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(SaveFolder + "/StageClearImg/Pack0/0-1.png").Take(4));
        Assert.Equal("Pack0-1", Get<Text>("ClearPanel/Title").text);
        Assert.Equal("JumpBlock", Find("BlockImages").GetComponentInChildren<Image>().sprite.name);

        Run("press NextStageButton", "wait 3");
        // Stage 2 is 16 cells wide against stage 1's 20, which shows that the next stage really
        // loaded.
        Assert.Equal((2, 16), (Model.StageNumber.Value, Model.Width));
        Assert.Equal(State.Editing, Model.CurrentState.Value);
        // Stage 2 is the last normal stage of pack 0, so this clear marks the pack cleared and
        // opens pack 1, which the unlock panel names.
        ClearStage();
        Assert.Equal("Pack1", Get<Text>("UnlockedPanel/NextPackText").text);
        Assert.Equal(1, PlayerData.Load().numberOfOpenedPacks);
        Assert.True(PackData.Load(0).isCleared);
        Run("press UnlockedPanel/OkButton");
        // Find throws ArgumentException for an object no longer in the scene, and the tests use
        // this to check that a panel has closed.
        Assert.Throws<System.ArgumentException>(() => Find("UnlockedPanel"));

        Run("press NextStageButton", "wait 3");
        Assert.Equal("Ex", Model.GetStageName());
        ClearStage();
        // Clearing Ex moves to the Clear scene, and a Z key there returns to stage select on the
        // same pack.
        Assert.Equal("Clear", EngineLoop.loadedScene);
        Assert.Equal("Pack0 All Clear!!", Get<Text>("ClearMessage").text);
        Run("key Z", "wait 2");
        Assert.Equal("Pack0", Get<Text>("PackName").text);

        Start("Select");
        Run("wait 2");
        var buttons = Object.FindObjectsOfType<StageButtonView>();
        Assert.Equal(new[] { "1", "2", "Ex" }, buttons.Select(b => b.GetComponentInChildren<Text>().text));
        // All buttons of the cleared pack share one colour, and NextPackButton shows because pack
        // 1 is open.
        Assert.All(buttons, b => Assert.Equal(Color.HSVToRGB(0.04f, 0.4f, 0.9f), b.GetComponent<Image>().color));
        Assert.True(Find("NextPackButton").activeSelf);
    }

    [Fact]
    public void ClearingAClearedStageAgainGrantsNothingMoreAndRetryAndMenuLeaveTheClearPanel()
    {
        // The argument matches the numberOfOpenedPacks that MenuTests reads back after the same
        // call with 2.
        SaveWithTutorialCleared(1);
        Start("Select");
        Run("wait 2", "press NextPackButton", "press StageButton(Clone)", "press LoadStageButton", "wait 3");
        ClearStage();
        // A single clear finishes pack 1 here, so the Clear scene comes at once.
        Assert.Equal("Pack1 All Clear!!", Get<Text>("ClearMessage").text);
        Assert.Equal(1.75f, Find("PlayerImage").transform.localScale.x);
        Run("key Z", "wait 2", "press StageButton(Clone)", "press LoadStageButton", "wait 3");
        ClearStage();
        // On a repeat clear the next stage button stays hidden and the pack data does not change:
        // stage 1 is listed once and block 110 is still held once.
        Assert.False(Find("ClearPanel").transform.Find("NextStageButton").gameObject.activeSelf);
        var pack = PackData.Load(1);
        Assert.Equal(new[] { 1 }, pack.ClearedStageList);
        Assert.Equal(1, pack.RemainingBlock[110]);

        // Retry reloads the stage in Editing without the clear panel. Clearing again brings the
        // panel back, and Menu returns to pack 1's select screen.
        Run("press RetryButton", "wait 3");
        Assert.Equal(State.Editing, Model.CurrentState.Value);
        Assert.Throws<System.ArgumentException>(() => Find("ClearPanel"));
        ClearStage();
        Assert.True(Find("ClearPanel").activeSelf);
        Run("press MenuButton", "wait 2");
        Assert.Equal("Pack1", Get<Text>("PackName").text);
    }

    [Fact]
    public void PackProgressOpensOneStageAtATimeThenEveryStage()
    {
        var pack = PackData.Load(0);
        Assert.False(pack.CanMoveNextStage(1));
        // The test adds each stage to ClearedStageList itself before it calls UpdateDataOnCleared.
        pack.ClearedStageList.Add(1);
        pack.UpdateDataOnCleared(1);
        Assert.Equal(2, pack.maximumSelectableStage);
        Assert.True(pack.CanMoveNextStage(1));
        Assert.False(pack.isCleared);

        pack.ClearedStageList.Add(2);
        pack.UpdateDataOnCleared(2);
        // After both normal stages the limit reaches 3, the Ex stage, and the pack counts as
        // cleared. Stage 3 has no next stage to move to.
        Assert.Equal(3, pack.maximumSelectableStage);
        Assert.True(pack.isCleared);
        Assert.True(pack.CanMoveNextStage(2));
        Assert.False(pack.CanMoveNextStage(3));
        // Clearing Ex does not raise a limit that was forced back to 1.
        pack.maximumSelectableStage = 1;
        pack.UpdateDataOnCleared(3);
        Assert.Equal(1, pack.maximumSelectableStage);
    }

    [Fact]
    public void LeavingWithEditsAsksToSaveAndSaveNoSaveAndBackDoWhatTheySay()
    {
        SaveWithTutorialCleared();
        EnterStage(1);
        // With no edits made, leaving goes straight to Select without a save panel.
        Run("press StageSelectButton", "wait 2");
        Assert.Equal("Select", EngineLoop.loadedScene);

        Run("press StageButton(Clone)", "press LoadStageButton", "wait 3");
        // One placed block makes leaving open SaveCanvas instead, with PlayButton disabled until
        // Back closes it.
        Run("press TypeButton(Clone)", "click " + Cell(8, 4), "press StageSelectButton", "wait 1");
        Assert.NotNull(Find("SaveCanvas(Clone)"));
        Assert.False(Get<Button>("PlayButton").interactable);
        Run("press BackButton", "wait 1");
        Assert.Throws<System.ArgumentException>(() => Find("SaveCanvas(Clone)"));
        Assert.True(Get<Button>("PlayButton").interactable);

        Run("press StageSelectButton", "press NoSaveButton", "wait 2");
        Assert.Equal("Select", EngineLoop.loadedScene);
        // NoSave leaves without writing the stage file to the save folder.
        Assert.False(File.Exists(SaveFolder + "/Data/Pack0/1"));

        Run("press StageButton(Clone)", "press LoadStageButton", "wait 3");
        Run("press TypeButton(Clone)", "click " + Cell(8, 4), "press StageSelectButton", "press SaveButton", "wait 2");
        Assert.Equal("Select", EngineLoop.loadedScene);
        var stage = StageData.Load(0, 1);
        // Save keeps the placed block as 10100 and leaves the stage uncleared. It lowers the stock
        // of block 100 from 4 to 3 and still writes the stage image.
        Assert.Equal(10100, stage.Map[8, 4]);
        Assert.False(stage.Cleared);
        Assert.Equal(3, PackData.Load(0).RemainingBlock[100]);
        Assert.True(File.Exists(SaveFolder + "/StageClearImg/Pack0/0-1.png"));
    }
}
