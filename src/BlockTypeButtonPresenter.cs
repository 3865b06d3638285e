/*
 * Drives one block-type button: it shows the button's sprite and stock, and on click it either
 * selects a single-direction block directly or opens the shared direction panel with the group's
 * variants. It listens to the game model's state, type-button id, stock changes and clicks outside
 * the UI to reset its image, check mark and panel. Choices made on the panel come back through a
 * callback that sets the selected block and moves the state to Placing. Every subscription is tied
 * to the button's GameObject, so destroying the button ends them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using ZENDENIA.Core.Model;
using UniRx.Triggers;

public class BlockTypeButtonPresenter : MonoBehaviour
{
    private GameModel model;
    private BlockDirectionView blockDirectionView;
    private int initialId;
    private BlockTypeButtonView typeButtonView;
    private Sprite basicSprite;
    private AudioPlayer audioPlayer;

    public void Initialize(int blockid, Sprite sp, BlockDirectionView bdView)
    {
        initialId = blockid;
        basicSprite = sp;
        blockDirectionView = bdView;
        model = GameObject.Find("GameManager").GetComponent<GameModel>();
        audioPlayer = AudioPlayer.Get();

        // The view must be initialized before ResetImage and ShowStock, because both write through
        // it.
        typeButtonView = this.gameObject.GetComponent<BlockTypeButtonView>();
        typeButtonView.Initialize();
        
        ResetImage();
        ShowStock();

        typeButtonView.OnClicked
            .Subscribe(_ => {
                // The variant list is rebuilt on every click, so the panel shows the current
                // stock.
                BlockSelectButtonData[] pass = FormatData(initialId);
                //一方向ブロックのみならばパネルを作成しない

                if (pass.Length == 1) 
                {
                    SelectOneDirectionBlock(pass[0]);
                    return;
                }

                // The panel takes this button's x and keeps its own y, so it lines up horizontally
                // with the clicked button.
                float originX = this.gameObject.transform.position.x;
                float originY = blockDirectionView.transform.position.y;
                blockDirectionView.gameObject.transform.position = new Vector2(originX, originY);
                blockDirectionView.CreateBlockPanel(pass);
                // TypeButtonId is set before the state changes. Every other presenter's
                // TypeButtonId filter passes any id but its own, so those presenters hide their
                // check marks.
                model.TypeButtonId.Value = initialId;
                model.CurrentState.Value = State.Select;
            })
            .AddTo(gameObject);

        model.CurrentState
            .Where(state => state == State.Placing)
            .Subscribe(_ => {
                blockDirectionView.HidePanel();
            })
            .AddTo(gameObject);

        // Delete mode undoes any direction choice shown on this button: the base sprite comes back
        // and the check mark and panel are cleared.
        model.CurrentState
            .Where(state => state == State.Delete)
            .Subscribe(_ => {
                ResetImage();
                typeButtonView.HideCheckMark();
                blockDirectionView.HidePanel();
            })
            .AddTo(gameObject);
        
        model.CurrentState
            .Where(state => state == State.Init || state == State.PreEditing)
            .Subscribe(_ => {
                typeButtonView.HideCheckMark();
            })
            .AddTo(gameObject);

        model.CurrentState
            .Where(state => state == State.Playing)
            .Subscribe(_ => {
                ResetImage();
            })
            .AddTo(gameObject);

        // Only the presenter whose group opened the panel reacts here. It closes the panel and
        // returns the state to Editing.
        model.OnClickedOutOfUI
            .Where(_ => model.CurrentState.Value == State.Select)
            .Where(_ => model.TypeButtonId.Value == initialId )
            .Subscribe(_ => {
                blockDirectionView.HidePanel();
                typeButtonView.HideCheckMark();
                model.CurrentState.Value = State.Editing;
            })          
            .AddTo(gameObject);
        
        model.TypeButtonId
            .Where(id => id != initialId)
            .Subscribe(id => {
                typeButtonView.HideCheckMark();
            }) 
            .AddTo(gameObject);
   

        model.ChangeStock
            .Where(id => id == initialId)
            .Subscribe(id =>
            {
                Debug.Log(id);
                ShowStock(id);
            })
            .AddTo(gameObject);
        model.CurrentState
            .Where(_ => model.CurrentState.Value == State.CompleteLoadStage)
            .Subscribe(_ =>
            {
                ShowStock();
            })
            .AddTo(gameObject);

        // Gives the shared direction view the callback to run when one of its panel buttons is
        // chosen, tied to this GameObject.
        blockDirectionView.SetEventToButton(OnClickBlockPanelButton(), gameObject);
    }

    /// <summary>
    /// Collects ids from initialId up to initialId + 9, which makes 120 cover 120 to 129. Ids 101
    /// to 104 are skipped. Every variant carries the stock of initialId, as stock is counted per
    /// group of ten ids.
    /// </summary>
    private BlockSelectButtonData[] FormatData(int initialId) 
    {   
        List<BlockSelectButtonData> list = new List<BlockSelectButtonData>();
        foreach(int id in model.BlockManager.Blocklist.Keys)
        {
            if (initialId <= id && id < initialId + 10) 
            {
                if (id == 101 || id == 102 || id == 103 || id == 104) continue;
                int stock = model.AvailableBlockDictionary.ContainsKey(initialId) 
                    ? model.AvailableBlockDictionary[initialId] : 0;
                BlockSelectButtonData bsdata 
                    = new BlockSelectButtonData(id, stock, model.GetSpriteById(id));
                list.Add(bsdata);
            }
        }
        return list.ToArray();
    }

    public void ShowStock()
    {
        // A group missing from the dictionary shows a stock of 0.
        int stock = model.AvailableBlockDictionary.ContainsKey(initialId) 
            ? model.AvailableBlockDictionary[initialId] : 0;
        typeButtonView.ShowStock(stock);
    }
    public void ShowStock(int id)
    {
        int stock = model.AvailableBlockDictionary.ContainsKey(initialId) 
            ? model.AvailableBlockDictionary[initialId] : 0;
        typeButtonView.ShowStock(stock);
        Debug.Log("initialId : "+initialId+", stock ;"+stock);
    }

    private System.Action<BlockSelectButtonData> OnClickBlockPanelButton()
    {
        return (BlockSelectButtonData data) => {
            model.SelectedBlockId.Value = data.blockId;
            if (typeButtonView == null) return;
            model.CurrentState.Value = State.Placing;
            //防衛コード
            if (data.blockId / 10 == initialId /10) 
            {
                typeButtonView.ChangeImg(data.blockImg);
                audioPlayer.PlaySE(AudioPlayer.NameOfSE.Decision);
            }
        };
    }

    private void SelectOneDirectionBlock(BlockSelectButtonData data)
    {
        // TypeButtonId takes the variant's own id. Presenters whose initialId differs from that id
        // hide their check marks.
        model.SelectedBlockId.Value = data.blockId;
        model.TypeButtonId.Value = data.blockId;
        model.CurrentState.Value = State.Placing;
    }

    private void ResetImage()
    {
        typeButtonView.ChangeImg(basicSprite);
    }
}
