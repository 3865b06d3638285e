/*
 * Drives the game scene's edit and play cycle from GameModel.CurrentState. Start sets up the view,
 * the model, the camera and MapView. The model takes the pack and stage carried by the Message
 * object, which is then destroyed. Apply then follows state changes: Init runs the LoadStage
 * coroutine, which builds the map and passes through CompleteLoadStage to Editing, while
 * PreEditing, Playing and Clear switch canvases, grid, camera and blocks. Other subscriptions turn
 * operation results into block creation or deletion with stock counts, and switch the music
 * between edit and play.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using ZENDENIA.Core.Model;
using ZENDENIA.Operation;

public class GameScenePresenter : MonoBehaviour
{
    //----------canvas-------------

    GameObject mainCanvas;
    GameObject gameCanvas;

    //----------Stage情報-------------

    GameObject blocks;    //ブロックのゲームオブジェクト

    //----------Play Mode用-------------
    [SerializeField] GameObject playModePresenterObj;

    [SerializeField] GameObject gameSceneTutorialObj;


    //----------Model-------------

    GameModel model; //データモデル

    //----------View-------------

    MapView mapView;

    GameSceneCamera gameSceneCamera;

    AudioPlayer audioPlayer;


    // Start is called before the first frame update
    void Start()
    {
        mainCanvas = GameObject.Find("MainCanvas");
        gameCanvas = GameObject.Find("SubCanvas");

        blocks = GameObject.Find("Blocks");

        audioPlayer = AudioPlayer.Get();

        // Modelの取得及び初期化
        var view = GetComponent<GameSceneView>();
        view.Initialize();
        var message = GameObject.Find("Message").GetComponent<Message>();
        model = GetComponent<GameModel>();
        // The model needs the selected pack and stage before anything below reads Width, Height or
        // PackNumber, and the Message object is destroyed only after its values are read.
        model.Initialize(message.selectedPack, message.selectedStage, view.PlayErrorSE);
        Destroy(message.gameObject);

        audioPlayer.PlayBGM(AudioPlayer.GetLevelMusic(model.PackNumber.Value), 1, AudioPlayer.NameOfSE.To_play);//BGMの再生

        //カメラの設定
        gameSceneCamera = GameObject.Find("MainCamera").GetComponent<GameSceneCamera>();
        gameSceneCamera.Initialize(model.Height, model.Width);
        gameSceneCamera.SetEvent();

        //マップの表示を行うためのMapViewの初期化
        mapView = GetComponent<MapView>();
        // The last argument comes from the map height and the camera's play-mode margin: for
        // Height 10 and a margin of 3 it is -5 - 3 - 2 = -10.
        mapView.Initialize(model.Width, model.Height, -(model.Height) / 2 - gameSceneCamera.MerginInPlayMode - 2f);

        if (!model.TutorialCleared)
        {
            Instantiate(gameSceneTutorialObj);
        }

        model.CurrentState
        .Subscribe(state => Apply(state));

        //マップに変更が起こったときの処理を登録
        model.OperationModel.OnMapUpdated
        .Subscribe(result =>
         {
             switch (result.Name)
             {
                 case OperationName.Place:
                 case OperationName.PlaceAll: //MapCellを受け取ったら、そのcellのidを計算して、そのMapCellを生成させる
                     foreach (var value in result.Value)
                     {
                         // The stock key is the id rounded down to a multiple of ten, e.g. id 23
                         // gives key 20, so ids 20 to 29 share one count; each placed cell takes
                         // one from that count and announces the key through ChangeStock.
                         int index = (value.id / 10) * 10;
                         model.AvailableBlockDictionary[index]--;
                         model.ChangeStock.OnNext(index);
                         CreateObject(value);
                     }
                     break;
                 case OperationName.Delete:
                 case OperationName.DeleteAll: //Cellを受け取ったら、そのidを計算して、その座標を削除する
                     foreach (var value in result.Value)
                     {
                         // Deletion gives the cell back to the same stock key, mirroring the
                         // placement branch.
                         int index = (value.id / 10) * 10;
                         model.AvailableBlockDictionary[index]++;
                         model.ChangeStock.OnNext(index);
                         DeleteBlock(value);
                     }
                     break;
                 case OperationName.Move:
                     // A move carries the old cell at index 0 and the new one at index 1; the
                     // stock is untouched because the number of blocks does not change.
                     DeleteBlock(result.Value[0]);
                     CreateObject(result.Value[1]);
                     break;
             }
         });

        //モードが変わったときの、BGMの処理
        model.CurrentState
        .Subscribe(state =>
        {
            switch (state)
            {
                case State.Init:
                case State.Editing:
                    audioPlayer.SwitchToEditMode();
                    break;
                case State.Playing:
                    audioPlayer.SwitchToPlayMode();
                    break;
            }
        });
    }

    IEnumerator LoadStage() //初期マップを生成する関数
    {
        mapView.DestroyStageBlocks();
        mapView.DestroyGrid();
        // Destroy takes effect at the end of the frame, so waiting one frame lets the old blocks
        // and grid go before the new ones are created.
        yield return null;
        mapView.SetMapSize(model.Width, model.Height);
        //マップIDからブロックを生成
        for (int y = 0; y < model.Width; ++y) //y座標
        {
            for (int x = 0; x < model.Height; ++x) //x座標
            {
                int id = model.Map[y, x];
                // Each non-zero id becomes a block; the two flags passed come from comparing the
                // id with BlockManager.InitialBlockId and BlockManager.DistinctionNumber.
                if (id == 0) continue; //idが0の時は配置しない

                Point pos = new Point(y, x);
                mapView.CreateObject(model.BlockManager.GetBlockById(id),
                                     pos,
                                     id >= BlockManager.InitialBlockId,
                                     id >= BlockManager.DistinctionNumber,
                                     false);
            }
        }

        //グリッド線の生成
        mapView.CreateGrid();
        mapView.ShowGrid();

        mapView.AdjustBackGroundImageInEditing();
        gameSceneCamera.Initialize(model.Height, model.Width);
        gameCanvas.SetActive(false);
        mainCanvas.SetActive(true);


        // Both values are set in turn, so subscribers see CompleteLoadStage (where Apply activates
        // the play-mode presenter object) before the state settles on Editing.
        model.CurrentState.Value = State.CompleteLoadStage; //Stageの読み込みが完了したことを伝える
        model.CurrentState.Value = State.Editing; //次はEditingモードへ
    }

    private void ChangeToPlayMode()
    {
        foreach (Transform block in blocks.transform)
        {
            block.GetComponent<BlockBehaviour>().SwitchToPlayMode();
        }

        mainCanvas.SetActive(false);
        gameCanvas.SetActive(true);
        mapView.HideGrid();
        gameSceneCamera.SwitchToPlayMode();
    }

    //編集モードへ
    private void SwitchToEditMode()
    {
        mainCanvas.SetActive(true);
        gameCanvas.SetActive(false);
        mapView.ShowGrid();
        mapView.SwitchToEditMode_Block();

        gameSceneCamera.SwitchToEditMode();

        // Setting Editing at the end re-enters Apply, which shows the stars, so the scene leaves
        // PreEditing as soon as the switch is done.
        model.CurrentState.Value = State.Editing;
    }

    //ゴールしたときの処理
    private void MoveToClearState()
    {
        gameSceneCamera.SwitchToClearState();
        // Clear data is updated before Save so that the saved data includes this clear.
        model.UpdateDataOnCleared();
        model.Save();
    }

    //ブロックを生成する
    private void CreateObject(MapCell data)
    {
        mapView.CreateObject(model.BlockManager.Blocklist[data.id], data.pos, true, true, model.InitialElectricity);
        // The placing sound plays only in Placing state, so blocks created in any other state are
        // silent.
        if (model.CurrentState.Value == State.Placing)
        {
            mapView.ShotPuttingSE();
        }
    }

    //ブロックを削除する
    private void DeleteBlock(MapCell data)
    {
        mapView.DeleteBlock(data.pos);
        // Likewise, the delete sound plays only in Delete state.
        if (model.CurrentState.Value == State.Delete)
        {
            mapView.ShotDeleteSE();
        }
    }

    private void Apply(State state)
    {
        Debug.Log(state);

        // PrePlaying has no case here; it is handled by the PlayModePresenter subscription.
        switch (state)
        {
            case State.Booting:
                break;
            case State.Init:
                StartCoroutine(LoadStage());
                break;
            case State.Editing:
                mapView.ShowStar();
                break;
            case State.PreEditing:
                SwitchToEditMode();
                break;
            case State.Playing:
                ChangeToPlayMode();
                mapView.HideStar();
                break;
            case State.CompleteLoadStage:
                playModePresenterObj.SetActive(true);
                break;
            case State.Clear:
                MoveToClearState();
                break;
        }
    }
}
