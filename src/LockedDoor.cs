/*
 * Door that opens by spending one key from PlayModel.HavingKeyNum. It reacts to ApplyEffectOnEnter
 * and to every trigger-stay frame of its first-child LockedDoorCollider, and both paths go through
 * TouchDoor. Edit mode reactivates it.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class LockedDoor : BlockBehaviour
{
    ZENDENIA.Core.Model.PlayModel playModel;
    AudioPlayer audioPlayer;

    //初期化
    public override void Initialize()
    {
        audioPlayer = GameObject.FindGameObjectWithTag("AudioPlayer").GetComponent<AudioPlayer>();
        playModel = GameObject.Find("GameManager").GetComponent<ZENDENIA.Core.Model.PlayModel>();
        InitializeCollider();
    }

    public override void SwitchToEditMode()
    {
        this.gameObject.SetActive(true);
    }

    //プレイヤーが当たったときに鍵を持っていたら鍵を消費してドアを開く
    public override void ApplyEffectOnEnter(PlayerModel playerModel)
    {
        TouchDoor();
    }

    //プレイヤーが当たったときに鍵を持っていたら鍵を消費してドアを開く
    ////鍵を持っていな行ったときはそのまま
    public void TouchDoor()
    {
        // Example: with 2 keys the count drops to 1 and the door is deactivated. With 0 keys
        // nothing changes, so a player still standing in the trigger opens it once a key is held.
        if (playModel.HavingKeyNum > 0)
        {
            playModel.HavingKeyNum--;
            audioPlayer.PlaySE(AudioPlayer.NameOfSE.Key_open_high);
            gameObject.SetActive(false);
        }
    }

    private void InitializeCollider()
    {
        var lockedDoorCollider = gameObject.transform.GetChild(0).gameObject.GetComponent<LockedDoorCollider>();
        // OnStay is only created by Initalize, so Initalize must be called before subscribing.
        lockedDoorCollider.Initalize();
        lockedDoorCollider.OnStay.Where(other => other.tag == "Player")
            .Subscribe(other =>
            {
                TouchDoor();
            }).AddTo(this);
    }
}
