/*
 * Holds the stage select screen's state: the player's saved data, the selected pack and stage as
 * reactive values, and the block catalogue that supplies sprites. Initialize must run first. It
 * loads the player data and subscribes so that each pack number other than -1 written to
 * SelectedPack reloads packData. The pack-dependent queries log and return null, 0 or false while
 * no pack is loaded. SelectableStageCount saves packData and swaps it out when it is asked about a
 * different pack.
 */
using UniRx;
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class SelectModel : MonoBehaviour
{
    private PlayerData playerData;
    private PackData packData;
    private BlockManager blockManager;

    public bool IsOpened;   //建てのUIを開くかどうかのフラグ

    public ReactiveProperty<int> SelectedPack = new ReactiveProperty<int>();
    /// <summary>
    /// -1 means no stage is chosen; the presenter hides the load button for this value.
    /// </summary>
    public IntReactiveProperty SelectedStage = new IntReactiveProperty(-1);

    public bool isPlayingTutorial = true;

    //ゲーム内で使うようのフィールド----------------------

    public int NumberOfOpenedPacks //使用可能なパックの数
    {
        get
        {
            return playerData.numberOfOpenedPacks;
        }
    }







    //データ収集
    //------------------------------------------
    public void Initialize()
    {
        playerData = PlayerData.Load();

        // A ReactiveProperty replays its current value on subscribe, so pack 0, the initial value,
        // is loaded here at once.
        SelectedPack.Where(x => x != -1).Subscribe(selectedPack =>
        {
            packData = PackData.Load(selectedPack);
        });

        blockManager = new BlockManager();
        blockManager.Initialize();
        while(!blockManager.isCompleted) {
            //blocklistを生成する前にselectmodel.binブロックの情報を使ってしまうとnullエラー
            //ブロックマネージャーの生成が終わるのを待つ
        }
        isPlayingTutorial = !playerData.tutorialCleared;

    }

    public Dictionary<int, int> havingBlock  //プレイヤーが持っているブロックとその個数のハッシュを返す　CreatePanelから呼んでいる
    {
        get {
            if (packData == null) { Debug.Log("PackDataがロードされていません"); return null; }
            return packData.RemainingBlock;
        }
    }

    public Sprite GetSpriteById(int blockId)//プレイヤーが持っているブロックをスプライトで返す
    {
        // Looks the block up by id in the catalogue built during Initialize and returns the sprite
        // of its SpriteRenderer.
        return blockManager.Blocklist[blockId].GetComponent<SpriteRenderer>().sprite;
    }

    public int SelectableStageCount(int packNumber) //選択できるステージ（クリアしたステージ（の数）
    {
        if (packData == null) { Debug.Log("PackDataがロードされていません"); return 0; }
        if(packNumber != packData.number) //クリアしたパックからインスペクター上でパック番号が変更された場合、データを切り替える
        {
            packData.Save();
            packData = PackData.Load(packNumber);
        }
        return packData.maximumSelectableStage;
    }

    public bool IsCleared(int stageNumber)//ステージをクリア済みか判定
    {
        if (packData == null) { Debug.Log("PackDataがロードされていません"); return false; }
        return packData.ClearedStageList.Contains(stageNumber);
    }

    public void DeleteCurrentPackData()//ステージ選択画面で消す
    {
        packData.DeletePackData();
        // Reloads the same pack right after the delete, so packData is never left pointing at
        // deleted data.
        packData = PackData.Load(SelectedPack.Value);
    }
    public byte[] GetCaptureImg(int packNumber, int stageNumber)//ステージのキャプチャ画像を返す（無ければnull）
    {
        return (FileUtility.ExistImageData(packNumber, stageNumber)) ? FileUtility.ReadImgData(packNumber, stageNumber) : null;
    }
    public string GetStageName(int stageNumber)
    {
        return packData.GetStageName(stageNumber);
    }

    public void ChangePackNum(int change) //　インスペクターないに変更の制限を決め
    {
        int maxNum = playerData.numberOfOpenedPacks;
        // Example: with 2 packs opened and pack 2 selected, +1 gives 3, which is out of range, so
        // nothing changes; -1 gives 1, which is stored.
        int num = SelectedPack.Value + change;
        // Pack numbers may run from 0 up to numberOfOpenedPacks, both included, and no further
        // than the last pack, 4, as the next pack button; a step outside that range is ignored.
        if(0 <= num && num <= maxNum && num <= 4)
        {
            // Writing Value reloads packData through the Initialize subscription and notifies any
            // other subscribers, such as the panel rebuild.
            SelectedPack.Value = num;
        }
    }
}
