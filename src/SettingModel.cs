/*
 * Wraps the saved player settings. Each volume setter writes the change both into PlayerData and
 * into the live AudioPlayer, so the sound follows at once while Save persists it later. Initialize
 * must run before any property is used.
 */
using UniRx;
using UnityEngine;

public class SettingModel : MonoBehaviour
{

    public PlayerData data;

    AudioPlayer audioPlayer;


    public float VolumeSE {

        get {
            return data.volumeSE;
        }
        set
        {
            data.volumeSE = value;
            audioPlayer.VolumeSE.Value = value;
        }
    }

    public float VolumeBGM {
        get {
            return data.volumeBGM;
        }
        set
        {
            data.volumeBGM = value;
            audioPlayer.VolumeBGM.Value = value;

        }
    }

    public void Initialize()
    {
        data = PlayerData.Load();
        audioPlayer = GameObject.Find("AudioPlayer").GetComponent<AudioPlayer>();
    }

    public void ChangeResolution(int change)
    {

        ResolutionTuple resolution = data.GetUpdatedResolution(change);
        // Example: a chosen width of 1920 on a display whose current width is 1920 gives full
        // screen; any other width stays windowed.
        bool isfullScreen = (resolution.X == Screen.currentResolution.width); //解像度の高さ判定　大きすぎると押されても反映されない
        Screen.SetResolution(resolution.X, resolution.Y, isfullScreen);
    }

    //配列を常に保っているから必要な時にインデックスで情報を取れるように管理する
    public string GetCurrentResolutionText()
    {
        return data.GetCurrentResolutionText();
    }
    public void Save()
    {
        data.Save();
    }

}
