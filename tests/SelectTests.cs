// The Select scene: packs, stages, captures, loading a stage, deleting a pack's saves, help, back to Title.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the Select scene with scripted Run commands such as wait, press, key and touch. After
/// each step it checks the visible UI, the save folders or the loaded scene. The first test follows
/// one long path: it browses packs by button and arrow key, pages through help, and plays a stage
/// to its goal to get a capture. It then deletes the pack's saves and goes back to Title. The other
/// two tests check that the arrow key stops at the last pack and that one reset press plays one
/// delete sound.
/// </summary>
public class SelectTests : Session
{
    /// <summary>
    /// Returns the single active HelpImage child; Single throws if no page, or more than one page,
    /// is showing.
    /// </summary>
    string Page() => Find("HelpCanvas(Clone)").transform.Cast<Transform>().Single(t => t.name.StartsWith("HelpImage") && t.gameObject.activeSelf).name;

    [Fact]
    public void PacksStagesCapturesAndHelpWorkAndAPacksSavesCanBeDeleted()
    {
        SaveWithTutorialCleared(1);
        Start("Select");
        Run("wait 2");
        Assert.Equal("Pack0", Get<Text>("PackName").text);
        Assert.Equal(Color.HSVToRGB(0.04f, 0.4f, 0.9f), Get<Text>("PackName").color);
        Assert.Equal(new[] { "currentIndexLabel", "indexLabel" }, Find("IndexPanel").transform.Cast<Transform>().Select(t => t.GetComponent<Image>().sprite.name));
        Assert.Equal("x4", Find("HavingBlockList").GetComponentInChildren<Text>().text);
        // Find throws ArgumentException when nothing matches, so this asserts there is no
        // previous-pack button on the first pack.
        Assert.Throws<System.ArgumentException>(() => Find("PrevPackButton"));

        Run("press NextPackButton", "wait 1");
        Assert.Equal("Pack1", Get<Text>("PackName").text);
        Assert.Equal(4, Find("HavingBlockList").transform.childCount);
        Assert.Throws<System.ArgumentException>(() => Find("NextPackButton"));
        Assert.True(Get<AudioSource>("BGMPlayer(level1_menu)").isPlaying);
        // Right is blocked at the last pack, so Right then Left lands back on Pack0.
        Run("key RightArrow", "key LeftArrow", "wait 1");
        Assert.Equal("Pack0", Get<Text>("PackName").text);

        Run("press HelpButton", "wait 1");
        Assert.Equal("HelpImage1", Page());
        // The button moves from page 1 to 2 and the key moves to 3.
        Run("press NextPageButton", "key RightArrow");
        Assert.Equal("HelpImage3", Page());
        // From page 3, two Lefts reach page 1 and PrePage wraps round to the last page, 7.
        Run("key LeftArrow", "key LeftArrow", "press PrePageButton");
        Assert.Equal("HelpImage7", Page());
        // While help is open the arrow keys page through help and leave the pack unchanged.
        Assert.Equal("Pack0", Get<Text>("PackName").text);
        Run("press HideHelpButton", "wait 1", "key RightArrow");
        Assert.Equal("Pack1", Get<Text>("PackName").text);

        Run("key LeftArrow", "press StageButton(Clone)");
        // The stage has not been cleared yet, so the default capture is shown.
        Assert.Equal("defaultCapture", Get<Image>("CapturePanel").sprite.name);
        Assert.True(Find("StageTab").activeSelf);
        // Touching the checkpoint and then the goal clears the stage, and the return to Select
        // shows the capture saved for it.
        Run("press LoadStageButton", "wait 3", "press PlayButton", "wait 2", "touch Player(Clone) CheckPoint(Clone)", "touch Player(Clone) GoalObject(Clone)", "press MenuButton", "wait 2", "press StageButton(Clone)");
        Assert.Equal(2048, Get<Image>("CapturePanel").sprite.texture.width);
        Assert.True(Get<Image>("CapturePanel").preserveAspect);
        var capture = Get<Image>("CapturePanel").sprite;
        Run("press StageButton(Clone)", "wait 1");
        // Unity's == treats a destroyed object as null, so this shows that reselecting destroyed
        // the old sprite and its texture while a new sprite took its place.
        Assert.True(capture == null && capture.texture == null && Get<Image>("CapturePanel").sprite != null);

        Run("press PackResetButton", "wait 1");
        Assert.False(Directory.Exists(SaveFolder + "/Data/Pack0") || Directory.Exists(SaveFolder + "/StageClearImg/Pack0"));
        // After the reset only one stage button is left and the block stock is back to x4.
        Assert.Single(Object.FindObjectsOfType<StageButtonView>());
        Assert.Equal("x4", Find("HavingBlockList").GetComponentInChildren<Text>().text);

        Run("press BackTitleButton", "wait 1");
        Assert.Equal("Title", EngineLoop.loadedScene);
    }

    [Fact]
    public void TheArrowKeyStopsAtTheLastPackAsTheNextButtonDoes()
    {
        SaveWithTutorialCleared(5);
        Start("Select");
        // Five presses from Pack0 would go past Pack4, so the key has to stop at the last pack.
        Run("wait 2", "key RightArrow", "key RightArrow", "key RightArrow", "key RightArrow", "key RightArrow", "wait 1");
        Assert.Equal("Pack4", Get<Text>("PackName").text);
    }

    [Fact]
    public void OnePressOfPackResetResetsThePackOnceAfterPackSwitches()
    {
        SaveWithTutorialCleared(1);
        Start("Select");
        Run("wait 2", "key RightArrow", "key LeftArrow", "press PackResetButton", "wait 1");
        // Counts the delete sounds playing; one means the reset ran only once.
        Assert.Equal(1, Playing("delete"));
    }
}
