/*
 * A single beam piece whose BoxCollider2D kills the player on trigger entry by setting IsAlive on
 * the player's PlayerPresenter to false. Nothing happens until Initialize subscribes, so it is
 * called after each instantiation.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace ZENDENIA.Block.Laser
{
    public class Laser : MonoBehaviour
    {
        Collider2D trigger;

        public void Initialize()
        {
            trigger = GetComponent<BoxCollider2D>();

            trigger.OnTriggerEnter2DAsObservable().Where(other => other.tag == "Player")
                .Subscribe(other =>
                {
                    other.GetComponent<PlayerPresenter>().IsAlive.Value = false;
                });
        }
    }
}
