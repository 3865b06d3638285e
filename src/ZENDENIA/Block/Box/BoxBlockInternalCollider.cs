/*
 * Exposes this object's trigger-stay events as OnCollision, available only after Initialize has
 * run.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace ZENDENIA.Block.Box
{
    public class BoxBlockInternalCollider : MonoBehaviour
    {
        public IObservable<Collider2D> OnCollision;
        public void Initialize()
        {
            OnCollision = this.OnTriggerStay2DAsObservable();
        }
    }
}
