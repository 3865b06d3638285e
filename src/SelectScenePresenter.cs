/*
 * Sets up the stage-select screen in Start: it initialises the model and views, restores the pack
 * chosen before entering the scene, and wires buttons and arrow keys to change the pack. Each pack
 * change replays that pack's music, rebuilds the index labels, shows or hides the previous and
 * next buttons, and clears the selected stage. A tutorial presenter is instantiated only when the
 * model says the tutorial is running.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using ZENDENIA.Tutorial.SelectScene;

public class SelectScenePresenter : MonoBehaviour
{
    [SerializeField]
    private GameObject selectSceneTutorialManager;
    private SelectModel selectModel;
    private AudioPlayer audioPlayer;
    private IndexLabelView indexLabelView;
    private ScreenCaptureView screenCaptureView;
    private GameObject helpCanvas;

    private void Start()
    {
        #region モデルとビューの初期化

        selectModel = GetComponent<SelectModel>();
        selectModel.Initialize();

        screenCaptureView = GameObject.Find("CapturePanel").GetComponent<ScreenCaptureView>();
        screenCaptureView.Initialize();

        audioPlayer = GameObject.Find("AudioPlayer").GetComponent<AudioPlayer>();

        indexLabelView = GameObject.Find("IndexLabelView").GetComponent<IndexLabelView>();
        indexLabelView.Initialize();

        #endregion

        #region 直前に遊んでいたパックを取得

        // A Message object left by the previous scene carries the last pack. It is destroyed after
        // reading so a later visit does not reuse it; with no Message, pack 0 is used.
        var message = GameObject.Find("Message(toSelect)");
        if(message == null)
        {
            selectModel.SelectedPack.Value = 0;
        }
        else
        {
            selectModel.SelectedPack.Value = message.GetComponent<Message>().selectedPack;
            Destroy(message.gameObject);
        }

        #endregion

        #region オブジェクトの取得

        GetComponent<StageSelectPresenter>().Initialize();


        var prevPackButton = GameObject.Find("PrevPackButton");
        var nextPackButton = GameObject.Find("NextPackButton");
        
        #endregion

        #region ホバーのInitialize・プロパティの登録

        var helpButton = GameObject.Find("HelpButton").GetComponent<HelpButton>();
        helpButton.Initialize();
        // IsOpened is true while help is shown, which suspends the arrow-key handler below.
        helpButton.OnClick.Subscribe(_ =>
        {
            selectModel.IsOpened = true;
        });

        helpButton.OnDestroy.Subscribe(_ =>
        {
            selectModel.IsOpened = false;
        });

        #endregion

        #region 値の変化に応じたビューの変化

        // パック番号が変更された時
        selectModel.SelectedPack.Subscribe(packNum =>
        {
            AudioPlayer.Get().PlayBGM(AudioPlayer.GetLevelMusic(packNum), 0, AudioPlayer.NameOfSE.To_edit);

            indexLabelView.DestroyIndexLabels();
            // One label per opened pack plus one, capped at 5. Example: 2 opened packs give 3
            // labels, and 6 give 5.
            if (selectModel.NumberOfOpenedPacks <= 4)
            {
                indexLabelView.CreateIndexLabels(selectModel.NumberOfOpenedPacks + 1, packNum);
            }
            else
            {
                indexLabelView.CreateIndexLabels(5, packNum);
            }

            // 前のパックへ行くボタンについて
            if (packNum <= 0)
            {
                prevPackButton.SetActive(false);
            }
            else
            {
                prevPackButton.SetActive(true);
            }

            // 次のパックへ行くボタンについて
            if (packNum == selectModel.NumberOfOpenedPacks || packNum == 4)
            {
                nextPackButton.SetActive(false);
            }
            else
            {
                nextPackButton.SetActive(true);
            }

            // Resets the stage selection on every pack change so a stage from the previous pack is
            // not kept.
            selectModel.SelectedStage.Value = -1;
        });

        #endregion

        #region ボタンを押された時の処理

        GameObject.Find("BackTitleButton").GetComponent<Button>().OnClickAsObservable().
            Subscribe(_ =>
            {
                SceneTransitionUtility.LoadTitleScene();
                audioPlayer.PlaySE(AudioPlayer.NameOfSE.Cancel);
            });

        // Goes through ChangePackNum in the same way as the arrow keys below.
        prevPackButton.GetComponent<Button>().OnClickAsObservable().
            Subscribe(_ =>
            {
                selectModel.ChangePackNum(-1);
            });

        nextPackButton.GetComponent<Button>().OnClickAsObservable().
            Subscribe(_ =>
            {
                selectModel.ChangePackNum(1);
            });



        #endregion


        #region チュートリアル

        if (selectModel.isPlayingTutorial)
        {
            Debug.Log("チュートリアルを開始します");
            var tutorial = Instantiate(selectSceneTutorialManager);
            tutorial.GetComponent<SelectSceneTutorialPresenter>().Initialize();
        }
        else
        {
            Debug.Log("チュートリアルは開始しません");

        }

        #endregion

        #region キー操作で動く処理

        // Arrow keys step packs like the previous and next buttons, but only while help is closed.
        this.UpdateAsObservable().
            Where(_ => !selectModel.IsOpened).
            Subscribe(_ =>
            {
                if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    selectModel.ChangePackNum(-1);
                }

                if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    selectModel.ChangePackNum(1);
                }
            });

        #endregion
    }
}
