/*
 * Holds the stage select display. Initialize finds the block list, the stage button container, the
 * load button and the capture view by name. AddBlock adds one icon-and-count row per block type.
 * HidePanel and ShowPanel toggle the canvas, and HidePanel also clears both lists.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class StageSelectView : MonoBehaviour
{
    [SerializeField] GameObject objectInfoPanel; //パネルをPrefab
    [SerializeField] GameObject stageButton;     //ステージをおすボタン
    GameObject loadStageButton;  //ゲームシーンを開くボタン
    RectTransform havingBlockList;

    RectTransform stagePanel;
    Canvas panel;

    public ScreenCaptureView screenCaptureView; 

    int blockNum;


    public void Initialize()
    {
        havingBlockList = GameObject.Find("HavingBlockList").GetComponent<RectTransform>();
        loadStageButton = GameObject.Find("Canvas/PackPanel/Tabs/Contents/CapturePanel/LoadStageButton"); //非アクティブなら返せない
        stagePanel = GameObject.Find("StagePanel/Viewport/Content").GetComponent<RectTransform>();
        screenCaptureView = GameObject.Find("CapturePanel").GetComponent<ScreenCaptureView>();
        panel = GetComponent<Canvas>();
    }
    //持っているブロックの情報を表示画面に追加
    public void AddBlock(Sprite sprite, int number)
    {
        GameObject objectInfo = Instantiate(objectInfoPanel);
        objectInfo.transform.SetParent(havingBlockList, false);

        //子要素のイメージコンポーネントを取得→スプライト変更
        objectInfo.transform.GetChild(0).gameObject.GetComponentInChildren<Image>().sprite = sprite;
        // For example, 3 blocks show as "x3".
        objectInfo.transform.GetChild(1).gameObject.GetComponentInChildren<Text>().text = "x" + number;

    }

    public void ChangeLoadStageButtonColor(int packNumber)
    {

        // Uses the same hue rule as the presenter's labels, so the load button matches the pack.
        Color packColor = Color.HSVToRGB(0.04f + packNumber / 20f, 0.4f, 0.9f);
        loadStageButton.GetComponent<Image>().color = packColor;

    }

    public void HidePanel()
    {
        panel.enabled = false;

        for (int i = 0; i < stagePanel.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so childCount stays fixed and every
            // index stays valid during the loop.
            Destroy(stagePanel.GetChild(i).gameObject);
        }

        for (int i = 0; i < havingBlockList.childCount; i++)
        {
            Destroy(havingBlockList.GetChild(i).gameObject);
        }



    }

    public void ShowPanel()
    {
        panel.enabled = true;
    }




}
