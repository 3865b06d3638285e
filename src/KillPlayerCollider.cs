/*
 * Trigger that ends the game for the player by setting IsAlive on the player's PlayerPresenter to
 * false.
 */
using UnityEngine;

public class KillPlayerCollider : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "Player")
        {
            //トゲに触れたらプレイヤーをゲームオーバーにする。
            other.gameObject.GetComponent<PlayerPresenter>().IsAlive.Value = false;
        }
    }
}
