/*
 * Drives the stage select screen. Initialize finds the views and reacts to the model: each new
 * SelectedPack rebuilds the panel through CreatePanel, and a stage click stores SelectedStage,
 * which shows the load button and switches to the capture tab. The load button hands the pack and
 * stage to the game scene through a Message object that persists across scenes. CreatePanel clears
 * the old buttons and block rows, recolors the pack labels by pack number, and builds one block
 * row for each held block type and one button for each selectable stage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class StageSelectPresenter : MonoBehaviour
{
    [SerializeField] GameObject stageButton;
    [SerializeField] GameObject capturePanel;
    [SerializeField] GameObject messenger;
    [SerializeField] GameObject packResetButton;
    [SerializeField] GameObject refleshCanvas;

    RectTransform stagePanel;

    StageSelectView selectView;
    ScreenCaptureView screenCaptureView;
    SelectModel model;
    AudioPlayer audioPlayer;

    public void Initialize()
    {
        model = GetComponent<SelectModel>();
        stagePanel = GameObject.Find("StagePanel/Viewport/Content").GetComponent<RectTransform>();
        selectView = GameObject.Find("Canvas").GetComponent<StageSelectView>();
        selectView.Initialize();
        screenCaptureView = capturePanel.GetComponent<ScreenCaptureView>();
        screenCaptureView.Initialize();
        TabController tabController = GameObject.Find("Tabs").GetComponent<TabController>();
        tabController.Initialize();
        audioPlayer = AudioPlayer.Get();

        // Looked up before the SelectedStage subscription can deactivate it, because
        // GameObject.Find cannot reach inactive objects.
        GameObject loadStageButton = GameObject.Find("Canvas/PackPanel/Tabs/Contents/CapturePanel/LoadStageButton");

        //イベントの登録
        model.SelectedPack.Subscribe(packNum =>
        {
            // The subscription replays the current pack, so the panel is built immediately; the
            // model must already be initialized, or havingBlock is null.
            CreatePanel(packNum);
        });
        // Subscribed once here, not in CreatePanel, so one click resets the pack once.
        packResetButton.GetComponent<Button>().OnClickAsObservable().Subscribe(_ =>
        {
            //パックのデータを削除して、もう一度パネルつくる
            audioPlayer.PlaySE(AudioPlayer.NameOfSE.Delete);
            model.DeleteCurrentPackData();
            selectView.HidePanel();
            CreatePanel(model.SelectedPack.Value);
            // After a reset, the view returns to the first tab.
            tabController.SetCurrentTab(tabController.tabs[0]);
        });
        // The initial -1 is replayed here, so the load button starts hidden.
        model.SelectedStage.Subscribe(stageNum =>
        {
            if (stageNum == -1)
            {
                loadStageButton.SetActive(false);
            }
            else
            {
                audioPlayer.PlaySE(AudioPlayer.NameOfSE.Decision);
                loadStageButton.SetActive(true);
                tabController.SetCurrentTab(tabController.tabs[1]);
            }
        });
        loadStageButton.GetComponent<Button>().OnClickAsObservable().Subscribe(_ =>
        {
            GameObject messengerObject = Instantiate(messenger);
            messengerObject.name = "Message";
            Message messageData = messengerObject.GetComponent<Message>();
            messageData.selectedPack = model.SelectedPack.Value;
            messageData.selectedStage = model.SelectedStage.Value;
            // Keeps the messenger alive through the scene load so that it can carry the selection
            // into the game scene.
            DontDestroyOnLoad(messengerObject);
            SceneTransitionUtility.LoadGameScene();
        });
        if (model.isPlayingTutorial)
        {
            Debug.Log("tiutorialPlaying");
        }
        else { Debug.Log("tutorialFinished"); }


    }

    //パック番号からステージ選択画面をつくる
    public void CreatePanel(int packNumber)
    {
        // Destroys the previous pack's stage buttons and block rows before new ones are added.
        selectView.HidePanel();
        screenCaptureView.DestroyCapturePanel();
        Text packNameText = GameObject.Find("PackName").GetComponent<Text>();
        Text deletePackText = GameObject.Find("PackPanel/Tabs/Contents/PackSettingPanel/DeletePackText").GetComponent<Text>();
        Image packResetImage = GameObject.Find("PackPanel/Tabs/Contents/PackSettingPanel/PackResetImage").GetComponent<Image>();

        packNameText.text = "Pack" + packNumber;
        deletePackText.text = "Delete Pack" + packNumber + "?";
        // The hue moves by 0.05 for each pack: pack 0 gives 0.04 and pack 2 gives 0.14, with the
        // same saturation and value.
        packNameText.color = Color.HSVToRGB(0.04f + packNumber / 20f, 0.4f, 0.9f);
        deletePackText.color = Color.HSVToRGB(0.04f + packNumber / 20f, 0.4f, 0.9f);
        packResetImage.color = Color.HSVToRGB(0.04f + packNumber / 20f, 0.4f, 0.9f);


        //各ブロックの情報の取得→見た目の増減
        foreach(KeyValuePair<int, int> blockInfo in model.havingBlock)
        {
            Sprite sprite = model.GetSpriteById(blockInfo.Key);
            selectView.AddBlock(sprite, blockInfo.Value);
        }


        //各ステージの情報を取得→見た目決定
        for (int i = 1; i < model.SelectableStageCount(packNumber) + 1; i++)
        {
            CreateStageButton(i, packNumber);


        }

        selectView.ChangeLoadStageButtonColor(packNumber);

        selectView.ShowPanel();
    }

    void CreateStageButton(int stageNumber, int packNumber)
    {
        GameObject stageButtonObject = Instantiate(stageButton);
        // Passing false to SetParent lets the content's layout place the button instead of keeping
        // its world position.
        stageButtonObject.transform.SetParent(stagePanel, false);

        StageButtonView buttonView = stageButtonObject.GetComponent<StageButtonView>();

        bool isCleared = model.IsCleared(stageNumber);
        Color packColor = Color.HSVToRGB(0.04f + packNumber / 20f, 0.4f, 0.9f);
        string stageName;

        stageName = model.GetStageName(stageNumber);

        buttonView.Initialize(stageName, packColor, isCleared);
        //ボタンが押された時の挙動　このビューのイベントから呼ぶ

        buttonView.OnClickObservable.Subscribe(_ =>
        {
            byte[] pngBinary = model.GetCaptureImg(packNumber, stageNumber);
            screenCaptureView.CreateCapturePanel(pngBinary);
            //選択したステージを保存、Loadボタンを有効にする
            model.SelectedStage.Value = stageNumber;
        });
    }
}
