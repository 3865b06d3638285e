// The start: the host loads Logo, the fade leads to Title, and Start reaches the Select scene.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HostTests : Session
{
    [Fact]
    public void TheGameStartsAtLogoAndReachesTheSelectSceneFromTitle()
    {
        Start("Logo");
        Assert.Equal("Logo", EngineLoop.loadedScene);
        Run("wait 1s");
        Assert.InRange(Get<SpriteRenderer>("Logo").color.a, 0.5f, 1f);
        Run("wait 2s");
        Assert.Equal("Title", EngineLoop.loadedScene);

        Run("press StartButton", "wait 2");
        Assert.Equal("Select", EngineLoop.loadedScene);
        Assert.Equal("Pack0", Get<Text>("PackName").text);
        Assert.True(Get<Canvas>("Canvas").enabled);
        Assert.Contains("[scene Select]", Output.ToString());
    }
}
