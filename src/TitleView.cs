/*
 * Finds the title screen's three buttons by name, exposes their clicks as observables and
 * subscribes a decision sound to each one. The presenter subscribes to the same streams after
 * Initialize, so each click plays the sound and then runs the presenter's action.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TitleView : MonoBehaviour
{

    public IObservable<Unit> clickedStartButton;
    public IObservable<Unit> clickedSettingButton;
    public IObservable<Unit> clickedExitButton;
    AudioPlayer audioPlayer;

    //ボタンが押された時の処理

    public void Initialize() {
        clickedStartButton = GameObject.Find("StartButton").GetComponent<Button>().OnClickAsObservable();
        clickedSettingButton = GameObject.Find("SettingButton").GetComponent<Button>().OnClickAsObservable();
        clickedExitButton = GameObject.Find("ExitButton").GetComponent<Button>().OnClickAsObservable();

        audioPlayer = GameObject.Find("AudioPlayer").GetComponent<AudioPlayer>();

        // These sound handlers are subscribed during Initialize, before the presenter adds its own
        // handlers.
        clickedStartButton.Subscribe(_ =>
        {
            audioPlayer.PlaySE(AudioPlayer.NameOfSE.Decision);
        });
        clickedSettingButton.Subscribe(_ =>
        {
            audioPlayer.PlaySE(AudioPlayer.NameOfSE.Decision);
        });
        clickedExitButton.Subscribe(_ =>
        {
            audioPlayer.PlaySE(AudioPlayer.NameOfSE.Decision);
        });


    }
}
