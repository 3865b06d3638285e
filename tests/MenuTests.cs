// Logo, Title, Setting and Credit, and the sound that follows every scene.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Session
{
    AudioPlayer Audio => Get<AudioPlayer>("AudioPlayer");
    /// <summary>
    /// Reads the volume of the music source for a clip, whose object is named BGMPlayer(clip).
    /// </summary>
    float Volume(string clip) => Get<AudioSource>("BGMPlayer(" + clip + ")").volume;

    [Fact]
    public void TitleSettingsAndCreditKeepTheSettingsAndTheDebuggerSetsStages()
    {
        Start("Logo");
        // Once the logo is done, the save folders exist and the intro music plays.
        Run("wait 3s");
        Assert.True(Directory.Exists(SaveFolder + "/Data") && Directory.Exists(SaveFolder + "/StageClearImg"));
        Assert.True(Get<AudioSource>("BGMPlayer(ZENDENIA_intro)").isPlaying);

        // The sliders set AudioPlayer's values, and the sound effect volume reaches the sound
        // effect sources.
        Run("press SettingButton", "wait 1", "slider VolumeBGM 0.5", "slider VolumeSE 0.25");
        Assert.Equal((0.5f, 0.25f), (Audio.VolumeBGM.Value, Audio.VolumeSE.Value));
        Assert.Equal(0.25f, Get<AudioSource>("SEPlayer(decision)").volume);
        Assert.Equal("768 × 432", Get<Text>("ResolutionText").text);
        // From 768 × 432 the left button goes to full screen at the screen's own size. Two right
        // presses reach 1280 × 720, which is later saved as resolution index 1.
        Run("press LeftButton");
        Assert.Equal("Full Screen", Get<Text>("ResolutionText").text);
        Assert.Equal((2560, 1440, true), (Screen.width, Screen.height, Screen.fullScreen));
        Run("press RightButton", "press RightButton");
        Assert.Equal("1280 × 720", Get<Text>("ResolutionText").text);

        // On the debugger, Pack0Dropdown value 1 makes stage 2 of pack 0 selectable and
        // OpenedPacksDropdown 2 opens two packs. ChangeButton then closes the debugger.
        Run("dropdown Pack0Dropdown 1", "dropdown OpenedPacksDropdown 2", "press ChangeButton");
        Assert.Throws<System.ArgumentException>(() => Find("Debugger"));
        Assert.Equal(2, PackData.Load(0).maximumSelectableStage);

        // By the time Credit loads, the volumes, resolution and pack count are saved. Coming back
        // to Setting restores the slider.
        Run("press CreditButton", "wait 1");
        Assert.Equal("Credit", EngineLoop.loadedScene);
        var saved = PlayerData.Load();
        Assert.Equal((0.5f, 0.25f, 1, 2), (saved.volumeBGM, saved.volumeSE, saved.currentResolutionIndex, saved.numberOfOpenedPacks));
        Run("press BackTitle", "wait 1");
        Assert.Equal("Setting", EngineLoop.loadedScene);
        Assert.Equal(0.5f, Get<Slider>("VolumeBGM").value);

        // Refresh deletes pack progress and resets opened packs and tutorial progress to 0, but it
        // keeps the volume.
        Run("press RefreshButton", "press BackTitleButton", "wait 1");
        Assert.Equal("Title", EngineLoop.loadedScene);
        Assert.False(Directory.Exists(SaveFolder + "/Data/Pack0"));
        Assert.Equal((0, 0, 0.5f), (PlayerData.Load().numberOfOpenedPacks, PlayerData.Load().tutorialProgress, PlayerData.Load().volumeBGM));

        SaveWithTutorialCleared(2);
        bool quit = false;
        // ExitButton is seen through Application.quitting.
        Application.quitting += () => quit = true;
        // Start keeps the two opened packs that SaveWithTutorialCleared(2) wrote.
        Run("press StartButton", "wait 1");
        Assert.Equal(2, PlayerData.Load().numberOfOpenedPacks);
        Run("scene Title", "wait 1", "press ExitButton");
        Assert.True(quit);
    }

    [Fact]
    public void OneAudioPlayerLivesThroughTheScenesAndEachSceneStartsItsMusic()
    {
        SaveWithTutorialCleared();
        Start("Title");
        Run("wait 1");
        var first = Audio;
        Run("scene Select", "wait 2");
        // The same AudioPlayer instance survives the load of Select, no second one exists, and the
        // title loop music is gone.
        Assert.Same(first, Audio);
        Assert.Single(Object.FindObjectsOfType<AudioPlayer>());
        Assert.Throws<System.ArgumentException>(() => Find("BGMPlayer(ZENDENIA_loop)"));
        Run("wait 2s");
        // After 2 s the menu music is at full volume and the edit music is silent. Entering a
        // stage and pressing Play each crossfade the music and play their own cue.
        Assert.Equal((1f, 0f), (Volume("level0_menu"), Volume("level0_edit")));

        Run("press StageButton(Clone)", "press LoadStageButton", "wait 2s");
        Assert.Equal((0f, 1f, 0f), (Volume("level0_menu"), Volume("level0_edit"), Volume("level0_play")));
        Run("press PlayButton", "wait 1");
        Assert.Equal(1, Playing("to_play"));
        Run("wait 2s");
        Assert.Equal((0f, 1f), (Volume("level0_edit"), Volume("level0_play")));
        Run("press EditButton", "wait 1");
        Assert.Equal(1, Playing("to_edit"));
    }

    [Fact]
    public void EachSoundEffectHasItsOwnSourceDucksTheMusicAndGoesWhenDone()
    {
        Start("Title");
        Run("wait 3s", "press SettingButton", "wait 2s");
        Assert.Equal(1, Volume("ZENDENIA_loop"));
        Run("press LeftButton", "press LeftButton");
        // Two presses play decision on two separate sources at once and lower the music to about
        // 0.85.
        Assert.Equal(2, Playing("decision"));
        Assert.InRange(Volume("ZENDENIA_loop"), 0.85f, 0.86f);
        // Half a second ends both sources, and a second more brings the music back to 1.
        Run("wait 0.5s");
        Assert.Equal(0, Playing("decision"));
        Run("wait 1s");
        Assert.Equal(1, Volume("ZENDENIA_loop"));
    }
}
