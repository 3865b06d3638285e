/*
 * Makes a switch that flips the shared Electricity_On property of the PlayModel on GameManager
 * each time the player steps on it, and shows the on or off sprite when told the electricity
 * state. After a flip the switch stays locked until a per-frame check sees the player move far
 * enough away, and further contacts are ignored meanwhile. SwitchToEditMode clears the lock.
 */
using UnityEngine;
using UniRx;
using ZENDENIA.Core.Model;
using UniRx.Triggers;

public class ElectricitySwitch : BlockBehaviour
{
    [SerializeField]
    private Sprite onSprite;//ONになったスイッチ

    [SerializeField]
    private Sprite offSprite;//OFFのスイッチ

    private ReactiveProperty<bool> electricity_on;

    private SpriteRenderer spriteRenderer;

    private AudioPlayer audioPlayer;

    private bool available = true;//True：使える、False：使えない

    public override void Initialize()
    {
        electricity_on = GameObject.Find("GameManager").GetComponent<PlayModel>().Electricity_On;
        spriteRenderer = GetComponent<SpriteRenderer>();

        audioPlayer = GameObject.FindGameObjectWithTag("AudioPlayer").GetComponent<AudioPlayer>();
    }

    public override void SwitchToEditMode()
    {
        available = true;
    }

    public override void TurnOnElectricity()
    {
        spriteRenderer.sprite = onSprite;

    }

    public override void TurnOffElectricity()
    {
        spriteRenderer.sprite = offSprite;

    }

    //playerがスイッチを踏んだ
    public override void ApplyEffectOnEnter(PlayerModel playerModel)
    {
        if (!available) return;

        // Runs before the flip, so the sound matches the new state: a value that is currently on
        // plays Power_off.
        PlaySE();

        electricity_on.Value = !electricity_on.Value;
        available = false;


        Transform player = playerModel.transform;

        // The watcher completes on the first frame available is true, whether set by its own
        // Subscribe or by SwitchToEditMode.
        this.UpdateAsObservable()
            .TakeUntil(this.UpdateAsObservable().Where(_ => available))
            .Where(_ => player != null)
            .Select(_ => player)
            .Where(_ => HasPlayerLeft(player))
            .Subscribe(_ =>
            {
                available = true;
            }); 
    }

    private bool HasPlayerLeft(Transform player)
    {
        float playerOffsetX = Mathf.Abs(transform.position.x - player.position.x);
        float playerOffsetY = Mathf.Abs(transform.position.y - player.position.y);

        return playerOffsetX > transform.localScale.x / 2 + player.localScale.x / 2 + 0.68f ||//ちょっとでもブロックから離れればOK
            playerOffsetY > transform.localScale.y / 2 + player.localScale.y / 2 + 0.25f;//スイッチ踏んでいるときに上にジャンプしたら、ジャンプキーによって電流がオフになるので+0.25fブロック分ジャンプしないと、ONになる
    }

    void PlaySE()
    {
        if(electricity_on.Value)
        {
            audioPlayer.PlaySE(AudioPlayer.NameOfSE.Power_off);
        }
        else
        {
            audioPlayer.PlaySE(AudioPlayer.NameOfSE.Power_on);
        }
    }
}
