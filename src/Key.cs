/*
 * Collectible key that adds one to PlayModel.HavingKeyNum when the player enters its trigger, then
 * hides itself. Returning to edit mode shows it again.
 */
using UnityEngine;

public class Key : BlockBehaviour
{
    AudioPlayer audioPlayer;
    ZENDENIA.Core.Model.PlayModel playModel;

    public override void Initialize()
    {
        audioPlayer = GameObject.FindGameObjectWithTag("AudioPlayer").GetComponent<AudioPlayer>();
        playModel = GameObject.Find("GameManager").GetComponent<ZENDENIA.Core.Model.PlayModel>();
    }

    //オブジェクトを取得するとき
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            playModel.HavingKeyNum++;
            audioPlayer.PlaySE(AudioPlayer.NameOfSE.Key);
            // Deactivating stops further trigger calls, so each collection counts the key once.
            gameObject.SetActive(false);
        }
    }

    //エディットモードに戻す（ゲームオーバー時など）
    public override void SwitchToEditMode()
    {
        this.gameObject.SetActive(true);
    }

}
