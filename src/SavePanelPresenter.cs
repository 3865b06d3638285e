/*
 * Runs a save-confirmation panel. On start it disables the basic and block-select buttons and sets
 * CurrentState to PreEditing, which returns the scene to edit mode behind the panel. Save captures
 * a screenshot, saves the stage and moves to the Select scene. No moves on without saving. Back
 * plays a cancel sound, destroys the panel and re-enables the buttons.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class SavePanelPresenter : MonoBehaviour
{
    GameModel model;
    ScreenCapturePresenter screenCapturePresenter;

    GameObject buttonGroup;
    GameObject blockSelectButtonGroup;

    AudioPlayer audioPlayer;

    void Start()
    {
        model = GameObject.Find("GameManager").GetComponent<GameModel>();
        audioPlayer = AudioPlayer.Get();
        screenCapturePresenter = GameObject.Find("GameManager").GetComponent<ScreenCapturePresenter>();

        GameObject yesButton = GameObject.Find("SaveButton");
        GameObject noButton = GameObject.Find("NoSaveButton");
        GameObject BackButton = GameObject.Find("BackButton");
        buttonGroup = GameObject.Find("BasicButtonGroup");
        blockSelectButtonGroup = GameObject.Find("BlockSelectButtonGroup");

        yesButton.GetComponent<Button>()
        .OnClickAsObservable()
        .Subscribe(_ =>
        {
            // The coroutine runs on this panel and yields at the end of the frame, so the rest of
            // the capture and SaveImg happen after the save and scene change below are requested.
            StartCoroutine(screenCapturePresenter.CaptureOnSave());
            audioPlayer.PlaySE(AudioPlayer.NameOfSE.Save);
            model.SaveUncleardStage();
            model.MoveScene("Select");
        });

        noButton.GetComponent<Button>()
        .OnClickAsObservable()
        .Subscribe(_ =>
        {
            model.MoveScene("Select");
            ActivateButtons();
        });

        BackButton.GetComponent<Button>()
        .OnClickAsObservable()
        .Subscribe(_ =>
        {
            audioPlayer.PlaySE(AudioPlayer.NameOfSE.Cancel);
            // Destroy is deferred to the end of the frame, so ActivateButtons still runs on this
            // object; AddTo ties this subscription's lifetime to the panel.
            Destroy(this.gameObject);
            ActivateButtons();
        })
        .AddTo(this);

        InactivateButtons(); //各種ボタンを操作できないように設定する
        model.CurrentState.Value = ZENDENIA.Core.Model.State.PreEditing;
    }

    //基本ボタンと、ブロックセレクトボタンを操作できないようにする
    void InactivateButtons()
    {
        foreach (Transform button in buttonGroup.transform)
        {
            Debug.Log("hello");
            button.gameObject.GetComponent<Button>().interactable = false;
        }
        foreach (Transform button in blockSelectButtonGroup.transform)
        {
            button.gameObject.GetComponent<Button>().interactable = false;
        }
    }

    //基本ボタンと、ブロックセレクトボタンを操作できるように戻す
    void ActivateButtons()
    {
        foreach (Transform button in buttonGroup.transform)
        {
            button.gameObject.GetComponent<Button>().interactable = true;
        }
        foreach (Transform button in blockSelectButtonGroup.transform)
        {
            button.gameObject.GetComponent<Button>().interactable = true;
        }
    }
}
