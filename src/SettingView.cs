/*
 * Looks up the settings screen's buttons, text and volume sliders by object name and exposes their
 * clicks and value changes as observables for the presenter. Initialize must run before any field
 * is read or any setter is called. Each named object must exist and be active, since
 * GameObject.Find skips inactive objects. It also plays a sound when a pointer is released over
 * either slider.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;

public class SettingView : MonoBehaviour
{
    //各スライダーからモデルに渡す
    public IObservable<Unit> clickedBackButton;
    public IObservable<Unit> clickedRefreshButton;
    public IObservable<Unit> clickedCreditButton;
    public IObservable<Unit> ClickedResolutionRightButton;
    public IObservable<Unit> ClickedResolutionLeftButton;


    public IObservable<float> changedBGMValue;
    public IObservable<float> changedSEValue;

    public HelpButton helpButton;


    Slider bgmSlider;
    Slider seSlider;
    Text resolutionText;
    
    public void Initialize()
    {
        //必要な情報を取ってくる
        clickedBackButton = GameObject.Find("BackTitleButton").GetComponent<Button>().OnClickAsObservable();
        clickedRefreshButton = GameObject.Find("RefreshButton").GetComponent<Button>().OnClickAsObservable();
        helpButton = GameObject.Find("HelpButton").GetComponent<HelpButton>();
        clickedCreditButton = GameObject.Find("CreditButton").GetComponent<Button>().OnClickAsObservable();
        ClickedResolutionLeftButton = GameObject.Find("LeftButton").GetComponent<Button>().OnClickAsObservable();
        ClickedResolutionRightButton = GameObject.Find("RightButton").GetComponent<Button>().OnClickAsObservable();
        resolutionText = GameObject.Find("ResolutionText").GetComponent<Text>();
        bgmSlider = GameObject.Find("VolumeBGM").GetComponent<Slider>();
        seSlider = GameObject.Find("VolumeSE").GetComponent<Slider>();
        // These streams emit the slider's current value as soon as they are subscribed, which is
        // why the presenter skips the first value.
        changedBGMValue = bgmSlider.OnValueChangedAsObservable();
        changedSEValue = seSlider.OnValueChangedAsObservable();

        AudioPlayer audioPlayer = GameObject.Find("AudioPlayer").GetComponent<AudioPlayer>();
        //ドラッグ終了時にSEがなるように
        EventTrigger bgmEventTrigger = bgmSlider.GetComponent<EventTrigger>();
        EventTrigger seEventTrigger = seSlider.GetComponent<EventTrigger>();

        // One entry is shared by both sliders' triggers, so releasing the pointer on either slider
        // plays the decision sound through the same listener.
        EventTrigger.Entry entryPointerUp = new EventTrigger.Entry();
        entryPointerUp.eventID = EventTriggerType.PointerUp;
        entryPointerUp.callback.AddListener((data) =>
        {

            audioPlayer.PlaySE(AudioPlayer.NameOfSE.Decision);
        });
        bgmEventTrigger.triggers.Add(entryPointerUp);
        seEventTrigger.triggers.Add(entryPointerUp);



    }

    public void SetBGMSliderValue(float val)
    {
        bgmSlider.value = val;
    }

    public void SetSESliderValue(float val)
    {
        seSlider.value = val;
    }

    public void SetResolutionText(string text)
    {
        resolutionText.text = text;
    }
}
