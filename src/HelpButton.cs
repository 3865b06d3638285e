/*
 * Initialize must run before OnClick is used. It wires the attached Button so each click plays the
 * decision sound and instantiates a fresh help canvas. HelpPanelPresenter pushes into OnDestroy
 * when its panel closes.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx.Triggers;
using UniRx;

public class HelpButton : MonoBehaviour
{
    [SerializeField]
    private GameObject helpCanvas;

    private AudioPlayer audioPlayer;

    public IObservable<Unit> OnClick;

    public Subject<Unit> OnDestroy = new Subject<Unit>();

    public void Initialize()
    {
        audioPlayer = AudioPlayer.Get();

        OnClick = this.GetComponent<Button>().OnClickAsObservable();
        OnClick.Subscribe(_ => {
            audioPlayer.PlaySE(AudioPlayer.NameOfSE.Decision);
            Instantiate(helpCanvas);
        });
    }
}
