/*
 * Exposes this object's trigger-stay events as OnStay once Initialize has been called.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace ZENDENIA.Block.Box
{
    public class BoxBlockOuterCollider : MonoBehaviour
    {
        public IObservable<Collider2D> OnStay;

        public void Initialize()
        {
            OnStay = this.OnTriggerStay2DAsObservable();
        }
    }
}
