/*
 * Starts the credit BGM and exposes the BackTitle button's click stream, playing a cancel sound on
 * each click while the presenter uses the same stream to change scene.
 */
using System;
using UniRx;
using UnityEngine;

public class CreditSceneView : MonoBehaviour
{
    public IObservable<Unit> OnClickBackButton;

    private void Start()
    {
        OnClickBackButton = GameObject.Find("BackTitle").GetComponent<UnityEngine.UI.Button>().OnClickAsObservable();

        var audioPlayer = GameObject.Find("AudioPlayer").GetComponent<AudioPlayer>();
        audioPlayer.PlayBGM(AudioPlayer.BGM.ZENDENIA, 0, AudioPlayer.NameOfSE.None);

        OnClickBackButton
            .Subscribe(_ => audioPlayer.PlaySE(AudioPlayer.NameOfSE.Cancel));
    }
}
