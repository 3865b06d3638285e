// The tutorial, from a fresh save to its end, through the Title, Select and Game scenes.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Plays the tutorial through scripted Run commands. After each step it checks the saved
/// tutorialProgress, which buttons are locked, and the map cells that clicks changed. Progress
/// climbs from 1 to 7 across the Title, Select and Game scenes. The test then restarts Title to
/// check that Select is no longer restricted. A second test checks that pressing the stage button
/// again neither advances progress nor adds a focus effect.
/// </summary>
public class TutorialTests : Session
{
    /// <summary>
    /// Reloads from disk on every read, so it shows only what the scenes have saved.
    /// </summary>
    int Progress => PlayerData.Load().tutorialProgress;

    [Fact]
    public void TheTutorialRunsFromAFreshSaveToItsEnd()
    {
        // Starting the tutorial removes this pre-made pack folder, as asserted below.
        Directory.CreateDirectory(SaveFolder + "/Data/Pack0");
        Start("Title");
        Run("wait 1", "press StartButton", "wait 2");
        Assert.Equal(1, Progress);
        Assert.False(Directory.Exists(SaveFolder + "/Data/Pack0"));
        Assert.NotNull(Find("StageButton(Clone)/FocusEffectUI(Clone)"));
        Assert.False(Get<Button>("BackTitleButton").interactable);
        Assert.False(Get<Button>("StageTabLabel").interactable);

        Run("press StageButton(Clone)", "wait 1");
        Assert.Equal(2, Progress);
        Run("press LoadStageButton", "wait 3");
        Assert.False(Get<Button>("PlayButton").enabled);
        Run("press TypeButton(Clone)", "wait 1", "click " + Cell(3, 7));
        // The cell stays 0, so the click at (3,7) placed nothing.
        Assert.Equal(0, Model.Map[3, 7]);
        foreach (var (x, y) in new[] { (8, 4), (9, 4), (10, 4), (13, 5) }) Run("click " + Cell(x, y));
        Assert.Equal(10100, Model.Map[13, 5]);
        // Play is enabled only once the blocks are placed.
        Assert.True(Get<Button>("PlayButton").enabled);
        ClearStage();
        Assert.False(Get<Button>("MenuButton").enabled);
        Run("press NextStageButton", "wait 3");
        Assert.Equal(3, Progress);

        Run("press TypeButton(Clone)", "wait 1", "click " + Cell(6, 6), "click " + Cell(7, 7));
        Assert.Equal(0, Model.Map[6, 6]);
        Assert.False(Get<Button>("StageSelectButton").enabled);
        // The stage select button stays disabled until this wait has passed.
        Run("wait 8.5s");
        Assert.True(Get<Button>("StageSelectButton").enabled);
        Run("press StageSelectButton", "wait 2");
        Assert.Equal(4, Progress);
        Assert.False(Get<Button>("StageButton(Clone)#2").interactable);

        Run("press StageButton(Clone)", "wait 1", "press LoadStageButton", "wait 3");
        Assert.Equal(5, Progress);
        // Delete mode clears the clicked cells (9,4) and (13,5) and leaves (8,4) as it was.
        Run("press DeleteButton", "click " + Cell(9, 4), "click " + Cell(13, 5));
        Assert.Equal((10100, 0, 0), (Model.Map[8, 4], Model.Map[9, 4], Model.Map[13, 5]));
        ClearStage();
        Run("press NextStageButton", "wait 3");
        Assert.Equal(6, Progress);

        Run("wait 2.5s", "press TypeButton(Clone)", "wait 1", "click " + Cell(6, 6), "click " + Cell(7, 7));
        Assert.Equal(10100, Model.Map[7, 7]);
        ClearStage();
        // Clearing the stage alone does not save tutorialCleared; the OK on the help panel does.
        Assert.False(PlayerData.Load().tutorialCleared);
        Run("press HelpRecommendPanel(Clone)/Panel/OkButton", "wait 1");
        Assert.True(PlayerData.Load().tutorialCleared);
        Assert.Equal(7, Progress);

        Start("Title");
        Run("wait 1", "press StartButton", "wait 2");
        Assert.True(Get<Button>("BackTitleButton").interactable);
        Assert.Throws<System.ArgumentException>(() => Find("SelectSceneTutorial(Clone)"));
        // Three stage buttons are now listed.
        Assert.Equal(3, Object.FindObjectsOfType<StageButtonView>().Length);
    }

    [Fact]
    public void OnlyTheFirstClickOfTheStageButtonActsForTheTutorial()
    {
        Start("Title");
        Run("wait 1", "press StartButton", "wait 2", "press StageButton(Clone)", "wait 1", "press StageButton(Clone)", "wait 1");
        Assert.Equal(2, Progress);
        // Exactly one focus effect sits under LoadStageButton after the two presses.
        Assert.Single(Find("LoadStageButton").transform.Cast<Transform>(), t => t.name == "FocusEffectUI(Clone)");
    }
}
