/*
 * Starts the title screen. It plays the BGM, creates the data and image directories if they are
 * absent, and then connects the start, setting and exit buttons to scene loads. Pressing start
 * also checks the tutorial state and saves the player data.
 */
using UniRx;
using UnityEngine;

public class TitleScenePresenter : MonoBehaviour
{
    TitleView view;

    private void Start()
    {

        AudioPlayer.Get().PlayBGM(AudioPlayer.BGM.ZENDENIA);
        if (!FileUtility.Exists("/Data"))
        {
            FileUtility.CreateDataDir();
        }

        if (!FileUtility.Exists("/StageClearData"))
        {
            FileUtility.CreateImgDir();
        }

        //イベントの登録
        view = GameObject.Find("Canvas").GetComponent<TitleView>();
        view.Initialize();
        view.clickedStartButton.Subscribe(_ =>
        {
            SceneTransitionUtility.LoadSelectScene();
            CheckTutorialCleared();
        });
        view.clickedSettingButton.Subscribe(_ =>
        {
            SceneTransitionUtility.LoadSettingScene();
        });
        view.clickedExitButton.Subscribe(_ =>
        {
            SceneTransitionUtility.ExitGame();
        });
    }

    void CheckTutorialCleared()
    {
        // If the tutorial is not cleared, progress is set back to 1 and all files are deleted; the
        // player data is saved in either case.
        PlayerData playerData = PlayerData.Load();
        if (!playerData.tutorialCleared)
        {
            //チュートリアルをつくる前ので、データのないクリア済ステージ数をリセットする
            playerData.tutorialProgress = 1;
            FileUtility.DeleteAll();
        }
        Debug.Log("tutorialProgress : " + playerData.tutorialProgress);
        playerData.Save();
    }
}
