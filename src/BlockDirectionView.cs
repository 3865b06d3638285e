/*
 * Shows a panel of up to four block-select buttons taken from this object's children, sized and
 * placed by how many are used. Initialize must run first: it fills the four-slot array from the
 * children in order and hides the panel. CreateBlockPanel then fills one button per data entry,
 * hides the rest, and shows the panel. SetEventToButton passes each button's clicked data to one
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

/// <summary>
/// 方位に対してブロックボタンを置く。方位数で大きさが変わる。
/// 方位ブロックを表現
/// </summary>
public class BlockDirectionView : MonoBehaviour
{
    // 方位の数だけ
    private BlockSelectButton[] bsButtons = new BlockSelectButton[4];

    public void Initialize()
    {
        // Child order sets slot order; more than four children indexes past the four-slot array
        // and throws.
        for(int i = 0; i < transform.childCount; i++)
        {
            BlockSelectButton btn = transform.GetChild(i).GetComponent<BlockSelectButton>();
            bsButtons[i] = btn;
            btn.Initialize();
        }

        // 初期状態では隠しておく
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 方位部分の生成
    /// </summary>
    public void CreateBlockPanel(BlockSelectButtonData[] blockSelectButtonData)
    {
        // More than four entries would also index past the array in the loop below.
        ChangePanelSize(blockSelectButtonData.Length);

        // 種類数分確保
        for (int i = 0; i < blockSelectButtonData.Length; i++)
        {
            BlockSelectButton bs = bsButtons[i];
            bs.Show(blockSelectButtonData[i]);
        }

        // 使わないボタンは隠す
        for(int i = blockSelectButtonData.Length; i < bsButtons.Length; i++)
        {
            // Clears slots left over from an earlier, larger call; with two entries, slots 2 and 3
            // are hidden.
            bsButtons[i].Hide();
        }

        gameObject.SetActive(true);
    }

    /// <summary>
    /// 非表示にする
    /// </summary>
    public void HidePanel()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// パネルのボタンにイベントを設定する
    /// </summary>
    public void SetEventToButton(System.Action<BlockSelectButtonData> act, GameObject owner)
    {
        // ボタンにイベントをくっつける
        for(int i = 0; i < bsButtons.Length; i++)
        {
            BlockSelectButton bs = bsButtons[i];
            // Every button, hidden ones included, is subscribed. Subscriptions end when the owner
            // is destroyed, so a rebuilt type button does not leave its old handler behind.
            bs.OnClicked.Subscribe(act).AddTo(owner);
        }
    }

    /// <summary>
    /// 表示する種類数を元にパネルの大きさを変更する
    /// </summary>
    /// <param name="blocknum"></param>
    public void ChangePanelSize(int blocknum)
    {
        Debug.Log("種類数 : " + blocknum);

        // Only counts 1 to 4 change anything; zero or any other count keeps the size and position
        // as they were.
        switch (blocknum)
        {
            case 1:
                GetComponent<RectTransform>().sizeDelta = new Vector2(200, 220);
                gameObject.transform.localPosition = new Vector2(gameObject.transform.localPosition.x, 250);
                break;
            case 2:
                GetComponent<RectTransform>().sizeDelta = new Vector2(200, 390);
                gameObject.transform.localPosition = new Vector2(gameObject.transform.localPosition.x, 170);
                break;
            case 3:
                // Three types get the full height but keep the current y.
                GetComponent<RectTransform>().sizeDelta = new Vector2(200, 770);
                break;
            case 4:
                GetComponent<RectTransform>().sizeDelta = new Vector2(200, 770);
                // Only y is set; the current x is kept.
                gameObject.transform.localPosition = new Vector2(gameObject.transform.localPosition.x, -100);
                break;
        }
    }

}
