/*
 * Block that is solid only while PlayModel.IsSensorOn is true. Two subscriptions split the stream
 * into on and off values, and each swaps the sprite and enables or disables the box collider.
 */
using ZENDENIA.Core.Model;
using UniRx;
using UnityEngine;

public class SchrodingerBlock : BlockBehaviour
{
    public Sprite sensorOn;
    public Sprite sensorOff;

    SpriteRenderer spRenderer;
    PlayModel playModel;
    BoxCollider2D boxCol;

    public override void Initialize()
    {
        playModel = GameObject.Find("GameManager").GetComponent<PlayModel>();
        spRenderer = gameObject.GetComponent<SpriteRenderer>();
        boxCol = gameObject.GetComponent<BoxCollider2D>();

        //波の値に応じて、シュレディンガーブロックを表示／非表示に
        playModel.IsSensorOn.DistinctUntilChanged().Where(on => on == true)
            .Subscribe(_ =>
            {
                SwitchSensorOn();
            }).AddTo(this);
        playModel.IsSensorOn.DistinctUntilChanged().Where(on => on == false)
            .Subscribe(_ =>
            {
                SwitchSensorOff();
            }).AddTo(this);
    }

    //波を検知したらブロック出現
    private void SwitchSensorOn()
    {
        spRenderer.sprite = sensorOn;
        boxCol.enabled = true;
    }

    //波を検知していないときはブロック非表示
    private void SwitchSensorOff()
    {
        spRenderer.sprite = sensorOff;
        // Only the collider is disabled here; the visible change comes from the sensorOff sprite.
        boxCol.enabled = false;
    }
}
