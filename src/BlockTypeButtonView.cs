/*
 * Wraps a block-type button's visuals: a check mark image as the first child, a stock label as the
 * second child, and the button's own Image for the block sprite. Initialize must run before
 * OnClicked is read, because the click stream is only assigned there.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class BlockTypeButtonView : MonoBehaviour
{
    private Image checkMark;
    private IObservable<Unit> _OnClicked;
    private Text text;
    private AudioPlayer audioPlayer;

    public IObservable<Unit> OnClicked
    {
        get{ return _OnClicked; }
    }

    public void Initialize()
    {
        audioPlayer = AudioPlayer.Get();
        checkMark = this.transform.GetChild(0).GetComponent<Image>();
        checkMark.enabled = false;
        text = this.transform.GetChild(1).gameObject.GetComponent<Text>();
        _OnClicked = this.GetComponent<Button>().OnClickAsObservable();
        // Each click shows the check mark and plays the decision sound, separately from any
        // outside subscribers.
        _OnClicked.Subscribe(_ => {
            checkMark.enabled = true;
            audioPlayer.PlaySE(AudioPlayer.NameOfSE.Decision);
            });
    }

    public void HideCheckMark()
    {
        checkMark.enabled = false;
    }
    public void ShowStock(int stock)
    {
        text.text = "×"+stock;
    }

    public void ChangeImg(Sprite img)
    {
        this.gameObject.GetComponent<Image>().sprite = img;
    }
}
