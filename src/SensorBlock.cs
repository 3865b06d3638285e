/*
 * Counts colliders inside a sensor block during play and reports whether the block is occupied to
 * a shared active-sensor tally. Trigger enters and exits adjust objectCount and switch the sprite
 * and sound at the 0-to-1 and 1-to-0 edges. Those edges set existsInteriorObject, whose throttled
 * changes raise or lower PlayModel.ActiveSensorNum. SwitchToPlayMode arms the sensor, and
 * SwitchToEditMode disarms and resets it.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using ZENDENIA.Core.Model;

public class SensorBlock : BlockBehaviour
{
    [SerializeField] private Sprite sensor_On;
    [SerializeField] private Sprite sensor_Off;
    private SpriteRenderer spRenderer;
    private AudioPlayer audioPlayer;
    private int objectCount = 0;
    private bool isActive = false;
    private PlayModel playModel;
    private bool isInit = true;
    private ReactiveProperty<bool> existsInteriorObject = new ReactiveProperty<bool>(false);
    private bool exOn = false;
    private GameModel gameModel;

    public override void Initialize()
    {
        spRenderer = this.GetComponent<SpriteRenderer>();
        GameObject managerObj = GameObject.Find("GameManager");
        playModel = managerObj.GetComponent<PlayModel>();
        gameModel = managerObj.GetComponent<GameModel>();
        audioPlayer = AudioPlayer.Get();

        this.OnTriggerEnter2DAsObservable()
            .Where((Collider2D _) => isActive)
            .Select((Collider2D _) => objectCount >= 0 ? objectCount : 0)
            .Subscribe(count =>
            {
                objectCount = count + 1;
                if (objectCount == 1) SwitchSensor_On();
            });
        this.OnTriggerExit2DAsObservable()
            .Where((Collider2D _) => objectCount > 0 && isActive)
            .Select((Collider2D _) => objectCount)
            .Subscribe(count =>
            {
                objectCount = count - 1;
                if (objectCount == 0)
                {
                    SwitchSensor_Off();
                    if (!playModel.IsFadeOut && gameModel.CurrentState.Value == State.Playing)
                        audioPlayer.PlaySE(AudioPlayer.NameOfSE.Sensor_off);
                }
            });

        existsInteriorObject
            .Where(_ => isActive)
            .ThrottleFrame(1)
            .Where(isOn => (isInit && isOn) || isOn != exOn)
            .Subscribe(isOn =>
            {
                isInit = false;
                exOn = isOn;
                if (isOn) 
                {
                    // The tally never drops below 0: a negative value is reset to 1 on the way up
                    // and clamped to 0 on the way down.
                    if (playModel.ActiveSensorNum.Value < 0) playModel.ActiveSensorNum.Value = 1;
                    else playModel.ActiveSensorNum.Value++;
                }
                else 
                {
                    if (playModel.ActiveSensorNum.Value <= 0) playModel.ActiveSensorNum.Value = 0;
                    else playModel.ActiveSensorNum.Value--;
                }
            });
    }

    public override void SwitchToEditMode()
    {
        isInit = true;
        // isActive is cleared before SwitchSensor_Off, so the false value is filtered out and does
        // not lower the tally.
        isActive = false;
        objectCount = 0;
        SwitchSensor_Off();
    }

    public override void SwitchToPlayMode()
    {
        isActive = true; 
        exOn = false;
    }

    private void SwitchSensor_On()
    {
        existsInteriorObject.Value = true;
        spRenderer.sprite = sensor_On;
        audioPlayer.PlaySE(AudioPlayer.NameOfSE.Sensor_on);
    }

    private void SwitchSensor_Off()
    {
        existsInteriorObject.Value = false;
        spRenderer.sprite = sensor_Off;
    }
}
