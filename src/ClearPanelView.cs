/*
 * Shows a stage-clear panel. Initialize sets the title, rebuilds the row of obtained-block images
 * and takes click streams from the buttons at child indices 0, 1 and 2. The title is child 3 and
 * the image parent is child 5. Subscribers must read the click properties after Initialize,
 * because until then the streams are null.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class ClearPanelView : MonoBehaviour {

    [SerializeField]private GameObject imgPref;

    /// <summary>
    /// Null until Initialize assigns it; the property returns whatever this field holds when it is
    /// read.
    /// </summary>
    private IObservable<Unit> menuButtonEvent;
    private IObservable<Unit> nextStatgeButtonEvnet;
    private IObservable<Unit> retryButtonEvent;

    // ボタンイベント
    public IObservable<Unit> OnClickMenuButton
    {
        get { return this.menuButtonEvent; }
    }
    public IObservable<Unit> OnClickNextStageButton
    {
        get { return this.nextStatgeButtonEvnet; }
    }
    public IObservable<Unit> OnClickRetryButton
    {
        get { return this.retryButtonEvent; }
    }

    /// <summary>
    /// 初期化メソッド
    /// </summary>
    public void Initialize(string name, int packNumber, Sprite[] sprites,bool canMoveNextStage)
    {
        // Joins the pack number and stage name, so pack 2 with name "A" gives "Pack2-A".
        transform.GetChild(3).gameObject.GetComponent<Text>().text = "Pack" + packNumber.ToString()+ "-" +name;
        UpdateGetBlockImage(sprites);
        menuButtonEvent = transform.GetChild(0).GetComponent<Button>().OnClickAsObservable();
        nextStatgeButtonEvnet = transform.GetChild(1).GetComponent<Button>().OnClickAsObservable();
        retryButtonEvent = transform.GetChild(2).GetComponent<Button>().OnClickAsObservable();
        ShowNextStageBUtton(canMoveNextStage);
    }

    /// <summary>
    /// パネルを表示する
    /// </summary>
    public void ShowPanel()
    {
        this.gameObject.SetActive(true);
    }

    public void HidePanel()
    {
        this.gameObject.SetActive(false);
    }

    private void ShowNextStageBUtton(bool canMoveNextStage)
    {
        if (canMoveNextStage)
        {
            transform.GetChild(1).gameObject.SetActive(true);
        }
        else {
            transform.GetChild(1).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 取得したブロックの画像を更新する
    /// </summary>
    private void UpdateGetBlockImage(Sprite[] sprites)
    {
        GameObject getBlockParentImage = transform.GetChild(5).gameObject;


        // 前の画像を削除
        foreach (Transform n in getBlockParentImage.transform)
        {
            // Destroy is deferred to the end of the frame, so removing children during this loop
            // is allowed, but the old images stay until then.
            Destroy(n.gameObject);
        }

        foreach (Sprite n in sprites)
        {
            GameObject cloneImg = GameObject.Instantiate(imgPref);
            // Passing false keeps the prefab's local layout instead of its world position under
            // the new parent.
            cloneImg.transform.SetParent(getBlockParentImage.GetComponent<RectTransform>(), false);
            cloneImg.transform.GetComponent<Image>().sprite = n;
        }
    }
}
