/*
 * Drives a seven-page help panel. Start finds the buttons and the HelpImage1 to HelpImage7
 * objects, and every change of HelpImageIndex hides all pages and activates the one under that
 * key. The previous and next buttons and the arrow keys step the index with wraparound, each
 * playing a sound. The close button signals HelpButton's OnDestroy, plays the cancel sound and
 * destroys this panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class HelpPanelPresenter : MonoBehaviour
{
    /// <summary>
    /// Keys are 1-based page numbers, so valid index values run from 1 to Count.
    /// </summary>
    private Dictionary<int, GameObject> HelpImageList;

    private ReactiveProperty<int> HelpImageIndex = new ReactiveProperty<int>();

    private AudioPlayer audioPlayer;

    private void Start()
    {
        audioPlayer = AudioPlayer.Get();

        // ボタンを取得
        GameObject prePageButton = GameObject.Find("PrePageButton");
        GameObject nextPageButton = GameObject.Find("NextPageButton");
        GameObject hideHelpButton = GameObject.Find("HideHelpButton");
        // 対象画像を取得
        HelpImageList = new Dictionary<int, GameObject>() {
            {1, GameObject.Find("HelpImage1")},
            {2, GameObject.Find("HelpImage2")},
            {3, GameObject.Find("HelpImage3")},
            {4, GameObject.Find("HelpImage4")},
            {5, GameObject.Find("HelpImage5")},
            {6, GameObject.Find("HelpImage6")},
            {7, GameObject.Find("HelpImage7")}
        };
        HideHelpImage();
        // The value is set before subscribing. Because a ReactiveProperty pushes its current value
        // to new subscribers, page 1 becomes visible as soon as the subscription below is made.
        HelpImageIndex.Value = 1;

        // ヘルプ画像のインデックスが変化したら、画像を切り替える
        HelpImageIndex
            .Subscribe(helpImage => {
                HideHelpImage();
                HelpImageList[helpImage].SetActive(true);
            });

        // 前のページに戻すボタンを押したら、前のページへ戻す
        prePageButton.GetComponent<Button>()
            .OnClickAsObservable()
            .Subscribe(_ => {
                DecrementImageIndex();
            });
        // 次のページに進むボタンを押したら、次のページに進める
        nextPageButton.GetComponent<Button>()
            .OnClickAsObservable()
            .Subscribe(_ => {
                IncrementImageIndex();
            });
        // 閉じるボタンを押したら、ヘルプを消す
        hideHelpButton.GetComponent<Button>()
            .OnClickAsObservable()
            .Subscribe(_ => {
                GameObject.Find("HelpButton").GetComponent<HelpButton>().OnDestroy.OnNext(Unit.Default);

                audioPlayer.PlaySE(AudioPlayer.NameOfSE.Cancel);
                Destroy(this.gameObject);
            });
        
        // 画像切り替え
        this.UpdateAsObservable()
            .Subscribe(_ => {
                if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    DecrementImageIndex();
                }
                if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    IncrementImageIndex();
                }
            });

    }

    /// <summary>
    /// ヘルプ画像を非表示にする
    /// </summary>
    private void HideHelpImage()
    {
        // Only SetActive is called inside the loop, so the dictionary is not modified while it is
        // iterated.
        foreach (int key in HelpImageList.Keys)
        {
            HelpImageList[key].SetActive(false);
        }
    }

    private void DecrementImageIndex()
    {
        audioPlayer.PlaySE(AudioPlayer.NameOfSE.Decision);
        if (HelpImageIndex.Value == 1)
        {
            // Going back from page 1 wraps around to the last page, which is 7 with the current
            // list.
            HelpImageIndex.Value = HelpImageList.Count;
        } else
        {
            HelpImageIndex.Value--;
        }
    }

    private void IncrementImageIndex()
    {
        audioPlayer.PlaySE(AudioPlayer.NameOfSE.Decision);
        // Going forward from the last page, 7, wraps around to page 1.
        if (HelpImageIndex.Value == HelpImageList.Count)
        {
            HelpImageIndex.Value = 1;
        } else
        {
            HelpImageIndex.Value++;
        }
    }
}
