// Saves through FileUtility and Cipher: encrypted on disk, read back equal; a plain JSON file is read as it is.
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test writes save data through the Save methods, checks the raw bytes on disk, and reads it
/// back through the static Load methods. xUnit builds a new instance for every test, so the
/// constructor creates the data directory before each one.
/// </summary>
public class SaveTests : Session
{
    public SaveTests() => FileUtility.CreateDataDir();

    /// <summary>
    /// The name starts with a slash because it is appended straight onto SaveFolder.
    /// </summary>
    byte[] Stored(string name) => File.ReadAllBytes(SaveFolder + name);

    [Fact]
    public void PlayerDataIsStoredEncryptedAndReadBack()
    {
        var data = new PlayerData { numberOfOpenedPacks = 2, tutorialProgress = 4, tutorialCleared = true, volumeBGM = 0.25f };
        data.Save();
        // A plain JSON object would start with '{', so any other first byte shows the file was not
        // written as plain JSON.
        Assert.NotEqual((byte)'{', Stored("/Data/playerData")[0]);

        var loaded = PlayerData.Load();
        // volumeSE is never set here, so the 1f shows that untouched fields survive the round trip
        // with their default.
        Assert.Equal((2, 4, true, 0.25f, 1f), (loaded.numberOfOpenedPacks, loaded.tutorialProgress, loaded.tutorialCleared, loaded.volumeBGM, loaded.volumeSE));
    }

    [Fact]
    public void PackDataKeepsItsProgressAndStock()
    {
        var pack = PackData.Load(0);
        pack.ClearedStageList.Add(1);
        pack.RemainingBlock[200] = 3;
        pack.maximumSelectableStage = 2;
        pack.Save();
        Assert.NotEqual((byte)'{', Stored("/Data/Pack0/PackData")[0]);

        var loaded = PackData.Load(0);
        Assert.Equal(new[] { 1 }, loaded.ClearedStageList);
        Assert.Equal(3, loaded.RemainingBlock[200]);
        // Slot 100 was never changed, so its 4 is the stock a freshly loaded pack starts with.
        Assert.Equal(4, loaded.RemainingBlock[100]);
        Assert.Equal(2, loaded.maximumSelectableStage);
    }

    [Fact]
    public void StageDataKeepsItsMapRowByRow()
    {
        var stage = StageData.Load(0, 2);
        stage.Map[6, 6] = 10100;
        stage.Cleared = true;
        stage.Save();

        var loaded = StageData.Load(0, 2);
        Assert.Equal(10100, loaded.Map[6, 6]);
        // Cell (6,6) is on the diagonal, so only comparing the whole array catches rows that come
        // back transposed or shifted.
        Assert.Equal(stage.Map, loaded.Map);
        Assert.True(loaded.Cleared);
        Assert.Empty(loaded.AddedBlocks);
    }

    [Fact]
    public void APlainJsonFileIsReadAsItIs()
    {
        // Overwrites the save with readable JSON that holds only two fields.
        File.WriteAllText(SaveFolder + "/Data/playerData", "{\"tutorialCleared\":true,\"numberOfOpenedPacks\":3}");
        var loaded = PlayerData.Load();
        Assert.True(loaded.tutorialCleared);
        Assert.Equal(3, loaded.numberOfOpenedPacks);
        // The field is missing from the JSON, so loading leaves it at its default of 1f.
        Assert.Equal(1f, loaded.volumeSE);
    }
}
