/*
 * Wires up the settings screen. Start initializes the model, the DataChanger and the view,
 * subscribes each button and slider to model updates, sounds and scene loads, and then pushes the
 * saved values into the view. Leaving for the title or the credits saves the data first.
 */
using UniRx;
using UnityEngine;

public class SettingScenePresenter : MonoBehaviour
{

    SettingModel model;
    SettingView view;
    DataChanger dataChanger;
    GameObject helpCanvas;
    AudioPlayer audioPlayer;


    void Start()
    {

        //イベントの通監視
        model = GetComponent<SettingModel>();
        // The model must be initialized before the volume and resolution getters are read further
        // down.
        model.Initialize();
        audioPlayer = AudioPlayer.Get();
        audioPlayer.PlayBGM(AudioPlayer.BGM.ZENDENIA);
        dataChanger = GameObject.Find("Debugger").GetComponent<DataChanger>();
        dataChanger.Initialize();
        view = GameObject.Find("Canvas").GetComponent<SettingView>();
        view.Initialize();

        view.clickedBackButton.Subscribe(_ =>
        {
            model.Save();
            audioPlayer.PlaySE(AudioPlayer.NameOfSE.Save);
            SceneTransitionUtility.LoadTitleScene();
        });

        view.clickedRefreshButton.Subscribe(_ =>
        {
            audioPlayer.PlaySE(AudioPlayer.NameOfSE.Delete);
            // The files are deleted now, but the pack and tutorial resets live only in the model's
            // data until a back or credit click saves it.
            FileUtility.DeleteAll();
            model.data.ResetPackData();
            model.data.ResetTutorial();
        });


        view.ClickedResolutionLeftButton.Subscribe(_ =>
        {
            model.ChangeResolution(-1);
            audioPlayer.PlaySE(AudioPlayer.NameOfSE.Decision);
            string text = model.GetCurrentResolutionText();
            view.SetResolutionText(text);
        });

        view.ClickedResolutionRightButton.Subscribe(_ =>
        {
            model.ChangeResolution(1);
            audioPlayer.PlaySE(AudioPlayer.NameOfSE.Decision);
            string text = model.GetCurrentResolutionText();
            view.SetResolutionText(text);
        });

        view.clickedCreditButton.Subscribe(_ =>
        {
            model.Save();
            audioPlayer.PlaySE(AudioPlayer.NameOfSE.Decision);
            SceneTransitionUtility.LoadCreditScene();
        });


        view.helpButton.Initialize();

        // Skip(1) drops the value the slider stream emits on subscribe, so the slider's own
        // starting value never overwrites the saved volume.
        view.changedBGMValue.Skip(1).Subscribe(val =>
        {
            model.VolumeBGM = val;
        });
        view.changedSEValue.Skip(1).Subscribe(val =>
        {
            model.VolumeSE = val;
        });
        //初期値を更新
        view.SetBGMSliderValue(model.VolumeBGM);
        view.SetSESliderValue(model.VolumeSE);
        view.SetResolutionText(model.GetCurrentResolutionText());

    }
}
