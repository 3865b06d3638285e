/*
 * Builds one type button per key of the model's available-block dictionary and rebuilds the whole
 * row each time the game state becomes Init. Initialize finds the direction panel and the game
 * model by object name, so both objects must exist in the scene. The direction view found there is
 * handed to every button presenter this class creates.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using ZENDENIA.Core.Model;
using UniRx.Triggers;

public class BlockSelectButtonGroup : MonoBehaviour
{
    [SerializeField]
    private GameObject TypeButton;
    [SerializeField]
    private BlockDirectionView blockDirrectionView;
    private GameModel model;
    private int buttoncount = 0;

    public void Initialize()
    {
        blockDirrectionView = GameObject.Find("BlockDirectionPanel").GetComponent<BlockDirectionView>();
        blockDirrectionView.Initialize();
        model = GameObject.Find("GameManager").GetComponent<GameModel>();

        model.CurrentState
            .Where(state => state == State.Init)
            .Subscribe(_ => {
                SetButton();
            });
    }

    private void SetButton()
    {
        foreach (Transform child in this.gameObject.transform)
        {
            Destroy(child.gameObject);
        }

        // Reset on every rebuild so the new row starts again at the first slot.
        buttoncount = 0;
        foreach(int id in model.AvailableBlockDictionary.Keys)
        {
            Sprite sp = model.GetSpriteById(id);
            MakeBlockButton(id, sp);
        }

    }

    private void MakeBlockButton(int id, Sprite sp)
    {
        GameObject obj;
        obj = Object.Instantiate(TypeButton);
        obj.transform.SetParent(this.gameObject.transform);
        obj.transform.localScale = new Vector3(1, 1, 1);
        // Buttons step 150 units to the right. The first sits at x 150 and the second at 300, all
        // at y -150.
        obj.transform.localPosition = new Vector2(150+150*buttoncount, -150);
        buttoncount++;

        BlockTypeButtonPresenter b = obj.GetComponent<BlockTypeButtonPresenter>();
        b.Initialize(id,sp,blockDirrectionView);
    }
}
