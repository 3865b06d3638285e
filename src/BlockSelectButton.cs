/*
 * Holds one block choice (id, stock, sprite) on a UI button and re-emits its clicks as that
 * choice. Initialize must run before Show or Hide, because it caches the Image those methods write
 * to. Show swaps in new data and sprite, and ChangeStock updates the stored stock that decides
 * whether clicks get through.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public struct BlockSelectButtonData 
{
    //上位3桁がblocktype、下位1桁が方向を意味する
    public int blockId;
    public int stock;
    public Sprite blockImg;

    public BlockSelectButtonData(int blockId, int stock, Sprite blockImg)
    {
        this.blockId = blockId;
        this.stock = stock;
        this.blockImg = blockImg;
    }
}
public class BlockSelectButton : MonoBehaviour
{
    private BlockSelectButtonData bsdata;
    private Image blockImg;
    private Subject<BlockSelectButtonData> subject = new Subject<BlockSelectButtonData>();
    public IObservable<BlockSelectButtonData> OnClicked
    {
        get {return subject; }
    }
    /// <summary>
    /// Clicks while stock is 0 or less are dropped. A click that passes emits a copy of the data
    /// held at that moment, so a later ChangeStock does not alter values already sent.
    /// </summary>
    public void Initialize() {
        blockImg = this.GetComponent<Image>();
        this.GetComponent<Button>()
            .OnClickAsObservable()
            .Where(_ => bsdata.stock > 0)
            .Subscribe(_ => {subject.OnNext(bsdata);});
    }

    public void Hide() 
    {
        blockImg.enabled = false;
    }

    public void Show(BlockSelectButtonData data) 
    {
        bsdata = data;
        blockImg.sprite = bsdata.blockImg;
        blockImg.enabled = true;
    }

    public void ChangeStock(int stock)
    {
        bsdata.stock = stock;
    }
}
