/*
 * Holds the editing side of a stage: the loaded player, pack and stage data, the current state,
 * the selected block and the remaining block counts. Initialize loads data, builds the
 * OperationModel and BlockManager, and subscribes so that a change of pack or stage number reloads
 * data and re-enters Init, which rebinds the operation model to the stage map. Clicks arrive
 * through SetClickPoint and are routed by the current state to place, delete or move handlers,
 * which record placements, deletions and finished moves in the OperationModel for undo. Clearing a
 * stage updates progress, raises unlock and first-clear events, and grants the stage's added
 * blocks.
 */
using UniRx;
using UnityEngine;
using ZENDENIA.Core.Model;
using ZENDENIA.Operation;

/// <summary>
/// ゲームの片方(ステージデータ等を扱うほう)コアのモデル。
/// 状態転移，ブロックの増減などを担当する。
/// </summary>
public class GameModel : MonoBehaviour
{
    public BlockManager BlockManager;
    public ReactiveProperty<ZENDENIA.Core.Model.State> CurrentState = new ReactiveProperty<ZENDENIA.Core.Model.State>(ZENDENIA.Core.Model.State.Booting);
    public ReactiveProperty<int> SelectedBlockId = new ReactiveProperty<int>();
    public ReactiveDictionary<int, int> AvailableBlockDictionary;
    public ReactiveProperty<int> TypeButtonId = new ReactiveProperty<int>();

    public Subject<int> ChangeStock = new Subject<int>();
    // ステージ情報
    public GameObject messenger;
    public ReactiveProperty<int> PackNumber = new ReactiveProperty<int>();
    public ReactiveProperty<int> StageNumber = new ReactiveProperty<int>();
    private PlayerData playerData;
    private PackData packData;
    private StageData stageData;
    private OperationModel operationModel;
    private byte[] pngData;
    private Point tmpPoint;
    private MapCell beforeMoveData, afterMoveBlockData;
    private ZENDENIA.Core.Model.State beforeMoveState;
    private AudioPlayer audioPlayer;   
    public Subject<Unit> OnClickedOutOfUI = new Subject<Unit>();
    private ReactiveProperty<Point> ClickPoint = new ReactiveProperty<Point>();
    public Subject<Unit> FirstClear = new Subject<Unit>();
    public Subject<Unit> OnUnlockedNextPack = new Subject<Unit>();

    /// <summary>
    /// 現在の地図情報
    /// </summary>
    public int[,] Map
    {
        get
        {
            if (stageData == null)
            {
                Debug.Log("error: stageが存在しないのでMapプロパティを参照することはできません");
                return null;
            }

            return stageData.Map;
        }
    }
    /// <summary>
    /// 現在の地図の高さ
    /// </summary>
    public int Height
    {
        get
        {
            if (stageData == null)
            {
                Debug.Log("error: stageが存在しないのでHeightプロパティを参照することはできません");
                return 0;
            }

            return stageData.Height;
        }
    }
    /// <summary>
    /// 現在の地図の横幅
    /// </summary>
    public int Width
    {
        get
        {
            if (stageData == null)
            {
                Debug.Log("error: stageが存在しないのでWidthプロパティを参照することはできません");
                return 0;
            }

            return stageData.Width;
        }
    }
    /// <summary>
    /// 現在の地図の初期電源状態
    /// </summary>
    public bool InitialElectricity
    {
        get
        {
            if (stageData == null)
            {
                Debug.Log("error: stageが存在しないのでInitialElectricityプロパティを参照することはできません");
                return false;
            }

            return stageData.InitialElectricity;
        }
    }
    /// <summary>
    /// チュートリアルのクリア状態
    /// </summary>
    public bool TutorialCleared
    {
        get
        {
            if (playerData == null)
            {
                Debug.LogWarning("error: playerDataを取得していないのでtutorialClearedプロパティを参照することはできません");
                return false;
            }

            return playerData.tutorialCleared;
        }
    }
    /// <summary>
    /// PlayerData
    /// </summary>
    public PlayerData PlayerData
    {
        get
        {
            if (playerData == null)
            {
                Debug.LogWarning("error: playerDataを取得していません");
            }

            return playerData;
        }
    }
    
    /// <summary>
    /// OperationModel
    /// </summary>
    public OperationModel OperationModel
    {
        get
        {
            return operationModel;
        }
    }

    public void Initialize(int selectedPack, int selectedStage, Subject<Unit> PlayErrorSE)
    {
        audioPlayer = AudioPlayer.Get();
        playerData = PlayerData.Load();

        // Set before the subscriptions below, because a ReactiveProperty sends its current value
        // to each new subscriber, so each handler runs at once with these numbers.
        PackNumber.Value = selectedPack;
        StageNumber.Value = selectedStage;
        operationModel = new OperationModel();

        BlockManager = new BlockManager();
        BlockManager.Initialize();
        while (!BlockManager.isCompleted) { }
        GameObject.Find("BlockSelectButtonGroup").GetComponent<BlockSelectButtonGroup>().Initialize();
        SetControllerEvent(PlayErrorSE);

        // Runs immediately for the current pack, so packData exists before the stage and Init
        // handlers use it; a later pack change reloads it and rebuilds the remaining-block
        // dictionary.
        PackNumber.Subscribe(packNumber =>
        {
            packData = PackData.Load(packNumber);
            AvailableBlockDictionary = new ReactiveDictionary<int, int>(packData.RemainingBlock);
        });

        StageNumber.Subscribe(stageNumber =>
        {
            // Each stage change loads that stage and puts the model back into Init.
            stageData = StageData.Load(PackNumber.Value, stageNumber);
            CurrentState.Value = ZENDENIA.Core.Model.State.Init;
        });

        CurrentState.Where(state => state == ZENDENIA.Core.Model.State.Init).Subscribe(_ =>
        {
            // Fires on subscription when the state is already Init, and again on every later entry
            // into Init, binding the undo system to the current stage map and resetting block
            // counts from the pack data.
            operationModel.Map = stageData.Map;
            AvailableBlockDictionary = new ReactiveDictionary<int, int>(packData.RemainingBlock);
        });

        CurrentState.Value = ZENDENIA.Core.Model.State.Init;
    }

    public void UpdateDataOnCleared()
    {
        // An already cleared stage changes nothing, so replaying it neither adds it to the cleared
        // list again nor grants its blocks a second time.
        if (stageData.Cleared)
        {
            return;
        }
        // Read before the stage is added to the cleared list, so FirstClear fires only on the
        // clear that completes the pack: with 5 stages and 4 cleared this is false, and the later
        // check sees 5 of 5.
        bool wasAllCleared = IsAllCrear();
        // 現在使っているステージをpackData.csに報告
        packData.ClearedStageList.Add(StageNumber.Value);

        // 現在使っているステージをクリア済み
        stageData.Cleared = true;

        // ステージクリアに伴い、パック情報(クリア済みか否か、今使っているブロック数)を更新
        packData.UpdateDataOnCleared(StageNumber.Value);

        // 次のパックが解放されたときはその旨を報告
        if (packData.isCleared && playerData.numberOfOpenedPacks < PackNumber.Value + 1)
        {
            // The count only rises: clearing pack 2 with 3 packs open leaves it at 3, while with 2
            // open it becomes 3 and OnUnlockedNextPack fires.
            playerData.numberOfOpenedPacks = PackNumber.Value + 1;
            Debug.Log("Pack" + (PackNumber.Value + 1) + " が解放されました");
            OnUnlockedNextPack.OnNext(Unit.Default);
        }
        Debug.Log(wasAllCleared);
        if (IsAllCrear() && !wasAllCleared)
        {
            Debug.Log("po");
            FirstClear.OnNext(Unit.Default);
        }
        // ステージクリアに伴い、新たに入手したブロックを残りのブロック数に反映させる
        for (int i = 0; i < stageData.AddedBlocks.Length; i++)
        {
            // Each entry in AddedBlocks adds one to that block's count, with a missing id starting
            // at zero; an id listed twice adds two.
            if (!packData.RemainingBlock.ContainsKey(stageData.AddedBlocks[i]))
            {
                packData.RemainingBlock.Add(stageData.AddedBlocks[i], 0);
            }
            packData.RemainingBlock[stageData.AddedBlocks[i]]++;
        }
    }

    public void SaveUncleardStage()
    {
        // Only a stage with entries on the undo stack is marked uncleared and saved; with an empty
        // stack nothing is written.
        if (!OperationModel.IsEmpty())
        {
            stageData.Cleared = false;
            packData.ClearedStageList.Remove(StageNumber.Value);

            Save();
        }

    }

    public void Save()
    {
        stageData.Save();
        packData.Save();
        playerData.Save();
    }

    public bool CanMoveNextStage()
    {
        return packData.CanMoveNextStage(StageNumber.Value);
    }

    /// <summary>
    /// 現在保有しているブロックのスプライトのリストを取得
    /// </summary>
    public Sprite[] GetSprites()
    {
        // The array runs parallel to AddedBlocks, with BlockManager.Blocklist indexed by each
        // block id.
        Sprite[] blockSpritelist = new Sprite[stageData.AddedBlocks.Length];
        for (int i = 0; i < stageData.AddedBlocks.Length; i++)
        {
            blockSpritelist[i] = BlockManager.Blocklist[stageData.AddedBlocks[i]].GetComponent<SpriteRenderer>().sprite;
        }
        return blockSpritelist;
    }

    /// <summary>
    /// 引数で指定したブロックのスプライトを取得
    /// </summary>
    public Sprite GetSpriteById(int id)
    {
        // When the stage starts powered, ids 700 and 701 swap before lookup, so asking for 700
        // returns 701's sprite and the reverse; other ids are used as given.
        if(id==700||id==701){
            if (stageData.InitialElectricity)
            {
                if (id == 700)
                {
                    id = 701;
                }
                else
                {
                    id = 700;
                }
            }
        }
        return BlockManager.Blocklist[id].GetComponent<SpriteRenderer>().sprite;
    }

    public void SetClickPoint(Point point)
    {
        // Points outside the map are dropped here, so the click handlers can index Map without
        // their own bounds checks.
        if (point.x < 0 || Width <= point.x || point.y < 0 || Height <= point.y)
        {
            return;
        }
        ClickPoint.Value = point;
    }

    /// <summary>
    /// ブロックを配置できるか判定
    /// </summary>
    /// <param name="point">配置する位置</param>
    /// <returns>配置できるならTrue</returns>
    public bool CanPlace(Point point)
    {
        if (0 <= point.x && point.x < Width && 0 <= point.y && point.y < Height)
        {
            // Integer division drops the last digit, so a selected id of 47 is checked against the
            // stock of kind 40.
            int blockKind = SelectedBlockId.Value / 10 * 10;    // 配置しようとしているブロックの種類を取得
            return Map[point.x, point.y] == 0 && AvailableBlockDictionary[blockKind] > 0;
        }
        return false;
    }

    /// <summary>
    /// 削除モードの変更
    /// </summary>
    public void ToggleDeleteMode()
    {
        // Any state other than Delete enters Delete; leaving Delete always goes to Editing, not
        // back to the earlier state.
        switch (CurrentState.Value)
        {
            default:
                CurrentState.Value = ZENDENIA.Core.Model.State.Delete;
                break;

            case ZENDENIA.Core.Model.State.Delete:
                CurrentState.Value = ZENDENIA.Core.Model.State.Editing;
                break;
        }
    }

    /// <summary>
    /// シーンの移動を行う
    /// </summary>
    /// <param name="nextSceneName">移動先シーン</param>
    public void MoveScene(string nextSceneName)
    {
        // The copy survives the scene load through DontDestroyOnLoad and carries the current pack
        // number; only "Select" and "Clear" start a load.
        GameObject messengerInstance = Instantiate(messenger);
        messengerInstance.name = $"Message(to{nextSceneName})";

        Message message = messengerInstance.GetComponent<Message>();
        message.selectedPack = PackNumber.Value;
        DontDestroyOnLoad(messengerInstance);

        if (nextSceneName == "Select")
        {
            SceneTransitionUtility.LoadSelectScene();
        }

        if (nextSceneName == "Clear")
        {
            SceneTransitionUtility.LoadClearScene();
        }
    }
    public void ReloadStage(){
        packData = PackData.Load(PackNumber.Value);
        stageData = StageData.Load(PackNumber.Value, StageNumber.Value);
    }
    public bool IsAllCrear(){
        return packData.numberOfStages==packData.ClearedStageList.Count;
    }

    public void Capture(RenderTexture rt) {
        // ReadPixels copies from the currently active render target, so rt must be active; the PNG
        // bytes stay in memory until SaveImg writes them for the current pack and stage.
        Texture2D capture = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
        capture.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0,0);
        capture.Apply();

        pngData = capture.EncodeToPNG();
        Destroy(capture);
        Debug.Log("Screenをデータにしました。保存はまだしていません。");
    }

    public void SaveImg(){
        FileUtility.WritePNGData(PackNumber.Value,StageNumber.Value,pngData);
        Debug.Log("クリアしたので、画像を保存しました");
    }

    private void MoveStart(Point point)
    {
        // Saved so CompleteMoved can return to this state once the move ends.
        beforeMoveState = CurrentState.Value;
        CurrentState.Value = ZENDENIA.Core.Model.State.Moving;
        // A successful Place click also reaches the move handler in the same emission, so a
        // just-placed block starts a move at once; this check keeps the catch sound for picking up
        // an older block.
        if (operationModel.GetLatestPlacingPoint() != point)
        {
            Debug.Log("moveの音が鳴った");
            audioPlayer.PlaySE(AudioPlayer.NameOfSE.Catch);
        }

        tmpPoint = point;
        // Both cells start at the picked point with the id recovered by the modulo, so
        // CompleteMoved can tell when a move ends where it began.
        beforeMoveData = new MapCell(point, Map[point.x, point.y]%BlockManager.DistinctionNumber);
        afterMoveBlockData = new MapCell(point, Map[point.x, point.y]%BlockManager.DistinctionNumber);
    }

    /// <summary>
    /// コントローラから各イベント情報を受け取る手続きを記述
    /// </summary>
    /// <param name="PlayErrorSE">エラー音を鳴らす通知先</param>
    private void SetControllerEvent(Subject<Unit> PlayErrorSE)
    {
        // 選択して配置したとき
        ClickPoint.Where(point => CurrentState.Value == ZENDENIA.Core.Model.State.Placing)
            .Subscribe(point =>
            {
                // Cells hold 0 when empty and id + DistinctionNumber for a placed block; only
                // values at or above DistinctionNumber count as removable or movable.
                if (CanPlace(point))
                {
                    MapCell placedBlockData = new MapCell(point, SelectedBlockId.Value);
                    operationModel.Execute(OperationName.Place,placedBlockData);
                }
                else if (Map[point.x, point.y] < BlockManager.DistinctionNumber)
                {
                    // The error sound plays only for cells below DistinctionNumber; a click on a
                    // placed block is left to the move handler below.
                    PlayErrorSE.OnNext(Unit.Default);
                }
            });

        //選択して削除したとき
        ClickPoint.Where(point_ => CurrentState.Value == ZENDENIA.Core.Model.State.Delete)
            .Subscribe(point =>
            {
                // Only placed blocks can be deleted; other cells, empty ones included, play the
                // error sound.
                if(Map[point.x,point.y]>= BlockManager.DistinctionNumber)
                {
                    MapCell deleteBlockData = new MapCell(point, Map[point.x, point.y]%BlockManager.DistinctionNumber);
                    operationModel.Execute(OperationName.Delete, deleteBlockData);
                }
                else
                {
                    PlayErrorSE.OnNext(Unit.Default);
                }
            });

        //選択して移動しようとしたとき
        ClickPoint.Where(_ => CurrentState.Value == ZENDENIA.Core.Model.State.Placing||CurrentState.Value==ZENDENIA.Core.Model.State.Editing)
            .Where(point => Map[point.x,point.y]>=BlockManager.DistinctionNumber)
            .Subscribe(point =>
            {
                // Entering Moving here stops the Placing and Delete handlers and lets the handler
                // below follow the drag.
                MoveStart(point);
            });
        //移動中にクリックしたとき
        ClickPoint.Where(_ => CurrentState.Value == ZENDENIA.Core.Model.State.Moving)
            .Where(point => Map[point.x,point.y]==0)
            .Subscribe(point =>
            {
                // Only empty cells are accepted as drag targets, so one block cannot be dragged
                // onto another.
                MoveBlock(point);
            });

        
    }
    /// <summary>
    /// 動かしているブロックをマウスのドラッグした分だけ動かす
    /// </summary>
    /// <param name="point">ドラッグで指し示すマウスの位置座標</param>
    private void MoveBlock(Point point)
    {
        // Repeated reports of the same cell do nothing.
        if (tmpPoint.Equals(point))
        {
            return;
        }
        
        Map[tmpPoint.x, tmpPoint.y] = 0;
        MapCell movingBlockData = new MapCell(tmpPoint, Map[tmpPoint.x, tmpPoint.y]%BlockManager.DistinctionNumber);
        afterMoveBlockData = new MapCell(point, beforeMoveData.id);
        // Move changes the map and notifies listeners without pushing an undo entry, so single
        // drag steps cannot be undone one by one.
        operationModel.Move(movingBlockData, afterMoveBlockData);
        // The next drag step starts from the cell the block now occupies.
        tmpPoint = point;

    }

    public void CompleteMoved()
    {
        // Written directly because the drag steps have already carried the block through the map.
        Map[afterMoveBlockData.pos.x, afterMoveBlockData.pos.y] = afterMoveBlockData.id+BlockManager.DistinctionNumber;
        if (!afterMoveBlockData.pos.Equals(beforeMoveData.pos))
        {
            // One Move entry from the start cell to the end cell is recorded for undo, and only
            // when the block changed position.
            operationModel.Execute(OperationName.Move, beforeMoveData, afterMoveBlockData);
        }

        // 移動し終わったら，直前の状態に戻す
        CurrentState.Value = beforeMoveState;
    }

    public void ClearStackEmpty()
    {
        operationModel.StackEmpty();
    }

    public string GetStageName()
    {
        return packData.GetStageName(StageNumber.Value);
    }
}
