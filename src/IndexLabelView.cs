/*
 * Draws a row of pack markers under IndexPanel, which Initialize must look up first. Callers clear
 * the old row with DestroyIndexLabels, then call CreateIndexLabels to add packCount new markers,
 * highlighting the current one.
 */
using UnityEngine;
using UnityEngine.UI;

public class IndexLabelView : MonoBehaviour
{
    [SerializeField]
    private Sprite indexLabel;

    [SerializeField]
    private Sprite currentIndexLabel;

    // Prefab
    [SerializeField]
    private GameObject labelPref;

    private RectTransform indexPanel;

    public void Initialize()
    {
        indexPanel = GameObject.Find("IndexPanel").GetComponent<RectTransform>();
    }

    /// <summary>
    /// 今のボタンを削除する
    /// </summary>
    public void DestroyIndexLabels()
    {
        foreach (Transform child in indexPanel.transform)
        {
            // Unity defers Destroy until the end of the frame, so the old markers still exist if
            // new ones are created in the same frame.
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// ボタンを配置する
    /// </summary>
    /// <param name="packCount"></param>
    /// <param name="currentPackNumber"></param>
    public void CreateIndexLabels(int packCount, int currentPackNumber)
    {
        for (int i = 0; i < packCount; i++)
        {
            GameObject l = Instantiate(labelPref);
            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position.
            l.transform.SetParent(indexPanel, false);
            // currentPackNumber is compared with the zero-based loop index. With packCount 3 and
            // currentPackNumber 1, the second marker gets the highlighted sprite.
            if (i == currentPackNumber)
            {
                l.transform.GetComponent<Image>().sprite = currentIndexLabel;
            }
            else
            {
                l.transform.GetComponent<Image>().sprite = indexLabel;
            }
        }
    }
}
